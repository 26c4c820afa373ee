/*
 * Fans each frame out to every attached single-frame sink, in the order they were added, passing
 * the same frame instance to each. Unlike the other filters it keeps a list of sinks, so repeated
 * AddSink calls add rather than replace.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    class RecorderFrameTee : IFrameSinkable, IFilterConnectable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        string _name;
        List<IFrameSinkable> _sinks;
        bool _isDisposed = false;

        public static RecorderFrameTee Create(string name) { return new RecorderFrameTee(name); }

        private RecorderFrameTee(string name)
        {
            _name = name;
            _sinks = new List<IFrameSinkable>();
        }

        public void ProcessFrame(ICoreFrame frame)
        {
            // An exception from one sink stops delivery to the sinks after it, and with no sinks
            // the frame goes nowhere.
            _sinks.ForEach(sink => { sink.ProcessFrame(frame); });
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            // The same sink added twice receives each frame twice.
            _sinks.Add(sink);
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

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            // After disposal the list is empty, so later frames reach no sink.
            _sinks.Clear();
        }
    }

}
