/*
 * A message carrying one play option; PlayPause is the enum's zero value, so a default option
 * reads as PlayPause.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class PlayRecording
{
    public enum PlayOptions
    {
        PlayPause,
        Rewind,
        FastForward
    }

    public PlayRecording(PlayOptions selectedPlayOption)
    {
        SelectedPlayOption = selectedPlayOption;
    }

    public PlayOptions SelectedPlayOption { get; set; }
}
