namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

/// <summary>
/// Marks the events HotKeyPublisher sends for a pressed global hotkey.
/// </summary>
public interface IHotKeyEvent
{
}
