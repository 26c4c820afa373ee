using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
    /// <summary>
    /// Task scheduler that runs every queued task one at a time, in queue order, on a single
    /// dedicated thread.
    /// </summary>
    internal class GraphManagerTaskQueue :
        TaskScheduler, IDisposable
    {
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
        private BlockingCollection<Task> TaskQueue { get; } = new BlockingCollection<Task>();
        private CancellationTokenSource TokenSource { get; } = new CancellationTokenSource();
        private Thread TaskRunner { get; }
        private bool _isDisposed = false;

        public GraphManagerTaskQueue() : base()
        {
            // The thread is started in the constructor, so the queue is consuming before the
            // scheduler is handed out. The token is captured before it starts, so an early Dispose
            // cannot dispose the source first.
            var token = TokenSource.Token;
            TaskRunner = new Thread(() => Runner(token))
            {
                Name = "GraphManagerTaskQueue",
                Priority = ThreadPriority.Normal
            };

            TaskRunner.Start();
        }

        private void Runner(CancellationToken token)
        {
            try
            {
                // Blocks until a task arrives. The loop ends once CompleteAdding has been called
                // and the queue is empty.
                foreach (var task in TaskQueue.GetConsumingEnumerable(token))
                    RunTask(task);
                Log.LogInformation("Task queue completed");
            }
            catch (OperationCanceledException)
            {
                Log.LogInformation("Task queue canceled");
            }
            catch (Exception ex)
            {
                Log.LogError($"GraphManagerTaskQueue: caught exception\n{ex}");
            }
        }

        private bool RunTask(Task task)
        {
            bool isSuccess = false;
            try
            {
                // TryExecuteTask records a task's own exceptions on that task, so the awaiting
                // caller sees them and this loop keeps running.
                isSuccess = TryExecuteTask(task);

            }
            catch (Exception ex)
            {
                Log.LogError($"GraphManagerTaskQueue: caught exception while running task\n{ex}");
            }
            return isSuccess;
        }

        #region TaskScheduler
        protected override void QueueTask(Task task)
        {
            ThrowIfDisposed();
            TaskQueue.Add(task);
        }

        /// <summary>
        /// Never runs inline, so no task escapes the dedicated thread and the ordering holds. It
        /// does not throw once disposed: a caller waiting on the task that disposes the queue asks
        /// here too.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            ThrowIfDisposed();
            return TaskQueue;
        }
        #endregion TaskScheduler

        #region IDisposable
        /// <summary>
        /// Stops new tasks from being added, and tasks already queued still drain. The thread is
        /// not joined.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            TaskQueue.CompleteAdding();
            // The token was captured before the thread started; disposing the source here does not
            // cancel the loop.
            TokenSource.Dispose();
        }

        private Exception DisposedException
            => new ObjectDisposedException(nameof(GraphManagerTaskQueue));

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
                throw DisposedException;
        }
        #endregion IDisposable
    }
}
