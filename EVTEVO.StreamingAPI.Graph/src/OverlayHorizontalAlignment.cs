/*
 * Horizontal alignment used by the SetAlignment overloads on overlays.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public enum OverlayHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
