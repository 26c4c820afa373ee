/*
 * Records the same builder calls as a JSON-serializable description instead of creating live
 * filters, implementing IBuildChannels. Each Add*Filter call appends a filter entry with a class
 * string, its name and string parameters. ConnectFilters and AddChannel append graph and channel
 * entries. Nothing is looked up or validated here, so the order of calls matters only for the
 * order of entries in the lists. Callers read the result through Result or as JSON through
 * ToString.
 */
using EVTEVO.StreamingAPI.Graph;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class BuilderJsonChannels : IBuildChannels
    {
        /// <summary>
        /// Created once in the constructor and only mutated afterwards; Result and ToString both
        /// expose this same instance.
        /// </summary>
        private JsonOutputGraphRoot Root { get; }

        public BuilderJsonChannels(string name, string description)
        {
            // All lists and the configuration start empty rather than null, so the Add calls never
            // hit null and an unused section still serializes as an empty array or object.
            Root = new JsonOutputGraphRoot
            {
                Name = name,
                Description = description,
                Configuration = new JsonOutputConfiguration(),
                Filters = new List<JsonOutputFilter>(),
                Graph = new List<JsonOutputGraph>(),
                OutputChannels = new List<JsonOutputChannel>()
            };
        }

        /// <summary>
        /// Serializes the current state with Newtonsoft default settings, so calling it before all
        /// builder calls are made gives a partial graph.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(Root);
        }

        /// <summary>
        /// Returns the live root rather than a copy, so builder calls made after reading it still
        /// change what the caller holds.
        /// </summary>
        public JsonOutputGraphRoot Result => Root;

        /// <summary>
        /// Overwrites any earlier value; only the last call is kept.
        /// </summary>
        public void SetOutputPath(string path)
        {
            Root.Configuration.Path = path;
        }

        // FILTERS

        public void AddAudioMergeFilter(string name)
        {
            JsonOutputFilter filter = NewFilter("AudioMerge", name);
            Root.Filters.Add(filter);
        }

        public void AddAudioOnlyFilter(string name)
        {
            JsonOutputFilter filter = NewFilter("AudioOnly", name);
            Root.Filters.Add(filter);
        }

        /// <summary>
        /// Numbers and flags are stored as text through ToString, so booleans appear as "True" or
        /// "False".
        /// </summary>
        public void AddFileChunkerFilter(string name, string prefix, string extension, int chunkTime, int chunkOverlap, string encoding, bool isMaster)
        {
            JsonOutputFilter filter = NewFilter("FileChunker", name);
            filter.Parameters.Add("Prefix", prefix);
            filter.Parameters.Add("Extension", extension);
            filter.Parameters.Add("ChunkTime", chunkTime.ToString());
            filter.Parameters.Add("ChunkOverlap", chunkOverlap.ToString());
            filter.Parameters.Add("Encoding", encoding);
            filter.Parameters.Add("IsMaster", isMaster.ToString());

            Root.Filters.Add(filter);
        }

        /// <summary>
        /// Stores the filename even when it is null or empty; this overload is told apart from the
        /// prefix overload only by which keys are present, since both use class "FileWriter".
        /// </summary>
        public void AddFileWriterFilter(string name, string filename, bool isPlayable, string encoding, bool fastTranscode, bool isMaster, bool insertDownmix)
        {
            JsonOutputFilter filter = NewFilter("FileWriter", name);
            filter.Parameters.Add("Filename", filename);
            filter.Parameters.Add("Playable", isPlayable.ToString());
            filter.Parameters.Add("Encoding", encoding);
            filter.Parameters.Add("FastTranscode", fastTranscode.ToString());
            filter.Parameters.Add("IsMaster", isMaster.ToString());
            filter.Parameters.Add("InsertDownmix", insertDownmix.ToString());
            Root.Filters.Add(filter);
        }

        /// <summary>
        /// Has Prefix and Extension keys and no Filename key; unlike the live builder, no file name
        /// or output path is resolved here.
        /// </summary>
        public void AddFileWriterFilter(string name, string prefix, string extension, bool isPlayable, string encoding, bool fastTranscode, bool isMaster, bool insertDownmix)
        {
            JsonOutputFilter filter = NewFilter("FileWriter", name);
            filter.Parameters.Add("Prefix", prefix);
            filter.Parameters.Add("Extension", extension);
            filter.Parameters.Add("Playable", isPlayable.ToString());
            filter.Parameters.Add("Encoding", encoding);
            filter.Parameters.Add("FastTranscode", fastTranscode.ToString());
            filter.Parameters.Add("IsMaster", isMaster.ToString());
            filter.Parameters.Add("InsertDownmix", insertDownmix.ToString());
            Root.Filters.Add(filter);
        }

        public void AddFrameMergeFilter(string name, int videoIndex, int audioIndex)
        {
            JsonOutputFilter filter = NewFilter("FrameMerge", name);
            filter.Parameters.Add("VideoIndex", videoIndex.ToString());
            filter.Parameters.Add("AudioIndex", audioIndex.ToString());
            Root.Filters.Add(filter);
        }

        public void AddFrameTeeFilter(string name)
        {
            JsonOutputFilter filter = NewFilter("FrameTee", name);
            Root.Filters.Add(filter);
        }

        public void AddOverlayFilter(string name)
        {
            JsonOutputFilter filter = NewFilter("Overlay", name);
            Root.Filters.Add(filter);
        }

        public void AddPreviewHandleFilter(string name, bool enableAudio, string audioDevice, bool isMaster)
        {
            JsonOutputFilter filter = NewFilter("PreviewHandle", name);
            filter.Parameters.Add("EnableAudio", enableAudio.ToString());
            filter.Parameters.Add("AudioDevice", audioDevice);
            filter.Parameters.Add("IsMaster", isMaster.ToString());
            Root.Filters.Add(filter);
        }

        public void AddPreviewWpfFilter(string name, bool enableAudio, string audioDevice, bool isMaster)
        {
            JsonOutputFilter filter = NewFilter("PreviewWpf", name);
            filter.Parameters.Add("EnableAudio", enableAudio.ToString());
            filter.Parameters.Add("AudioDevice", audioDevice);
            filter.Parameters.Add("IsMaster", isMaster.ToString());
            Root.Filters.Add(filter);
        }

        public void AddVideoSwitcherFilter(string name, int defaultIndex)
        {
            JsonOutputFilter filter = NewFilter("VideoSwitcher", name);
            filter.Parameters.Add("DefaultIndex", defaultIndex.ToString());
            Root.Filters.Add(filter);
        }

        public void AddVirtualCameraFilter(string name, string sinkName, string virtualName)
        {
            JsonOutputFilter filter = NewFilter("VirtualCamera", name);
            filter.Parameters.Add("SinkName", sinkName);
            filter.Parameters.Add("VirtualName", virtualName);
            Root.Filters.Add(filter);
        }

        /// <summary>
        /// Keeps server, room and streamer as separate parameters instead of joining them into one
        /// path as the live builder does.
        /// </summary>
        public void AddWebStreamerFilter(string name, string signalingServer, int roomNumber, int streamerNumber)
        {
            JsonOutputFilter filter = NewFilter("WebStreamer", name);
            filter.Parameters.Add("SignalingServer", signalingServer);
            filter.Parameters.Add("RoomNumber", roomNumber.ToString());
            filter.Parameters.Add("StreamerNumber", streamerNumber.ToString());
            Root.Filters.Add(filter);
        }

        public void AddSpeedControlFilter(string name)
        {
            JsonOutputFilter filter = NewFilter("SpeedControl", name);
            Root.Filters.Add(filter);
        }

        public void AddExperimental(string name)
        {
            JsonOutputFilter filter = NewFilter("Experimental", name);
            Root.Filters.Add(filter);
        }

        // CONNECTIONS

        public void ConnectFilters(string source, string sink, bool isConcurrent)
        {
            // Source and sink names are stored as given, even if no filter with that name was
            // added, and the Concurrent flag is kept instead of being dropped with a warning.
            JsonOutputGraph graph = NewConnection(source, sink, isConcurrent);
            Root.Graph.Add(graph);
        }

        // CHANNELS

        public void AddChannel(string filterName)
        {
            // Every channel entry gets the same name "Channel", so only Sink tells channels apart.
            JsonOutputChannel channel = NewChannel(filterName);
            Root.OutputChannels.Add(channel);
        }

        /// <summary>
        /// Each filter gets its own empty dictionary; Dictionary.Add throws on a repeated key, so
        /// each Add*Filter method must use distinct parameter keys.
        /// </summary>
        private JsonOutputFilter NewFilter(string classname, string name)
        {
            return new JsonOutputFilter
            {
                Class = classname,
                Name = name,
                Parameters = new Dictionary<string, string>()
            };
        }

        private JsonOutputGraph NewConnection(string source, string sink, bool isConcurrent)
        {
            return new JsonOutputGraph
            {
                Source = source,
                Sink = sink,
                Concurrent = isConcurrent
            };
        }

        private JsonOutputChannel NewChannel(string filterName)
        {
            return new JsonOutputChannel
            {
                Name = "Channel",
                Sink = filterName
            };
        }
    }
}
