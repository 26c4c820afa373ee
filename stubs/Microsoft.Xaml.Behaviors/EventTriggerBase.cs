// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): EventTriggerBase and EventTriggerBase<T>.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A trigger that fires on an event. A derived trigger subscribes to its event when it is
    /// attached and passes each occurrence to OnEvent.
    /// </summary>
    public abstract class EventTriggerBase : TriggerBase
    {
        internal EventTriggerBase(Type associatedType) : base(associatedType)
        {
        }

        /// <summary>
        /// The name of the event the trigger listens to.
        /// </summary>
        protected abstract string GetEventName();

        /// <summary>
        /// Runs the trigger's actions with the event's arguments as their parameter.
        /// </summary>
        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }

    public abstract class EventTriggerBase<T> : EventTriggerBase where T : DependencyObject
    {
        protected EventTriggerBase() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
