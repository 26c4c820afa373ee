/*
 * Sets the volume of one audio channel, chosen by index.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IChannelVolume
    {
        void ChannelVolume(int channel, int volume);
    }
}
