/*
 * Exposes pause and resume through the IEvtevoCanPause interface by invoking delegates supplied at
 * construction.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableCanPauseControls : IEvtevoCanPause
    {
        Func<System.Threading.Tasks.Task> FnPause { get; }
        Func<System.Threading.Tasks.Task> FnResume { get; }

        public UniViewerPlayableCanPauseControls( System.Func<Task> pause, System.Func<Task> resume )
        {
            FnPause = pause;
            FnResume = resume;
        }

        public Task PauseAsync()
        {
            // Returns the delegate's task without awaiting it, so any failure surfaces to the
            // caller.
            return FnPause();
        }

        public Task ResumeAsync()
        {
            return FnResume();
        }
    }
}
