/*
 * Captures key presses on an element as hot key definitions and hands them, with a caller-supplied
 * Context, to an AssignHotKeyCommand. The behavior listens to PreviewKeyDown from attach to
 * detach, skips Tab and lone modifier keys, builds a HotKey from the pressed key and the modifier
 * state at that moment, and runs the command only when CanExecute allows.
 */
using System.Windows;
using System.Windows.Input;
using EVTEVO.UniViewer.UI.Core.Commands;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class AssignHotKey : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty AssignHotKeyCommandProperty =
            DependencyProperty.Register(nameof(AssignHotKeyCommand),
                typeof(AssignHotKeyCommand),
                typeof(AssignHotKey),
                new FrameworkPropertyMetadata(null));

        public AssignHotKeyCommand AssignHotKeyCommand
        {
            get => (AssignHotKeyCommand)GetValue(AssignHotKeyCommandProperty);
            set => SetValue(AssignHotKeyCommandProperty, value);
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register(nameof(Context),
                typeof(object),
                typeof(AssignHotKey),
                new PropertyMetadata());

        public object Context
        {
            get => GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        private void OnAssociatedObjectKeyDown(object sender, KeyEventArgs eventArgs)
        {
            // Tab returns unhandled so focus navigation still works.
            if (eventArgs.Key == Key.Tab)
            {
                return;
            }

            // While Alt is held WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+F yields F with IsAltDown true.
            var keyPressed = eventArgs.Key == Key.System ? eventArgs.SystemKey : eventArgs.Key;
            // A modifier on its own makes no hot key; the event stays unhandled and the
            // combination is captured once the non-modifier key arrives.
            if (keyPressed == Key.LeftCtrl
                || keyPressed == Key.LeftShift
                || keyPressed == Key.LeftAlt
                || keyPressed == Key.LWin
                || keyPressed == Key.RightCtrl
                || keyPressed == Key.RightShift
                || keyPressed == Key.RightAlt
                || keyPressed == Key.RWin)
            {
                return;
            }

            // Ctrl+Shift+F, for example, gives Key F with IsCtrlDown and IsShiftDown true and
            // IsAltDown false.
            var parameters = new AssignHotKeyCommandParameters
            {
                Context = Context,
                HotKey = new HotKey
                {
                    Key = keyPressed,
                    IsCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl),
                    IsAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt),
                    IsShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)
                }
            };
            if (AssignHotKeyCommand?.CanExecute(parameters) ?? false)
            {
                AssignHotKeyCommand.Execute(parameters);
            }
            // Handled is set even when the command refuses or is null, so the key never reaches
            // the element itself, for example as typed text.
            eventArgs.Handled = true;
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
