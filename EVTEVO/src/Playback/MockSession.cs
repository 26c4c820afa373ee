/*
 * Every property is get-only and never assigned, so HasVideo is false, the arrays are null and
 * both times are DateTime.MinValue.
 */
using EVTEVO.Playback;
using System;

namespace EVTEVO.Playback
{
    public class MockSession : IEvtevoSession
    {
        public bool HasVideo { get; }

        public IEvtevoMedia[] Media { get; }

        public IEvtevoAudioChannel[] AudioChannels { get; }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }
}
