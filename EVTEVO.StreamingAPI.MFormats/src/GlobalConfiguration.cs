/*
 * Holds graph-wide flags and a shared event hub. The external-run flags are fixed to false except
 * the writer flag, which follows HasCamera. HasVideo is true when a camera or screen recorder is
 * present.
 */
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    class GlobalConfiguration
    {
        public GlobalEvents GlobalEvents { get; } = new GlobalEvents();

        public bool RunCameraExternal => false;
        public bool RunScreenRecorderExternal => false;
        public bool RunAudioExternal => false;
        public bool RunWriterExternal => HasCamera;
        public bool HasVideo => HasCamera || HasScreenRecorder;

        public bool HasCamera { get; set; }
        public bool HasScreenRecorder { get; set; }

        public int TimeGraphLoopFrameCount { get; set; }
    }

    public class WriterFrameCountEvent : EventArgs
    {
        public string Name { get; }
        public int FrameCount { get; }

        public WriterFrameCountEvent(string name, int frameount)
        {
            this.Name = name;
            this.FrameCount = frameount;
        }
    }

    class GlobalEvents
    {
        /// <summary>
        /// Public delegate fields rather than events, so any holder can replace or invoke them;
        /// with no handler attached, the Fire methods do nothing.
        /// </summary>
        public EventHandler<WriterFrameCountEvent> WriterFrameCount;
        public EventHandler GraphLoopTerminated;

        public void FireWriterFrameCount(string name, int framecount) {
            WriterFrameCountEvent e = new WriterFrameCountEvent(name, framecount);
            // The writer name is passed as the sender.
            WriterFrameCount?.Invoke(name, e);
        }

        public void FireGraphLoopTerminated(object obj, DiagnosticFrameCountLogger framecount)
        {
            EventArgs e = new EventArgs();

            GraphLoopTerminated?.Invoke(obj, e);
        } 
    }
}
