/*
 * Changes the tempo of audio by passing every frame through SoundTouch and building outgoing
 * frames from its output. Each incoming frame's audio is pushed in. Then, for each full frame's
 * worth of processed samples, a copy of the incoming frame is refilled from SoundTouch and sent to
 * one sink. SoundTouch is created on the first frame, and the playback rate can be changed at any
 * time.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;
using EVTEVO.StreamingAPI.MFormats.Shared;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterSpeedControl : IFrameSinkable, IFilterSinkConnectable, IFilterConnectable, IFilterFindable, IPlaybackRate, IDisposable
    {
        bool _isInitialized;
        bool _isDisposed = false;

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private string Name { get; }
        private IFrameSinkable Sink { get; set; }

        int ChannelCount { get; set; } = 8;
        double PlaybackRate { get; set; } = 1.0;
        private SoundTouchLibrary SoundTouch { get; set; }
        public static FilterSpeedControl Create(string name) { return new FilterSpeedControl(name); }

        private FilterSpeedControl(string name)
        {
            Name = name;
            Boolean isAvailable = SoundTouchLibrary.IsAvailable;

            Log.LogInformation($"isAvailable = {isAvailable}");
        }

        /// <summary>
        /// Channel count comes from the first frame, and the sample rate is fixed at 48000. Tempo
        /// takes the stored playback rate, while rate and pitch stay at 1.
        /// </summary>
        private void InitializeSoundTouch(ICoreFrame frame)
        {
            ChannelCount = frame.GetChannelCount();
            
            SoundTouch = new SoundTouchLibrary();
            SoundTouch.SampleRate = 48000;
            SoundTouch.Tempo = (float)PlaybackRate;
            SoundTouch.Rate = 1.0f;
            SoundTouch.Pitch = 1.0f;
            SoundTouch.Channels = (uint)ChannelCount;
            _isInitialized = true;
        }

        public void ProcessFrame(ICoreFrame frame)
        {
            if (!_isInitialized) InitializeSoundTouch(frame);

            frame.PushAudioToSoundTouch(SoundTouch);

            // Output is counted in whole frames of the incoming frame's size. For example, 4000
            // samples available at 1600 per frame send two frames and leave 800 inside SoundTouch
            // for the next call.
            int availableSamples = (int)SoundTouch.AvailableSampleCount;
            int frameSamples = frame.SamplesPerFrame;

            // Depending on tempo and buffered samples, one call may send no frame or several.
            while (availableSamples >= frameSamples)
            {
                using (ICoreFrame newFrame = frame.Clone(false))
                {
                    newFrame.PullAudioFromSoundTouch(SoundTouch);
                    Sink?.ProcessFrame(newFrame);
                }
                availableSamples -= frameSamples;
            }
        }

        void SendUpdatedFrame(ICoreFrame frame)
        {

        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IFrameSinkable)this);
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            Sink = sink;
            return true;
        }

        bool IFilterConnectable.AddSink(IAVFramesSinkable sink)
        {
            return false;
        }

        bool IFilterConnectable.AddSink(IMultiFrameSinkable sink)
        {
            return false;
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(Name);
        }

        public void SetPlaybackRate(double rate)
        {
            // Before the first frame, only the stored value changes and is applied at
            // initialization; afterwards the tempo is updated directly.
            PlaybackRate = rate;
            if (SoundTouch != null)
                SoundTouch.Tempo = (float)rate;
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            SoundTouch?.Dispose();
            SoundTouch = null;
        }
    }
}
