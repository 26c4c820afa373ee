/*
 * NewOverlaySet creates a set; the caller configures it and then passes it to DisplayOverlaySet.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IOverlayControl
    {
        IOverlaySet NewOverlaySet();

        void DisplayOverlaySet(IOverlaySet overlay);
    }
}
