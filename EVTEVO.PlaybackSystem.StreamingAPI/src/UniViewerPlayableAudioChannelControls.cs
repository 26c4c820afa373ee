/*
 * Binds one fixed channel index to shared mute and volume delegates, so callers address a channel
 * without passing its number.
 */
using EVTEVO.UniViewer;
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableAudioChannelControls : IEvtevoAudioChannelControls
    {
        Int32 Channel { get; }
        Func<Int32, Boolean, Task> FnMute { get; }
        Func<Int32, Int32, Task> FnVolume { get; }

        public UniViewerPlayableAudioChannelControls( Int32 channel, Func<Int32, Boolean, Task> fnmute, Func<Int32, Int32, Task> fnvolume )
        {
            Channel = channel;
            FnMute = fnmute;
            FnVolume = fnvolume;
        }

        public Task Mute( bool mute )
        {
            // The stored channel is always passed as the first argument.
            return FnMute( Channel, mute );
        }

        public Task Volume( int level )
        {
            return FnVolume( Channel, level );
        }
    }
}
