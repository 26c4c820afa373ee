/*
 * Attached string properties that each set one side of a FrameworkElement's Margin. A single side
 * can therefore be set or bound from XAML without writing the whole Thickness. All four properties
 * share one change callback. The callback parses the new string as a double, copies the current
 * Margin, replaces the matching side and writes the copy back. A value that does not parse,
 * including null, leaves the margin untouched, and clearing the property does not restore an
 * earlier margin.
 */
using System.Windows;

namespace EVTEVO.WpfControls.AudioBar
{
    public static class MarginX
    {
        /// <summary>
        /// The registered names are the plain side names, not names ending in "Property".
        /// </summary>
        public static readonly DependencyProperty LeftProperty = RegisterMarginProperty("Left");
        public static readonly DependencyProperty TopProperty = RegisterMarginProperty("Top");
        public static readonly DependencyProperty RightProperty = RegisterMarginProperty("Right");
        public static readonly DependencyProperty BottomProperty = RegisterMarginProperty("Bottom");

        public static string GetLeft(FrameworkElement element)
        {
            return (string)element.GetValue(LeftProperty);
        }

        public static void SetLeft(FrameworkElement element, string value)
        {
            element.SetValue(LeftProperty, value);
        }

        public static string GetTop(FrameworkElement element)
        {
            return (string)element.GetValue(TopProperty);
        }

        public static void SetTop(FrameworkElement element, string value)
        {
            element.SetValue(TopProperty, value);
        }

        public static string GetRight(FrameworkElement element)
        {
            return (string)element.GetValue(RightProperty);
        }

        public static void SetRight(FrameworkElement element, string value)
        {
            element.SetValue(RightProperty, value);
        }

        public static string GetBottom(FrameworkElement element)
        {
            return (string)element.GetValue(BottomProperty);
        }

        public static void SetBottom(FrameworkElement element, string value)
        {
            element.SetValue(BottomProperty, value);
        }

        /// <summary>
        /// The callback reacts only to value changes, so setting the same string again does
        /// nothing.
        /// </summary>
        private static DependencyProperty RegisterMarginProperty(string name)
        {
            return DependencyProperty.RegisterAttached(name, typeof(string), typeof(MarginX), new UIPropertyMetadata(OnMarginChanged));
        }

        private static void OnMarginChanged(DependencyObject doj, DependencyPropertyChangedEventArgs e)
        {
            // The string is parsed with the current culture. For example, "12.5" becomes 12.5
            // where the decimal separator is a dot.
            if (doj is FrameworkElement ctrl && double.TryParse(e.NewValue as string, out double value))
            {
                // Thickness is a struct, so this is a copy. Editing it has no effect until it is
                // assigned back to Margin.
                var margin = ctrl.Margin;
                if (e.Property == LeftProperty)
                {
                    margin.Left = value;
                }
                if (e.Property == TopProperty)
                {
                    margin.Top = value;
                }
                if (e.Property == RightProperty)
                {
                    margin.Right = value;
                }
                if (e.Property == BottomProperty)
                {
                    margin.Bottom = value;
                }
                ctrl.Margin = margin;
            }
        }
    }
}
