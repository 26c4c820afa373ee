using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// This class defines several extension methods for <see cref="DependencyObject"/>
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Only Panel, Decorator, ContentPresenter and ContentControl parents are handled; any
        /// other parent is silently ignored. Decorator and content hosts replace their current
        /// child.
        /// </summary>
        public static void AddChild(this DependencyObject parent, UIElement child)
        {
            if (parent is Panel panel)
            {
                panel.Children.Add(child);
                return;
            }

            if (parent is Decorator decorator)
            {
                decorator.Child = child;
                return;
            }

            if (parent is ContentPresenter contentPresenter)
            {
                contentPresenter.Content = child;
                return;
            }

            if (parent is ContentControl contentControl)
            {
                contentControl.Content = child;
                return;
            }
        }

        /// <summary>
        /// For single-child hosts the content is cleared only when it is the given child, so a
        /// child that was already replaced is left alone.
        /// </summary>
        public static void RemoveChild(this DependencyObject parent, UIElement child)
        {
            if (parent is Panel panel)
            {
                panel.Children.Remove(child);
                return;
            }

            if (parent is Decorator decorator)
            {
                if (Equals(decorator.Child, child))
                {
                    decorator.Child = null;
                }

                return;
            }

            if (parent is ContentPresenter contentPresenter)
            {
                if (Equals(contentPresenter.Content, child))
                {
                    contentPresenter.Content = null;
                }

                return;
            }

            if (parent is ContentControl contentControl)
            {
                if (Equals(contentControl.Content, child))
                {
                    contentControl.Content = null;
                }

                return;
            }
        }

        /// <summary>
        /// Searches the visual ancestors for the the first element with the given type.
        /// </summary>
        /// <typeparam name="T">The type of the element to search for.</typeparam>
        /// <param name="dependencyObject">The dependency object to start searching the visual ancestors of.</param>
        /// <param name="generationsToSearch">The number of generations to search up the visual tree (1 = parent).</param>
        /// <returns>The first elements that is of the given type.</returns>
        public static T GetAncestor<T>(this DependencyObject dependencyObject, int? generationsToSearch = null)
            where T : DependencyObject
        {
            // With generationsToSearch = 1 only the direct parent is checked; null means search up
            // to the root.
            var generations = 0;
            while (true)
            {
                // Uses GetParent, so logical parents are followed before visual ones.
                var parent = dependencyObject.GetParent();
                if (parent == null)
                {
                    return null;
                }

                if (parent is T matchingParent)
                {
                    return matchingParent;
                }

                dependencyObject = parent;
                generations++;
                // With generationsToSearch = 0 the parent is still checked once, because the limit
                // is tested after the first step.
                if (generationsToSearch.HasValue && generations >= generationsToSearch) break;
            }

            return null;
        }

        /// <summary>
        /// Searches the visual children for the the first element with the given type.
        /// </summary>
        /// <typeparam name="T">The type of the element to search for.</typeparam>
        /// <param name="dependencyObject">The dependency object to start searching the visual children of.</param>
        /// <returns>The first elements that is of the given type.</returns>
        public static T GetChild<T>(this DependencyObject dependencyObject)
            where T : DependencyObject
        {
            return dependencyObject.GetDescendent<T>(1);
        }

        /// <summary>
        /// Searches the visual descendents for the the first element with the given type.
        /// </summary>
        /// <typeparam name="T">The type of the element to search for.</typeparam>
        /// <param name="dependencyObject">The dependency object to start searching the visual descendents of.</param>
        /// <param name="depthToSearch">The number of generations to search down the visual tree (1 = children).</param>
        /// <returns>The first elements that is of the given type.</returns>
        public static T GetDescendent<T>(this DependencyObject dependencyObject, int? depthToSearch = null)
            where T : DependencyObject
        {
            // Breadth first at each level: all direct children are checked for T before any of
            // them is descended into.
            var numChildren = VisualTreeHelper.GetChildrenCount(dependencyObject);
            var children = new System.Collections.Generic.List<DependencyObject>(numChildren);
            for (int i = 0; i < numChildren; i++)
            {
                children.Add(VisualTreeHelper.GetChild(dependencyObject, i));
            }

            var found = children.OfType<T>().FirstOrDefault();
            // A depth of null stays null when decremented (null - 1), so the search then covers
            // the whole subtree.
            if (found == null && (depthToSearch == null || depthToSearch > 1))
            {
                found = children.Select(child => child.GetDescendent<T>(depthToSearch - 1))
                    .FirstOrDefault(descendent => descendent != null);
            }

            return found;
        }

        /// <summary>
        /// Gets the parent of the current element
        /// </summary>
        /// <param name="child">the child element to search the ancestors of.</param>
        /// <returns>
        /// the parent of the current element if the element has a parent, null otherwise.
        /// </returns>
        /// <remarks>
        /// This is a helper function since Framework and non-framework elements contain this object differently
        /// </remarks>
        public static DependencyObject GetParent(this DependencyObject child)
        {
            // Check for content elements such as Run and Span that can contain formatted text
            if (child is ContentElement contentElement)
            {
                // Content elements are not Visuals, so VisualTreeHelper.GetParent cannot be used
                // for them.
                var parentObject = ContentOperations.GetParent(contentElement);
                if (parentObject != null)
                {
                    return parentObject;
                }

                // if we didn't find the parent, check the FrameworkContentElement
                var frameworkContentElement = contentElement as FrameworkContentElement;
                // A content element never falls back to the visual tree, so null is returned here
                // when both lookups fail.
                return frameworkContentElement?.Parent;
            }

            // Check if the element is part of the Framework (Non-Visual Class)
            if (child is FrameworkElement frameworkElement)
            {
                // The logical parent is preferred. Visual parent is used when the logical one is
                // null, e.g. for template parts.
                var parent = frameworkElement.Parent;
                if (parent != null)
                {
                    return parent;
                }
            }

            // If the above tests fail, we will now try to search for the parent using the visual tree
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Recursively search for a named child (see: https://stackoverflow.com/a/39127387/325935)
        /// </summary>
        /// <param name="parent">the parent to search from</param>
        /// <param name="name">the name of the child</param>
        /// <returns>the child found by that name (or null if no child found)</returns>
        public static DependencyObject FindChild(this DependencyObject parent, string name)
        {
            // check if the parent matches the type and name
            if (parent == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (parent is FrameworkElement feParent && feParent.Name == name)
            {
                return feParent;
            }

            // ApplyTemplate builds the template children first, so named parts of controls not yet
            // templated can be found.
            DependencyObject foundChild = null;
            (parent as FrameworkElement)?.ApplyTemplate();

            // Depth first: the whole subtree of child i is searched before child i+1, so the first
            // match in that order wins.
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                foundChild = FindChild(VisualTreeHelper.GetChild(parent, i), name);
                if (foundChild != null)
                {
                    break;
                }
            }

            return foundChild;
        }
    }
}
