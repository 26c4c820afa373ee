namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// The index is the action digits of the hotkey id, as parsed there.
/// </summary>
public class ToggleChannelIsolation(int channelIndex) : IHotKeyEvent
{
    /// <summary>
    /// Which channel we should isolate
    /// </summary>
    public int ChannelIndex { get; } = channelIndex;
}
