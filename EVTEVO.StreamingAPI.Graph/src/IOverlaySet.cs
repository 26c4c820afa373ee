/*
 * Groups the date, time and tallies overlays, and creates further text overlays.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IOverlaySet
    {
        IOverlayPredefined Date { get; }

        IOverlayPredefined Time { get; }

        IOverlayTallies Tallies { get; }

        IOverlayText CreateText();
    }
}
