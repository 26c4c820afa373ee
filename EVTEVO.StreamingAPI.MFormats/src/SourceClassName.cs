/*
 * Names the source classes by fixed strings: camera, combined audio-video source, file reader and
 * WebRTC input.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
    using EVTEVO.StreamingAPI.Graph;

    internal class SourceClassName
    {
        public const string CLASS_CAMERA = "Camera";
        public const string CLASS_AVSOURCE = "AVSource";
        public const string CLASS_FILE_READER = "FileReader";
        public const string CLASS_WEB_RTC = "WebRtc";
    }
}
