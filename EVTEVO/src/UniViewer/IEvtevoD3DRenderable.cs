using System.Threading.Tasks;
using EVTEVO.Controls;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// D3D Renderable
    /// </summary>
    public interface IEvtevoD3DRenderable
    {
        /// <summary>
        /// Sets the D3D Renderer.
        /// </summary>
        /// <param name="renderer"></param>
        Task SetD3DRenderer(IEvtevoCanRender renderer);
    }
}
