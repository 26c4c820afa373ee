/*
 * An awaitable manual-reset event. Set completes the current task, and Reset swaps in a new task
 * only after the current one has completed.
 */
using System.Threading;
using System.Threading.Tasks;

namespace EVTEVO.StreamingAPI.MFormats.Shared
{
    public class AsyncManualResetEvent
    {
        volatile TaskCompletionSource<bool> m_tcs = new TaskCompletionSource<bool>();

        public Task WaitAsync() { return m_tcs.Task; }

        public void Set() { m_tcs.TrySetResult(true); }

        public void Reset()
        {
            while (true)
            {
                var tcs = m_tcs;
                // The task is not completed, so there is nothing to reset. If the compare-exchange
                // loses to another thread's swap, the loop reads the new source and tries again.
                if (!tcs.Task.IsCompleted ||
                    Interlocked.CompareExchange(ref m_tcs, new TaskCompletionSource<bool>(), tcs) == tcs)
                {
                    return;
                }
            }
        }
    }
}
