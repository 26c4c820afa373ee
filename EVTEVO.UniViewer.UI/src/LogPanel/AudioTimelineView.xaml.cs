using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    /// <summary>
    ///     Interaction logic for AudioTimelineView.xaml
    /// </summary>
    public partial class AudioTimelineView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the view model reads the two audio bar controls from
        /// this view once it is attached.
        /// </summary>
        public AudioTimelineView()
        {
            InitializeComponent();
        }
    }
}
