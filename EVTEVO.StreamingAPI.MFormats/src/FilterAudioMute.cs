/*
 * Passes each frame unchanged to one downstream sink, connects upstream as an IFrameSinkable, and
 * is found by name through IsThisYou.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterAudioMute : IFrameSinkable, IFilterConnectable, IFilterSinkConnectable, IFilterFindable, IMutable, IDisposable
    {
        const int MAX_CHANNELS = 128;
        string _name;
        IFrameSinkable _sink;
        static ILogger _log;
        bool _isDisposed = false;

        public static FilterAudioMute Create(string name) { return new FilterAudioMute(name); }

        /// <summary>
        /// MAX_CHANNELS only sets the list's starting capacity; the list holds no entries until
        /// some are added.
        /// </summary>
        private List<bool> _channels = new List<bool>(FilterAudioMute.MAX_CHANNELS);

        private FilterAudioMute(string name)
        {
            _name = name;
            for (int i = 0; i < _channels.Count; ++i) _channels[i] = false;
        }

        /// <summary>
        /// The logger is static, so all instances share one, created on first access.
        /// </summary>
        private static ILogger Log { get { return _log ?? (_log = LogManager.GetCurrentClassLogger()); } }

        public void ProcessFrame(ICoreFrame frame)
        {
            // Without a connected sink, frames are dropped silently.
            _sink?.ProcessFrame(frame);
        }

        /// <summary>
        /// Lets the sink choose its frame shape: the sink's ConnectTo calls back into the matching
        /// AddSink overload here.
        /// </summary>
        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            // A later connection replaces the earlier sink.
            _sink = sink;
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
            return source.AddSink((IFrameSinkable)this);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(_name);
        }

        public void MuteChannel(int channel, bool bMute)
        {
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }
    }
}
