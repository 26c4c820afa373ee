// Stand-in for the MFormats SDK's preview (MFPreviewClass): it shows nothing and plays no sound, but
// paces the graph as a renderer does, blocking on each frame for the frame's duration.
using System;
using System.Diagnostics;
using System.Threading;

namespace MFORMATSLib
{
    public class MFPreviewClass : MFPropsBase, IMFReceiver
    {
        private static readonly string[] AudioRenderers = { "Stand-in Audio Output" };

        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private TimeSpan _due;

        /// <summary>Never raised: the stand-in renders no video.</summary>
        public event IMEventsEvent_OnEventSafeEventHandler OnEventSafe;

        public void ReceiverFramePut(MFFrame pFrame, long maxWait, string bsHints)
        {
            var duration = TimeSpan.FromSeconds(pFrame?.Duration ?? 0);
            TimeSpan wait;
            lock (_clock)
            {
                var now = _clock.Elapsed;
                if (_due < now - TimeSpan.FromMilliseconds(500)) _due = now;
                _due += duration;
                wait = _due - now;
            }
            if (maxWait != 0 && wait > TimeSpan.Zero) Thread.Sleep(wait);
        }

        public void PreviewEnable(string bsChannelID, int bAudio, int bVideo)
        {
            Props.Set("stand_in::audio_enabled", bAudio != 0 ? "true" : "false");
            Props.Set("stand_in::video_enabled", bVideo != 0 ? "true" : "false");
        }

        public void PreviewAudioVolumeSet(string bsChannelID, int nChannel, double dblVolumeDb)
            => Props.Set("stand_in::volume_db", dblVolumeDb.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void PreviewWindowSet(string bsChannelID, long hWnd)
            => Props.Set("stand_in::window", hWnd.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void PropsOptionGetCount(string bsPropName, out int pnCount)
            => pnCount = bsPropName == "audio_renderer" ? AudioRenderers.Length : 0;

        public void PropsOptionGetByIndex(string bsPropName, int nIndex, out string pbsOption, out string pbsHelp)
        {
            if (bsPropName != "audio_renderer" || nIndex < 0 || nIndex >= AudioRenderers.Length)
                throw new ArgumentOutOfRangeException(nameof(nIndex));
            pbsOption = AudioRenderers[nIndex];
            pbsHelp = AudioRenderers[nIndex];
        }

        public void MFClose()
        {
        }
    }
}
