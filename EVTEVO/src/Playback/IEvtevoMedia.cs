/*
 * A media file in a session, given by its file name and its start and end times.
 */
using System;
using Microsoft.Extensions.Logging;
using EVTEVO.Controls;

namespace EVTEVO.Playback
{
    public interface IEvtevoMedia
    {
        string Filename { get; }
        
        DateTime StartTime { get; }
        
        DateTime EndTime { get; }
    }
}
