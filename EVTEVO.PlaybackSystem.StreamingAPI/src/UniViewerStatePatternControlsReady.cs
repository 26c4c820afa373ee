/*
 * Ready state singleton, and the state UniViewerStatePatternControls starts in. Both Start
 * overloads lead to Playing and Drag stays in Ready, while Stop, Pause and Resume fault through
 * the base class. Each allowed call sets Busy before awaiting the context call and sets the next
 * state after it completes.
 */
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControlsReady : UniViewerStatePatternControlsBase
    {
        private static UniViewerStatePatternControlsReady _instance;

        public static UniViewerStatePatternControlsReady Instance =>
            _instance ?? (_instance = new UniViewerStatePatternControlsReady());

        public override async Task Start(IStatePatternControlsContext player)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.StartAsync().ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsPlaying.Instance);
        }
        
        public override async Task Start(IStatePatternControlsContext player, double position)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.StartAsync(position).ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsPlaying.Instance);
        }

        /// <summary>
        /// A drag while Ready moves the position without starting playback, so the state returns to
        /// Ready.
        /// </summary>
        public override async Task Drag(IStatePatternControlsContext player, double position)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.DragAsync(position).ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsReady.Instance);
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Ready;
    }
}
