/*
 * Signals a session that could not be parsed, with a fixed message.
 */
using System;

namespace EVTEVO.UniViewer.Core.Exceptions
{
    public class SessionParsingException : Exception
    {
        public SessionParsingException() : base("The session could not be parsed.")
        {
        }
    }
}
