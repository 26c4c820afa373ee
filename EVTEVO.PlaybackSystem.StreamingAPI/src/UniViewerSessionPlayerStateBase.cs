/*
 * Defines the default session-player state. Every control call does nothing and completes at once,
 * Marker returns the player's LastMarker, and end of media yields null so the player keeps its
 * earlier end-of-media task. The Busy state inherits all of this unchanged, so while it is set the
 * session player's public controls have no effect.
 */
using System.Threading.Tasks;

using EVTEVO.Playback;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSessionPlayerStateBase
    {
        public virtual double GetMarker(UniViewerSessionPlayer player)
        {
            return player.LastMarker;
        }

        public virtual Task StartAsync(UniViewerSessionPlayer player)
        {
            return Task.CompletedTask;
        }

        public virtual Task StopAsync(UniViewerSessionPlayer player)
        {
            return Task.CompletedTask;
        }

        public virtual Task PauseAsync(UniViewerSessionPlayer player)
        {
            return Task.CompletedTask;
        }

        public virtual Task ResumeAsync(UniViewerSessionPlayer player)
        {
            return Task.CompletedTask;
        }

        public virtual Task Start(UniViewerSessionPlayer player, double position)
        {
            return Task.CompletedTask;
        }


        public virtual Task Drag(UniViewerSessionPlayer player, double position)
        {
            return Task.CompletedTask;
        }

        public virtual Task Skip(UniViewerSessionPlayer player, SkipDirection direction, double skip)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null rather than a completed task, and the player's end-of-media handler treats
        /// null as keeping its previous task.
        /// </summary>
        public virtual Task OnPlayerEnded(UniViewerSessionPlayer player)
        {
            return null;
        }
    }

    internal class UniViewerSessionPlayerStateBusy : UniViewerSessionPlayerStateBase
    {
        private static UniViewerSessionPlayerStateBusy _instance;
        /// <summary>
        /// One shared instance, created on first read.
        /// </summary>
        public static UniViewerSessionPlayerStateBusy Instance => _instance ?? (_instance = new UniViewerSessionPlayerStateBusy());
    }
}
