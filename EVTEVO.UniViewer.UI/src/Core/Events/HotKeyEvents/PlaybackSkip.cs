using EVTEVO.Playback;

namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// Sent to skip playback forward or backward.
/// </summary>
public class PlaybackSkip(SkipDirection direction) : IHotKeyEvent
{
    /// <summary>
    /// Direction to skip playback
    /// </summary>
    public SkipDirection Direction { get; } = direction;
}
