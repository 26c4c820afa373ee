/*
 * Implements ICommand by delegating to an action and an optional predicate, casting the command
 * parameter to T; the non-generic RelayCommand serves parameterless actions.
 */
using System;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.Core.Commands
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;

        /// <summary>
        /// Subscriptions go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its
        /// own, for example after input or focus changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Adapts parameterless delegates by ignoring the parameter; a missing predicate becomes
        /// true.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), _ => canExecute?.Invoke() ?? true)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute;
            // Without a predicate the command can always execute.
            _canExecute = canExecute ?? (_ => true);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null) :
            base(_ => execute(), _ => canExecute?.Invoke() ?? true)
        {
        }
    }
}
