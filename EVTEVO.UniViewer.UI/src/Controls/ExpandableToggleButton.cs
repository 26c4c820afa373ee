using System.Windows.Controls.Primitives;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// A toggle button that opens the popup beside it while checked (the volume and speed wheels).
    /// </summary>
    public class ExpandableToggleButton : ToggleButton
    {
    }
}
