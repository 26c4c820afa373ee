/*
 * Base class for player objects. It stores the player state and turns state changes into Playing,
 * Paused or Error events, and it supplies public helpers that raise every interface event.
 * Playback operations are virtual, so derived players override the ones they support, and Dispose
 * is left to them.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using System;

    using EVTEVO.Controls;
    using EVTEVO.Playback;

    internal abstract class EvtevoCanPlayBase : IEvtevoCanPlay
    {
        public virtual double Marker => throw new NotImplementedException();

        public double PlaybackRate
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public double SkipRate
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Only derived classes can assign State. Assigning the current value is ignored, so events
        /// fire once per real transition: setting Playing twice raises Playing once.
        /// </summary>
        public PlayerState State
        {
            get { return _playerState; }
            protected set
            {
                if (_playerState != value)
                {
                    _playerState = value;
                    OnStateChanged(value);
                }
            }
        }

        public PlayerBalance Balance
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        #region Events
        public event EventHandler Ended;
        public event EventHandler Error;
        public event EventHandler Paused;
        public event EventHandler Playing;
        public event EventHandler PositionChanged;
        public event EventHandler Tick;
        public event EventHandler VolumeChanged;

        /// <summary>
        /// The raise helpers are public, so derived players can fire events directly. Each helper
        /// passes a new EventArgs, except OnTick, which passes the caller's arguments.
        /// </summary>
        public void OnEnded() { Ended?.Invoke(this, new EventArgs()); }
        public void OnError() { Error?.Invoke(this, new EventArgs()); }
        public void OnPaused() { Paused?.Invoke(this, new EventArgs()); }
        public void OnPlaying() { Playing?.Invoke(this, new EventArgs()); }
        public void OnPositionChanged() { PositionChanged?.Invoke(this, new EventArgs()); }
        public void OnTick(EventArgs e) { Tick?.Invoke(this, e); }
        public void OnVolumeChanged() { VolumeChanged?.Invoke(this, new EventArgs()); }

        /// <summary>
        /// Called by the State setter after the new value is stored, so handlers that read State
        /// see the state that triggered them.
        /// </summary>
        public void OnStateChanged(PlayerState state)
        {
            // Only Playing, Paused and Error have matching events; other states change State quietly.
            switch (state)
            {
                case PlayerState.Playing: OnPlaying(); break;
                case PlayerState.Paused: OnPaused(); break;
                case PlayerState.Error: OnError(); break;
            }
        }
        #endregion Events

        public virtual void Gain(int channel, int enable)
        {
            throw new NotImplementedException();
        }

        public virtual void Mute(int channel, int enable)
        {
            throw new NotImplementedException();
        }

        public virtual void Mute(int enable)
        {
            throw new NotImplementedException();
        }

        public virtual bool Pause()
        {
            throw new NotImplementedException();
        }

        public virtual bool Play()
        {
            throw new NotImplementedException();
        }

        public virtual bool Play(double marker)
        {
            throw new NotImplementedException();
        }

        public virtual void SetEvtevoCanRender(IEvtevoCanRender renderer)
        {
            throw new NotImplementedException();
        }

        public virtual bool Skip(SkipDirection direction)
        {
            throw new NotImplementedException();
        }

        public virtual void Volume(int channel, int level)
        {
            throw new NotImplementedException();
        }

        public virtual void Volume(int level)
        {
            throw new NotImplementedException();
        }

        #region IDisposable
        public abstract void Dispose();
        #endregion IDisposable

        /// <summary>
        /// Players start in Ready, and since events fire only on change, this initial value never
        /// raises an event.
        /// </summary>
        private PlayerState _playerState = PlayerState.Ready;
    }
}
