/*
 * Read-only view of an audio block: its id, channel index, and start and end positions.
 */
using System;

namespace EVTEVO.Playback
{
    public interface IEvtevoAudioBlock
    {
        Guid AudioBlockID { get; }

        int ChannelIndex { get; }

        double StartPosition { get; }

        double EndPosition { get; }
    }
}
