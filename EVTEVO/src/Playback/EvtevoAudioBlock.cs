/*
 * Settable implementation of IEvtevoAudioBlock: an identified block on one channel, spanning a
 * start and an end position.
 */
using System;

namespace EVTEVO.Playback
{
    public class EvtevoAudioBlock : IEvtevoAudioBlock
    {
        public Guid AudioBlockID { get; set; }
        public int ChannelIndex { get; set; }
        public double StartPosition { get; set; }
        public double EndPosition { get; set; }
    }
}
