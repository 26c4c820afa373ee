/*
 * Lists the three modes an audio block can be displayed in.
 */
namespace EVTEVO.WpfControls.AudioBar;

public enum AudioBlockDisplayMode
{
    Record,
    Playback,
    Overview
}
