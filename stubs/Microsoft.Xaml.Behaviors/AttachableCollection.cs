// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): AttachableCollection<T>,
// BehaviorCollection, TriggerCollection and TriggerActionCollection.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A collection that is attached to one object and attaches every item it holds to that same
    /// object: items added later are attached, items removed are detached.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private DependencyObject _associatedObject;
        private List<T> _attachedItems = new List<T>();

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject => _associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => _associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
                return;
            if (_associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another object.");

            _associatedObject = dependencyObject;
            foreach (T item in this)
            {
                item.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (T item in this)
            {
                item.Detach();
            }
            _associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Compares with the items seen last time, so Reset (Clear) is handled like any other
            // change.
            if (_associatedObject != null)
            {
                foreach (T item in _attachedItems.Where(x => !Contains(x)))
                {
                    item.Detach();
                }
                // In this stub, adding an item that is already in the collection attaches nothing
                // new and does not throw. The library's collection throws
                // InvalidOperationException when such a duplicate is added.
                foreach (T item in this.Where(x => !_attachedItems.Contains(x)))
                {
                    item.Attach(_associatedObject);
                }
            }
            _attachedItems = this.ToList();
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
