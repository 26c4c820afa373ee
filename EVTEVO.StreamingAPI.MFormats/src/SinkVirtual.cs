/*
 * Pushes frames into a virtual device sink. StartAsync creates and initializes a fresh MFSinkClass
 * from the sink and virtual names. StopAsync and Dispose close that instance and drop it, and
 * ProcessFrame pushes into whichever instance is current. The start and stop methods do their work
 * synchronously and return completed tasks.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;
using System;
using System.Threading.Tasks;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkVirtual : IFrameSinkable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        private string _name;
        private string _sinkName;
        private string _virtualName;

        private MFSinkClass _mfSink;

        private bool _isDisposed = false;

        public static SinkVirtual Create(string name, string sinkName, string virtualName)
        {
            return new SinkVirtual(name, sinkName, virtualName);
        }

        private SinkVirtual(string name, string sinkName, string virtualName)
        {
            _name = name;
            _sinkName = sinkName;
            _virtualName = virtualName;
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IFrameSinkable)this);
        }

        public Task StartAsync()
        {
            this._mfSink = new MFSinkClass();
            this._mfSink.SinkInit(_sinkName, this._virtualName, null);

            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            this._mfSink?.SinkClose();
            this._mfSink = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The frame must be a CoreMFormatsFrame, or the cast throws InvalidCastException. Frames
        /// should arrive between StartAsync and StopAsync, while _mfSink is set.
        /// </summary>
        public void ProcessFrame(ICoreFrame frame)
        {
            ((CoreMFormatsFrame)frame).PushTo(this._mfSink, false);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(_name);
        }

        public void Dispose()
        {
            if (this._isDisposed)
                return;

            this._isDisposed = true;
            // Closes any sink still open when Dispose runs without a prior StopAsync.
            this._mfSink?.SinkClose();
            this._mfSink = null;
        }
    }
}
