namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// Sent to change the playback speed up, down or back to the reset speed.
/// </summary>
public class AdjustPlaybackSpeed(SpeedAdjustment adjustment) : IHotKeyEvent
{
    /// <summary>
    /// The direction to adjust the playback speed.
    /// </summary>
    public SpeedAdjustment Adjustment { get; } = adjustment;
}
