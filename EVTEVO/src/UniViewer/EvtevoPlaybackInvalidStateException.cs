/*
 * Event data for the player: a new player state, an error message with detail, and a changed media
 * item. Each is fixed at construction through get-only properties.
 */
using EVTEVO.Playback;
using System;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// A plain class, not derived from EventArgs, that carries only the new state.
    /// </summary>
    public class PlayerStateChangedEventArgs
    {
        public PlayerStateChangedEventArgs(PlayerState state)
        {
            State = state;
        }
        public PlayerState State { get; }
    }

    public class PlayerErrorEventArgs : EventArgs
    {
        public PlayerErrorEventArgs()
        {
        }

        public PlayerErrorEventArgs(string message, string detail)
        {
            Message = message;
            Detail = detail;
        }

        /// <summary>
        /// Properties are assigned by the constructor; they are null when the parameterless constructor is used.
        /// </summary>
        public string Message { get; }

        public string Detail { get; }
    }

    public class MediaChangedEventArgs : EventArgs
    {
        public MediaChangedEventArgs(IEvtevoMedia media)
        {
            Media = media;
        }

        public IEvtevoMedia Media { get; }
    }
}
