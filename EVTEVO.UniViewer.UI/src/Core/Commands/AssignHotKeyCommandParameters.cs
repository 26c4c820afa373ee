/*
 * A plain, settable holder pairing an untyped context object with a hot key.
 */
using EVTEVO.UniViewer.UI.Core.HotKeys;


namespace EVTEVO.UniViewer.UI.Core.Commands;

public class AssignHotKeyCommandParameters
{
    public object Context { get; set; }
    
    public HotKey HotKey { get; set; }

    public AssignHotKeyCommandParameters()
    {

    }
}
