/*
 * Graph-wide settings from the JSON configuration block, applied to the builder before any input.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
    public class JsonInputConfiguration
    {
        public string Path { get; set; }
        public string Mic { get; set; }
        public int NumberActiveChannels { get; set; }
        public bool UseLoopback { get; set; }
        public int TimedGraphLoopCount { get; set; }
    }
}
