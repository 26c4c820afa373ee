/*
 * Mutes or unmutes one audio channel, chosen by index.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IMutable
    {
        void MuteChannel(int channel, bool bMute);

    }
}
