/*
 * A text overlay made by CreateText. It has the same position, length, alignment, color and enable
 * setters as the built-in overlays, and SetText in place of SetFormat.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IOverlayText
    {
        void SetX(int x);

        void SetY(int y);

        void SetLength(int length);

        void SetAlignment(OverlayHorizontalAlignment align);

        void SetAlignment(OverlayVerticalAlignment align);

        void SetColor(int color);

        void SetText(string text);

        void Enable(bool flag);

  

    }
}
