/*
 * Positions, formats, colors and enables a built-in overlay such as Date or Time. The two
 * SetAlignment overloads differ only in the enum type, one horizontal and one vertical.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IOverlayPredefined
    {
        void SetX(int x);

        void SetY(int y);

        void SetLength(int length);

        void SetAlignment(OverlayHorizontalAlignment align);

        void SetAlignment(OverlayVerticalAlignment align);

        void SetFormat(string format);

        void SetColor(int color);

        void Enable(bool flag);
    }
}
