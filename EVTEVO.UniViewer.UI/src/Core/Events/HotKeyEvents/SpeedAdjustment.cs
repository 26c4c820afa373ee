/*
 * Names the three speed adjustments: up, down and reset.
 */
namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents
{
    public enum SpeedAdjustment
    {
        Up,
        Down,
        Reset
    }
}
