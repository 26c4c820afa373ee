/*
 * Scrolls by mouse wheel, tags grid rows with their index, resets both scroll viewers to the top
 * on load, and sends a Return key on a list item to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for FileTabView.xaml
    /// </summary>
    public partial class FileTabView : UserControl
    {
        public FileTabView()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Unlike the exhibits view, this doesn't mark the event handled, so it keeps routing
            // after scrolling.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        }

        private void DataGridRow_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Tag holds the zero-based row index as text, for example "0" for the first row.
            e.Row.Tag = e.Row.GetIndex().ToString();
        }

        private void ScrollFiles_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollFiles.ScrollToTop();
        }

        private void ScrollFileProperties_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollFileProperties.ScrollToTop();
        }

        private void ListItemKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Expects a ListBoxItem sender and a FileTabViewModel DataContext. If the item's
                // data is not a FileDisplayModel, null is passed.
                var lbi = sender as ListBoxItem;
                ((FileTabViewModel)DataContext).SelectFile(lbi.DataContext as FileDisplayModel);
            }
        }
    }
}
