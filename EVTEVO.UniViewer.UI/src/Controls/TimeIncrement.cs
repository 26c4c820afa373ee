/*
 * Orders time fields from seconds to days; the arrow handlers step through them by adding or
 * subtracting one.
 */
namespace EVTEVO.UniViewer.UI.Controls
{
    public enum TimeIncrement
    {
        Seconds,
        Minutes,
        Hours,
        Days
    }
}
