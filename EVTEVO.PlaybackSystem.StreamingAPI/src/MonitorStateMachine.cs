/*
 * Tracks a monitor's state, logs every transition and calls the error callback whenever the state
 * becomes Error. The constructor also logs the initial state, so an instance created in Error
 * calls the callback at once.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using System;

    using Microsoft.Extensions.Logging;

    using SelraVan.Shared;

    internal class MonitorStateMachine
    {
        public override string ToString()
        {
            return $"MonitorState: {_state}";
        }

        public MonitorStateMachine(Action fnOnError, MonitorState initState = MonitorState.Initializing)
        {
            // A null callback is rejected here rather than failing later when Error is entered.
            _fnOnError = fnOnError ?? throw new ArgumentNullException("fnOnError");
            _state = initState;
            OnStateChange();
        }

        /// <summary>
        /// Assigning the current state does nothing, so neither the log line nor the error callback
        /// repeats.
        /// </summary>
        public void SetState(MonitorState state)
        {
            if (_state != state)
            {
                _previousState = _state;
                _state = state;
                OnStateChange();
            }
        }

        public MonitorState State
        {
            get { return _state; }
            set { SetState(value); }
        }

        private void OnStateChange()
        {
            Log.LogInformation(this.ToString());

            if (State == MonitorState.Error)
            {
                OnStateError();
            }
        }

        private void OnStateError()
        {
            _fnOnError();
        }

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private readonly Action _fnOnError;
        private MonitorState _state;
        private MonitorState _previousState;
    }
}
