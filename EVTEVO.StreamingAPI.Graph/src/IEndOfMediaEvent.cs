/*
 * Lets a source tell subscribers that its media has ended.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IEndOfMediaEvent
    {
        event EventHandler EndOfMedia;
    }
}
