/*
 * An audio input with a fixed channel count, whose channels are enabled together or one at a time
 * by index.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface ISourceAudioDevice
    {

        string Name { get; }
        int NumberOfInputChannels { get; }

        void EnableAllChannels(bool pEnable);

        void EnableChannel(int pChannel, bool pEnable);
    }
}
