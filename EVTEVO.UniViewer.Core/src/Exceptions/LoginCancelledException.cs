/*
 * Signals that the login was cancelled, with a fixed message.
 */
using System;

namespace EVTEVO.UniViewer.Core.Exceptions
{
    public class LoginCancelledException : Exception
    {
        public LoginCancelledException() : base("The login was cancelled.")
        {
        }
    }
}
