/*
 * Lists audio devices and keeps the list until a rediscovery is requested. The engine is fetched
 * through the supplied function on each access. Its IConfigureSinkAudioDevices view, by contrast,
 * is cast once and kept.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVTEVO.UniViewer;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal partial class UniViewerSystemAudioDevices : IEvtevoUniViewerAudioDevices
    {
        private readonly Func<IRecordingEngine> _fnEngine;
        private IRecordingEngine Engine => _fnEngine();
        private IConfigureSinkAudioDevices _config;
        private IConfigureSinkAudioDevices Config => 
            _config ?? (_config = (IConfigureSinkAudioDevices) Engine);
        private IEnumerable<string> _audioDevices;

        public UniViewerSystemAudioDevices(Func<IRecordingEngine> fnEngine)
        {
            _fnEngine = fnEngine;
        }

        public async Task<IEnumerable<string>> DiscoverAudioDevicesAsync(bool rediscover)
        {
            // A null result from discovery leaves the cache empty, so the next call discovers
            // again even without rediscover.
            if (rediscover || _audioDevices == null)
            {
                _audioDevices = await DiscoverAudioDevices().ConfigureAwait(false);
            }
            return _audioDevices;
        }
    }
}
