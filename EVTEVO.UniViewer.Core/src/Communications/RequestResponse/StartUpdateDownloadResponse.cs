/*
 * Adds nothing to the base reply, so callers read its success flag and error.
 */
namespace EVTEVO.UniViewer.Core.Communications.RequestResponse
{
    public class StartUpdateDownloadResponse : ServerResponse
    {
    }
}
