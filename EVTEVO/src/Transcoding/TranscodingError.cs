/*
 * Transcoding error event data; the protected setters let only derived types fill in the message
 * and the exception.
 */
using System;

namespace EVTEVO.Transcoding
{
    public class TranscodingError : EventArgs
    {
        public virtual string ErrorMessage { get; protected set; }

        public virtual Exception CapturedException { get; protected set; }
    }
}
