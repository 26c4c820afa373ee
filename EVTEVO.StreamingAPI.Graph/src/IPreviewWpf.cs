/*
 * Gives the preview a callback that receives a back-buffer pointer, plus a redraw callback.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IPreviewWpf
    {
        void Set(Action<IntPtr> setBackBuffer, Action invalidateVideoImage);

    }
}
