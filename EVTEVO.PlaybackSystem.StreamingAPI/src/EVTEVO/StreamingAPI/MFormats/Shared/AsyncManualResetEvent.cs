/*
 * An awaitable manual-reset event built on a swappable TaskCompletionSource. Set completes the
 * current task, WaitAsync hands that task out, and Reset replaces the task only after it has
 * completed.
 */
namespace EVTEVO.StreamingAPI.MFormats.Shared
{
    using System.Threading;
    using System.Threading.Tasks;

    public class AsyncManualResetEvent
    {
        public Task WaitAsync() => m_tcs.Task;

        public void Set() => m_tcs.TrySetResult(true);

        /// <summary>
        /// Returns at once if the current source is still pending. Otherwise it swaps in a fresh
        /// source, retrying if another thread swapped first. Tasks already handed out stay
        /// completed.
        /// </summary>
        public void Reset()
        {
            do
            {
                TaskCompletionSource<bool> tcs = m_tcs;
                if (!tcs.Task.IsCompleted ||
                    Interlocked.CompareExchange(ref m_tcs, new TaskCompletionSource<bool>(), tcs) == tcs)
                {
                    return;
                }
            } while (true);
        }

        private volatile TaskCompletionSource<bool> m_tcs = new TaskCompletionSource<bool>();
    }
}
