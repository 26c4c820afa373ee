using System;
using EVTEVO.Controls;

namespace EVTEVO.UniViewer.UI.Shell.Popout
{
    /// <summary>
    /// Raised by the popout once its view is up: the render surface video should go to.
    /// </summary>
    public class GotEvtevoCanRender : EventArgs
    {
        public GotEvtevoCanRender(IEvtevoCanRender evtevoCanRender)
        {
            EvtevoCanRender = evtevoCanRender;
        }

        public IEvtevoCanRender EvtevoCanRender { get; }
    }
}
