/*
 * Holds one audio level reading (sample count, channel count and peak values) and wraps it as
 * EventArgs so level events can pass it to subscribers.
 */
using System;

namespace EVTEVO.Backend.Recording
{
    public class AudioLevels
    {
        public ulong SampleCount { get; set; }
        
        public int NumberChannels { get; set; }
        
        public float[] Peaks { get; set; }
    }

    public class AudioLevelsEventArgs : EventArgs
    {
        public AudioLevels Levels { get; set; }
    }
}
