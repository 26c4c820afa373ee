/*
 * Pairs one search result's session data with its hit count.
 */
using EVTEVO.UniViewer.Core.Entities;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionSearchResult
    {
        public SessionSearchDto Result { get; set; }

        public int Hits { get; set; }
    }
}
