using System;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Player events.
    /// </summary>
    public interface IEvtevoPlayerEvents
    {
        /// <summary>
        /// Occurs when ended.
        /// </summary>
        event EventHandler Ended;

        /// <summary>
        /// Occurs when error.
        /// </summary>
        event EventHandler<PlayerErrorEventArgs> Error;
    }
}
