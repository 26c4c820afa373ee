/*
 * A XAML behavior that clears a ListBox's selection in three cases: a click on the item that is
 * already selected, the list losing focus, and Escape being released. Each case is switched on by
 * its own bool dependency property, and all three default to false. For clicks, the preview
 * mouse-down clears the selection and raises _isBlockingSelection. While that flag is up,
 * SelectionChanged clears any selection the ListBox makes from the same press, and mouse-up lowers
 * the flag. OnAttached hooks the handlers and OnDetaching unhooks the same set.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.WpfControls.AudioBar
{
    public class DeselectListBoxBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// Registered on this behavior type, so they are set on the behavior element in XAML and
        /// read through the wrappers below.
        /// </summary>
        public static readonly DependencyProperty DeselectOnClickProperty = DependencyProperty.Register(nameof(DeselectOnClick), typeof(bool), typeof(DeselectListBoxBehavior), new PropertyMetadata(false));
        public static readonly DependencyProperty DeselectOnLostFocusProperty = DependencyProperty.Register(nameof(DeselectOnLostFocus), typeof(bool), typeof(DeselectListBoxBehavior), new PropertyMetadata(false));
        public static readonly DependencyProperty DeselectOnEscapeProperty = DependencyProperty.Register(nameof(DeselectOnEscape), typeof(bool), typeof(DeselectListBoxBehavior), new PropertyMetadata(false));

        /// <summary>
        /// Raised between mouse-down and mouse-up when the press landed on the selected item.
        /// </summary>
        private bool _isBlockingSelection = false;

        public bool DeselectOnClick
        {
            get => (bool)GetValue(DeselectOnClickProperty);
            set => SetValue(DeselectOnClickProperty, value);
        }

        public bool DeselectOnLostFocus
        {
            get => (bool)GetValue(DeselectOnLostFocusProperty);
            set => SetValue(DeselectOnLostFocusProperty, value);
        }

        public bool DeselectOnEscape
        {
            get => (bool)GetValue(DeselectOnEscapeProperty);
            set => SetValue(DeselectOnEscapeProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            AssociatedObject.PreviewKeyUp += AssociatedObject_PreviewKeyUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            AssociatedObject.PreviewKeyUp -= AssociatedObject_PreviewKeyUp;
            base.OnDetaching();
        }

        /// <summary>
        /// Runs in the preview phase, before the ListBox item handles the press and selects it
        /// again.
        /// </summary>
        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!DeselectOnClick)
            {
                return;
            }
            if (AssociatedObject.SelectedItem != null)
            {
                // ContainerFromItem returns null when no container has been generated for the
                // selected item, and then the click is left alone.
                var selected = GetSelectedContainer();
                if (selected == null)
                {
                    return;
                }

                // Determine if we are clicking the currently selected item.
                var clickedPosition = e.GetPosition(selected);
                // The bounds test is inclusive and relative to the container. For a 200×20 item,
                // the point (200, 20) counts as a hit and (−1, 5) does not.
                if (clickedPosition.X >= 0 && clickedPosition.X <= selected.ActualWidth &&
                    clickedPosition.Y >= 0 && clickedPosition.Y <= selected.ActualHeight)
                {
                    _isBlockingSelection = true;
                    DeselectItem();
                }
            }
        }

        private void AssociatedObject_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!DeselectOnClick)
            {
                return;
            }
            // Cleared on every left mouse-up, so the flag never outlives a single press.
            _isBlockingSelection = false;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!DeselectOnClick)
            {
                return;
            }
            // Undoes the reselection the ListBox performs while handling the same press.
            if (_isBlockingSelection)
            {
                DeselectItem();
            }
        }

        /// <summary>
        /// LostFocus is a routed event, so it can also reach here from elements inside the ListBox.
        /// </summary>
        private void AssociatedObject_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!DeselectOnLostFocus)
            {
                return;
            }
            DeselectItem();
        }

        private void AssociatedObject_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!DeselectOnEscape)
            {
                return;
            }
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                DeselectItem();
            }
        }

        /// <summary>
        /// Setting SelectedItem to null raises SelectionChanged again. If the flag is still up,
        /// that handler calls back here, and the null check ends the repetition.
        /// </summary>
        private void DeselectItem()
        {
            if (AssociatedObject.SelectedItem != null)
            {
                AssociatedObject.SelectedItem = null;
            }
        }

        private ListBoxItem GetSelectedContainer()
        {
            return GetSelectedContainer<ListBoxItem>(AssociatedObject);
        }

        /// <summary>
        /// Returns null both when no container exists and when the container is not a T.
        /// </summary>
        private static T GetSelectedContainer<T>(System.Windows.Controls.Primitives.Selector control)
            where T : class
        {
            return control.ItemContainerGenerator.ContainerFromItem(control.SelectedItem) as T;
        }
    }
}
