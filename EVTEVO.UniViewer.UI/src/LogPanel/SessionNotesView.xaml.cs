/*
 * Code-behind for the session notes view. It scrolls its scroll viewer by the raw wheel delta,
 * marks the notes grid's selection-changed events as handled, and drops the row header cell from
 * copied grid rows.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    /// <summary>
    ///     Interaction logic for SessionNotesView.xaml
    /// </summary>
    public partial class SessionNotesView
    {
        public SessionNotesView()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender != null)
            {
                var scrollViewer = (ScrollViewer)sender;
                // A positive delta means the wheel rolled away from the user, so subtracting it
                // scrolls up.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            }
        }

        private void NotesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Keep Selection Changed from doing anything
            e.Handled = true;
        }

        private void NotesGrid_OnCopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            //Remove Row Indicator from Clipboard Copy
            e.ClipboardRowContent.RemoveAt(0);
        }
    }
}
