/*
 * Code-behind for the session properties list: it scrolls its ScrollViewer by the wheel delta and
 * passes a clicked item, or an item where Return is pressed, to the view model's PropertyClicked.
 */
using EVTEVO.UniViewer.UI.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for SessionTabView.xaml
    /// </summary>
    public partial class SessionTabView : UserControl
    {
        public SessionTabView()
        {
            InitializeComponent();
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            // Wheel-down gives a negative delta, so subtracting it moves the content down by that
            // many units, for example 120.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
        }

        private void ListItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            var vm = (SessionTabViewModel)DataContext;

            // The Border's DataContext is the list item's SessionPropertyModel; a different
            // context reaches the view model as null.
            vm.PropertyClicked(border.DataContext as SessionPropertyModel);
        }

        void ListItemKeyUp(object sender, KeyEventArgs e)
        {
            // Only Return acts on a focused item, keeping keyboard use in line with a mouse click.
            if (e.Key == Key.Return)
            {
                ListBoxItem listBoxItem = sender as ListBoxItem;

                var vm = (SessionTabViewModel)DataContext;

                vm.PropertyClicked(listBoxItem.DataContext as SessionPropertyModel);
            }
        }
    }
}
