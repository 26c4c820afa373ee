using System;
using EVTEVO.Recording;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Audio levels.
    /// </summary>
    public interface IEvtevoAudioLevels
    {
        /// <summary>
        /// Occurs when audio levels.
        /// </summary>
        event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels;
    }
}
