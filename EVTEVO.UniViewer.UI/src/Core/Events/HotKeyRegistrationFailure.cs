/*
 * A message carrying the hot key properties that failed; the sequence is stored as given, so a
 * deferred enumerable stays deferred.
 */
using System.Collections.Generic;
using EVTEVO.UniViewer.UI.Core.HotKeys;

namespace EVTEVO.UniViewer.UI.Core.Events;

public class HotKeyRegistrationFailure
{
    public HotKeyRegistrationFailure(IEnumerable<HotKeyProperties> failedHotKeys)
    {
        FailedHotKeys = failedHotKeys;
    }

    public IEnumerable<HotKeyProperties> FailedHotKeys { get; set; }
}
