/*
 * Defines button flags that combine with bitwise OR, each a distinct bit so OkCancel equals Ok |
 * Cancel, plus four response values.
 */
using System;

namespace EVTEVO.UniViewer.UI.Controls
{
    [Flags]
    public enum MessageBoxOptions
    {
        Ok = 0x02,
        Cancel = 0x04,
        Yes = 0x08,
        No = 0x10,
        Delete = 0x20,
        OkCancel = Ok | Cancel,
        YesNo = Yes | No,
        YesNoCancel = Yes | No | Cancel
    }

    public enum MessageBoxResponse
    {
        Ok,
        Cancel,
        Yes,
        No
    }
}
