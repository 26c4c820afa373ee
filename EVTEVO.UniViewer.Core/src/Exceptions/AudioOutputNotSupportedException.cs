/*
 * Signals that the player does not support choosing an audio output; the message is fixed.
 */
using System;

namespace EVTEVO.UniViewer.Core.Exceptions
{
    public class AudioOutputNotSupportedException : Exception
    {
        public AudioOutputNotSupportedException() : base("The player does not support choosing an audio output.")
        {
        }
    }
}
