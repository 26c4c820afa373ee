using System;
using EVTEVO.Playback;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// One media file of a session and the wall-clock span it covers.
    /// </summary>
    public class UniMedia : IEvtevoMedia
    {
        public UniMedia(string filename, DateTime startTime, DateTime endTime)
        {
            Filename = filename;
            StartTime = startTime;
            EndTime = endTime;
        }

        public string Filename { get; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
    }
}
