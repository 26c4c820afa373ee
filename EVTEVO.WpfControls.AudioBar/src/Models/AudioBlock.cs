/*
 * Plain data for one recorded audio block on a channel. It holds positions as doubles and UTC
 * start and end times. Duration is EndPosition minus StartPosition and is negative when the end
 * precedes the start.
 */
using EVTEVO.Playback;
using System;

namespace EVTEVO.WpfControls.AudioBar.Models
{
    public class AudioBlock : IEvtevoAudioBlock
    {
        public Guid AudioBlockID { get; set; }

        public int ChannelIndex { get; set; }

        public double StartPosition { get; set; }

        public double EndPosition { get; set; }

        public double Duration => EndPosition - StartPosition;

        public DateTime StartTimeUtc { get; set; }

        public DateTime EndTimeUtc { get; set; }
    }
}
