namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// A span of speech on one channel; the positions are in frames, 30 per second.
    /// AudioBlockId is a Guid in text form.
    /// </summary>
    public class SessionAudioChannelAudioBlock
    {
        public string AudioBlockId { get; set; }
        public uint StartPosition { get; set; }
        public uint EndPosition { get; set; }
    }
}
