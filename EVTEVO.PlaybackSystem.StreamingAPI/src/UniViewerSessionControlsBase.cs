/*
 * Defines the states that UniViewerSessionControls moves between, each a lazily created single
 * instance shared by every controls object. The base class rejects start, stop, pause and resume
 * by returning a Task faulted with InvalidOperationException, and each state overrides only the
 * commands it allows: Ready allows Start, Playing allows Stop and Pause, Paused allows Stop and
 * Resume, while Busy, Error and Disposed allow none. An allowed command switches the context to
 * Busy, awaits the real operation, then switches to the target state.
 */
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal abstract class UniViewerSessionControlsBase
    {
        /// <summary>
        /// Value passed to the state machine whenever a context enters this state.
        /// </summary>
        public abstract LocalPlayerState LocalState { get; }

        /// <summary>
        /// Returns a faulted Task rather than throwing, so a rejected command fails when awaited;
        /// for example Pause while Ready faults with the message "Player cannot Pause".
        /// </summary>
        private Task ThrowInvalidState(string text)
        {
            return Task.FromException(new System.InvalidOperationException("Player cannot " + text));
        }

        public virtual Task Start(ISessionControlsContext player)
        {
            return ThrowInvalidState(nameof(Start));
        }

        public virtual Task Stop(ISessionControlsContext player)
        {
            return ThrowInvalidState(nameof(Stop));
        }

        public virtual Task Pause(ISessionControlsContext player)
        {
            return ThrowInvalidState(nameof(Pause));
        }

        public virtual Task Resume(ISessionControlsContext player)
        {
            return ThrowInvalidState(nameof(Resume));
        }
    }

    internal class UniViewerSessionControlsDisposed : UniViewerSessionControlsBase
    {
        /// <summary>
        /// These state objects hold no per-session data, so one instance serves every controls
        /// object.
        /// </summary>
        private static UniViewerSessionControlsDisposed _instance;

        public static UniViewerSessionControlsDisposed Instance
        {
            get
            {
                return _instance ?? (_instance = new UniViewerSessionControlsDisposed());
            }
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Disposed;
    }

    internal class UniViewerSessionControlsError : UniViewerSessionControlsBase
    {
        private static UniViewerSessionControlsError _instance;

        public static UniViewerSessionControlsError Instance
        {
            get
            {
                return _instance ?? (_instance = new UniViewerSessionControlsError());
            }
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Error;
    }

    /// <summary>
    /// Active while an allowed command is awaiting; since Busy overrides nothing, a second command
    /// issued before the first completes is rejected.
    /// </summary>
    internal class UniViewerSessionControlsBusy : UniViewerSessionControlsBase
    {
        private static UniViewerSessionControlsBusy _instance;

        public static UniViewerSessionControlsBusy Instance
        {
            get
            {
                return _instance ?? (_instance = new UniViewerSessionControlsBusy());
            }
        }
        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Busy;
    }

    internal class UniViewerSessionControlsReady : UniViewerSessionControlsBase
    {
        private static UniViewerSessionControlsReady _instance;

        public static UniViewerSessionControlsReady Instance
        {
            get
            {
                return _instance ?? (_instance = new UniViewerSessionControlsReady());
            }
        }

        /// <summary>
        /// Trace from Ready: the context reports Busy, awaits the wrapped StartAsync, then reports
        /// Playing. If the awaited call faults, the exception propagates out of this Task and the
        /// second ChangeState is never reached, so the context stays Busy.
        /// </summary>
        public override async Task Start(ISessionControlsContext player)
        {
            player.ChangeState(UniViewerSessionControlsBusy.Instance);

            // ConfigureAwait(true) resumes on the captured synchronization context if there is
            // one, so the following ChangeState runs there.
            await player.StartAsync().ConfigureAwait(true);

            player.ChangeState(UniViewerSessionControlsPlaying.Instance);
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Ready;
    }

    internal class UniViewerSessionControlsPlaying : UniViewerSessionControlsBase
    {
        private static UniViewerSessionControlsPlaying _instance;

        public static UniViewerSessionControlsPlaying Instance
        {
            get
            {
                return _instance ?? (_instance = new UniViewerSessionControlsPlaying());
            }
        }

        /// <summary>
        /// Stop returns the session to Ready, which is the only state that accepts Start again.
        /// </summary>
        public override async Task Stop(ISessionControlsContext player)
        {
            player.ChangeState(UniViewerSessionControlsBusy.Instance);

            await player.StopAsync().ConfigureAwait(true);

            player.ChangeState(UniViewerSessionControlsReady.Instance);
        }

        /// <summary>
        /// Pause goes through Busy to Paused, where only Stop or Resume are accepted.
        /// </summary>
        public override async Task Pause(ISessionControlsContext player)
        {
            player.ChangeState(UniViewerSessionControlsBusy.Instance);

            await player.PauseAsync().ConfigureAwait(true);

            player.ChangeState(UniViewerSessionControlsPaused.Instance);
        }

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Playing;
    }

    internal class UniViewerSessionControlsPaused : UniViewerSessionControlsBase
    {
        private static UniViewerSessionControlsPaused _instance;

        public static UniViewerSessionControlsPaused Instance
        {
            get
            {
                return _instance ?? (_instance = new UniViewerSessionControlsPaused());
            }
        }

        public override async Task Stop(ISessionControlsContext player)
        {
            player.ChangeState(UniViewerSessionControlsBusy.Instance);

            await player.StopAsync().ConfigureAwait(true);

            player.ChangeState(UniViewerSessionControlsReady.Instance);
        }

        /// <summary>
        /// Resume reverses Pause: Busy while the wrapped ResumeAsync runs, then Playing.
        /// </summary>
        public override async Task Resume(ISessionControlsContext player)
        {
            player.ChangeState(UniViewerSessionControlsBusy.Instance);

            await player.ResumeAsync().ConfigureAwait(true);

            player.ChangeState(UniViewerSessionControlsPlaying.Instance);
        }
        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Paused;
    }
}
