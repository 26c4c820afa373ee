using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer audio devices interface.
    /// </summary>
    public interface IEvtevoUniViewerAudioDevices
    {
        /// <summary>
        /// Discover Audio Devices.
        /// </summary>
        /// <returns>The audio devices.</returns>
        /// <param name="rediscover">Rediscover.</param>
        Task<IEnumerable<string>> DiscoverAudioDevicesAsync(bool rediscover);
    }
}
