using System;


namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Can notifiy status on a regular basis.
    /// </summary>
    public interface IEvtevoCanTick
    {
        /// <summary>
        /// Ticks.
        /// </summary>
        event EventHandler Tick;
    }
}
