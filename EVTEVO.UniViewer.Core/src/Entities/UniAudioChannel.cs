using EVTEVO.Playback;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// A session's audio channel: its name, zero-based number, colour ("#rrggbb") and audio blocks.
    /// </summary>
    public class UniAudioChannel : IEvtevoAudioChannel
    {
        public string Name { get; set; }
        public int ChannelNumber { get; set; }
        public int TallyThreshold { get; set; }
        public string Color { get; set; }
        public IEvtevoAudioBlock[] AudioBlocks { get; set; } = new IEvtevoAudioBlock[0];
    }
}
