/*
 * Plain data for a session report: a title, start and end times, and a property map from name to
 * value. It also holds a sequence of timed event rows with speaker and notes, plus the header
 * texts for those two columns.
 */
using System;
using System.Collections.Generic;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionReportModel
    {
        public string SessionTitle { get; set; }
        public DateTime SessionStartTime { get; set; }
        public DateTime SessionEndTime { get; set; }
        public Dictionary<string, string> SessionProperties { get; set; }
        public IEnumerable<SessionEventReportModel> Events { get; set; }
        public string SpeakerColumnHeader { get; set; }
        public string NotesColumnHeader { get; set; }
    }
    /// <summary>
    /// One timestamped report row with speaker and notes text.
    /// </summary>
    public class SessionEventReportModel
    {
        public DateTime TimeStamp { get; set; }
        public string Speaker { get; set; }
        public string Notes { get; set; }
    }
}
