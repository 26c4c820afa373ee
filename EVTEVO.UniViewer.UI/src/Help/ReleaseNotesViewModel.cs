/*
 * Caliburn.Micro screen whose single action, Close, asks its conductor to close it.
 */
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Help
{
    public class ReleaseNotesViewModel : Screen
    {
        public void Close()
        {
            TryClose();
        }
    }
}
