/*
 * Monitor that starts in the Playing state and never leaves it, and both constructors ignore their
 * file name and renderer. Volume and Mute calls raise VolumeChanged with null event data, Gain
 * does nothing, and Dispose raises Ended.
 */
using EVTEVO.Controls;
using EVTEVO.Playback;
using System;

namespace EVTEVO.Factory.Mocks
{
    public class MockPlaybackMonitor : IEvtevoCanMonitor
    {
        public MockPlaybackMonitor(string filename) 
        { 
            State = PlayerState.Playing;
        }

        public MockPlaybackMonitor(string filename, IEvtevoCanRender renderer) 
        { 
            State = PlayerState.Playing;
        }
        
        /// <summary>
        /// Has no setter and no assignment, so it always reads 0.
        /// </summary>
        public double PlaybackRate { get; }
        
        public PlayerState State { get; private set; }

        public PlayerBalance Balance { get; set; }

        public void Volume(int pChannel, int pLevel)
        {
            // Raises the event only when a subscriber is attached.
            VolumeChanged?.Invoke(this, null);
        }

        public void Volume(int pLevel)
        {
            // Null is passed as the EventArgs, so handlers must not read members of the argument.
            VolumeChanged?.Invoke(this, null);
        }

        public void Mute(int pChannel, int pEnable)
        {
            VolumeChanged?.Invoke(this, null);
        }

        public void Mute(int pEnable)
        {
            VolumeChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Accepts the call and changes nothing; no event is raised.
        /// </summary>
        public void Gain(int pChannel, int pEnable)
        {
        }

        public event EventHandler Ended;
        public event EventHandler Error;
        public event EventHandler Tick;
        public event EventHandler VolumeChanged;

        /// <summary>
        /// Dispose raises Ended when a subscriber is attached.
        /// </summary>
        public void Dispose()
        {
            Ended?.Invoke(this, null);
        }
    }
}
