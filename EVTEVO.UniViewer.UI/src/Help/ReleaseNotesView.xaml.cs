/*
 * Shows a window that reads ReleaseNotes.html from the directory of the executing assembly,
 * renders that HTML in the viewer control, and lets the user drag the window with the left mouse
 * button.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.Help
{
    public partial class ReleaseNotesView : Window
    {
        public ReleaseNotesView()
        {
            InitializeComponent();
            var fileName = "ReleaseNotes.html";
            // The path is built from the assembly's location rather than the working directory,
            // and File.ReadAllText throws if the file is absent, so construction fails in that
            // case.
            var viewerContentStr = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName));
            ReleaseNotesViewer.NavigateToString(viewerContentStr);
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left mouse button lets the user drag this window around.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
