/*
 * Returns the names of the audio output devices.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IConfigureSinkAudioDevices
    {
        List<string> GetSinkAudioDeviceNames();
    }
}
