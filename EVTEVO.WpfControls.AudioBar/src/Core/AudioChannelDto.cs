/*
 * A plain settable implementation of IEvtevoAudioChannel, used to hold rebuilt channel data.
 */
using EVTEVO.Playback;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    internal class AudioChannelDto : IEvtevoAudioChannel
    {
        public int ChannelNumber { get; set; }

        public int TallyThreshold { get; set; }

        public string Color { get; set; }

        public IEvtevoAudioBlock[] AudioBlocks { get; set; }
    }
}
