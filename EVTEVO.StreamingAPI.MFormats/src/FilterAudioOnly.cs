/*
 * Takes a list of video frames plus one audio frame, discards the video, and forwards only the
 * audio frame to one single-frame sink. Upstream it connects as an IMultiFrameSinkable.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterAudioOnly : IMultiFrameSinkable, IFilterConnectable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        string _name;
        bool _isDisposed = false;

        private Action<ICoreFrame> Sink { get; set; }

        public static FilterAudioOnly Create(string name) { return new FilterAudioOnly(name); }
        
        private FilterAudioOnly(string name)
        {
            _name = name;
            // The default no-op sink drops frames until AddSink supplies one.
            Sink = a => { };
        }

        public void ProcessFrames(CoreFrameList videoFrames, ICoreFrame audioFrame)
        {
            // A frame set with no audio produces no output at all.
            if (audioFrame == null) return;
            Sink(audioFrame);
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            // Keeps the sink's ProcessFrame as a delegate; a later call replaces it.
            Sink = sink.ProcessFrame;
            return true;
        }

        /// <summary>
        /// Only single-frame sinks are accepted downstream; the paired and list shapes are refused.
        /// </summary>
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
            return source.AddSink((IMultiFrameSinkable)this);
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
