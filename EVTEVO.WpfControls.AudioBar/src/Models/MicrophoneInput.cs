/*
 * One microphone, identified by number, with its current audio level as a float.
 */
namespace EVTEVO.WpfControls.AudioBar.Models
{
    public class MicrophoneInput
    {
        public int MicNumber { get; set; }

        public float AudioLevel { get; set; }
    }
}
