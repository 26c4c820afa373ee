/*
 * Sets mark-in and mark-out positions, clears them, and signals when mark-out is reached.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IMarkinMarkout
    {
        void Set(double markin, double markout);

        void Reset();

        event EventHandler MarkoutSignaled;
    }
}
