/*
 * Window for multi-session search. Its code-behind only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.UniViewer.UI.Search
{
    /// <summary>
    /// Interaction logic for MultiSessionSearchView.xaml
    /// </summary>
    public partial class MultiSessionSearchView : Window
    {
        public MultiSessionSearchView()
        {
            InitializeComponent();
        }
    }
}
