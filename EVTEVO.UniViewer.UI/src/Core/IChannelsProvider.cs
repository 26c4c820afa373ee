/*
 * Exposes a list of session channel models to callers.
 */
using System.Collections.Generic;
using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.Core
{
    public interface IChannelsProvider
    {
        IList<SessionChannelModel> Channels { get; }
    }
}
