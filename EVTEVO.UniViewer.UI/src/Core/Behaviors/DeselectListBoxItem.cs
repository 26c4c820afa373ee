/*
 * Adds optional deselection to a ListBox: clicking the already selected item clears the selection
 * when DeselectOnClick is set, and Escape clears it when DeselectOnEscape is set. Both flags
 * default to false and each handler checks its flag on every event, so they can change at runtime.
 * For a click, mouse down clears the selection and raises _isBlockingSelection, SelectionChanged
 * clears any selection made while that flag is up, and mouse up lowers it again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class DeselectListBoxItem : Behavior<ListBox>
    {
        /// <summary>
        /// True only between a left button press on the selected item and its release.
        /// </summary>
        bool _isBlockingSelection;

        public static readonly DependencyProperty DeselectOnClickProperty =
              DependencyProperty.Register(nameof(DeselectOnClick),
              typeof(bool), typeof(DeselectListBoxItem),
              new PropertyMetadata(false));

        public bool DeselectOnClick
        {
            get => (bool)GetValue(DeselectOnClickProperty);
            set => SetValue(DeselectOnClickProperty, value);
        }

        public static readonly DependencyProperty DeselectOnEscapeProperty =
              DependencyProperty.Register(nameof(DeselectOnEscape),
              typeof(bool), typeof(DeselectListBoxItem),
              new PropertyMetadata(false));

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
            AssociatedObject.PreviewKeyUp += AssociatedObject_PreviewKeyUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            AssociatedObject.PreviewKeyUp -= AssociatedObject_PreviewKeyUp;

            base.OnDetaching();
        }

        #region Private Methods
        void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!DeselectOnClick) return;

            // With nothing selected, a click selects normally.
            if (AssociatedObject.SelectedItem != null)
            {
                var container = GetSelectedContainer();
                // The position is relative to the selected item's container, so the click is
                // inside it when both coordinates lie between zero and the container's actual
                // size.
                var position = e.GetPosition(container);

                // A null container, as for an item with no generated container, skips deselection.
                if (container != null
                    && position.X >= 0
                    && position.X <= container.ActualWidth
                    && position.Y >= 0
                    && position.Y <= container.ActualHeight)
                {
                    // Raised before clearing so that any selection made by the same press, which
                    // comes after this preview handler, is undone too.
                    _isBlockingSelection = true;
                    DeselectItem();
                }
            }
        }

        void AssociatedObject_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!DeselectOnClick) return;

            _isBlockingSelection = false;
        }

        void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!DeselectOnClick) return;

            // Clearing here raises SelectionChanged again, but DeselectItem then finds nothing
            // selected, so the cycle stops after one round.
            if (_isBlockingSelection)
                DeselectItem();
        }

        void AssociatedObject_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!DeselectOnEscape) return;

            // Escape is taken on key up and left unhandled.
            if (e.Key == Key.Escape)
                DeselectItem();
        }

        void DeselectItem()
        {
            if (AssociatedObject.SelectedItem != null)
                AssociatedObject.SelectedItem = null;
        }

        ListBoxItem GetSelectedContainer()
        {
            return GetSelectedContainer<ListBoxItem>(AssociatedObject);
        }

        static T GetSelectedContainer<T>(Selector control) where T : class
        {
            // ContainerFromItem gives null when the item has no generated container, and the as
            // cast gives null for any other container type.
            return control.ItemContainerGenerator.ContainerFromItem(control.SelectedItem) as T;
        }
        #endregion
    }
}
