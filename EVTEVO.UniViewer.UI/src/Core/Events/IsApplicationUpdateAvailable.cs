/*
 * A message carrying a single availability flag, set by the constructor.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class IsApplicationUpdateAvailable
{
    public IsApplicationUpdateAvailable(bool isAvailable)
    {
        IsAvailable = isAvailable;
    }

    public bool IsAvailable { get; set; }
}
