namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// Sent to raise or lower global volume by one step.
/// </summary>
public class AdjustGlobalVolume(bool isVolumeUp) : IHotKeyEvent
{
    /// <summary>
    /// Direction to adjust volume - true is up, false is down
    /// </summary>
    public bool IsVolumeUp { get;  } = isVolumeUp;
}
