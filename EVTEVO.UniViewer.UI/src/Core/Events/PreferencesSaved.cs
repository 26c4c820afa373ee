/*
 * A message with two flags; the parameterless constructor leaves both false, and neither
 * constructor sets IsOnTop.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class PreferencesSaved
{
    public PreferencesSaved()
    {
    }

    public PreferencesSaved(bool isMaximizedOpen)
    {
        IsMaximizeOpenEnabled = isMaximizedOpen;
    }

    public bool IsOnTop { get; set; }

    public bool IsMaximizeOpenEnabled { get; set; }
}
