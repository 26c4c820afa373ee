/*
 * Carries no data; the message's type alone conveys the notification.
 */
namespace EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

public class UpdateFileMenuHotkeys
{
    public UpdateFileMenuHotkeys()
    {
    }
}
