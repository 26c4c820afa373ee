using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal partial class UniViewerSystemAudioDevices
    {
        /// <summary>
        /// Asks the engine for the names of the audio output devices, off the caller's thread.
        /// </summary>
        private Task<IEnumerable<string>> DiscoverAudioDevices()
        {
            return Task.Run(() => (IEnumerable<string>)Config.GetSinkAudioDeviceNames());
        }
    }
}
