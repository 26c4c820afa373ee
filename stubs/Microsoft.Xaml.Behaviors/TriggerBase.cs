// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): TriggerBase and TriggerBase<T>.
using System;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Holds actions and runs them when the trigger fires. The actions are attached to the same
    /// object as the trigger.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase(Type associatedType) : base(associatedType)
        {
            // Kept in a dependency property so the actions are Freezable children of the trigger
            // and inherit its DataContext.
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        internal override void AttachChildren(DependencyObject dependencyObject)
        {
            Actions.Attach(dependencyObject);
        }

        internal override void DetachChildren()
        {
            Actions.Detach();
        }

        /// <summary>
        /// Runs every action in order with the given parameter.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
