/*
 * Receives a video frame and an audio frame together, copies the audio into the video frame, and
 * forwards that same video frame to one downstream single-frame sink. Upstream it connects as an
 * IAVFramesSinkable, and downstream it accepts only IFrameSinkable, refusing the other shapes by
 * returning false.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterAudioMerge : IAVFramesSinkable, IFilterConnectable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        string _name;
        bool _isDisposed = false;

        private Action<ICoreFrame> Sink { get; set; }

        public static FilterAudioMerge Create(string name) { return new FilterAudioMerge(name); }
        
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private FilterAudioMerge(string name)
        {
            _name = name;
            // A no-op sink means frames are dropped until a sink is connected.
            Sink = f => { };
        }

        public void ProcessFrames(ICoreFrame videoFrame, ICoreFrame audioFrame)
        {
            Sink(FilterAudioMerge.Merge(videoFrame, audioFrame));
        }

        /// <summary>
        /// Static so FilterFrameMerge can reuse it. A null audio frame leaves the video frame
        /// unchanged, and the returned frame is always the video frame itself.
        /// </summary>
        public static ICoreFrame Merge(ICoreFrame videoFrame, ICoreFrame audioFrame)
        {
            if (audioFrame != null)
                videoFrame.CopyAudioFrom(audioFrame);
            return videoFrame;
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            // Replaces any earlier sink, since only one is kept.
            Sink = sink.ProcessFrame;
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

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IAVFramesSinkable)this);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(_name);
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }
    }

}
