// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): the attaching shared by
// Behavior, TriggerBase and TriggerAction.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Attached to one object of its associated type at a time. A Freezable, so that once it sits
    /// in an element's Interaction collections it takes that element's DataContext and its
    /// dependency properties can be bound.
    /// </summary>
    public abstract class AttachedObject : Animatable, IAttachedObject
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal AttachedObject(Type associatedType)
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
                throw new InvalidOperationException($"{GetType().Name} is already attached to another object.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {_associatedType.Name}.");

            _associatedObject = dependencyObject;
            AttachChildren(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            if (_associatedObject == null)
                return;
            OnDetaching();
            DetachChildren();
            _associatedObject = null;
        }

        /// <summary>
        /// Attaches what this object holds (a trigger's actions) before OnAttached runs.
        /// </summary>
        internal virtual void AttachChildren(DependencyObject dependencyObject)
        {
        }

        internal virtual void DetachChildren()
        {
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
}
