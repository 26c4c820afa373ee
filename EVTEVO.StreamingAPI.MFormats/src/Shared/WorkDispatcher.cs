/*
 * Runs queued actions one at a time and in order on a single dedicated thread. Async wraps each
 * action so that its exceptions are logged with a description and do not stop the pump. Dispose
 * stops new work, lets the queue drain in the background, and then frees it.
 */
using System;
using System.Collections.Concurrent;
using EVTEVO.StreamingAPI.MFormats;
using Microsoft.Extensions.Logging;
using MFORMATSLib;
using MLPROXYLib;

namespace EVTEVO.StreamingAPI.MFormats.Shared
{
    class WorkDispatcher
    {
        System.Threading.Thread _thread;
        Microsoft.Extensions.Logging.ILogger _log;
        /// <summary>
        /// The logger is fetched lazily on first use and cached in _log.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger Log => _log ?? (_log = LogManager.GetCurrentClassLogger());

        BlockingCollection<System.Action> _queue = new BlockingCollection<System.Action>();

        public WorkDispatcher(string description="Worker dispatcher thread")
        {
            _queue = new BlockingCollection<System.Action>();
            _thread = new System.Threading.Thread(Pump);
            _thread.Name = description;
            // The thread is a foreground thread by default, so the process does not exit until
            // Dispose lets Pump finish.
            _thread.Start();
        }

        public void Async(string description, System.Action fn)
        {
            // A null fn is queued as a no-op. The wrapper catches its exceptions, so the catch in
            // Pump only sees failures thrown by the logging itself.
            _queue.Add(() =>
            {
                try
                {
                    fn?.Invoke();
                }
                catch (Exception e)
                {
                    Log.LogError("WorkDispatcher caught exception for: " + description);
                    Log.LogError(e.ToString());
                }
            });
        }

        private void Pump()
        {
            // This blocks while the queue is empty. The loop ends only after CompleteAdding has
            // been called and every queued item has run.
            foreach(System.Action func in _queue.GetConsumingEnumerable())
            {
                try
                {
                    func.Invoke();
                }
                catch(Exception e)
                {
                    Console.WriteLine("[EVTEVO.Adapter.MFormats.Shared.MessagePump] Caught exception while invoking delegate" + Environment.NewLine
                        + " -- Source : " + e.Source + Environment.NewLine
                        + " -- Message: " + e.Message);
                }
            }
        }

        bool _isDisposed;
        /// <summary>
        /// Async must not be called after this point: Add then throws once adding is complete, and
        /// fails on null once the queue has been cleared.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Running this tasking allows us to continue processing the remaining
            // queued items without blocking the engine from moving to receive state.
            // If we interrupt a tcp end point, it could cause a channel to fail, preventing
            // cleaning up or reacting to set up messages.
            System.Threading.Tasks.Task.Run(() =>
            {
                // CompleteAdding comes first so that Join can return once the queue drains. The
                // queue is disposed only after the pump thread has exited.
                _queue.CompleteAdding();
                _thread.Join();
                _queue.Dispose();
                _queue = null;
            });
        }
    }
}
