using System.Threading.Tasks;
using EVTEVO.Playback;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Ready state of the session player; every operation wraps the player's matching Ready call
    /// between a switch to the busy state and a switch back to this one.
    /// </summary>
    internal class UniViewerSessionPlayerStateReady : UniViewerSessionPlayerStateBase
    {
        /// <summary>
        /// Lazily created shared instance; the null check is not guarded, so two threads could each
        /// build one, which is harmless because the state holds no fields.
        /// </summary>
        private static UniViewerSessionPlayerStateReady _instance;
        
        public static UniViewerSessionPlayerStateReady Instance => 
            _instance ?? (_instance = new UniViewerSessionPlayerStateReady());
        
        /// <summary>
        /// Reads the marker under the busy state; the ChangeState results are not awaited here,
        /// unlike the async members below.
        /// </summary>
        public override double GetMarker(UniViewerSessionPlayer player)
        {
            player.ChangeState(UniViewerSessionPlayerStateBusy.Instance);
            var marker = player.ReadyMarker;
            player.ChangeState(this);
            return marker;
        }

        /// <summary>
        /// If the Ready call throws, the player still returns to the Ready state, because the switch
        /// back to Ready runs in a finally block.
        /// </summary>
        public override async Task StartAsync(UniViewerSessionPlayer player)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyStartAsync().ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        public override async Task StopAsync(UniViewerSessionPlayer player)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyStopAsync().ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        public override async Task PauseAsync(UniViewerSessionPlayer player)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyPauseAsync().ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        public override async Task ResumeAsync(UniViewerSessionPlayer player)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyResumeAsync().ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        /// <summary>
        /// Starts playback from the given position; the same busy, act, restore order applies.
        /// </summary>
        public override async Task Start(UniViewerSessionPlayer player, double position)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyStartAsync(position).ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        public override async Task Drag(UniViewerSessionPlayer player, double position)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyDragAsync(position).ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        public override async Task Skip(UniViewerSessionPlayer player, SkipDirection direction, double skip)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadySkipAsync(direction, skip).ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }

        /// <summary>
        /// End of media is handled like a command, so the player is briefly busy while it processes
        /// the end.
        /// </summary>
        public override async Task OnPlayerEnded(UniViewerSessionPlayer player)
        {
            await player.ChangeState(UniViewerSessionPlayerStateBusy.Instance).ConfigureAwait(false);
            try { await player.ReadyPlayerEnded().ConfigureAwait(false); }
            finally { await player.ChangeState(this).ConfigureAwait(false); }
        }
    }
}
