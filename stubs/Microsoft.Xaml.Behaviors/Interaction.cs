// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): Interaction.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The attached Behaviors and Triggers collections. XAML fills them through GetBehaviors and
    /// GetTriggers, which create the collection on first use and attach it to the element.
    /// </summary>
    public static class Interaction
    {
        // Registered under other names than the XAML ones, so XAML reaches the collections only
        // through the getters below and never sets the property itself.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnCollectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(obj);
        }
    }
}
