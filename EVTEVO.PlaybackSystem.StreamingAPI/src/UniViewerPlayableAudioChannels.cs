/*
 * Lazily builds and caches one control object per audio channel, each forwarding to the same mute
 * and volume delegates with its own index.
 */
using EVTEVO.UniViewer;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableAudioChannels : IEvtevoPlayerAudioChannels
    {
        Func<Int32, Boolean, Task> FnMute { get; }
        Func<Int32, Int32, Task> FnVolume { get; }

        IReadOnlyList<IEvtevoAudioChannelControls> _audioChannels;

        public UniViewerPlayableAudioChannels( Func<Int32, Boolean, Task> fnmute, Func<Int32, Int32, Task> fnvolume )
        {
            FnMute = fnmute;
            FnVolume = fnvolume;
        }

        public IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels
        {
            get
            {
                if( _audioChannels == null )
                {
                    // Fixed channel count: indices 0 through 15.
                    var count = 16;
                    var list = new List<IEvtevoAudioChannelControls>( count );

                    for( Int32 ii = 0; ii < count; ii++ )
                    {
                        var cc = new UniViewerPlayableAudioChannelControls( ii, FnMute, FnVolume );
                        list.Add( cc );
                    }

                    // Cached, so every later read returns the same list and the same control
                    // instances.
                    _audioChannels = list;
                }

                return _audioChannels;
            }
        }
    }
}
