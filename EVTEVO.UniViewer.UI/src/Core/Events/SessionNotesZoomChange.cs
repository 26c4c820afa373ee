/*
 * A message carrying a font size as an unvalidated double.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class SessionNotesZoomChange
{
    public SessionNotesZoomChange(double fontSize)
    {
        FontSize = fontSize;
    }

    public double FontSize { get; set; }
}
