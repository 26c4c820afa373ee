using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// Interaction logic for TimeControlView.xaml
    /// </summary>
    public partial class TimeControlView : UserControl
    {
        public TimeControlView()
        {
            InitializeComponent();
        }
    }
}
