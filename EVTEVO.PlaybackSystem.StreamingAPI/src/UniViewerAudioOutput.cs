/*
 * Adapts the audio output interface onto the playback graph facade. Device selection passes
 * straight through. Each channel mode becomes one or two facade calls.
 */
using EVTEVO.UniViewer;
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerAudioOutput : IEvtevoAudioOutput
    {
        PlaybackGraphFacade Graph { get; }

        public UniViewerAudioOutput( PlaybackGraphFacade facade )
        {
            Graph = facade;
        }

        public Task SetAudioOutput( String deviceName )
        {
            return Graph.SetAudioOutputDevice( deviceName );
        }

        public Task SetOutputChannels( EvtevoAudioOutputChannels channels )
        {
            switch( channels )
            {
                case EvtevoAudioOutputChannels.Stereo: return Graph.SetAudioOutputStereo( true );
                case EvtevoAudioOutputChannels.Mono: return Graph.SetAudioOutputStereo( false );
                // Left and Right have no single facade call. They first switch the output to mono,
                // then move the balance fully to one side.
                case EvtevoAudioOutputChannels.Left: return SetLeft();
                case EvtevoAudioOutputChannels.Right: return SetRight();
                // Unlisted enum values return a completed task without touching the graph.
                default: return Task.CompletedTask;

            }
        }

        async Task SetLeft()
        {
            await Graph.SetAudioOutputStereo( false ).ConfigureAwait( false );
            // Runs only after the mono switch has completed; −1 is the left extreme and 1 below is
            // the right.
            await Graph.SetAudioOutputBalance( -1 ).ConfigureAwait( false );
        }

        async Task SetRight()
        {
            await Graph.SetAudioOutputStereo( false ).ConfigureAwait( false );
            await Graph.SetAudioOutputBalance( 1 ).ConfigureAwait( false );
        }
    }
}
