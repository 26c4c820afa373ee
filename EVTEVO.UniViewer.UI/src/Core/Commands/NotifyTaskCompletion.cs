/*
 * Wraps a Task so bindings can watch its state: each property reads the task directly, and
 * WatchTaskAsync, started in the constructor, waits for the task and then raises PropertyChanged
 * for the properties that changed. TaskCompletion is that watching task, so callers can await it
 * to know the notifications have been raised.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

namespace EVTEVO.UniViewer.UI.Core.Commands
{
    public class NotifyTaskCompletion : INotifyPropertyChanged
    {
        public NotifyTaskCompletion(Task task)
        {
            Task = task;
            // If the task is already complete, the await continues at once inside the constructor,
            // before any handler can be attached, so no events are raised; readers then see final
            // values directly.
            TaskCompletion = WatchTaskAsync(task);
        }

        public Task Task { get; }
        public TaskStatus Status => Task.Status;
        public bool IsCompleted => Task.IsCompleted;
        public bool IsNotCompleted => !Task.IsCompleted;
        public bool IsSuccessfullyCompleted =>
            Task.Status == TaskStatus.RanToCompletion;
        public bool IsCanceled => Task.IsCanceled;
        public bool IsFaulted => Task.IsFaulted;
        public AggregateException Exception => Task.Exception;
        /// <summary>
        /// For a faulted task this is the first of the aggregated exceptions.
        /// </summary>
        public Exception InnerException => Exception?.InnerException;
        public string ErrorMessage => InnerException?.Message;
        public Task TaskCompletion { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        private async Task WatchTaskAsync(Task task)
        {
            try
            {
                // Any exception or cancellation is swallowed here; the outcome is read afterwards
                // from the task's own state.
                await task;
            }
            catch
            {
            }
            // The handler is read once after the wait, so subscribers added after this point
            // receive nothing.
            var propertyChanged = PropertyChanged;
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(nameof(Status)));
            propertyChanged(this, new PropertyChangedEventArgs(nameof(IsCompleted)));
            propertyChanged(this, new PropertyChangedEventArgs(nameof(IsNotCompleted)));
            // Cancellation, fault and success each announce only their own properties.
            if (task.IsCanceled)
            {
                propertyChanged(this, new PropertyChangedEventArgs(nameof(IsCanceled)));
            }
            else if (task.IsFaulted)
            {
                propertyChanged(this, new PropertyChangedEventArgs(nameof(IsFaulted)));
                propertyChanged(this, new PropertyChangedEventArgs(nameof(Exception)));
                propertyChanged(this, new PropertyChangedEventArgs(nameof(InnerException)));
                propertyChanged(this, new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
            else
            {
                propertyChanged(this, new PropertyChangedEventArgs(nameof(IsSuccessfullyCompleted)));
            }
        }
    }
}
