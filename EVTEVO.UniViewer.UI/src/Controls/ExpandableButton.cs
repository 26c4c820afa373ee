using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// A button that opens or closes a panel beside it (the properties and log panels).
    /// </summary>
    public class ExpandableButton : Button
    {
    }
}
