using EVTEVO.UniViewer.Core.Entities;
using System;

namespace EVTEVO.UniViewer.UI.Models
{
    public class TranscriptEntryDisplayModel
    {
        /// <summary>
        /// TimeSpan-style escaped pattern, but applied here to a DateTime, where "HH" is the
        /// 24-hour clock.
        /// </summary>
        private const string TimeFormat = @"HH\:mm\:ss";

        public TranscriptEntry DataObject { get; set; }

        public string Start
        {
            // Entry offsets are relative to the session start, so a session starting 09:30:00 and
            // an entry at 00:05:10 shows "09:35:10".
            get { return (SessionStart + DataObject.Start).ToString(TimeFormat); }
        }

        public string End
        {
            get { return (SessionStart + DataObject.End).ToString(TimeFormat); }
        }

        public string Content
        {
            get { return DataObject.Content; }
        }

        public DateTime SessionStart { get; set; }
    }
}
