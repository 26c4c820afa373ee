/*
 * Serves as the engine's entry point: it lists and realizes audio and video devices, hands out
 * JSON builders, and turns source and channel descriptions into a running graph. Graph creation
 * accepts either two builder objects or two JSON texts and reduces both to a JsonInputGraphRoot
 * and a JsonOutputGraphRoot. Each graph then gets a new GlobalConfiguration that is shared by its
 * source builder, channel builder and graph manager. Construction sets up licensing and reloads
 * the registry settings. The logger is fetched lazily, so SetLoggerFactory can run before any
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Newtonsoft.Json;


namespace EVTEVO.StreamingAPI.MFormats
{
    public class Configuration
        : IRecordingEngine, IDisposable,
          IConfigureSourceDevices, IConfigureSourceAudioDevices, IConfigureSourceVideoDevices, IConfigureSinkAudioDevices,
          IConfigureGraph, IMediaServices
    {
        public const int MAX_CHANNELS = 16;

        public static Configuration Create()
        {
            return new Configuration();
        }

        public Configuration()
        {
            // Both steps run on every construction, and ReadRegistry overwrites LocalRegistry's
            // shared static settings each time.
            MFormatsSDKLic.IntializeProtection();
            LocalRegistry.ReadRegistry();
        }

        #region IConfigureSourceDevices
        List<string> IConfigureSourceAudioDevices.GetSourceAudioDeviceNames()
        {
            // The wrapper exists only for the enumeration and is disposed once the name list has
            // been returned from it.
            using (var wrapper = new JWrapLiveAudio())
            {
                return wrapper.GetSourceAudioDeviceNamesList();
            }
        }

        ISourceAudioDevice IConfigureSourceAudioDevices.RealizeAudioDevice(string name)
        {
            return SourceAudioDevice.Create(name);
        }

        List<string> IConfigureSourceVideoDevices.GetSourceVideoDeviceNames()
        {
            using (var wrapper = new JWrapLiveVideo())
            {
                return wrapper.GetSourceVideoDeviceNamesList();
            }
        }

        ISourceVideoDevice IConfigureSourceVideoDevices.RealizeVideoDevice(string name)
        {
            // A null or empty name is replaced by the literal "<None>" before the device is
            // created.
            if (string.IsNullOrEmpty(name))
            {
                name = "<None>";
            }
            return SourceVideoDevice.Create(name);
        }

        List<string> IConfigureSinkAudioDevices.GetSinkAudioDeviceNames()
        {
            using (var wrapper = new JWrapPreview())
            {
                return wrapper.GetSinkAudioDeviceNames();
            }
        }
        #endregion

        #region IRecordingEngine
        string IRecordingEngine.Name => "EVTEVO Media Engine";
        string IRecordingEngine.Description => $"{((IRecordingEngine)this).Name}{Environment.NewLine}" +
                                               $"Copyright (c) 2019";
        void IRecordingEngine.SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            // Log caches the first logger it obtains, so the factory is set before Log is touched
            // in this method.
            LogManager.SetLoggerFactory(loggerFactory);
            Log.LogInformation($"Hello world from the {((IRecordingEngine)this)?.Name}!");
            Log.LogInformation(LocalRegistry.ToString());
        }

        void IDisposable.Dispose()
        {
            // Only logs; the cached logger is the sole field, so there is nothing else to release.
            Log.LogInformation($"Disposing {((IRecordingEngine)this)?.Name}");
        }
        #endregion

        #region IConfigureGraph
        IBuildSources IConfigureGraph.SourcesBuilder(string name, string description)
        {
            return new BuilderJsonSources(name, description);
        }

        IBuildChannels IConfigureGraph.ChannelsBuilder(string name, string description)
        {
            return new BuilderJsonChannels(name, description);
        }

        IGraphControls IConfigureGraph.CreateGraph(IBuildSources sources, IBuildChannels channels)
        {
            return InternalCreateGraph(sources, channels);
        }

        private IGraphControls InternalCreateGraph(IBuildSources sources, IBuildChannels channels)
        {
            // Only the JSON builders handed out by SourcesBuilder and ChannelsBuilder are
            // accepted. Any other implementation, or one whose Result is still null, raises
            // ArgumentException with the parameter name as its message.
            var jsrc = sources as BuilderJsonSources;
            var json = jsrc?.Result;
            if (json == null)
            {
                throw new ArgumentException(nameof(sources));
            }

            var jchannels = channels as BuilderJsonChannels;
            var jsonChannels = jchannels?.Result;
            if (jsonChannels == null)
            {
                throw new ArgumentException(nameof(channels));
            }

            return InternalCreateGraph(json, jsonChannels);
        }

        IGraphControls IConfigureGraph.CreateGraph(string jsonInputText, string jsonOutputText)
        {
            return InternalCreateGraph(jsonInputText, jsonOutputText);
        }

        private IGraphControls InternalCreateGraph(string jsonInputText, string jsonOutputText)
        {
            // Both texts are parsed before building starts, so a syntax error in either one throws
            // before any source is created.
            var json = JsonConvert.DeserializeObject<JsonInputGraphRoot>(jsonInputText);
            var jsonChannels = JsonConvert.DeserializeObject<JsonOutputGraphRoot>(jsonOutputText);
            return InternalCreateGraph(json, jsonChannels);
        }

        private IGraphControls InternalCreateGraph(JsonInputGraphRoot jsonInput, JsonOutputGraphRoot jsonOutput)
        {
            Log.LogInformation("Creating graph");
            // One configuration per graph. The sources builder, the channels builder and the
            // manager all receive this same object, so values written while building sources are
            // visible to the later steps.
            var globalConfig = new GlobalConfiguration();

            var sources = BuildSourcesGraph(jsonInput, globalConfig);
            var channels = BuildChannelsGraph(jsonOutput, globalConfig);
            return BuildGraphManager(globalConfig, sources, channels);
        }

        private BuilderSourcesGraph BuildSourcesGraph(JsonInputGraphRoot json, GlobalConfiguration globalconfig)
        {
            // The director walks the JSON and calls the builder's IBuildSources methods. The
            // builder, not the director, holds the result that is returned.
            var builder = new BuilderSourcesGraph(globalconfig);
            var director = new DirectorSourcesJson(builder);
            director.Build(json);
            return builder;
        }

        private BuilderChannelsGraph BuildChannelsGraph(JsonOutputGraphRoot json, GlobalConfiguration globalconfig)
        {
            var builder = new BuilderChannelsGraph(globalconfig);
            var director = new DirectorChannelsJson(builder);
            director.Build(json);
            return builder;
        }

        private IGraphControls BuildGraphManager(GlobalConfiguration globalconfig, BuilderSourcesGraph sources, BuilderChannelsGraph channels)
        {
            var builder = new GraphManagerBuilder(globalconfig, sources, channels);
            return builder.Build();
        }

        #endregion

        #region IMediaServices
        public ReadOnlyDictionary<string, string> GetMediaInfo(string filename)
        {
            // CreateMediaServices is called on every lookup.
            return CoreFactory.Instance.CreateMediaServices().GetMediaInfo(filename);
        }
        #endregion

        private ILogger _log;
        /// <summary>
        /// Created on first use and cached in _log.
        /// </summary>
        private ILogger Log => _log ?? (_log = LogManager.GetCurrentClassLogger());
    }
}
