/*
 * Event argument types that the graph interfaces raise. GraphEventArgs carries one state fixed at
 * construction, which GraphStateEvents delivers. GraphLoopEvents delivers a diagnostics snapshot
 * with public mutable fields. AudioLevels, PreGain and PostGain carry a float array. FileCreated
 * and FileClosed carry a file name, and ChunkReady carries a chunk name.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public class GraphEventArgs : EventArgs
    {
        public enum GraphState
        {
            NotReady,
            Ready,
            Running,
            Paused,
            Stopped,
            LoopError
        }

        public GraphEventArgs(GraphState state)
        {
            State = state;
        }

        /// <summary>
        /// This property is read-only and is set only in the constructor, so a handler cannot
        /// change the state that other handlers see.
        /// </summary>
        public GraphState State { get; }
    };

    public class DiagnosticsGraphLoopSnapshotEventArgs : EventArgs
    {
        /// <summary>
        /// The fields are public and have no constructor, so the raiser fills each one after it
        /// creates the object.
        /// </summary>
        public long Runtime;
        public int FramesCompleted;
        public int TimeExceeded800;
        public int TimeExceeded400;
        public int TimeExceeded200;
        public int TimeExceeded100;
        public bool LoopComplete;
    }

    public class AudioLevelsEventArgs : EventArgs
    {
        public AudioLevelsEventArgs(float[] levels)
        {
            _levels = levels;

        }
        /// <summary>
        /// The constructor stores the caller's array reference, so the raiser and every handler
        /// share one array and see each other's changes.
        /// </summary>
        public float[] _levels;
    };

    public class FileWriterEventArgs : EventArgs
    {
        public FileWriterEventArgs(string filename)
        {
            Filename = filename;
        }

        public string Filename;
    }

    public class ChunkReadyEventArgs : EventArgs
    {
        public ChunkReadyEventArgs(string filename)
        {
            Filename = filename;
        }

        public string Filename;
    }
}
