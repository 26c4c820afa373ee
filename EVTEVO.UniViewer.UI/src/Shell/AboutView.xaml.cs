/*
 * Code-behind for the About window: hyperlinks are handed to Process.Start, and the left mouse
 * button drags the window.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace EVTEVO.UniViewer.UI.Shell
{
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI goes to Process.Start, and marking the event handled stops
            // the window from navigating itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left mouse button lets the user drag the About window around.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
