// Stand-in for Microsoft.Xaml.Behaviors (Microsoft.Xaml.Behaviors.Wpf): IAttachedObject.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// An object that is attached to one DependencyObject at a time.
    /// </summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
