/*
 * A message carrying one mute flag, where true means muted.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class GlobalMuteChanged
{
    public GlobalMuteChanged(bool isMuted)
    {
        IsMuted = isMuted;
    }

    public bool IsMuted { get; set; }
}
