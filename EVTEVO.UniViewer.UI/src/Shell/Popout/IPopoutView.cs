/*
 * Exposes a view's IEvtevoCanRender instance through a single read-only property.
 */
using System.Windows;
using System.Windows.Controls;
using EVTEVO.Controls;

namespace EVTEVO.UniViewer.UI.Shell.Popout
{
    public interface IPopoutView
    {
        IEvtevoCanRender EvtevoCanRender { get; }
    }
}
