/*
 * Playback subsystem that creates players for a session and monitors for a single file at a
 * reference time, each with an optional render target. It also exposes its configuration and
 * accepts a logger factory.
 */
using System;
using Microsoft.Extensions.Logging;
using EVTEVO.Controls;

namespace EVTEVO.Playback
{
    public interface IEvtevoPlaybackSystem : IDisposable
    {
        IEvtevoPlaybackConfiguration Configuration { get; }

        IEvtevoCanPlay CreatePlayer(IEvtevoSession session);

        IEvtevoCanPlay CreatePlayer(IEvtevoSession session, IEvtevoCanRender render);

        IEvtevoCanMonitor CreateMonitor(string filename, long reftime);
        
        IEvtevoCanMonitor CreateMonitor(string filename, long reftime, IEvtevoCanRender render);

        void SetLoggerFactory(ILoggerFactory loggerFactory);
    }
}
