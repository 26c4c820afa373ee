/*
 * Lets XAML select a DataGrid row and scroll it into view through a command, which the behavior
 * builds itself when attached and publishes on HighlightRowCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EVTEVO.UniViewer.UI.Core.Commands;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class ActivateHighlightedRow : Behavior<DataGrid>
    {
        public static readonly DependencyProperty HighlightRowCommandProperty =
            DependencyProperty.Register(nameof(HighlightRowCommand),
                typeof(ICommand),
                typeof(ActivateHighlightedRow),
                new FrameworkPropertyMetadata(null));

        public ICommand HighlightRowCommand
        {
            get => (ICommand)GetValue(HighlightRowCommandProperty);
            set => SetValue(HighlightRowCommandProperty, value);
        }

        protected override void OnAttached()
        {
            // This overwrites whatever was assigned to the property, so a binding that reads it
            // receives a command tied to this grid.
            HighlightRowCommand = new RelayCommand<DataGridRow>(HighlightEntireRow);
        }

        private void HighlightEntireRow(DataGridRow row)
        {
            // Selection goes through the row's data item, not the row container.
            AssociatedObject.SelectedItem = row.DataContext;
            AssociatedObject.ScrollIntoView(row.DataContext);
        }
    }
}
