using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// Interaction logic for ScrubBarView.xaml
    /// </summary>
    public partial class ScrubBarView : UserControl
    {
        public ScrubBarView()
        {
            InitializeComponent();
        }
    }
}
