/*
 * Raises Tick events and reports how many ticks occur per second.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface ITickProvider
    {
        double TicksPerSecond { get; }

        event EventHandler Tick;
    }
}
