/*
 * A renderer announces each new surface as a native pointer, and each new frame, through two
 * events.
 */
using System;

namespace EVTEVO.Backend.Recording
{
    public delegate void NewAllocatorSurfaceDelegate(object sender, IntPtr pSurface);
    public interface IEvtevoD3DRenderer
    {
        event NewAllocatorSurfaceDelegate NewAllocatorSurface;
        event Action NewAllocatorFrame;
    }
}
