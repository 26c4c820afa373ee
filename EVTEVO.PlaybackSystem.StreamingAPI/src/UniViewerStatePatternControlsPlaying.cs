/*
 * Playing state singleton. Stop leads to Ready and Pause to Paused, while Start at a position and
 * Drag both return to Playing. Resume and the plain Start fault through the base class. Every
 * allowed call sets Busy first, awaits the matching context call and then sets the next state, so
 * requests made in between reach Busy and fault.
 */
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControlsPlaying : UniViewerStatePatternControlsBase
    {
        private static UniViewerStatePatternControlsPlaying _instance;
        public static UniViewerStatePatternControlsPlaying Instance =>
            _instance ?? (_instance = new UniViewerStatePatternControlsPlaying());

        public override async Task Stop(IStatePatternControlsContext player)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.StopAsync().ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsReady.Instance);
        }

        public override async Task Pause(IStatePatternControlsContext player)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            // The Paused state is set only after PauseAsync has completed.
            await player.PauseAsync().ConfigureAwait(true);
            player.ChangeState(UniViewerStatePatternControlsPaused.Instance);
        }

        public override async Task Start(IStatePatternControlsContext player, double position)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.StartAsync(position).ConfigureAwait(true);
            // Seeking while playing keeps playback running, because Instance here is the Playing
            // singleton.
            player.ChangeState(Instance);
        }

        public override async Task Drag(IStatePatternControlsContext player, double position)
        {
            player.ChangeState(UniViewerStatePatternControlsBusy.Instance);
            await player.DragAsync(position).ConfigureAwait(true);
            player.ChangeState(Instance);
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Playing;
    }
}
