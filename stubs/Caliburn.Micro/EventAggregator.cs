// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

/// <summary>
/// Handles messages of type TMessage (and of types derived from it).
/// </summary>
public interface IHandle<TMessage>
{
    void Handle(TMessage message);
}

/// <summary>
/// Handles messages of type TMessage with work that ends when the returned task ends.
/// </summary>
public interface IHandleWithTask<TMessage>
{
    Task Handle(TMessage message);
}

public interface IEventAggregator
{
    /// <summary>
    /// Registers every IHandle&lt;T&gt; and IHandleWithTask&lt;T&gt; the subscriber implements.
    /// </summary>
    void Subscribe(object subscriber);

    /// <summary>
    /// Delivers the message on the UI thread and returns once the handlers have been called.
    /// </summary>
    void PublishOnUIThread(object message);

    /// <summary>
    /// Queues delivery of the message on the UI thread and returns at once.
    /// </summary>
    void BeginPublishOnUIThread(object message);

    /// <summary>
    /// Delivers the message on the UI thread; the task ends when every handler's task has ended.
    /// </summary>
    Task PublishOnUIThreadAsync(object message);
}

/// <summary>
/// Passes messages to subscribers by message type. Subscribers are held weakly, so one that
/// nothing else keeps alive stops receiving messages once collected (the callers never
/// unsubscribe).
/// </summary>
public class EventAggregator : IEventAggregator
{
    private readonly List<Subscription> _subscriptions = new List<Subscription>();

    public void Subscribe(object subscriber)
    {
        if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
        lock (_subscriptions)
        {
            if (_subscriptions.Any(s => ReferenceEquals(s.Subscriber.Target, subscriber)))
            {
                return;
            }

            _subscriptions.Add(new Subscription(subscriber));
        }
    }

    public void PublishOnUIThread(object message)
    {
        Execute.OnUIThread(() => Deliver(message));
    }

    public void BeginPublishOnUIThread(object message)
    {
        Execute.BeginOnUIThread(() => Deliver(message));
    }

    public Task PublishOnUIThreadAsync(object message)
    {
        return Execute.OnUIThreadAsync(() => Task.WhenAll(Deliver(message)));
    }

    /// <summary>
    /// Calls each live subscriber's handlers for the message's type and returns the tasks of the
    /// IHandleWithTask handlers. Collected subscribers are dropped.
    /// </summary>
    private List<Task> Deliver(object message)
    {
        if (message == null) throw new ArgumentNullException(nameof(message));
        List<Subscription> current;
        lock (_subscriptions)
        {
            _subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
            current = _subscriptions.ToList();
        }

        var tasks = new List<Task>();
        var messageType = message.GetType();
        foreach (var subscription in current)
        {
            var subscriber = subscription.Subscriber.Target;
            if (subscriber == null) continue;
            foreach (var handler in subscription.Handlers.Where(h => h.Key.IsAssignableFrom(messageType)))
            {
                object result;
                try
                {
                    result = handler.Value.Invoke(subscriber, new[] { message });
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }

                if (result is Task task) tasks.Add(task);
            }
        }

        return tasks;
    }

    private class Subscription
    {
        public Subscription(object subscriber)
        {
            Subscriber = new WeakReference(subscriber);
            // Message type -> the interface's Handle method, for IHandle<T> and IHandleWithTask<T>.
            Handlers = subscriber.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IHandle<>)
                                                || i.GetGenericTypeDefinition() == typeof(IHandleWithTask<>)))
                .Select(i => new KeyValuePair<Type, MethodInfo>(i.GetGenericArguments()[0], i.GetMethod("Handle")))
                .ToList();
        }

        public WeakReference Subscriber { get; }

        public List<KeyValuePair<Type, MethodInfo>> Handlers { get; }
    }
}
