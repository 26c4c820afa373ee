/*
 * Gets or sets the current position of a source as a double.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface ISourcePosition
    {
        double CurrentPosition { get; set; }
    }
}
