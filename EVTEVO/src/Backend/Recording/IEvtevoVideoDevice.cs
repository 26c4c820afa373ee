/*
 * A video input device that lists its resolutions as strings; SetResolution reports success as a
 * bool.
 */
using System.Collections.Generic;

namespace EVTEVO.Backend.Recording
{
    public interface IEvtevoVideoDevice
    {
        string Name { get; }
        List<string> AvailableResolutions { get; }

        bool SetResolution(string resolution);
    }
}
