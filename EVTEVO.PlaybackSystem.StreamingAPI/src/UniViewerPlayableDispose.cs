/*
 * Disposes a set of resources as one unit, marking the player Disposed through the state setter
 * before releasing anything.
 */
using System;
using System.Collections.Generic;

using EVTEVO.Controls;

using Microsoft.Extensions.Logging;

using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    class UniViewerPlayableDispose : IDisposable
    {
        IEnumerable<IDisposable> Disposables { get; }
        Action<LocalPlayerState> SetState { get; }

        /// <summary>
        /// Guards against a second Dispose, which only logs a warning.
        /// </summary>
        bool _isDisposed = false;

        public UniViewerPlayableDispose( IEnumerable<IDisposable> disposables, Action<LocalPlayerState> setstate )
        {
            Disposables = disposables;
            SetState = setstate;
        }

        public void Dispose()
        {
            if( _isDisposed )
            {
                Log.LogWarning( $"UniViewerPlayableDispose has already been disposed!" );
                return;
            }

            _isDisposed = true;
            // The state change comes first, so state listeners see Disposed while the resources
            // are still alive.
            SetState( LocalPlayerState.Disposed );
            foreach( var d in Disposables )
            {
                // Items are disposed in the enumeration order of the collection given to the
                // constructor.
                d.Dispose();
            }
        }

        static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
