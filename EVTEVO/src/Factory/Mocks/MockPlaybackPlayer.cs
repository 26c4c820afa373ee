/*
 * Player that only tracks state and position in memory. It starts Ready; Play and Pause switch the
 * state and raise Playing or Paused, and Skip moves the marker by SkipRate while raising seek and
 * position events. Both constructors ignore the session and renderer, and Volume and Mute calls
 * only raise VolumeChanged.
 */
using EVTEVO.Controls;
using EVTEVO.Playback;
using System;

namespace EVTEVO.Factory.Mocks
{
    public class MockPlaybackPlayer : IEvtevoCanPlay
    {
        public MockPlaybackPlayer(IEvtevoSession session) 
        { 
            State = PlayerState.Ready;
        }

        public MockPlaybackPlayer(IEvtevoSession session, IEvtevoCanRender renderer) 
        { 
            State = PlayerState.Ready;
        }
        
        public double Marker { get; private set; }
        
        public double PlaybackRate { get; set; }
        
        public double SkipRate { get; set; }
        
        public PlayerState State { get; private set; }

        public PlayerBalance Balance { get; set; }

        public bool Play()
        {
            // The parameterless overload always restarts from position 0, not from the current
            // marker.
            Marker = 0;
            State = PlayerState.Playing;
            Playing?.Invoke(this, null);
            return true;
        }

        public bool Play(double marker)
        {
            // Any marker value is accepted here, including a negative one; only Skip clamps at 0.
            Marker = marker;
            State = PlayerState.Playing;
            Playing?.Invoke(this, null);
            return true;
        }

        public bool Pause()
        {
            // No state check is made, so Pause succeeds from any state, even Ready.
            State = PlayerState.Paused;
            Paused?.Invoke(this, null);
            return true;
        }

        public bool Skip(SkipDirection direction)
        {
            // SeekBegin fires before the marker moves, and SeekEnd and PositionChanged fire after
            // it, so handlers of the last two see the new Marker.
            SeekBegin?.Invoke(this, null);
            // Backward negates SkipRate. For example, with Marker 3 and SkipRate 5, a forward skip
            // gives 8, and a backward skip gives 3 - 5 = -2, which is clamped to 0.
            Marker = CalculateNewMarkerFromSkip(direction == SkipDirection.Forward ? SkipRate : -SkipRate);
            SeekEnd?.Invoke(this, null);
            PositionChanged?.Invoke(this, null);
            return true;
        }

        private double CalculateNewMarkerFromSkip(double skip)
        {
            var newMarker = Marker + skip;
            // Only the lower end is clamped; no upper bound is applied.
            if (newMarker < 0) return 0;
            return newMarker;
        }

        public void Volume(int pChannel, int pLevel)
        {
            VolumeChanged?.Invoke(this, null);
        }

        public void Volume(int pLevel)
        {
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

        public void Gain(int pChannel, int pEnable)
        {
        }

        public event EventHandler Ended;
        public event EventHandler Error;
        public event EventHandler Paused;
        public event EventHandler Playing;
        public event EventHandler PositionChanged;
        public event EventHandler SeekBegin;
        public event EventHandler SeekEnd;
        public event EventHandler Tick;
        public event EventHandler VolumeChanged;

        /// <summary>
        /// Raises Ended if it has a subscriber.
        /// </summary>
        public void Dispose()
        {
            Ended?.Invoke(this, null);
        }

        public void SetEvtevoCanRender(IEvtevoCanRender renderer)
        {
        }
    }
}
