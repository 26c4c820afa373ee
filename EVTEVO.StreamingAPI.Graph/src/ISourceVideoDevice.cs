/*
 * A video input. It lists its formats and exposes the one in use. A format can be set either from
 * the list or by name, and each SetFormat returns a bool. It also holds a scaled output
 * resolution.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface ISourceVideoDevice
    {
        string Name { get; }
        List<ISourceVideoProperties> AvailableFormats { get; }

        ISourceVideoProperties CurrentFormat { get; }

        bool SetFormat(ISourceVideoProperties format);
        bool SetFormat(string name);

        VideoResolution ScaledResolution { get; set; }

    }
}
