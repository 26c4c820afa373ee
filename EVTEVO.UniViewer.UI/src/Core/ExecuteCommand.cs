/*
 * Dispatches a command to the UI thread and runs it only when the command is non-null and
 * CanExecute returns true for the parameter. Any exception that reaches this method is swallowed.
 */
using System.Windows.Input;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Core
{
    public class ExecuteCommand
    {
        public static void SafeExecuteCommand(ICommand command, object parameter)
        {
            try
            {
                Execute.OnUIThread(() =>
                {
                    if (command?.CanExecute(parameter) ?? false)
                    {
                        command.Execute(parameter);
                    }
                });
            }
            catch
            {
            }
        }
    }
}
