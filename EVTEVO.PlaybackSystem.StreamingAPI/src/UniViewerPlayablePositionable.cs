/*
 * Seeks the graph and then resumes whatever playback mode the state machine reports as previous.
 * Drag reuses that seek and then pauses again if playback was not running. Continuations use
 * ConfigureAwait(true), which keeps them on the caller's captured context.
 */
using System;

using EVTEVO.UniViewer;
using System.Threading.Tasks;

using EVTEVO.StreamingAPI.Graph;

using Microsoft.Extensions.Logging;

using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayablePositionable : IEvtevoPositionable
    {
        IGraphControls Controls { get; }
        IPlaybackStateMachine StateMachine { get; }
        Func<Double, Task> SetPosition { get; }

        public UniViewerPlayablePositionable(
            IGraphControls controls,
            IPlaybackStateMachine statemachine,
            Func<Double, Task> setposition )
        {
            Controls = controls;
            StateMachine = statemachine;
            SetPosition = setposition;
        }

        public async Task StartAsync( double position )
        {
            Log.LogInformation( $"UniViewer player: CHANGE POSITION: position = {position}" );
            try
            {
                // The seek completes before the graph is started, resumed or left playing.
                await SetPosition( position ).ConfigureAwait( true );
                await StartGraph().ConfigureAwait( true );
            }
            catch( Exception e )
            {
                Log.LogError( e, "Error on SetPosition" );
                // Any failure in seeking or starting moves the state machine to Error and is
                // rethrown to the caller.
                StateMachine.SetState( LocalPlayerState.Error );
                throw;
            }

            Log.LogInformation( "CHANGE POSITION complete" );
        }

        async Task StartGraph()
        {
            // Ready starts the graph, Paused resumes it, Playing needs nothing; any other previous
            // state leaves the graph as the seek left it.
            switch( StateMachine.PreviousState )
            {
                case LocalPlayerState.Ready:
                    await Controls.StartAsync().ConfigureAwait( true );
                    break;
                case LocalPlayerState.Paused:
                    await Controls.ResumeAsync().ConfigureAwait( true );
                    break;
                case LocalPlayerState.Playing:
                    // NOOP
                    break;
            }
        }

        /// <summary>
        /// When we're in the READY state, starting the graph will start playback.
        /// We need to pause after seek so video doesn't play behind the seek bar.
        /// We need to go back to previous state so the play button remains enabled.
        /// </summary>
        public async Task DragAsync( double position )
        {
            // Read before StartAsync, because starting or resuming the graph changes the state
            // machine.
            var previousstate = StateMachine.PreviousState;
            Log.LogInformation( $"DragAsync:\n\tPrevious state: {previousstate}\n\tPosition: {position}" );
            await StartAsync( position ).ConfigureAwait( true );
            // If StartAsync throws, this pause is skipped.
            if( previousstate == LocalPlayerState.Ready || previousstate == LocalPlayerState.Paused )
            {
                await Controls.PauseAsync().ConfigureAwait( true );
            }
        }

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
