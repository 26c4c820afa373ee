using System;
using System.Threading.Tasks;

namespace EVTEVO.Flex.Core.Utilities
{
    /// <summary>
    /// Utilities for coordinating tasks
    /// </summary>
    public static class TaskUtilities
    {
        /// <summary>
        /// Attaches an action to an API request, runs the request, and detaches the action once the action is completed or times out
        /// </summary>
        /// <typeparam name="T">The type expected back from the response</typeparam>
        /// <param name="attach">Attaches the action as a response action</param>
        /// <param name="detach">Detaches the action from the response event</param>
        /// <param name="beforeWait">The request to wait for</param>
        /// <param name="delayMs">The timeout for waiting in milliseconds, defaulted to 5 seconds</param>
        /// <returns></returns>
        public static async Task<T> WaitForResponseAsync<T>(Action<Action<T>> attach, Action<Action<T>> detach, Func<Task> beforeWait, int delayMs = 5000)
        {
            // The handler is attached before beforeWait runs so a reply raised during the request
            // itself is not missed; TrySetResult keeps the first reply and ignores any later ones.
            var tcs = new TaskCompletionSource<T>();
            Action<T> handler = t => tcs.TrySetResult(t);

            // Attach a response action
            attach(handler);

            // Begin the waiting operation or whatever else
            await beforeWait();

            // Create a delay task
            await Task.WhenAny(tcs.Task, Task.Delay(delayMs));

            // Remove event handler
            detach(handler);

            // Check if our task completed, if so return result, otherwise throw a timeout for the caller to handle
            if (tcs.Task.IsCompleted)
                return tcs.Task.Result;
            // The delay task is never cancelled, so after a completed reply its timer still runs
            // out in the background; a reply arriving after detach is dropped.
            throw new TimeoutException();
        }

        /// <summary>
        /// Attaches an action to an API request, runs the request, and detaches the action once the action is completed or times out
        /// </summary>
        /// <typeparam name="T">The type expected back from the response</typeparam>
        /// <param name="attach">Attaches the action as a response action</param>
        /// <param name="detach">Detaches the action from the response event</param>
        /// <param name="beforeWait">The request to wait for</param>
        /// <param name="delayMs">The timeout for waiting in milliseconds, defaulted to 5 seconds</param>
        /// <returns></returns>
        public static async Task<T> WaitForEventAsync<T>(Action<EventHandler<T>> attach, Action<EventHandler<T>> detach, Func<Task> beforeWait, int delayMs = 5000) where T : EventArgs
        {
            // Same pattern as WaitForResponseAsync but for EventHandler events; the sender is
            // discarded and only the event args are returned.
            var tcs = new TaskCompletionSource<T>();
            EventHandler<T> handler = (sender, t) => tcs.TrySetResult(t);

            // Attach a response action
            attach(handler);

            // Begin the waiting operation or whatever else
            await beforeWait();

            // Create a delay task
            await Task.WhenAny(tcs.Task, Task.Delay(delayMs));

            // Remove event handler
            detach(handler);

            // Check if our task completed, if so return result, otherwise throw a timeout for the caller to handle
            if (tcs.Task.IsCompleted)
                return tcs.Task.Result;
            // Reached when delayMs elapses first, for example 5000 ms with no event raised; the
            // handler is already detached at this point.
            throw new TimeoutException();
        }
    }
}
