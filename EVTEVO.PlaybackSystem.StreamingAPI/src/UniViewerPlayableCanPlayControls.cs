/*
 * Exposes start and stop through the IEvtevoCanStart interface by invoking delegates supplied at
 * construction.
 */
using EVTEVO.UniViewer;
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableCanPlayControls : IEvtevoCanStart
    {
        Func<System.Threading.Tasks.Task> FnStart { get; }
        Func<System.Threading.Tasks.Task> FnStop { get; }

        public UniViewerPlayableCanPlayControls( System.Func<Task> start, System.Func<Task> stop )
        {
            FnStart = start;
            FnStop = stop;
        }

        public Task StartAsync()
        {
            // Returns the delegate's task unawaited to the caller.
            return FnStart();
        }

        public Task StopAsync()
        {
            return FnStop();
        }
    }
}
