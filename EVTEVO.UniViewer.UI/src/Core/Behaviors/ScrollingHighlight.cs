/*
 * Lets XAML select a DataGrid item and scroll it into view through ScrollingHighlightRowCommand,
 * which the behavior creates and stores when attached, replacing any earlier value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EVTEVO.UniViewer.UI.Core.Commands;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class ScrollingHighlight : Behavior<DataGrid>
    {
        public static readonly DependencyProperty ScrollingHighlightRowCommandProperty =
            DependencyProperty.Register(nameof(ScrollingHighlightRowCommand),
                typeof(ICommand),
                typeof(ScrollingHighlight),
                new FrameworkPropertyMetadata(null));

        public ICommand ScrollingHighlightRowCommand
        {
            get => (ICommand)GetValue(ScrollingHighlightRowCommandProperty);
            set => SetValue(ScrollingHighlightRowCommandProperty, value);
        }

        protected override void OnAttached()
        {
            ScrollingHighlightRowCommand = new RelayCommand<object>(HighlightEntireRow);
        }

        /// <summary>
        /// The parameter is the data item itself, not a row, so the item needs no generated row;
        /// ScrollIntoView takes the item directly.
        /// </summary>
        private void HighlightEntireRow(object note)
        {
            AssociatedObject.SelectedItem = note;
            AssociatedObject.ScrollIntoView(note);
        }
    }
}
