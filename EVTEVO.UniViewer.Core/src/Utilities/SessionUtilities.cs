using System;
using System.IO;
using System.Linq;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public static class SessionUtilities
    {
        /// <summary>
        /// Tells the kind of session from the file's extension, in any case: .jvl is a JVL log,
        /// .ntwslog a Notewise 3 log and a supported media file is played on its own. Anything else
        /// throws FileTypeNotSupportedException.
        /// </summary>
        public static SessionType DetermineSessionTypeFromPath(string path)
        {
            var extension = Path.GetExtension(path);

            if (string.Equals(extension, ".jvl", StringComparison.OrdinalIgnoreCase))
                return SessionType.JVL;
            if (string.Equals(extension, ".ntwslog", StringComparison.OrdinalIgnoreCase))
                return SessionType.Notewise3;
            if (SupportedMediaTypes.AllMediaFileExtensions.Any(ext => string.Equals(extension, ext, StringComparison.OrdinalIgnoreCase)))
                return SessionType.SingleFile;

            throw new FileTypeNotSupportedException();
        }
    }
}
