/*
 * Raises audio level arrays measured before gain and after gain.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IPrePostGainAudioLevels
    {
        event EventHandler<AudioLevelsEventArgs> PreGain;
        event EventHandler<AudioLevelsEventArgs> PostGain;
    }
}
