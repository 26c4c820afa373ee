/*
 * Provides a session API object whose members all report that the player has been disposed, so
 * callers get an ObjectDisposedException instead of acting on the player. Property accessors and
 * event add and remove accessors throw at once, while the asynchronous commands return an already
 * faulted Task carrying the exception. Each failure builds a fresh exception named after the name
 * given to the constructor. Dispose is the one member that does nothing.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.Controls;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerPlayerDisposed : IUniViewerPlayerSessionAPI
    {
        /// <summary>
        /// Used as the object name of every exception raised here; it is fixed at construction.
        /// </summary>
        private string ObjectName { get; }

        public UniViewerPlayerDisposed(string objectname)
        {
            // A null name falls back to the class name, so the exception always carries a non-null
            // object name.
            ObjectName = objectname ?? nameof(UniViewerPlayerDisposed);
        }

        /// <summary>
        /// Builds a new ObjectDisposedException on each read rather than caching one, so each throw
        /// or faulted task gets its own instance.
        /// </summary>
        private ObjectDisposedException DisposedException
        {
            get
            {
                return new ObjectDisposedException(ObjectName);
            }
        }

        private void Throw()
        {
            throw DisposedException;
        }

        /// <summary>
        /// The generic form has a return type so it fits where a value is required, such as the
        /// State and PlaybackRate getters, even though it never returns.
        /// </summary>
        private T Throw<T>()
        {
            throw DisposedException;
        }

        /// <summary>
        /// Asynchronous members use this instead of throwing, so the call itself returns and the
        /// failure appears when the returned Task is awaited or inspected.
        /// </summary>
        private Task TaskFromException()
        {
            return Task.FromException(DisposedException);
        }

        /// <summary>
        /// Left empty, so repeated disposal does not throw.
        /// </summary>
        public void Dispose()
        {
        }
        
        public PlayerState State => Throw<PlayerState>();

        /// <summary>
        /// Subscribing or unsubscribing throws at once, so no handler is ever stored; the same
        /// holds for every event below.
        /// </summary>
        public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged
        {
            add
            {
                Throw();
            }

            remove
            {
                Throw();
            }
        }

        public event EventHandler Ended
        {
            add
            {
                Throw();
            }

            remove
            {
                Throw();
            }
        }

        public event EventHandler<PlayerErrorEventArgs> Error
        {
            add
            {
                Throw();
            }

            remove
            {
                Throw();
            }
        }

        public event EventHandler Tick
        {
            add
            {
                Throw();
            }

            remove
            {
                Throw();
            }
        }

        public event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels
        {
            add
            {
                Throw();
            }

            remove
            {
                Throw();
            }
        }

        public event EventHandler<MediaChangedEventArgs> MediaChanged
        {
            add
            {
                Throw();
            }

            remove
            {
                Throw();
            }
        }

        public Task StartAsync()
        {
            return TaskFromException();
        }

        public Task StopAsync()
        {
            return TaskFromException();
        }

        public Task PauseAsync()
        {
            return TaskFromException();
        }

        public Task ResumeAsync()
        {
            return TaskFromException();
        }

        public Task SkipAsync(SkipDirection direction, double skip)
        {
            return TaskFromException();
        }

        /// <summary>
        /// Expression-bodied properties like this one throw directly instead of calling
        /// Throw&lt;T&gt;; the effect is the same.
        /// </summary>
        public double Marker => throw DisposedException;

        public Task StartAsync(double position)
        {
            return TaskFromException();
        }

        public Task DragAsync(double position)
        {
            return TaskFromException();
        }

        public Task Mute(bool mute)
        {
            return TaskFromException();
        }

        public Task Volume(int level)
        {
            return TaskFromException();
        }

        public Task SetAudioOutput(string deviceName)
        {
            return TaskFromException();
        }

        public Task SetOutputChannels(EvtevoAudioOutputChannels channels)
        {
            return TaskFromException();
        }

        public double PlaybackRate
        {
            get
            {
                return Throw<double>();
            }

            set
            {
                Throw();
            }
        }

        /// <summary>
        /// Methods returning Task&lt;T&gt; fault through the generic Task.FromException so the
        /// result type matches the interface.
        /// </summary>
        public Task<string[]> SaveSessionSegmentAsync(string filename, double markin, double markout)
        {
            return Task.FromException<string[]>(DisposedException);
        }

        public double SessionMarker => throw DisposedException;

        public double AdjustedMarker => throw DisposedException;

        public Task SetAdjustedMarkerAsync(double adjustedMarker)
        {
            return TaskFromException();
        }

        public IEvtevoMedia CurrentMedia => throw DisposedException;

        public System.Collections.Generic.IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels => throw DisposedException;

        public Task SetD3DRenderer(IEvtevoCanRender renderer)
        {
            return TaskFromException();
        }

        public Task<bool> SaveMediaSegmentAsync(string filename, double markin, double markout)
        {
            return Task.FromException<bool>(DisposedException);
        }

        public System.Collections.Generic.IReadOnlyList<IEvtevoUniViewerSessionMedia> Media => throw DisposedException;
    }
}
