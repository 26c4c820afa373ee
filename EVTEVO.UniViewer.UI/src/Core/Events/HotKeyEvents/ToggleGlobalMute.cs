namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// Hotkey event to toggle mute on all channels
/// </summary>
public class ToggleGlobalMute : IHotKeyEvent
{

}
