using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.Shell
{
    /// <summary>
    /// Interaction logic for MenuView.xaml: the shell's menu, bound to MenuViewModel.
    /// </summary>
    public partial class MenuView : UserControl
    {
        public MenuView()
        {
            InitializeComponent();
        }
    }
}
