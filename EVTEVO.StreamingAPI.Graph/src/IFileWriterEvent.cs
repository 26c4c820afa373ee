/*
 * Reports the opening and closing of output files, giving each file's name.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IFileWriterEvent
    {
        event EventHandler<FileWriterEventArgs> FileCreated;
        event EventHandler<FileWriterEventArgs> FileClosed;
    }
}
