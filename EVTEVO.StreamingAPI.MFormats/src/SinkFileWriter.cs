/*
 * Writes frames to one file per start/stop cycle, and hands naming, opening, closing and teardown
 * to the callbacks in SinkFileWriterParameters. StartAsync asks fnFilename for a name, opens a
 * sink through fnOpen and raises FileCreated. ProcessFrame pushes each frame into that sink.
 * StopAsync closes it through fnClose and raises FileClosed with the same event-args instance.
 * After Dispose, the start, stop, frame and graph members throw ObjectDisposedException.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkFileWriter : IStartable, IFrameSinkable, IFilterSinkConnectable, IFilterFindable, IFileWriterEvent, IDiagnosticDumpable, IDisposable
    {
        private ILogger _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created in StartAsync and kept so that FileClosed reports the same filename as
        /// FileCreated did; it is null outside a start/stop cycle.
        /// </summary>
        private FileWriterEventArgs _fileEventArgs;
        private bool _isDisposed = false;

        private SinkFileWriterParameters Parameters { get; }
        private ICoreFrameSink Sink { get; set; }

        public SinkFileWriter(SinkFileWriterParameters parameters)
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
            // Because this calls id.Equals, a null id throws NullReferenceException instead of
            // returning false.
            return id.Equals(Parameters.name);
        }

        private int FrameCount { get; set; }

        public void StartAsync()
        {
            ThrowIfDisposed();
            var filename = Parameters.fnFilename();
            _log.LogInformation("New file: " + filename);
            this.Sink = Parameters.fnOpen(filename);
            this._fileEventArgs = new FileWriterEventArgs(filename);
            this.FileCreated?.Invoke(this, this._fileEventArgs);
            this.FrameCount = 0;
        }

        public void StopAsync()
        {
            ThrowIfDisposed();
            Parameters.fnClose(this.Sink);
            this.Sink = null;
            this.FileClosed?.Invoke(this, _fileEventArgs);
            this._fileEventArgs = null;
        }

        public void ProcessFrame(ICoreFrame frame)
        {
            ThrowIfDisposed();
            // Sink is set only between StartAsync and StopAsync, so frames must arrive within that
            // window.
            this.Sink.PushFrame(frame);
        }
        public event EventHandler<FileWriterEventArgs> FileCreated;
        public event EventHandler<FileWriterEventArgs> FileClosed;

        public string DumpDiagnostics()
        {
            return Parameters.fnDumpDiagnostics();
        }

        #region Cleanup
        private Exception DisposedException
        {
            get
            {
                return new ObjectDisposedException("SinkPreviewWpf");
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
            // The flag is set before fnDispose runs, so a repeated Dispose returns early and
            // fnDispose runs once.
            _isDisposed = true;

            Parameters.fnDispose();
        }
        #endregion Cleanup
    }
}
