/*
 * Renders frames into a native window through the callbacks in SinkPreviewHandleParameters.
 * ProcessFrame converts each frame with AsMFFrame and sends it, Set passes the window handle on,
 * and volume and aspect-ratio changes are forwarded unchanged. Once disposed, every member except
 * Dispose throws ObjectDisposedException.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkPreviewHandle : IFrameSinkable, IFilterSinkConnectable, IFilterFindable, IPreviewHandle, IVolumeControllable, IDisposable
    {
        private IntPtr _handle;
        private bool _isDisposed = false;
        private SinkPreviewHandleParameters Parameters { get; }
        private object _lockObject = new object();

        public SinkPreviewHandle(SinkPreviewHandleParameters parms)
        {
            Parameters = parms;
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            ThrowIfDisposed();
            return source.AddSink((IFrameSinkable)this);
        }

        public void ProcessFrame(ICoreFrame frame)
        {
            ThrowIfDisposed();
            Parameters.fnSendFrame(frame.AsMFFrame());
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            ThrowIfDisposed();
            return id.Equals(Parameters.name);
        }

        void IPreviewHandle.Set(IntPtr handle)
        {
            ThrowIfDisposed();
            // In a 64-bit process, ToInt32 throws OverflowException for a handle outside the int
            // range. With the callbacks from BuildHandle, a zero handle turns video off and a
            // nonzero one attaches the window.
            _handle = handle;
            Parameters.fnEnableVideo(_handle.ToInt32());
        }

        void IPreviewHandle.SetMaintainAspectRatio(bool flag)
        {
            this.ThrowIfDisposed();
            Parameters.fnSetAspectRatio(flag);
        }

        void IVolumeControllable.SetVolume(int volume)
        {
            ThrowIfDisposed();
            Parameters.fnSetVolume(volume);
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
            // The flag is set before fnDispose runs, so repeated calls return early and fnDispose
            // runs once.
            _isDisposed = true;

            this.Parameters.fnDispose();
        }
        #endregion Cleanup
    }
}
