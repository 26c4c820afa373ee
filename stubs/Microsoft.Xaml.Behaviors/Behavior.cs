// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): Behavior and Behavior<T>.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Adds behaviour to the object it is attached to.
    /// </summary>
    public abstract class Behavior : AttachedObject
    {
        internal Behavior(Type associatedType) : base(associatedType)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
