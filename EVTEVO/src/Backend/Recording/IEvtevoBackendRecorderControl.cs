/*
 * Minimal control over a recording: start it, stop it and read the current position.
 */
using System;

namespace EVTEVO.Backend.Recording
{
    public interface IEvtevoBackendRecorderControl: IDisposable
    {
        long CurrentPosition { get; }

        bool Start();

        bool Stop();
    }
}
