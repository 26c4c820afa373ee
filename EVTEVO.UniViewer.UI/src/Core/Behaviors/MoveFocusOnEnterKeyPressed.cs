/*
 * Moves keyboard focus from an element to the MoveFocusTo target when Return is pressed, ending
 * any DataGrid cell edit the element sits in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class MoveFocusOnEnterKeyPressed : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty MoveFocusToProperty =
            DependencyProperty.Register(nameof(MoveFocusTo),
                typeof(FrameworkElement),
                typeof(MoveFocusOnEnterKeyPressed),
                new PropertyMetadata(null));

        public FrameworkElement MoveFocusTo
        {
            get => (FrameworkElement)GetValue(MoveFocusToProperty);
            set => SetValue(MoveFocusToProperty, value);
        }

        private void OnAssociatedObjectKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Return)
            {
                // With no target or a non-focusable one, Return passes through unhandled.
                if (MoveFocusTo?.Focusable ?? false)
                {
                    // Marking the key handled in the preview stage keeps the element from
                    // receiving Return itself.
                    keyEventArgs.Handled = true;
                    var dataGridCell = AssociatedObject.GetAncestor<DataGridCell>();
                    // The cell leaves edit mode before the target takes focus.
                    if (dataGridCell != null)
                        dataGridCell.IsEditing = false;

                    MoveFocusTo.Focus();

                }
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += OnAssociatedObjectKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= OnAssociatedObjectKeyDown;
        }
    }
}
