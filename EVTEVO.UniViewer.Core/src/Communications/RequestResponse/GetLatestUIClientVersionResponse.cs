/*
 * Extends the shared success-and-error reply with a version string, kept unparsed.
 */
using System;

namespace EVTEVO.UniViewer.Core.Communications.RequestResponse
{
    public class GetLatestUIClientVersionResponse : ServerResponse
    {
        public string Version { get; set; }
    }
}
