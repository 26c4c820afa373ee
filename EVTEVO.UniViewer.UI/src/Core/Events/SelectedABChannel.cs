namespace EVTEVO.UniViewer.UI.Core.Events;

/// <summary>
/// An event for the change in selected channel through A or B keys with a Ctrl key hold
/// </summary>
public class SelectedABChannel
{
    /// <summary>
    /// Defaults of -1 and true apply when no index is given.
    /// </summary>
    public SelectedABChannel(int selectedIndex = -1, bool isSelected = true)
    {
        SelectedABChannelIndex = selectedIndex;
        IsSelected = isSelected;
    }

    public int SelectedABChannelIndex { get; set; }
    public bool IsSelected { get; set; } 
}
