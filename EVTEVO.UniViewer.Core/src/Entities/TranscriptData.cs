using System.Collections.Generic;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// The entries of one transcript file, in file order.
    /// </summary>
    public class TranscriptData
    {
        public List<TranscriptEntry> Data { get; set; } = new List<TranscriptEntry>();
    }
}
