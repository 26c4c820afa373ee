/*
 * Signals a file type that is not supported, with a fixed message.
 */
using System;

namespace EVTEVO.UniViewer.Core.Exceptions
{
    public class FileTypeNotSupportedException : Exception
    {
        public FileTypeNotSupportedException() : base("The file type is not supported.")
        {
        }
    }
}
