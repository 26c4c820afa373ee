/*
 * Audio level event data with virtual get-only properties. A base instance reads 0, 0 and null, so
 * derived types override them.
 */
using System;

namespace EVTEVO.Recording
{
    public class EvtevoAudioLevelEventArgs : EventArgs
    {
        public virtual ulong SampleCount { get; }

        public virtual int NumberChannels { get; }

        public virtual float[] Peaks { get; }
    }
}
