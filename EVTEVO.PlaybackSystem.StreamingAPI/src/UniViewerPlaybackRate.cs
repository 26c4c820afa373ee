/******************************************************************************
*
*   UniViewerPlaybackRate.cs
*
******************************************************************************/

using System;

using EVTEVO.UniViewer;

using Microsoft.Extensions.Logging;

using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlaybackRate : IEvtevoPlaybackRate
    {
        /// <summary>
        /// Applies a new rate to the graph; called only on an actual change.
        /// </summary>
        Action<Double> Setter { get; }

        public UniViewerPlaybackRate( Action<Double> setter )
        {
            Setter = setter;
        }

        /// <summary>
        /// Starts at normal speed, so setting 1.0 before any other value is logged but never
        /// reaches Setter.
        /// </summary>
        Double _rate = 1.0;

        public Double PlaybackRate
        {
            get { return _rate; }
            set
            {
                Log.LogInformation( $"UniViewer player: PLAYBACK RATE: rate = {value}" );
                // Exact double comparison, so any differing value, however small the difference,
                // is forwarded.
                if( value != _rate )
                {
                    _rate = value;
                    Setter( value );
                }
            }
        }

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
