/*
 * Makes the mouse wheel scroll the exhibits scroll viewer directly, and marks the event handled so
 * inner controls don't scroll as well.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for ExhibitsView.xaml
    /// </summary>
    public partial class ExhibitsView : UserControl
    {
        public ExhibitsView()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // A wheel turned away from the user gives a positive Delta, so subtracting it scrolls
            // up.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
