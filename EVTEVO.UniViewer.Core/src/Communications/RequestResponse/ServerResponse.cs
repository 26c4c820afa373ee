/*
 * Base reply shape: a success flag plus any exception that explains a failure.
 */
using System;

namespace EVTEVO.UniViewer.Core.Communications.RequestResponse
{
    public class ServerResponse
    {
        public bool Success { get; set; }
        public Exception Error { get; set; }
    }
}
