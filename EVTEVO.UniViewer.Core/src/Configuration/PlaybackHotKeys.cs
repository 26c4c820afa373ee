/*
 * Holds one unparsed hotkey string for each playback action: play or pause, skip either way, and
 * speed up, down or back to normal.
 */
namespace EVTEVO.UniViewer.Core.Configuration
{
    public class PlaybackHotKeys
    {
        public string PlayPause { get; set; }

        public string SkipForward { get; set; }

        public string SkipBackward { get; set; }

        public string PlaybackSpeedUp { get; set; }

        public string PlaybackSpeedDown { get; set; }

        public string PlaybackSpeedNormal { get; set; }
    }
}
