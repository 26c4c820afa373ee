/*
 * Returns information about a media file as read-only string key-value pairs.
 */
using System.Collections.ObjectModel;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IMediaServices
    {
        ReadOnlyDictionary<string, string> GetMediaInfo(string filename);
    }
}
