/*
 * Extends the shared success-and-error reply with a nullable yes-or-no answer.
 */
namespace EVTEVO.UniViewer.Core.Communications.RequestResponse
{
    public class CanConnectToCloudResponse : ServerResponse
    {
        public bool? CanConnect { get; set; }
    }
}
