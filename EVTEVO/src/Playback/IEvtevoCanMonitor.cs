using System;

namespace EVTEVO.Playback
{
    /// <summary>
    /// Monitor for a single file, without play, pause or seek control.
    /// </summary>
    public interface IEvtevoCanMonitor : IDisposable
    {
        event EventHandler Ended;
        
        event EventHandler Error;
        
        event EventHandler Tick;
        
        event EventHandler VolumeChanged;
        
        double PlaybackRate { get; }
        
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

        /// <summary>
        /// Overloads without a channel apply to all channels.
        /// </summary>
        void Volume(int channel, int level);
        
        void Volume(int level);

        void Mute(int channel, int enable);
        
        void Mute(int enable);

        void Gain(int channel, int enable);
    }
}
