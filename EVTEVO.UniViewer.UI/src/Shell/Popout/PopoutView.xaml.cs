/*
 * Window for the popped-out video, exposing its render control through IPopoutView so the view
 * model can hand it on.
 */
using System.Windows;
using EVTEVO.Controls;

namespace EVTEVO.UniViewer.UI.Shell.Popout
{
    /// <summary>
    /// Interaction logic for PopoutView.xaml
    /// </summary>
    public partial class PopoutView : Window, IPopoutView
    {
        public PopoutView()
        {
            InitializeComponent();
        }

        public IEvtevoCanRender EvtevoCanRender => EvtevoRenderPopoutControl;
    }
}
