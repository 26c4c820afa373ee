/*
 * Declares a settable frame position, a setter for the duration in seconds, and a skip event that
 * carries a double.
 */
using System;

namespace EVTEVO.WpfControls.AudioBar.Core;

public interface IAudioBarControl
{
    int FramePosition { get; set; }
    void SetDurationSeconds(double value);
    event Action<double> PlaybackSkipTriggered;
}
