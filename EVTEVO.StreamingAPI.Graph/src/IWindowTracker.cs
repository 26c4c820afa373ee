/*
 * Captures a window, given by its handle, or a screen, given by its index.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IWindowTracker
    {
        bool TrackWindow(System.IntPtr handle);

        bool CaptureScreen(int screen);
    }
}
