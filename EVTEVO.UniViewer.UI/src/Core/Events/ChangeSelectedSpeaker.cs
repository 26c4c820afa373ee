/*
 * A message carrying one EvtevoAudioOutputChannels value, set at construction and publicly
 * settable afterwards.
 */
namespace EVTEVO.UniViewer.UI.Core.Events;

public class ChangeSelectedSpeaker
{
    public ChangeSelectedSpeaker(EvtevoAudioOutputChannels selectedSpeaker)
    {
        SelectedSpeaker = selectedSpeaker;
    }

    public EvtevoAudioOutputChannels SelectedSpeaker { get; set; }
}
