/*
 * Puts a DataGrid cell into edit mode on a single mouse press on an element inside it, provided
 * both the cell and its row are enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class EnableDataGridCellEditModeOnSingleClick : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            // MouseDown bubbles, so a child that marks it handled keeps this handler from running.
            AssociatedObject.MouseDown += OnMouseDown;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDown -= OnMouseDown;

            base.OnDetaching();
        }

        public void OnMouseDown(object sender, MouseEventArgs eventArgs)
        {
            var dataGridCell = AssociatedObject.GetAncestor<DataGridCell>();
            DataGridRow dataGridRow = null;
            if (dataGridCell != null)
            {
                // The owning row is read from DataGridCell's non-public RowOwner property by
                // reflection.
                var row_owner_property = dataGridCell.GetType().GetProperty("RowOwner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                dataGridRow = row_owner_property.GetValue(dataGridCell) as DataGridRow;
            }

            // A press outside any cell, or on a disabled cell or row, leaves editing unchanged.
            if (dataGridCell != null
                && dataGridCell.IsEnabled
                && dataGridRow != null
                && dataGridRow.IsEnabled)
            {
                dataGridCell.IsEditing = true;
            }
        }
    }
}
