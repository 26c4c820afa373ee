/*
 * Carries a frames-per-second value attached to an MFFrame under the key Id: Set stores this
 * instance on the frame, and ExractInfo reads it back and returns a copy.
 */
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    class EvtevoAudioFrameInfo
    {
        public const string Id = "EvtevoAudioFrameInfo";

        public static EvtevoAudioFrameInfo ExractInfo(MFFrame frame)
        {
            object x;
            var f = frame as IMFFrame;
            f.MFObjGet(Id, out x, 0);
            // The clone keeps the object held by the frame separate from the one the caller
            // receives.
            return ((EvtevoAudioFrameInfo)x).Clone();
        }

        public EvtevoAudioFrameInfo(double fps)
        {
            this.FramePerSecond = fps;
        }
        private EvtevoAudioFrameInfo(EvtevoAudioFrameInfo other)
        {
            this.FramePerSecond = other.FramePerSecond;
        }

        public void Set(MFFrame frame)
        {
            var f = frame as IMFFrame;
            f.MFObjSet(Id, this);
        }

        public EvtevoAudioFrameInfo Clone()
        {
            return new EvtevoAudioFrameInfo(this);
        }

        public double FramePerSecond { get; private set; }
    }
}
