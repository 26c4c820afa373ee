/*
 * Gives a named engine a logger factory; the engine must be disposed.
 */
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IRecordingEngine : IDisposable
    {
        string Name { get; }

        string Description { get; }
        
        void SetLoggerFactory(ILoggerFactory loggerFactory);
    }
}
