/*
 * Compression of a capture format; Unknown is 0, the default.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public enum VideoCoding
    {
        Unknown,
        MJPG,
        YUY2,
        I420,
        RGB24,
        RGB32,
        H264,
        HDYC
    }
}
