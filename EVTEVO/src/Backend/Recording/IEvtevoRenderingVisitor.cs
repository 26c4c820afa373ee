/*
 * RenderThis receives a renderer and reports success as a bool.
 */
namespace EVTEVO.Backend.Recording
{
    public interface IEvtevoRenderingVisitor
    {
        bool RenderThis(IEvtevoD3DRenderer render);
    }
}
