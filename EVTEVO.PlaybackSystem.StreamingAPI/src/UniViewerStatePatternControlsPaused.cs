/*
 * Paused state singleton. Stop leads to Ready, Resume and Start at a position lead to Playing, and
 * Drag returns to Paused. Pause and the plain Start are not overridden and fault through the base
 * class. Each allowed call switches to Busy before awaiting the capability call, so a request made
 * in the meantime reaches Busy and faults.
 */
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControlsPaused : UniViewerStatePatternControlsBase
    {
        private static UniViewerStatePatternControlsPaused _instance;

        public static UniViewerStatePatternControlsPaused Instance =>
            _instance ?? (_instance = new UniViewerStatePatternControlsPaused());

        public override async Task Stop(IStatePatternControlsContext player)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            // ConfigureAwait(true) resumes on the captured context, so the final ChangeState and
            // the state machine update it makes run there.
            await player.StopAsync().ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsReady.Instance);
        }

        public override async Task Resume(IStatePatternControlsContext player)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.ResumeAsync().ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsPlaying.Instance);
        }

        public override async Task Start(IStatePatternControlsContext player, double position)
        {
             player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.StartAsync(position).ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsPlaying.Instance);
        }
        
        public override async Task Drag(IStatePatternControlsContext player, double position)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.DragAsync(position).ConfigureAwait(true);
            // Instance is this class's own singleton, so a drag keeps the player paused.
            player.ChangeState(Instance);
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Paused;
    }
}
