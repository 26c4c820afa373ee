/*
 * Vertical alignment used by the SetAlignment overloads on overlays.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public enum OverlayVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
