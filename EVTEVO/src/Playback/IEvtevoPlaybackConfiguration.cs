/*
 * Playback settings: the selected audio output name and the device names it can be chosen from,
 * listed synchronously or asynchronously.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace EVTEVO.Playback
{
    public interface IEvtevoPlaybackConfiguration
    {
        string AudioOutput { get; set; }
        string[] GetAudioDevices();
        Task<IEnumerable<string>> GetAudioDevicesAsync();
    }
}
