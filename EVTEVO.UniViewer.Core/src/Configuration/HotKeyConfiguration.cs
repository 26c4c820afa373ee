/*
 * Groups the playback and channel hotkey sets, each null until assigned.
 */
namespace EVTEVO.UniViewer.Core.Configuration
{
    public class HotKeyConfiguration
    {
        public PlaybackHotKeys PlaybackHotKeys { get; set; }

        public ChannelHotKeys ChannelHotKeys { get; set; }
    }
}
