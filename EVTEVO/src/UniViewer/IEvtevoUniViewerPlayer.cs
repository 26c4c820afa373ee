using System;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// A UniViewer player: it has a state, can be started and stopped, and is disposed when done.
    /// Everything else a player offers is probed with is/as.
    /// </summary>
    public interface IEvtevoUniViewerPlayer : IEvtevoPlayerState, IEvtevoCanStart, IDisposable
    {
    }
}
