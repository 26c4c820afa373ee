using System;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// One line of a transcript, timed from the start of the recording.
    /// </summary>
    public class TranscriptEntry
    {
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
        public string Content { get; set; }
    }
}
