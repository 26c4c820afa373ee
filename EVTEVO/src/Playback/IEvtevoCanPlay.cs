using System;
using EVTEVO.Controls;

namespace EVTEVO.Playback
{
    /// <summary>
    /// Session player with transport, skip and per-channel audio controls.
    /// </summary>
    public interface IEvtevoCanPlay : IDisposable
    {
        event EventHandler Ended;
        
        event EventHandler Error;
        
        event EventHandler Paused;
        
        event EventHandler Playing;
        
        event EventHandler PositionChanged;
        
        event EventHandler Tick;
        
        event EventHandler VolumeChanged;
        
        /// <summary>
        /// Current playback position, updated by Play(marker) and Skip.
        /// </summary>
        double Marker { get; }
        
        double PlaybackRate { get; set; }
        
        /// <summary>
        /// Distance moved by each Skip call, forward or back.
        /// </summary>
        double SkipRate { get; set; }
        
        PlayerState State { get; }

        /// <summary>
        /// Generic setting to change the state of
        /// the speaker volume. As of this
        /// moment, only support mono and stereo modes.
        ///
        /// This will raise an event which can be listened
        /// to in order to update user interface components.
        /// </summary>
        PlayerBalance Balance { get; set; }

        bool Play();
        
        bool Play(double marker);
        
        bool Pause();

        /// <summary>
        /// Returns whether the skip was applied.
        /// </summary>
        bool Skip(SkipDirection direction);
        
        void Volume(int channel, int level);
        
        void Volume(int level);

        void Mute(int channel, int enable);
        
        void Mute(int enable);

        void Gain(int channel, int enable);

        /// <summary>
        /// If this method is to be called, it must
        /// be called BEFORE initializing the player
        /// in order for this to work.
        /// </summary>
        void SetEvtevoCanRender(IEvtevoCanRender renderer);
    }
}
