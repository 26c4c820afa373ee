/*
 * Wraps an asynchronous delegate as a WPF command. Execute starts ExecuteAsync without giving the
 * caller a task. ExecuteAsync wraps the returned task in a NotifyTaskCompletion and exposes it
 * through the change-notifying Execution property. CanExecute casts the parameter to T and defers
 * to the predicate, which is always true when none is given. Requery events are routed through the
 * WPF CommandManager.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Core.Commands;

public class AsyncRelayCommand<T> : PropertyChangedBase, IAsyncCommand
{
    private readonly Func<T, Task> _execute;
    private readonly Predicate<T> _canExecute;

    private NotifyTaskCompletion _execution;

    public NotifyTaskCompletion Execution
    {
        get => _execution;
        private set
        {
            if (Equals(value, _execution)) return;
            _execution = value;
            NotifyOfPropertyChange(nameof(Execution));
        }
    }

    public AsyncRelayCommand(Func<T, Task> execute, Predicate<T> canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute ?? (_ => true);
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        // The cast throws if the parameter is not a T, and a null parameter fails when T is a
        // non-nullable value type.
        return _canExecute((T)parameter);
    }

    public async void Execute(object parameter)
    {
        await ExecuteAsync(parameter);
    }

    public Task ExecuteAsync(object parameter)
    {
        // The delegate runs synchronously up to its first await before being wrapped, and each
        // call replaces the previous Execution.
        Execution = new NotifyTaskCompletion(_execute((T)parameter));
        return Execution.TaskCompletion;
    }

    protected void RaiseCanExecuteChanged()
    {
        CommandManager.InvalidateRequerySuggested();
    }
}

public class AsyncRelayCommand : AsyncRelayCommand<object>
{
    /// <summary>
    /// The command parameter is ignored, and a null canExecute makes the command always executable.
    /// </summary>
    public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null) :
        base(_ => execute(), _ => canExecute?.Invoke() ?? true)
    {
    }
}
