/*
 * Starts and stops writing to a named file, and reports each frame written.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IControllableFileWriter
    {
        /// <summary>
        /// The metadata parameter is optional and defaults to null.
        /// </summary>
        void StartWriting(string filename, string metadata = null);
        void StopWriting();

        event EventHandler FrameWritten;
    }
}
