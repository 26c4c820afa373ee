/*
 * Global mute and volume built on a single volume delegate. Mute sends zero. Unmute restores the
 * last volume set through Volume.
 */
using EVTEVO.UniViewer;
using SelraVan.Shared;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableGlobalControls : IEvtevoPlayerGlobalControls
    {
        Func<bool, Task> SetMute { get; }
        Func<Int32, Task> SetVolume { get; }
        /// <summary>
        /// Remembered level for unmuting; starts at 100.
        /// </summary>
        Int32 CurrentVolume { get; set; } = MAX_VOLUME;
        const Int32 MAX_VOLUME = 100;

        public UniViewerPlayableGlobalControls(
            Func<bool, Task> setmute,
            Func<Int32, Task> setvolume )
        {
            SetMute = setmute;
            SetVolume = setvolume;
        }

        public Task Mute( bool mute )
        {
            Log.LogInformation( $"UniViewer player: GLOBAL MUTE: mute = {mute}" );
            if( mute )
            {
                // Muting does not change CurrentVolume, so a later unmute restores the prior
                // level.
                return SetVolume( 0 );
            }

            // A Volume call made while muted overwrites CurrentVolume and sends that level at
            // once.
            return SetVolume( CurrentVolume );
        }

        public Task Volume( int level )
        {
            int boxin( int x ) => ( x < 0 ) ? 0 : ( x > MAX_VOLUME ) ? MAX_VOLUME : x;
            Log.LogInformation( $"UniViewer player: GLOBAL VOLUME: volume = {level}" );
            // Clamps into 0–100, for example 150 becomes 100 and −10 becomes 0, before storing and
            // sending it.
            level = boxin( level );
            CurrentVolume = level;
            return SetVolume( level );
        }

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
