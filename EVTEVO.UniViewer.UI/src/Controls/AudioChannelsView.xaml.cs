/*
 * Moves keyboard focus between each channel's volume toggle button and the Wheel in its popup, and
 * back again. When the toggle loses focus, focus goes into the popup found by name in the same
 * Grid. When the popup closes, focus returns to the ExpandableToggleButton siblings in that Grid.
 * Escape closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.WpfControls.Wheel;

namespace EVTEVO.UniViewer.UI.Controls
{
    public partial class AudioChannelsView
    {
        public AudioChannelsView() => InitializeComponent();

        private void ChannelVolumeButton_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only a Popup named ChannelVolumePopup inside the toggle's parent Grid is used; a
            // toggle placed in any other container keeps the normal focus change.
            if (sender is ToggleButton channelVolumeButton
                && channelVolumeButton.Parent is Grid channelVolumePopupContainerGrid
                && channelVolumePopupContainerGrid.FindName("ChannelVolumePopup") is Popup channelVolumePopup)
            {
                Keyboard.Focus(channelVolumePopup.Child as Wheel);
            }
        }

        private void ChannelVolumePopup_Closed(object sender, System.EventArgs e)
        {
            if (((sender as Popup).Parent as Grid).Children is UIElementCollection children)
            {
                foreach (var child in children)
                {
                    if (child is ExpandableToggleButton toggleButton)
                    {
                        // Every ExpandableToggleButton in the Grid is focused in turn, so if there
                        // are several, the last one keeps focus.
                        toggleButton.Focus();
                    }
                }
            }
        }

        private void ChannelVolumePopup_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // close the popup when the user presses the escape key
            if (e.Key == Key.Escape)
            {
                var popup = ((DependencyObject)e.Source).GetAncestor<Popup>();
                popup.IsOpen = false;
            }
        }
    }
}
