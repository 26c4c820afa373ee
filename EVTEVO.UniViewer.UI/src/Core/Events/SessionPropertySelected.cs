/*
 * Carries no data; the message's type alone conveys the notification.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class SessionPropertySelected
{
    public SessionPropertySelected()
    {
    }
}
