/*
 * Base playback exception with the usual three constructors.
 */
using EVTEVO.Playback;
using System;

namespace EVTEVO.UniViewer
{
    public class EvtevoPlaybackException : Exception
    {
        public EvtevoPlaybackException()
        {
        }

        public EvtevoPlaybackException(string message) : base(message)
        {
        }

        public EvtevoPlaybackException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Marked obsolete with error set to true, so any use of this type fails to compile;
    /// InvalidOperationException replaces it.
    /// </summary>
    [Obsolete("Use InvalidOperationException instead", true)]
    public class EvtevoPlaybackInvalidStateException : EvtevoPlaybackException 
    {
        public EvtevoPlaybackInvalidStateException(string message) : base(message)
        {
        }
    }
}
