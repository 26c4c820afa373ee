/*
 * Places and colors a tallies overlay, sets its tallies string, and enables it.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IOverlayTallies
    {
        void SetX(int x);

        void SetY(int y);

        void SetLength(int length);

        void SetColor(int color);

        void SetTallies(string tallies);

        void Enable(bool flag);
    }
}
