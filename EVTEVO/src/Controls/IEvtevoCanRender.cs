/*
 * A render target that takes a back buffer pointer and can be told to invalidate its video image.
 */
using System;

namespace EVTEVO.Controls
{
    public interface IEvtevoCanRender
    {
        void InvalidateVideoImage();
        void SetBackBuffer(IntPtr backBuffer);
    }
}
