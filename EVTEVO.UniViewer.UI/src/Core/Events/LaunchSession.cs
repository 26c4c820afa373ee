/*
 * A message with a settable search term and session DTO; both start null.
 */
using EVTEVO.UniViewer.Core.Entities;

namespace EVTEVO.UniViewer.UI.Core.Events;

public class LaunchSession
{
    public string SearchTerm { get; set; }

    public SessionSearchDto Session { get; set; }

    public LaunchSession()
    {
    }
}
