/*
 * Holds the current list of microphone inputs and their audio levels.
 */
using System.Collections.Generic;

namespace EVTEVO.WpfControls.AudioBar.Models
{
    public class AudioInput
    {
        public IList<MicrophoneInput> Microphones { get; set; }
    }
}
