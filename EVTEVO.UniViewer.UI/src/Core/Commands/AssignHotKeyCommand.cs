/*
 * A relay command typed to hot key assignment parameters; both delegates pass unchanged to the
 * base.
 */
using System;

namespace EVTEVO.UniViewer.UI.Core.Commands;

public class AssignHotKeyCommand : RelayCommand<AssignHotKeyCommandParameters>
{
    public AssignHotKeyCommand(Action<AssignHotKeyCommandParameters> execute, Predicate<AssignHotKeyCommandParameters> canExecute = null) : base(execute, canExecute)
    {
    }
}
