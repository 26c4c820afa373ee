/*
 * Changes the playback speed, given as a double rate.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IPlaybackRate
    {
        void SetPlaybackRate(double rate);
    }
}
