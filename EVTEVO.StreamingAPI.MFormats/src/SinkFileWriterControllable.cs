/*
 * Writes incoming frames to a file that callers open and close on demand, independent of any start
 * or stop of the graph. StartWriting closes any open sink and opens a new one through fnOpen, and
 * StopWriting closes it through fnClose. ProcessFrame pushes into whatever sink is open and raises
 * FrameWritten only when a frame was actually written. _sinkLock guards Sink across all of these,
 * so the calls may come from different threads.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkFileWriterControllable : IFrameSinkable, IFilterSinkConnectable, IFilterFindable, IControllableFileWriter, IDiagnosticDumpable, IDisposable
    {
        private ILogger _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Held for every read or change of Sink, so a frame push can't overlap the sink being
        /// closed or replaced.
        /// </summary>
        private object _sinkLock = new object();
        private bool _isDisposed = false;

        private SinkFileWriterControllableParameters Parameters { get; }
        private ICoreFrameSink Sink { get; set; }

        public SinkFileWriterControllable(SinkFileWriterControllableParameters parameters)
        {
            Parameters = parameters;
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            ThrowIfDisposed();
            return source.AddSink((IFrameSinkable)this);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            ThrowIfDisposed();
            return id == Parameters.name;
        }

        public void ProcessFrame(ICoreFrame frame)
        {
            ThrowIfDisposed();
            bool frameWritten = false;
            lock (_sinkLock)
            {
                // With no file open, the frame is dropped and FrameWritten is not raised.
                if (Sink != null)
                {
                    Sink.PushFrame(frame);
                    frameWritten = true;
                }
            }

            // Raised after the lock is released, so handlers run without holding _sinkLock and
            // don't delay threads waiting on it.
            if (frameWritten)
                FrameWritten?.Invoke(this, new EventArgs());
        }
        public event EventHandler FrameWritten;

        public void StartWriting(string filename, string metadata = null)
        {
            ThrowIfDisposed();
            _log.LogInformation("New file: " + filename);
            lock (_sinkLock)
            {
                StartNewFile(filename, metadata);
            }
        }

        /// <summary>
        /// The caller must hold _sinkLock. Closing first makes a second StartWriting roll over:
        /// StartWriting with a, then with b, closes a before b is opened, so at most one sink is
        /// open at a time.
        /// </summary>
        private void StartNewFile(string filename, string metadata)
        {
            CloseFile();
            Sink = Parameters.fnOpen(filename, metadata);
        }

        public void StopWriting()
        {
            ThrowIfDisposed();
            lock (_sinkLock)
            {
                CloseFile();
            }
        }

        /// <summary>
        /// Does nothing when no file is open, so StopWriting can be called repeatedly or before any
        /// StartWriting.
        /// </summary>
        private void CloseFile()
        {
            if (Sink == null)
                return;

            Parameters.fnClose(Sink);
            Sink = null;
        }

        public string DumpDiagnostics()
        {
            return Parameters.fnDumpDiagnostics();
        }

        #region Cleanup
        private Exception DisposedException
        {
            get
            {
                return new ObjectDisposedException("SinkFileWriterControllable");
            }
        }
        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                throw DisposedException;
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            Parameters.fnDispose();
        }
        #endregion Cleanup
    }
}
