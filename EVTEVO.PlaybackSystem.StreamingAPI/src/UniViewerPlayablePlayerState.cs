/*
 * Mirrors the internal playback state machine as the public PlayerState. It subscribes in the
 * constructor, translates each LocalPlayerState into a PlayerState, and raises PlayerStateChanged
 * only when the value actually changes. Dispose unsubscribes once.
 */
using EVTEVO.Playback;
using EVTEVO.UniViewer;
using System;
using SelraVan.Shared;
using Microsoft.Extensions.Logging;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayablePlayerState : IEvtevoPlayerState, IDisposable
    {
        Action UnregisterFromStateMachine { get; }

        /// <summary>
        /// Written only inside SetStateWithLock.
        /// </summary>
        PlayerState _state;
        bool _isDiposed = false;
        object _lockObject = new object();

        public UniViewerPlayablePlayerState( IPlaybackStateMachine statemachine )
        {
            statemachine.StateChanged += StateChangedEvent;

            UnregisterFromStateMachine = () =>
            {
                statemachine.StateChanged -= StateChangedEvent;
            };
        }

        /// <summary>
        /// The compare and assign happen under one lock, so two concurrent equal updates report a
        /// change only once.
        /// </summary>
        bool SetStateWithLock( PlayerState state )
        {
            lock( _lockObject )
            {
                if( _state != state )
                {
                    _state = state;
                    return true;
                }

                return false;
            }
        }

        public PlayerState State 
        {
            get { return _state; }
            private set 
            {
                // The log entry and event are raised outside the lock and only when the value
                // changed.
                if( SetStateWithLock( value ) )
                {
                    Log.LogInformation( $"PlayerState: {value}" );
                    PlayerStateChanged?.Invoke( this, new PlayerStateChangedEventArgs( value ) );
                }
            }
        }

        void StateChangedEvent( object obj, StateChangedEventArgs args )
        {
            switch( args.State )
            {
                case LocalPlayerState.Ready: State = PlayerState.Ready; break;
                case LocalPlayerState.Paused: State = PlayerState.Paused; break;
                case LocalPlayerState.Playing: State = PlayerState.Playing; break;
                case LocalPlayerState.Error: State = PlayerState.Error; break;
                // The local Initializing value maps to the public Initialize value.
                case LocalPlayerState.Initializing: State = PlayerState.Initialize; break;
                // Any unlisted state carrying the Busy flag becomes Busy; unlisted states without
                // it leave State unchanged.
                default: if( args.State.HasFlag( LocalPlayerState.Busy ) ) 
                        State = PlayerState.Busy; break;
            }
        }

        public void Dispose()
        {
            if( _isDiposed )
                return;

            _isDiposed = true;
            
            // Afterwards, state machine changes no longer update State.
            UnregisterFromStateMachine();
        }

        public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged;

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
