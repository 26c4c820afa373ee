/*
 * Builds monitor and player objects for media playback, each wrapped around a graph that is
 * created on demand from one lazily loaded recording engine. Both factory paths hand a
 * graph-building delegate to a bridge object. The monitor delegate captures the file name given
 * here, while the player delegate receives its file name as an argument when it is invoked. Every
 * graph pairs a file-reader source with a preview channel on the configured audio output. The
 * engine and the configuration are created on first use and shared by all graphs built afterwards,
 * and Dispose releases the engine.
 */
namespace EVTEVO.PlaybackSystem
{
    using System;

    using SelraVan.Shared;
    using EVTEVO.StreamingAPI.Graph;
    using EVTEVO.Playback;
    using EVTEVO.PlaybackSystem.StreamingAPI;
    using EVTEVO.Controls;

    using Microsoft.Extensions.Logging;

    public sealed class EvtevoPlaybackSystem : IEvtevoPlaybackSystem
    {
        public void SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            LogManager.LoggerFactory = loggerFactory;
            Log.LogInformation("Hello world from the Media Engine based EvtevoPlaybackSystem");
        }

        public IEvtevoPlaybackConfiguration Configuration => PlaybackConfiguration;

        /// <summary>
        /// Same as the three-argument overload, with no renderer, so the monitor sets up no
        /// preview.
        /// </summary>
        public IEvtevoCanMonitor CreateMonitor(string filename, long reftime)
        {
            return CreateMonitor(filename, reftime, null);
        }

        /// <summary>
        /// The graph is not built here; MonitorBridge invokes the delegate from its constructor.
        /// reftime is converted to seconds before it reaches the bridge.
        /// </summary>
        public IEvtevoCanMonitor CreateMonitor(string filename, long reftime, IEvtevoCanRender render)
        {
            return new MonitorBridge(
                    new CreateMonitorGraph(() =>
                    {
                        // Reading StreamingEngine loads the adapter if nothing has yet; the cast
                        // throws if the loaded engine does not implement IConfigureGraph.
                        var builder = (IConfigureGraph)StreamingEngine;

                        IBuildSources sourcesBuilder = builder.SourcesBuilder("Player", "Notewise subsystem playback graph");
                        IBuildChannels channelsBuilder = builder.ChannelsBuilder("Player", "Notewise subsystem playback graph");

                        PlaybackGraphDirectorSources.BuildSources(sourcesBuilder, filename);
                        // Monitor graphs use the layout whose preview filter is named
                        // MonitorPreview, and player graphs use the one named PlayerPreview; both
                        // route audio to the configured output.
                        PlaybackGraphDirectorChannelsNotewiseMonitor.BuildChannels(channelsBuilder, PlaybackConfiguration.AudioOutput);

                        var graph = builder.CreateGraph(sourcesBuilder, channelsBuilder);

                        PlaybackGraphFacade playback = new PlaybackGraphFacade(graph);

                        return playback;
                    }),
                    ToSeconds(reftime),
                    render);
        }

        /// <summary>
        /// Multiplying by 1E-7 reads refTime as 100-nanosecond units, so 30,000,000 becomes 3.0
        /// seconds.
        /// </summary>
        private double ToSeconds(long refTime) => (double) refTime * 1E-7;

        public IEvtevoCanPlay CreatePlayer(IEvtevoSession session)
        {
            return CreatePlayer(session, null);
        }

        /// <summary>
        /// Unlike the monitor delegate, this one captures no file name; whoever invokes it passes
        /// the file name in.
        /// </summary>
        public IEvtevoCanPlay CreatePlayer(IEvtevoSession session, IEvtevoCanRender render)
        {
            return new PlayerBridge(
                    new CreatePlayerGraph(filename =>
                    {
                        var builder = (IConfigureGraph)StreamingEngine;

                        IBuildSources sourcesBuilder = builder.SourcesBuilder("Player", "Notewise subsystem playback graph");
                        IBuildChannels channelsBuilder = builder.ChannelsBuilder("Player", "Notewise subsystem playback graph");

                        PlaybackGraphDirectorSources.BuildSources(sourcesBuilder, filename);
                        PlaybackGraphDirectorChannelsNotewise.BuildChannels(channelsBuilder, PlaybackConfiguration.AudioOutput);

                        var graph = builder.CreateGraph(sourcesBuilder, channelsBuilder);

                        PlaybackGraphFacade playback = new PlaybackGraphFacade(graph);

                        return playback;
                    }),
                    session,
                    render);
        }


        #region IDisposable
        /// <summary>
        /// The flag turns repeat calls into a logged warning, so the engine is disposed only once.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                Log.LogWarning("EvtevoPlaybackSystem is already disposed!");
                return;
            }

            _isDisposed = true;
            Log.LogInformation("Disposing: EvtevoPlaybackSystem, goodbye.");

            _engine?.Dispose();
            _engine = null;
        }
        #endregion IDisposable

        /// <summary>
        /// The adapter is created by reflection on first access and receives the logger factory
        /// that is current at that moment; a later SetLoggerFactory call does not reach an engine
        /// that is already loaded.
        /// </summary>
        private IRecordingEngine StreamingEngine
        {
            get
            {
                if (_engine == null)
                {
                    _engine = RecordingAdapterLoader.LoadBackendAdapter(BackendAdapterName.MFormats);
                    _engine.SetLoggerFactory(LogManager.LoggerFactory);
                }

                return _engine;
            }
        }

        /// <summary>
        /// Built once around the same engine and then reused; its AudioOutput selects the audio
        /// device for every graph built in this class.
        /// </summary>
        private PlaybackConfiguration PlaybackConfiguration => _config ?? (_config = new PlaybackConfiguration(StreamingEngine));

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private IRecordingEngine _engine = null;
        private PlaybackConfiguration _config = null;
        private bool _isDisposed = false;
    }
}
