namespace EVTEVO.UniViewer.UI.Styles;

using System.Windows;

public partial class ComboBox : ResourceDictionary
{
}
