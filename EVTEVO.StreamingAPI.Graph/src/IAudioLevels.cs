/*
 * Lets a component publish arrays of audio levels to subscribers.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IAudioLevels
    {
        event EventHandler<AudioLevelsEventArgs> AudioLevels;
    }
}
