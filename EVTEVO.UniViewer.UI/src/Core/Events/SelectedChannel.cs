namespace EVTEVO.UniViewer.UI.Core.Events;

/// <summary>
/// An event for the change of selected channel (by click or by notetaking hotkey)
/// </summary>
public class SelectedChannel
{
    /// <summary>
    /// Carries the clicked channel's index and whether it is now selected or cleared.
    /// </summary>
    public SelectedChannel(int selectedIndex, bool isChannelSelected)
    {
        SelectedIndex = selectedIndex;
        IsChannelSelected = isChannelSelected;
    }

    public int SelectedIndex { get; set; }
    public bool IsChannelSelected { get; set; }
}
