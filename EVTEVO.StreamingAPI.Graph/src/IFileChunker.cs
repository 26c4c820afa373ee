/*
 * Raises ChunkReady, with the chunk name, when a chunk is ready.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IFileChunker
    {
        event EventHandler<ChunkReadyEventArgs> ChunkReady;
    }
}
