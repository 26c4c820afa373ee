/*
 * Gives a Control logical focus within its focus scope when it loads and whenever ShouldHaveFocus
 * changes, unless ShouldHaveFocus is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class SetFocus : Behavior<Control>
    {
        /// <summary>
        /// The callback fires only when the value actually differs, so setting true twice focuses
        /// once.
        /// </summary>
        public static readonly DependencyProperty ShouldHaveFocusProperty =
            DependencyProperty.Register(nameof(ShouldHaveFocus),
            typeof(bool?), typeof(SetFocus),
            new PropertyMetadata(null, OnShouldHaveFocusChanged));

        public bool? ShouldHaveFocus
        {
            get => (bool?)GetValue(ShouldHaveFocusProperty);
            set => SetValue(ShouldHaveFocusProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
        }

        private void OnAssociatedObjectLoaded(object sender, EventArgs e)
        {
            UpdateFocus();
        }

        private static void OnShouldHaveFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SetFocus)?.UpdateFocus();
        }

        private void UpdateFocus()
        {
            // The property can change before attaching or after detaching; then there is no
            // element to focus.
            if (AssociatedObject == null)
                return;

            // Null counts as true, so a behavior with the property unset still focuses on load;
            // false skips focusing but doesn't take focus away.
            if (ShouldHaveFocus != false)
            {
                FocusManager.SetFocusedElement(
                    FocusManager.GetFocusScope(AssociatedObject),
                    AssociatedObject);
            }
        }
    }
}
