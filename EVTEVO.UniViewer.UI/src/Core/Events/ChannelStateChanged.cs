/*
 * A message wrapping a list of channel models; the list reference is stored as given, not copied,
 * and is read-only.
 */
using EVTEVO.UniViewer.UI.Models;
using System.Collections.Generic;

namespace EVTEVO.UniViewer.UI.Core.Events;

public class ChannelStateChanged
{
    public ChannelStateChanged(IList<SessionChannelModel> channels)
    {
        Channels = channels;
    }

    public IList<SessionChannelModel> Channels { get; }
}
