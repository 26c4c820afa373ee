/*
 * A preview that starts and stops, and must be disposed.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IPreview : IDisposable
    {
        bool Start();
        void Stop();
    }
}
