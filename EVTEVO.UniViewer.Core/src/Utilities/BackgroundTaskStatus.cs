/*
 * Eight background task states, from Queued through Faulted; Queued is zero, the default.
 */
namespace EVTEVO.UniViewer.Core.Utilities
{
    public enum BackgroundTaskStatus
    {
        Queued,
        Requeued,
        Working,
        Continuing,
        Paused,
        Cancelled,
        Completed,
        Faulted
    }
}
