/*
 * Code-behind for the transcript panel: it scrolls the scroll viewer by the raw mouse wheel delta,
 * and it marks grid selection changes as handled so they stop bubbling to parent controls.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    /// <summary>
    /// Interaction logic for TranscriptView.xaml
    /// </summary>
    public partial class TranscriptView : UserControl
    {
        public TranscriptView()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The offset moves by the wheel delta itself, so one notch forward (a delta of 120)
            // lowers the offset by 120 and scrolls up.
            if (sender != null)
            {
                (sender as ScrollViewer).ScrollToVerticalOffset((sender as ScrollViewer).VerticalOffset - e.Delta);
            }
        }

        private void TranscriptGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
