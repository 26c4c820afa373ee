using System.Linq;

namespace EVTEVO.UniViewer.Core.Utilities
{
    /// <summary>
    /// File extensions the viewer opens, each with its leading dot. AllSupportedExtensions lists the
    /// media first, video before audio, and the session logs last: Notewise3SessionLoader takes the
    /// first of them found in a media folder.
    /// </summary>
    public static class SupportedMediaTypes
    {
        public static readonly string[] VideoExtensions = { ".mp4", ".avi", ".wmv", ".mov", ".mxf" };

        public static readonly string[] AudioExtensions = { ".wav", ".m4a", ".mp3", ".wma" };

        public static readonly string[] SessionExtensions = { ".jvl", ".ntwslog" };

        public static readonly string[] AllMediaFileExtensions = VideoExtensions.Concat(AudioExtensions).ToArray();

        public static readonly string[] AllSupportedExtensions = AllMediaFileExtensions.Concat(SessionExtensions).ToArray();
    }
}
