/*
 * Plain holder for an optional duration that may be null; setting it raises no change
 * notification.
 */
using System;

namespace EVTEVO.UniViewer.UI.Models
{
    public class ScrubBarModel
    {
        public ScrubBarModel() { }
        public ScrubBarModel(TimeSpan? duration)
        {
            Duration = duration;
        }

        public TimeSpan? Duration { get; set; }
        
    }
}
