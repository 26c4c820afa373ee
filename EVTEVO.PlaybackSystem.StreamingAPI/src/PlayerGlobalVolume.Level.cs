/*
 * Remembers the volume level across graph instances. NewGraph stores the new graph's setter and
 * immediately reapplies the remembered level. SetVolume clamps, stores and forwards a level to the
 * current setter.
 */
using System;

using EVTEVO.Playback;
using EVTEVO.StreamingAPI.Graph;

using SelraVan.Shared;

using Microsoft.Extensions.Logging;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Keep track of graph volume as it might get
    /// recreated due to video quality adjustments.
    /// </summary>
    partial class PlayerGlobalVolume
    {
        const int MIN_VOLUME = 0;
        const int MAX_VOLUME = 100;

        Int32 Volume { 
            get { return _volume; }
            set
            {
                // Clamps into 0–100, so 130 is stored as 100 and −5 as 0.
                int Boxin( int x ) => ( x < MIN_VOLUME ) ? MIN_VOLUME : ( x > MAX_VOLUME ) ? MAX_VOLUME : x;
                _volume = Boxin( value );
            }
        }

        /// <summary>
        /// Starts at full volume, so a graph registered before any SetVolume call receives 100.
        /// </summary>
        Int32 _volume = MAX_VOLUME;

        public void NewGraph( Action<Int32> fnSetVolume )
        {
            FnSetVolume = fnSetVolume;
            FnSetVolume( Volume );
        }

        public void SetVolume( Int32 volume )
        {
            Volume = volume;
            FnSetVolume( Volume );
        }
    }
}
