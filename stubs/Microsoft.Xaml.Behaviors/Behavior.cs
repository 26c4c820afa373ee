// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): Behavior and Behavior<T>.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Adds behaviour to the object it is attached to. A Freezable, so that once it sits in an
    /// element's Interaction.Behaviors it takes that element's DataContext and its dependency
    /// properties can be bound.
    /// </summary>
    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject => _associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => _associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
                return;
            if (_associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another object.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {_associatedType.Name}.");

            _associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (_associatedObject == null)
                return;
            OnDetaching();
            _associatedObject = null;
        }

        /// <summary>
        /// Called once AssociatedObject is set.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called while AssociatedObject is still set.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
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
