/*
 * Holds one hotkey string per channel action: master volume up and down, mute all, and a mute and
 * an isolate entry for each of eight channels. The strings are stored as given, nothing here
 * parses or checks them, and any entry left unset stays null.
 */
namespace EVTEVO.UniViewer.Core.Configuration
{
    public class ChannelHotKeys
    {
        public string MasterVolumeUp { get; set; }

        public string MasterVolumeDown { get; set; }

        public string MuteAllChannels { get; set; }

        public string MuteChannelOne { get; set; }

        public string MuteChannelTwo { get; set; }

        public string MuteChannelThree { get; set; }

        public string MuteChannelFour { get; set; }

        public string MuteChannelFive { get; set; }

        public string MuteChannelSix { get; set; }

        public string MuteChannelSeven { get; set; }

        public string MuteChannelEight { get; set; }

        /// <summary>
        /// The isolate entries mirror the mute entries one to one, for channels one through eight.
        /// </summary>
        public string IsolateChannelOne { get; set; }

        public string IsolateChannelTwo { get; set; }

        public string IsolateChannelThree { get; set; }

        public string IsolateChannelFour { get; set; }

        public string IsolateChannelFive { get; set; }

        public string IsolateChannelSix { get; set; }

        public string IsolateChannelSeven { get; set; }

        public string IsolateChannelEight { get; set; }
    }
}
