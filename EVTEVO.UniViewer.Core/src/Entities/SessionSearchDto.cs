using System;
using System.Linq;
using EVTEVO.UniViewer.Core.Entities.JVL;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// A session found by the multi-session search: its log, the text of its transcript and the
    /// path of its .jvl file. StartTime is the earliest session start, Location the first session's.
    /// </summary>
    public class SessionSearchDto
    {
        public SessionSearchDto(JvlPublishSession session, string transcriptText, string filePath)
        {
            Session = session;
            TranscriptText = transcriptText;
            FilePath = filePath;
        }

        public JvlPublishSession Session { get; }
        public string TranscriptText { get; }
        public string FilePath { get; }
        public DateTime StartTime => Session.Sessions.Select(s => s.StartDate).DefaultIfEmpty().Min();
        public string Location => Session.Sessions.FirstOrDefault()?.Location;
    }
}
