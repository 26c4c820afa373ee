/*
 * Signals hot key text that could not be parsed; the caller supplies the message.
 */
using System;

namespace EVTEVO.UniViewer.Core.Exceptions
{
    public class HotKeyParsingException : Exception
    {
        public HotKeyParsingException(string message) : base(message)
        {
        }
    }
}
