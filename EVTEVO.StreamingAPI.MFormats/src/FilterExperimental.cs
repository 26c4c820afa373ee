/*
 * A single-frame filter node with one downstream sink, found by name, which releases its
 * SoundTouchLibrary when disposed.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using EVTEVO.StreamingAPI.MFormats.Shared;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterExperimental : IFrameSinkable, IFilterSinkConnectable, IFilterConnectable, IFilterFindable, IDisposable
    {
        const int ChannelCount = 8;

        private string Name { get; }
        private IFrameSinkable Sink { get; set; }

        private SoundTouchLibrary SoundTouch { get; }

        bool _isDisposed;
        public static FilterExperimental Create(string name) { return new FilterExperimental(name); }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private FilterExperimental(string name)
        {
            Name = name;
        }

        public void ProcessFrame(ICoreFrame frame)
        {
        }

        /// <summary>
        /// Registers upstream as an IFrameSinkable, so the source calls ProcessFrame with one frame
        /// at a time.
        /// </summary>
        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IFrameSinkable)this);
        }

        /// <summary>
        /// The sink picks the overload by calling back through ConnectTo. Only the IFrameSinkable
        /// overload accepts; the list and paired shapes return false.
        /// </summary>
        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            // A later connection replaces the earlier sink.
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

        /// <summary>
        /// The flag makes a second Dispose call do nothing, and the null-conditional call tolerates
        /// a null SoundTouch.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            SoundTouch?.Dispose();
        }
    }
}
