/*
 * A playback audio channel with its number, tally threshold, color string and audio blocks.
 */
namespace EVTEVO.Playback
{
    public interface IEvtevoAudioChannel
    {
        int ChannelNumber { get; }
        int TallyThreshold { get; }
        string Color { get; }
        IEvtevoAudioBlock[] AudioBlocks { get; }
    }
}
