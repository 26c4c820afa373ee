/******************************************************************************
*
*   UniViewerMarkinMarkout.cs
*
******************************************************************************/

using EVTEVO.UniViewer;
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerMarkinMarkout : IEvtevoMediaMarkinMarkout
    {
        /// <summary>
        /// Builds a fresh graph for the file named by its argument.
        /// </summary>
        Func<String, PlaybackGraphFacade> FnGraphCreator { get; }

        public UniViewerMarkinMarkout( Func<String, PlaybackGraphFacade> fnGraphCreator )
        {
            FnGraphCreator = fnGraphCreator;
        }

        public async Task<bool> SaveMediaSegmentAsync( String filename, Double markin, Double markout )
        {
            // The using scope wraps the await, so the graph is disposed only after WriteSegment's
            // task finishes or throws.
            using( var graph = FnGraphCreator( filename ) )
            {
                // Passes the writer's boolean result back to the caller.
                return await MarkinMarkoutWriter.WriteSegment( graph, markin, markout ).ConfigureAwait( false );
            }
        }
    }
}
