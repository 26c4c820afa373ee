/*
 * Turns a JSON description of output channels into calls on an IBuildChannels builder. The Json
 * classes mirror the document that Newtonsoft.Json deserializes: a configuration with an output
 * path, a list of filters, a list of connections between filters by name, and a list of output
 * channels. DirectorChannelsJson.Build handles these in that order, so every filter is created
 * before any connection names it and channels come last. Each filter's Class string selects the
 * builder method, and its Parameters supply that method's arguments through ValidateParameters or
 * DictionaryHelper.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
    using EVTEVO.StreamingAPI.Graph;
    using System.Collections.Generic;
    using System.Linq;

    #region Supporting classes from JSON
    /// <summary>
    /// One connection: either a single Sink, or, when Sink is null, a fan-out to every entry in
    /// Sinks. Concurrent here applies only to the single-sink form.
    /// </summary>
    public class JsonOutputGraph
    {
        public string Source { get; set; }
        public string Sink { get; set; }
        public bool Concurrent { get; set; }
        public List<JsonOutputSink> Sinks { get; set; }
    }

    /// <summary>
    /// A fan-out target that carries its own Concurrent flag.
    /// </summary>
    public class JsonOutputSink
    {
        public string Name { get; set; }
        public bool Concurrent { get; set; }
    }

    /// <summary>
    /// Class must exactly equal one of the ChannelClassName strings. Name is the handle that
    /// connections refer to.
    /// </summary>
    public class JsonOutputFilter
    {
        public string Class { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }

    /// <summary>
    /// Configuration, Filters, Graph and OutputChannels must all be present, because Build
    /// dereferences each one without a null check; a missing section throws NullReferenceException.
    /// </summary>
    public class JsonOutputGraphRoot
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public JsonOutputConfiguration Configuration { get; set; }
        public List<JsonOutputFilter> Filters { get; set; }
        public List<JsonOutputGraph> Graph { get; set; }
        public List<JsonOutputChannel> OutputChannels { get; set; }
    }

    public class JsonOutputConfiguration
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// Only Sink reaches the builder; AddChannels does not pass Name or Description on.
    /// </summary>
    public class JsonOutputChannel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Sink { get; set; }
    }

    /// <summary>
    /// These strings are compared with == against JsonOutputFilter.Class, so case matters.
    /// </summary>
    internal class ChannelClassName
    {
        public const string CLASS_AUDIO_ONLY_FILTER = "AudioOnly";
        public const string CLASS_AUDIO_MERGE_FILTER = "AudioMerge";
        public const string CLASS_VIDEO_SWITCHER_FILTER = "VideoSwitcher";
        public const string CLASS_FRAME_MERGE_FILTER = "FrameMerge";
        public const string CLASS_FRAME_TEE_FILTER = "FrameTee";

        public const string CLASS_OVERLAY_FILTER = "Overlay";

        public const string CLASS_PREVIEW_WPF_FILTER = "PreviewWpf";
        public const string CLASS_PREVIEW_HANDLE_FILTER = "PreviewHandle";
        public const string CLASS_VIRTUAL_CAMERA_FILTER = "VirtualCamera";

        public const string CLASS_FILE_WRITER_FILTER = "FileWriter";
        public const string CLASS_FILE_FILENAME_WRITER_FILTER = "FileFilenameWriter";
        public const string CLASS_FILE_CHUNKER_FILTER = "FileChunker";
        public const string CLASS_WEB_STREAMER_FILTER = "WebStreamer";

        public const string CLASS_SPEED_CONTROL_FILTER = "SpeedControl";

        public const string CLASS_EXPERIMENTAL = "Experimental";
    }
    #endregion

    /// <summary>
    /// Define a set of channels in Json.
    /// </summary>
    internal class DirectorChannelsJson
    {

        public DirectorChannelsJson(IBuildChannels builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// Deserializes the text with Newtonsoft.Json, then follows the same path as the object
        /// overload.
        /// </summary>
        public void Build(string json)
        {
            var rootNode = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonOutputGraphRoot>(json);
            Build(rootNode);
        }

        public void Build(JsonOutputGraphRoot json)
        {
            // Swapping the filter and connection steps would make ConnectFilters name filters the
            // builder has not yet been given.
            ProcessConfiguration(json.Configuration);
            BuildFilters(json.Filters);
            ConnectFilters(json.Graph);
            AddChannels(json.OutputChannels);
        }

        private void ProcessConfiguration(JsonOutputConfiguration json)
        {
            _builder.SetOutputPath(json.Path);
        }

        private void BuildFilters(List<JsonOutputFilter> filters)
        {
            foreach (var filter in filters)
            {
                BuildFilter(filter);
            }
        }

        private void BuildFilter(JsonOutputFilter filter)
        {
            // Each case compares with ==, so matching is ordinal and case-sensitive. A null,
            // misspelled or unlisted Class reaches default and throws ArgumentException, which
            // stops the build after the filters already added.
            switch (filter.Class)
            {
                case var _ when filter.Class == ChannelClassName.CLASS_AUDIO_ONLY_FILTER:
                    _builder.AddAudioOnlyFilter(filter.Name);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_AUDIO_MERGE_FILTER:
                    _builder.AddAudioMergeFilter(filter.Name);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_VIDEO_SWITCHER_FILTER:
                    BuildVideoSwitcher(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_FRAME_MERGE_FILTER:
                    BuildFrameMerge(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_FRAME_TEE_FILTER:
                    _builder.AddFrameTeeFilter(filter.Name);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_OVERLAY_FILTER:
                    _builder.AddOverlayFilter(filter.Name);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_PREVIEW_WPF_FILTER:
                    BuildPreviewWpf(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_PREVIEW_HANDLE_FILTER:
                    BuildPreviewHandle(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_VIRTUAL_CAMERA_FILTER:
                    BuildVirtualCamera(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_FILE_WRITER_FILTER:
                    BuildFileWriter(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_FILE_CHUNKER_FILTER:
                    BuildFileChunker(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_WEB_STREAMER_FILTER:
                    BuildWebStreamer(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_SPEED_CONTROL_FILTER:
                    BuildSpeedControl(filter);
                    break;

                case var _ when filter.Class == ChannelClassName.CLASS_EXPERIMENTAL:
                    BuildExperimental(filter);
                    break;

                default:
                    throw new System.ArgumentException($"Unrecognized filter type: {filter.Class}");
            }
        }

        private void BuildVideoSwitcher(JsonOutputFilter filter)
        {
            var validator = new ValidateParameters("BuildVideoSwitcher", filter.Parameters);

            _builder.AddVideoSwitcherFilter(filter.Name, validator.DefaultSwitchIndex());
        }

        private void BuildFrameMerge(JsonOutputFilter filter)
        {
            var dict = new DictionaryHelper(filter.Parameters);
            _builder.AddFrameMergeFilter(filter.Name,
                dict.GetInt("VideoIndex", 0), dict.GetInt("AudioIndex", 1));
        }

        private void BuildPreviewWpf(JsonOutputFilter filter)
        {
            var validator = new ValidateParameters("BuildPreviewWpf", filter.Parameters);
            _builder.AddPreviewWpfFilter(filter.Name,
                validator.EnableAudio(), validator.AudioDevice(), validator.IsMaster());
        }

        private void BuildPreviewHandle(JsonOutputFilter filter)
        {
            var validator = new ValidateParameters("BuildPreviewWpf", filter.Parameters);
            // Takes the same three settings as the WPF preview and differs only in the builder
            // method it calls.
            _builder.AddPreviewHandleFilter(filter.Name,
                validator.EnableAudio(), validator.AudioDevice(), validator.IsMaster());
        }

        private void BuildVirtualCamera(JsonOutputFilter filter)
        {
            var dict = new DictionaryHelper(filter.Parameters);
            _builder.AddVirtualCameraFilter(filter.Name,
                dict.GetString("SinkName", ""), dict.GetString("VirtualName", ""));
        }

        private void BuildFileWriter(JsonOutputFilter filter)
        {
            var validator = new ValidateParameters("BuildFileWriter", filter.Parameters);
            // A Filename parameter selects the fixed-name overload. Without it, WriterPrefix and
            // WriterExtension go to the overload that takes a prefix and an extension. Parameters
            // is dereferenced directly here, so a filter without Parameters fails by this point at
            // the latest.
            if (filter.Parameters.ContainsKey("Filename"))
            {
                _builder.AddFileWriterFilter(filter.Name,
                    filter.Parameters["Filename"],
                    validator.Playable(),
                    validator.WriterEncoding(),
                    validator.FastTranscode(),
                    validator.IsMaster(), validator.InsertDownmix());
            }
            else
            {
                _builder.AddFileWriterFilter(filter.Name,
                    validator.WriterPrefix(), validator.WriterExtension(), validator.Playable(),
                    validator.WriterEncoding(),
                    validator.FastTranscode(),
                    validator.IsMaster(), validator.InsertDownmix());
            }
        }

        private void BuildFileChunker(JsonOutputFilter filter)
        {
            var validator = new ValidateParameters("BuildFileChunker", filter.Parameters);
            // Chunk length and overlap come from ChunkTime and ChunkOverlap. Unlike the file
            // writer, there is no fixed-name form.
            _builder.AddFileChunkerFilter(filter.Name,
                validator.WriterPrefix(), validator.WriterExtension(),
                validator.ChunkTime(), validator.ChunkOverlap(),
                validator.WriterEncoding(), validator.IsMaster());
        }

        private void BuildWebStreamer(JsonOutputFilter filter)
        {
            var validator = new ValidateParameters("BuildWebStreamer", filter.Parameters);
            // The streamer's settings mirror those of the WebRTC input source: signaling server,
            // room number and streamer number.
            _builder.AddWebStreamerFilter(filter.Name,
                validator.SignalingServer(), validator.RoomNumber(), validator.StreamerNumber());
        }

        private void BuildSpeedControl(JsonOutputFilter filter)
        {
            // Speed control and experimental filters take no parameters; only the name is passed.
            _builder.AddSpeedControlFilter(filter.Name);
        }

        private void BuildExperimental(JsonOutputFilter filter)
        {
            _builder.AddExperimental(filter.Name);
        }

        private void ConnectFilters(List<JsonOutputGraph> connections)
        {
            foreach (var connection in connections)
            {
                ConnectFilters(connection);
            }
        }

        private void ConnectFilters(JsonOutputGraph connection)
        {
            // A non-null Sink wins and Sinks is ignored; otherwise every Sinks entry is connected.
            // If both are null, Any throws ArgumentNullException. An empty Sinks list connects
            // nothing.
            if (connection.Sink != null)
            {
                _builder.ConnectFilters(connection.Source, connection.Sink, connection.Concurrent);
            }
            else if (connection.Sinks.Any())
            {
                ConnectTee(connection);
            }
        }

        private void ConnectTee(JsonOutputGraph connection)
        {
            // For example, Source "Tee" with Sinks A (Concurrent false) and B (Concurrent true)
            // yields ConnectFilters("Tee", "A", false) and then ConnectFilters("Tee", "B", true).
            foreach (var targets in connection.Sinks)
            {
                _builder.ConnectFilters(connection.Source, targets.Name, targets.Concurrent);
            }
        }

        private void AddChannels(List<JsonOutputChannel> channels)
        {
            // Channels are added in list order, each identified only by the name of its sink
            // filter.
            foreach (var channel in channels)
            {
                _builder.AddChannel(channel.Sink);
            }
        }

        /// <summary>
        /// Receives every build call; the director keeps no other state.
        /// </summary>
        private IBuildChannels _builder;
    }
}
