/*
 * Exposes factory, audio-device and media services that share one recording engine. Each service
 * is created on first read and cached. Each receives a delegate that reads the Engine property
 * rather than the engine itself, so no adapter is loaded until a service invokes that delegate.
 * Dispose releases the engine and clears the field but keeps the cached services.
 */
namespace EVTEVO.PlaybackSystem
{
    using System;

    using SelraVan.Shared;
    using EVTEVO.StreamingAPI.Graph;
    using EVTEVO.UniViewer;
    using EVTEVO.PlaybackSystem.StreamingAPI;

    using Microsoft.Extensions.Logging;

    public sealed class EvtevoUniViewerSystem : IEvtevoUniViewerSystem
    {
        public void SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            LogManager.LoggerFactory = loggerFactory;
            Log.LogInformation("Hello world from the Media Engine based EvtevoUniViewerSystem");
        }

        /// <summary>
        /// The lambda defers engine loading until the service calls it, and every service reaches
        /// the same engine instance through it.
        /// </summary>
        public IEvtevoUniViewerFactory Factory => _factory ?? (_factory = new UniViewerSystemFactory(
            ()=> Engine));
        public IEvtevoUniViewerAudioDevices Audio => _audio ?? (_audio = new UniViewerSystemAudioDevices(
            ()=> Engine));
        public IEvtevoUniViewerMedia Media => _media ?? (_media = new UniViewerSystemMedia(
            () => Engine));

        #region IDisposable
        public void Dispose()
        {
            if (_isDisposed)
            {
                Log.LogWarning("EvtevoUniViewerSystem is already disposed!");
                return;
            }

            _isDisposed = true;
            Log.LogInformation("Disposing: EvtevoUniViewerSystem, goodbye.");

            _engine?.Dispose();
            _engine = null;
        }
        #endregion IDisposable


        /// <summary>
        /// Loads the adapter by reflection on first access and passes it the logger factory that is
        /// current at that moment.
        /// </summary>
        private IRecordingEngine Engine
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

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private IRecordingEngine _engine = null;
        private IEvtevoUniViewerFactory _factory = null;
        private IEvtevoUniViewerAudioDevices _audio = null;
        private IEvtevoUniViewerMedia _media = null;
        private bool _isDisposed = false;
    }
}
