/*
 * Entry point of a recording backend: Initialize takes a container format and a rendering visitor
 * and returns a disposable recorder.
 */
using System;
using System.Security.Policy;

namespace EVTEVO.Backend.Recording
{
    public interface IEvtevoBackend: IDisposable
    {
        IEvtevoBackendRecorder Initialize(MediaType mediaType, IEvtevoRenderingVisitor renderer);
    }
}
