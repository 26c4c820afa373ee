/*
 * Routes start, stop, pause, resume, start-at-position and drag requests through a swappable state
 * object. Each public method hands the call to the current State. That state calls back through
 * the explicit IStatePatternControlsContext members to reach the three injected capabilities, then
 * sets the next state with ChangeState. ChangeState also reports the new state's LocalState to the
 * playback state machine. StateChanged events from that machine for Ready, Error and Disposed
 * replace State directly, and Dispose removes the subscriptions made in the constructor.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControls : 
        IEvtevoCanStart, 
        IEvtevoCanPause, 
        IEvtevoPositionable, 
        IDisposable, 
        IStatePatternControlsContext
    {
        private IEvtevoCanStart CanPlay { get; }
        private IEvtevoCanPause CanPause { get; }
        private IEvtevoPositionable CanPosition { get; }
        private UniViewerStatePatternControlsBase State { get; set; }
        private Action<LocalPlayerState> SetLocalState { get; }
        /// <summary>
        /// Each entry undoes one event subscription made in the constructor; Dispose runs them in
        /// the order they were added.
        /// </summary>
        private Action[] UnregisterList { get; }
        private bool isDisposed;
        
        public UniViewerStatePatternControls(
            IEvtevoCanStart canplay, 
            IEvtevoCanPause canpause,
            IEvtevoPositionable canposition,
            IPlaybackStateMachine statemachine,
            IEndOfMediaEvent endofmedia)
        {
            CanPlay = canplay;
            CanPause = canpause;
            CanPosition = canposition;
            // Keeps the state machine's SetState as a delegate, so ChangeState can report states
            // without holding the machine itself.
            SetLocalState = statemachine.SetState;
            UnregisterList = new Action[] { 
                Register(endofmedia), 
                Register(statemachine) 
            };
            // Set directly rather than through ChangeState, so the state machine is not told and
            // keeps whatever state it already had.
            State = UniViewerStatePatternControlsReady.Instance;
        }

        private Action Register(IEndOfMediaEvent endofmedia)
        {
            endofmedia.EndOfMedia += EndOfMediaEventHandler;
            return () => { endofmedia.EndOfMedia -= EndOfMediaEventHandler;};
        }

        private Action Register(IPlaybackStateMachine statemachine)
        {
            statemachine.StateChanged += LocalStateChangedEventHandler;
            return () => { statemachine.StateChanged -= LocalStateChangedEventHandler; };
        }

        /// <summary>
        /// Swaps State without calling SetLocalState, unlike ChangeState, so the state machine is
        /// not updated.
        /// </summary>
        public void InjectState(UniViewerStatePatternControlsBase state) => State = state;

        public Task StartAsync() => State.Start(this);
        public Task StopAsync() => State.Stop(this);
        public Task PauseAsync() => State.Pause(this);
        public Task ResumeAsync() => State.Resume(this);
        public Task StartAsync(double position) => State.Start(this, position);
        public Task DragAsync(double position) => State.Drag(this, position);
        
        void IStatePatternControlsContext.ChangeState(UniViewerStatePatternControlsBase state)
        {
            State = state;
            SetLocalState(state.LocalState);
        }

        Task IStatePatternControlsContext.StartAsync() => CanPlay.StartAsync();
        Task IStatePatternControlsContext.StopAsync() => CanPlay.StopAsync();
        Task IStatePatternControlsContext.PauseAsync() => CanPause.PauseAsync();
        Task IStatePatternControlsContext.ResumeAsync() => CanPause.ResumeAsync();
        Task IStatePatternControlsContext.StartAsync(double position) => CanPosition.StartAsync(position);
        Task IStatePatternControlsContext.DragAsync(double position) => CanPosition.DragAsync(position);

        private void LocalStateChangedEventHandler(object obj, StateChangedEventArgs args)
        {
            // Only Ready, Error and Disposed are mapped; any other state, such as Busy or Playing,
            // leaves State as it is.
            switch (args.State)
            {
                case LocalPlayerState.Ready:
                    State = UniViewerStatePatternControlsReady.Instance;
                    break;
                case LocalPlayerState.Error:
                    State = UniViewerStatePatternControlsError.Instance;
                    break;
                case LocalPlayerState.Disposed:
                    State = UniViewerStatePatternControlsDisposed.Instance;
                    break;
            }
        }

        private void EndOfMediaEventHandler(object obj, EventArgs args) { }
        public void Dispose()
        {
            // The flag turns a second Dispose into a no-op, so no handler is removed twice.
            if (isDisposed) return;
            isDisposed = true;
            foreach (var action in UnregisterList)
                action();
        }
    }
}
