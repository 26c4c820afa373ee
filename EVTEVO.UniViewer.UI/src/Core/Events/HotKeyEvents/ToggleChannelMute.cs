namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// The index is the action digits of the hotkey id, as parsed there.
/// </summary>
public class ToggleChannelMute(int channelIndex) : IHotKeyEvent
{
    /// <summary>
    /// Which channel should be toggled
    /// </summary>
    public int ChannelIndex { get; } = channelIndex;
}
