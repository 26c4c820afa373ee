// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): TriggerAction and TriggerAction<T>.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// What a trigger does when it fires; it is attached to the same object as its trigger.
    /// </summary>
    public abstract class TriggerAction : AttachedObject
    {
        internal TriggerAction(Type associatedType) : base(associatedType)
        {
        }

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
