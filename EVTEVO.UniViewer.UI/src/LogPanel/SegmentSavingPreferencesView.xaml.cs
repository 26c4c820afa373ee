/*
 * Code-behind for the segment saving preferences window, which only loads its XAML.
 */
namespace EVTEVO.UniViewer.UI.LogPanel
{
    using System.Windows;

    public partial class SegmentSavingPreferencesView : Window
    {
        public SegmentSavingPreferencesView()
        {
            InitializeComponent();
        }
    }
}
