namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// Hotkey event to toggle play pause state
/// </summary>
public class TogglePlayPause : IHotKeyEvent
{
    
}
