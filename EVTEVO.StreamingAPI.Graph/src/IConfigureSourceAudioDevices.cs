/*
 * Lists the audio input names and turns one name into a device object.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IConfigureSourceAudioDevices
    {
        List<string> GetSourceAudioDeviceNames();

        ISourceAudioDevice RealizeAudioDevice(string name);
    }
}
