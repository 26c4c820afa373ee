/*
 * An audio input device with a name and an input channel count, whose channels can be enabled
 * singly or all together.
 */
namespace EVTEVO.Backend.Recording
{
    public interface IEvtevoAudioDevice
    {
        string Name { get; }

        int AvailableInputChannels { get; }

        void EnableAllChannels(bool pEnable);

        void EnableChannel(int pChannel, bool pEnable);
    }
}
