/*
 * Describes the output side of a graph. Each Add method registers a filter under a name, which is
 * always its first parameter. ConnectFilters links a source to a sink, both given as strings, and
 * AddChannel also takes a filter name.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IBuildChannels
    {
        void SetOutputPath(string path);

        void AddAudioOnlyFilter(string name);

        void AddAudioMergeFilter(string name);

        void AddVideoSwitcherFilter(string name, int defaultIndex);

        void AddFrameMergeFilter(string name, int videoIndex, int audioIndex);

        void AddFrameTeeFilter(string name);

        void AddOverlayFilter(string name);

        void AddPreviewWpfFilter(string name, bool enableAudio, string audioDevice, bool isMaster);

        void AddPreviewHandleFilter(string name, bool enableAudio, string audioDevice, bool isMaster);

        void AddVirtualCameraFilter(string name, string sinkName, string virtualName);

        /// <summary>
        /// This overload takes a complete filename.
        /// </summary>
        void AddFileWriterFilter(string name, string filename, bool isPlayable, string encoding, bool fastTranscode,
            bool isMaster, bool insertDownmix);

        /// <summary>
        /// This overload takes a prefix and an extension in place of a full filename.
        /// </summary>
        void AddFileWriterFilter(string name, string prefix, string extension, bool isPlayable, string encoding, bool fastTranscode,
            bool isMaster, bool insertDownmix);

        /// <summary>
        /// This method takes a prefix and an extension in the same way, plus two ints for chunk
        /// time and chunk overlap.
        /// </summary>
        void AddFileChunkerFilter(string name, string prefix, string extension, int chunkTime,
            int chunkOverlap, string encoding, bool isMaster);

        void AddWebStreamerFilter(string name, string signalingServer, int roomNumber, int streamerNumber);

        void AddSpeedControlFilter(string name);

        void AddExperimental(string name);

        void ConnectFilters(string source, string sink, bool isConcurrent);

        void AddChannel(string filterName);
    }
}
