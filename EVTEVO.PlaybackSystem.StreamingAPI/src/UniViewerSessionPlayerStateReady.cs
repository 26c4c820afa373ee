/*
 * Ready state of the session player, shared as a single instance. Each operation switches the
 * player to the busy state, runs the matching Ready* method on the player and then switches back
 * to this state. So every call made in Ready is bracketed by Busy. GetMarker does the same around
 * a read of ReadyMarker.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.Playback;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSessionPlayerStateReady : UniViewerSessionPlayerStateBase
    {
        private static UniViewerSessionPlayerStateReady _instance;
        
        /// <summary>
        /// Created on first access and reused afterwards, so it holds no per-player data; the
        /// player is passed into every call.
        /// </summary>
        public static UniViewerSessionPlayerStateReady Instance => 
            _instance ?? (_instance = new UniViewerSessionPlayerStateReady());
        
        /// <summary>
        /// Returns the ReadyMarker value read between the switch to Busy and the switch back to
        /// this state.
        /// </summary>
        public override double GetMarker(UniViewerSessionPlayer player)
        {
            player.ChangeState(UniViewerSessionPlayerStateBusy.Instance);
            var marker = player.ReadyMarker;
            player.ChangeState(this);
            return marker;
        }

        /// <summary>
        /// Runs one Ready call under the busy state. If it throws, the player still returns to the
        /// Ready state, because the switch back to Ready runs in a finally block.
        /// </summary>
        private async Task WhileBusy(UniViewerSessionPlayer player, Func<Task> readyCall)
        {
            // Awaited before readyCall starts, so the player is already in the busy state while
            // the Ready call runs. ConfigureAwait(false) lets the continuations run without the
            // captured context.
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await readyCall().ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        public override Task StartAsync(UniViewerSessionPlayer player)
            => WhileBusy(player, () => player.ReadyStartAsync());

        public override Task StopAsync(UniViewerSessionPlayer player)
            => WhileBusy(player, () => player.ReadyStopAsync());

        public override Task PauseAsync(UniViewerSessionPlayer player)
            => WhileBusy(player, () => player.ReadyPauseAsync());

        public override Task ResumeAsync(UniViewerSessionPlayer player)
            => WhileBusy(player, () => player.ReadyResumeAsync());

        /// <summary>
        /// The position overload maps to ReadyStartAsync(position) rather than to a method of its
        /// own.
        /// </summary>
        public override Task Start(UniViewerSessionPlayer player, double position)
            => WhileBusy(player, () => player.ReadyStartAsync(position));

        public override Task Drag(UniViewerSessionPlayer player, double position)
            => WhileBusy(player, () => player.ReadyDragAsync(position));

        public override Task Skip(UniViewerSessionPlayer player, SkipDirection direction, double skip)
            => WhileBusy(player, () => player.ReadySkipAsync(direction, skip));

        public override Task OnPlayerEnded(UniViewerSessionPlayer player)
            => WhileBusy(player, () => player.ReadyPlayerEnded());
    }
}
