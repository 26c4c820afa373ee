/*
 * Base class for monitor objects: it declares the monitor interface's events and the public
 * helpers that raise them, and leaves Dispose to derived classes.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using System;

    using EVTEVO.Controls;
    using EVTEVO.Playback;

    internal abstract class EvtevoCanMonitorBase : IEvtevoCanMonitor
    {
        public double PlaybackRate => throw new NotImplementedException();
        public PlayerState State => throw new NotImplementedException();

        public PlayerBalance Balance
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        #region Events
        public event EventHandler Ended;
        public event EventHandler Error;
        public event EventHandler Tick;
        public event EventHandler VolumeChanged;

        /// <summary>
        /// Each helper raises its event with a new EventArgs, except OnTick, which forwards the
        /// caller's arguments; with no subscribers a helper does nothing.
        /// </summary>
        public void OnEnded() { Ended?.Invoke(this, new EventArgs()); }
        public void OnError() { Error?.Invoke(this, new EventArgs()); }
        public void OnTick(EventArgs e) { Tick?.Invoke(this, e); }
        public void OnVolumeChanged() { VolumeChanged?.Invoke(this, new EventArgs()); }
        #endregion Events

        public void Gain(int channel, int enable)
        {
            throw new NotImplementedException();
        }

        public void Mute(int channel, int enable)
        {
            throw new NotImplementedException();
        }

        public void Mute(int enable)
        {
            throw new NotImplementedException();
        }

        public void Volume(int channel, int level)
        {
            throw new NotImplementedException();
        }

        public void Volume(int level)
        {
            throw new NotImplementedException();
        }

        #region IDisposable
        /// <summary>
        /// Abstract because the base holds no resources; each derived monitor releases its own
        /// graph here.
        /// </summary>
        public abstract void Dispose();
        #endregion IDisposable
    }
}
