/*
 * Describes one capture format: its name, width, height, frame rate and compression.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface ISourceVideoProperties
    {
        string Name { get; }
        int XResolution { get; }
        int YResolution { get; }
        double FrameRate { get; }

        VideoCoding Compression { get; }
    }
}
