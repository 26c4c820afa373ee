/*
 * Lists the video input names and turns one name into a device object.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IConfigureSourceVideoDevices
    {
        List<string> GetSourceVideoDeviceNames();

        ISourceVideoDevice RealizeVideoDevice(string name);
    }
}
