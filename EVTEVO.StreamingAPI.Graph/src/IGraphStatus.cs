/*
 * Reports input names, whether the graph runs, state changes and loop diagnostics.
 * SetSnapshotFrameCount takes a frame count as an int.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{

    public interface IGraphStatus
    {
        string[] InputNames { get; }

        bool IsGraphRunning { get; }

        event EventHandler<GraphEventArgs> GraphStateEvents;

        void SetSnapshotFrameCount(int count);

        event EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> GraphLoopEvents;
    }
}
