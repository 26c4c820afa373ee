using System.Collections.Generic;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Audio channels.
    /// </summary>
    public interface IEvtevoPlayerAudioChannels
    {
        /// <summary>
        /// Gets the audio channels.
        /// </summary>
        /// <value>The audio channels.</value>
        IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels { get; }
    }

}
