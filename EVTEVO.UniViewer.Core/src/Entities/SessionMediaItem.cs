using System;
using System.Globalization;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// One media file of a Notewise 3 session: its path relative to the log, its start and its
    /// duration in seconds.
    /// </summary>
    public class SessionMediaItem
    {
        public string Path { get; set; }
        public DateTime StartTime { get; set; }

        /// <summary>
        /// StartTime with its UTC offset at the end, for example 2020-03-05T14:07:09.000-05:00.
        /// </summary>
        public string StartTimeString => StartTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture);

        public decimal Duration { get; set; }
    }
}
