using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.Preferences
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView
    {
        /// <summary>
        /// The window's tab contents and buttons are bound by name to the view model.
        /// </summary>
        public PreferencesView()
		{
			InitializeComponent();
		}
	}
}
