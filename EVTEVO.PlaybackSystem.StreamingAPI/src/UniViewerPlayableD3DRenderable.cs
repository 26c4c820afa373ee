/*
 * Connects a renderer to the graph's preview by handing over two of the renderer's methods as
 * callbacks.
 */
using EVTEVO.Controls;
using EVTEVO.UniViewer;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableD3DRenderable : IEvtevoD3DRenderable
    {
        PlaybackGraphFacade Graph { get; }

        public UniViewerPlayableD3DRenderable( PlaybackGraphFacade graph )
        {
            Graph = graph;
        }

        public Task SetD3DRenderer( IEvtevoCanRender renderer )
        {
            // Method groups become delegates bound to this renderer instance, which the facade can
            // call back later.
            return Graph.SetupPreviewAsync( renderer.SetBackBuffer, renderer.InvalidateVideoImage );
        }
    }
}
