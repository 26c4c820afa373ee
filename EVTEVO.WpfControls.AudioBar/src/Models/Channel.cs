/*
 * Model of one channel: its index, tally threshold, completed audio blocks, pending block and a
 * flushing flag.
 */
using System.Collections.Generic;

namespace EVTEVO.WpfControls.AudioBar.Models
{
    public class Channel
    {
        public int ChannelIndex { get; set; }

        public double TallyThreshold { get; set; }

        public IList<AudioBlock> AudioBlocks { get; set; }

        public AudioBlock PendingAudioBlock { get; set; }

        public bool IsFlushing { get; set; }
    }
}
