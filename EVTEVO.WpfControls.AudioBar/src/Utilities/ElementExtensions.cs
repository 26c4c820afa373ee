/*
 * Extension methods that list an element's direct children, optionally filtered by type. The Panel
 * overloads read the panel's Children collection. The DependencyObject overloads walk visual
 * children through VisualTreeHelper. Neither searches deeper than one level. The GetFirstChild
 * methods throw when nothing matches, and the GetFirstChildOrDefault methods return null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EVTEVO.WpfControls.AudioBar.Utilities
{
    public static class ElementExtensions
    {
        public static T GetFirstChild<T>(this Panel panel) where T : UIElement
        {
            // First throws InvalidOperationException when the panel has no child of type T.
            return panel.GetChildren<T>().First();
        }

        public static T GetFirstChildOrDefault<T>(this Panel panel) where T : UIElement
        {
            return panel.GetChildren<T>().FirstOrDefault();
        }

        public static IEnumerable<T> GetChildren<T>(this Panel panel) where T : UIElement
        {
            return panel.GetChildren().OfType<T>();
        }

        public static IEnumerable<UIElement> GetChildren(this Panel panel)
        {
            // OfType skips null entries in Children.
            return panel.Children.OfType<UIElement>();
        }

        public static T GetFirstChild<T>(this DependencyObject doj) where T : DependencyObject
        {
            return doj.GetChildren<T>().First();
        }

        public static T GetFirstChildOrDefault<T>(this DependencyObject doj) where T : DependencyObject
        {
            return doj.GetChildren<T>().FirstOrDefault();
        }

        public static IEnumerable<T> GetChildren<T>(this DependencyObject doj) where T : DependencyObject
        {
            return doj.GetChildren().OfType<T>();
        }

        /// <summary>
        /// Lazy, so children are read only while the caller enumerates. The child count is re-read
        /// on every step.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildren(this DependencyObject doj)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(doj); i++)
            {
                yield return VisualTreeHelper.GetChild(doj, i);
            }
        }
    }
}
