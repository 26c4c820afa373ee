/*
 * Routes the public start, stop, pause and resume calls through a replaceable state object, which
 * decides whether a command is allowed and performs it through this class. The state object
 * receives this instance as ISessionControlsContext, calls the explicit interface methods that
 * forward to the wrapped start and pause controls, and calls ChangeState to move on. Each
 * ChangeState also reports the new state's LocalState to the playback state machine, and that
 * machine's Error and Disposed notifications force the matching state here. Dispose unsubscribes
 * from the machine.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSessionControls : IEvtevoCanStart, IEvtevoCanPause, IDisposable, ISessionControlsContext
    {
        private bool isDisposed;
        private PlayerSession Session { get; }
        private IEvtevoCanStart CanPlay { get; }
        private IEvtevoCanPause CanPause { get; }
        private UniViewerSessionControlsBase State { get; set; }
        private Action<LocalPlayerState> SetLocalState { get; }
        /// <summary>
        /// Holds one undo action per subscription made in the constructor; Dispose runs them all.
        /// </summary>
        private Action[] UnregisterList { get; }

        public UniViewerSessionControls(IEvtevoCanStart canplay, IEvtevoCanPause canpause, IPlaybackStateMachine statemachine)
        {
            CanPlay = canplay;
            CanPause = canpause;
            // Keeps only the machine's SetState as a delegate, which ChangeState uses to report
            // states.
            SetLocalState = statemachine.SetState;

            UnregisterList = new Action[]
            {
                Register(statemachine)
            };

            // Ready is assigned directly rather than through ChangeState, so the state machine is
            // not told about it here.
            State = UniViewerSessionControlsReady.Instance;
        }

        private Action Register(IPlaybackStateMachine statemachine)
        {
            statemachine.StateChanged += LocalStateChangedEventHandler;

            return () =>
            {
                statemachine.StateChanged -= LocalStateChangedEventHandler;
            };
        }

        public Task StartAsync()
        {
            return State.Start(this);
        }

        public Task StopAsync()
        {
            return State.Stop(this);
        }

        public Task PauseAsync()
        {
            return State.Pause(this);
        }

        public Task ResumeAsync()
        {
            return State.Resume(this);
        }

        /// <summary>
        /// Replaces the current state and passes its LocalState, such as Busy or Playing, to the
        /// state machine.
        /// </summary>
        void ISessionControlsContext.ChangeState(UniViewerSessionControlsBase state)
        {
            State = state;
            SetLocalState(state.LocalState);
        }

        Task ISessionControlsContext.StartAsync()
        {
            return CanPlay.StartAsync();
        }

        Task ISessionControlsContext.StopAsync()
        {
            return CanPlay.StopAsync();
        }

        Task ISessionControlsContext.PauseAsync()
        {
            return CanPause.PauseAsync();
        }

        Task ISessionControlsContext.ResumeAsync()
        {
            return CanPause.ResumeAsync();
        }

        /// <summary>
        /// Only Error and Disposed are acted on; other states are ignored. State is set without
        /// SetLocalState, so the machine is not sent back the state it just reported.
        /// </summary>
        private void LocalStateChangedEventHandler(object obj, StateChangedEventArgs args)
        {
            switch (args.State)
            {
                case LocalPlayerState.Error:
                    State = UniViewerSessionControlsError.Instance;
                    break;
                case LocalPlayerState.Disposed:
                    State = UniViewerSessionControlsDisposed.Instance;
                    break;
            }
        }

        public void Dispose()
        {
            // The flag makes repeated calls do nothing, so each unsubscribe runs once; State is
            // left as it was.
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;

            foreach (var itm in UnregisterList)
            {
                itm();
            }
        }
    }
}
