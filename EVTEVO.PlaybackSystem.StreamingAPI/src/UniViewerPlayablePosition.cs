/*
 * Reports the playback marker by calling a supplied position function on every read.
 */
using System;

using EVTEVO.UniViewer;

using Microsoft.Extensions.Logging;

using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayablePosition : IEvtevoPlayerPosition
    {
        Func<Double> FnGetPosition { get; }

        public UniViewerPlayablePosition( Func<Double> fnGetPosition )
        {
            FnGetPosition = fnGetPosition;
        }

        public double Marker
        {
            // Not cached; each read calls the function again.
            get { return FnGetPosition(); }
        }
    }
}
