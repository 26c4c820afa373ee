using System;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Shell.Popout
{
    /// <summary>
    /// The video in a window of its own. When its view is attached it hands the view's render
    /// surface on through GotEvtevoCanRender; when it closes it tells the PlaybackViewModel that
    /// is its Parent, which takes the video back.
    /// </summary>
    public class PopoutViewModel : Screen
    {
        public PopoutViewModel()
        {
            DisplayName = "Video";
        }

        public event EventHandler<GotEvtevoCanRender> GotEvtevoCanRender;

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            if (view is IPopoutView popoutView)
            {
                GotEvtevoCanRender?.Invoke(this, new GotEvtevoCanRender(popoutView.EvtevoCanRender));
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                (Parent as PlaybackViewModel)?.InformPopoutDeactivated(this);
            }
        }

        /// <summary>
        /// Closes the popout window; closing it sends the video back to the main view.
        /// </summary>
        public void Popin()
        {
            TryClose();
        }
    }
}
