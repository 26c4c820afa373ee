/******************************************************************************
*
*   UniViewerPlayablePlayerEvents.cs
*
******************************************************************************/

using EVTEVO.UniViewer;
using System;
using EVTEVO.StreamingAPI.Graph;
using SelraVan.Shared;
using Microsoft.Extensions.Logging;
using EVTEVO.Recording;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Subscribes to the facade's end-of-media and audio-level events and the state machine's state
    /// changes, and republishes them through the player interfaces until disposed.
    /// </summary>
    class UniViewerPlayablePlayerEvents : IEvtevoPlayerEvents, IEvtevoAudioLevels, IDisposable
    {
        /// <summary>
        /// Runs the three unsubscribe actions created at construction.
        /// </summary>
        Action UnregisterEvents { get; }
        IPlaybackStateMachine StateMachine { get; }
        IGraphControls Controls { get; }

        bool _isDiposed = false;

        // events we bubble up from the player
        public event EventHandler Ended;
        /// <summary>
        /// Raised only when the state machine enters the Error state.
        /// </summary>
        public event EventHandler<PlayerErrorEventArgs> Error;
        public event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels;

        public UniViewerPlayablePlayerEvents(
            PlaybackGraphFacade facade,
            IPlaybackStateMachine statemachine )
        {
            Controls = facade.Controls;
            StateMachine = statemachine;
            // Subscription happens in the constructor, so handlers can fire before the caller has
            // attached to Ended, Error or AudioLevels.
            UnregisterEvents = RegisterForPlayerEvents( facade, statemachine );
        }

        private Action RegisterForPlayerEvents( PlaybackGraphFacade facade, IPlaybackStateMachine statemachine )
        {
            Action[] unregisterlist = RegisterEvents( facade, statemachine );

            // Captures the array of unsubscribe actions so Dispose removes exactly the handlers
            // added here.
            return () =>
             {
                 foreach( var unregister in unregisterlist )
                     unregister();
             };
        }

        Action[] RegisterEvents( PlaybackGraphFacade facade, IPlaybackStateMachine statemachine )
        {
            // Each helper subscribes immediately and returns the matching unsubscribe action.
            return new Action[] 
            {
                RegisterEndOfMedia( facade ),
                RegisterAudioLevels( facade ),
                Register( statemachine ),
            };
        }

        Action RegisterEndOfMedia( PlaybackGraphFacade facade )
        {
            facade.EndOfMedia += EndOfMediaHandler;

            return () =>
            {
                facade.EndOfMedia -= EndOfMediaHandler;
            };
        }
        Action RegisterAudioLevels( PlaybackGraphFacade facade )
        {
            facade.AudioLevels += AudioLevelsEventHandler;

            return () =>
            {
                facade.AudioLevels -= AudioLevelsEventHandler;
            };
        }

        Action Register( IPlaybackStateMachine statemachine )
        {
            statemachine.StateChanged += StateChangedHandler;

            return () =>
            {
                statemachine.StateChanged -= StateChangedHandler;
            };
        }

        void EndOfMediaHandler( object obj, EventArgs args )
        {
            Log.LogInformation( "On media ended event" );
            // Stops the graph and sets the state to Ready before raising Ended, so Ended handlers
            // observe the Ready state.
            Controls.Stop( null, null );
            StateMachine.SetState( LocalPlayerState.Ready );
            // Forwards the facade's sender and arguments unchanged.
            Ended?.Invoke( obj, args );
        }

        void StateChangedHandler( object obj, StateChangedEventArgs args )
        {
            // All other states are ignored here.
            if( args.State == LocalPlayerState.Error )
            {
                Log.LogInformation( "State machine reports error" );
                Error?.Invoke( obj, new PlayerErrorEventArgs() );
            }
        }

        void AudioLevelsEventHandler( object obj, AudioLevelsEventArgs args )
        {
            // Copies the facade's levels into the interface's argument type; the sender becomes
            // this object rather than the facade.
            var outargs = new AudioLevels( args );
            AudioLevels?.Invoke( this, outargs );
        }


        public void Dispose()
        {
            if( _isDiposed )
                return;

            _isDiposed = true;

            // The _isDiposed flag makes repeated calls harmless; handlers are removed only once.
            UnregisterEvents?.Invoke();
        }

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Event arguments carrying one peak value per channel, converted to Single.
    /// </summary>
    class AudioLevels : EvtevoAudioLevelEventArgs
    {
        Int32 _numberChannels;
        Single[] _levels;

        const double DB_2_LOG = 0.11512925464970228;


        public AudioLevels( AudioLevelsEventArgs e )
        {
            // The channel count is the length of the incoming levels array.
            _numberChannels = e._levels.Length;
            _levels = new Single[_numberChannels];
            for( Int32 ii = 0; ii < _numberChannels; ii++ )
            {
                _levels[ii] = (Single)e._levels[ii];
            }
        }

        private static double DecibelsToLinear( double dB )
        {
            return Math.Exp( dB * DB_2_LOG );
        }

        public override UInt64 SampleCount
        {
            get { throw new NotImplementedException( "SampleCount not supported" ); }
        }

        public override Int32 NumberChannels
        {
            get { return _numberChannels; }
        }

        public override Single[] Peaks
        {
            get { return _levels; }
        }
    }
}
