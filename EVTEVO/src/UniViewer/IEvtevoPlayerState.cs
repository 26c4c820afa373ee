using System;
using EVTEVO.Playback;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Gets the state of the player.
    /// </summary>
    public interface IEvtevoPlayerState
    {
        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        PlayerState State { get; }

        /// <summary>
        /// Raised when the value of State changes.
        /// </summary>
        event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged;
    }
}
