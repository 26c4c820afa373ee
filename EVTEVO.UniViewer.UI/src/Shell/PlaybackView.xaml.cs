/*
 * Code-behind for the playback view that replaces the scroll viewer's wheel scrolling and passes
 * keyboard focus between two toggle buttons and the wheel controls in their popups. When a button
 * loses focus, focus moves into its popup. Escape closes the popup, and closing it sends focus
 * back to the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EVTEVO.WpfControls;

namespace EVTEVO.UniViewer.UI.Shell
{
    /// <summary>
    /// Interaction logic for PlaybackView.xaml
    /// </summary>
    public partial class PlaybackView : UserControl
    {
        public PlaybackView()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta (wheel rolled away) lowers the offset and scrolls up, e.g. one 120
            // notch moves 120 units.
            var newScrollPosition = ((ScrollViewer) sender).VerticalOffset - e.Delta;
            ((ScrollViewer) sender).ScrollToVerticalOffset(newScrollPosition);
            // Marking the tunnelling event handled keeps the default wheel scrolling from also
            // running.
            e.Handled = true;
        }

        private void PlaybackRateButton_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The cast assumes the button sits directly in a Grid whose name scope can resolve the
            // popup.
            var popup = ((Grid) ((ToggleButton) sender).Parent).FindName("PlaybackRatePopup") as Popup;
            Keyboard.Focus((WpfControls.Wheel.Wheel) popup?.Child);
        }

        private void GlobalVolumeButton_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var popup = ((Grid)((ToggleButton)sender).Parent).FindName("GlobalVolumePopup") as Popup;
            Keyboard.Focus((WpfControls.Wheel.Wheel)popup?.Child);
        }

        private void PlaybackRatePopup_Closed(object sender, System.EventArgs e)
        {
            PlaybackRateButton.Focus();
        }

        private void GlobalVolumePopup_Closed(object sender, System.EventArgs e)
        {
            Keyboard.Focus(GlobalVolumeButton);
        }

        private void PlaybackRatePopup_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Closing raises Closed, whose handler puts focus back on the rate button.
            if (e.Key == Key.Escape)
            {
                PlaybackRatePopup.IsOpen = false;
            }
        }

        private void GlobalVolumePopup_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                GlobalVolumePopup.IsOpen = false;
            }
        }
    }
}
