/*
 * A recorded session: whether it has video, its media files, its audio channels, and its overall
 * start and end times.
 */
using System;

namespace EVTEVO.Playback
{
    public interface IEvtevoSession
    {
        bool HasVideo { get; }
        IEvtevoMedia[] Media { get; }
        IEvtevoAudioChannel[] AudioChannels { get; }
        
        DateTime StartTime { get; }
        DateTime EndTime { get; }
    }
}
