/*
 * Selects one frame from an incoming list by a switch index that can change at run time. It sends
 * that frame to a single-frame sink and, together with the audio frame, to a paired audio-video
 * sink. Both sinks start as no-ops, so either, both or neither can be connected.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterSwitchedOutput : IMultiFrameSinkable, IFilterConnectable, IFilterSinkConnectable, ISwitchable, IFilterFindable, IDisposable
    {
        string _name;
        int _switchIndex;
        bool _isDisposed = false;

        private Action<ICoreFrame> Sink { get; set; }
        private Action<ICoreFrame, ICoreFrame> SinkAV { get; set; }

        public static FilterSwitchedOutput Create(string name, int defaultIndex) { return new FilterSwitchedOutput(name, defaultIndex); }
        
        private FilterSwitchedOutput(string name, int defaultIndex)
        {
            _name = name;
            _switchIndex = defaultIndex;
            Sink = a => { };
            SinkAV = (a, b) => { };
        }

        public void ProcessFrames(CoreFrameList videoFrames, ICoreFrame audioFrame)
        {
            // An empty list or an index outside it drops the whole set without error.
            if (!IsValidState(videoFrames.Count)) return;
            
            ICoreFrame videoFrame = videoFrames[_switchIndex];
            // A selected entry with no underlying MFFrame throws instead of being skipped.
            if (videoFrame.AsMFFrame() is null) throw new ApplicationException("Video frame is null or empty");
            
            Sink(videoFrame);
            SinkAV(videoFrame, audioFrame);
        }

        private bool IsValidState(int numberOfFrames)
        {
            if (numberOfFrames == 0)
                return false;

            if (_switchIndex < 0 || _switchIndex >= numberOfFrames)
                return false;
            
            return true;
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            Sink = sink.ProcessFrame;
            return true;
        }

        /// <summary>
        /// Accepts a paired sink, which is the shape FilterAudioMerge registers as when it
        /// connects.
        /// </summary>
        bool IFilterConnectable.AddSink(IAVFramesSinkable sink)
        {
            SinkAV = sink.ProcessFrames;
            return true;
        }

        bool IFilterConnectable.AddSink(IMultiFrameSinkable sink)
        {
            return false;
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IMultiFrameSinkable)this);
        }
        /// <summary>
        /// Any index is accepted and true is always returned. Range is checked only per frame set,
        /// so SwitchTo(3) with three frames drops output until a valid index is set.
        /// </summary>
        public bool SwitchTo(int index)
        {
            _switchIndex = index;
            return true;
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
