/*
 * Shows frames in a preview by handing every operation to the callbacks in
 * SinkPreviewWpfParameters. StartAsync opens a frame sink through fnOpen and StopAsync closes it,
 * and ProcessFrame pushes frames only while a sink is open. Preview targets, volume, channel
 * volume, audio device, stereo and balance are forwarded one-to-one. fnSetStereo and fnSetBalance
 * may be null and are then skipped. The other callbacks are called without a null check, so they
 * must be set.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using System;
using System.Threading.Tasks;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkPreviewWpf : IStartable, IFrameSinkable, IFilterSinkConnectable, IFilterFindable,
        IPreviewWpf, IPreviewHandle, IVolumeControllable, IChannelVolume, IAudioOutputDevice, IDisposable
    {
        private bool _isDisposed = false;
        private SinkPreviewWpfParameters Parameters { get; }
        private ICoreFrameSink Sink { get; set; }

        public SinkPreviewWpf(SinkPreviewWpfParameters parms)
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
            // Frames that arrive before StartAsync or after StopAsync find Sink null and are
            // dropped.
            Sink?.PushFrame(frame);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            ThrowIfDisposed();
            return id.Equals(Parameters.name);
        }

        public void StartAsync()
        {
            ThrowIfDisposed();
            Sink = Parameters.fnOpen();
        }

        public void StopAsync()
        {
            ThrowIfDisposed();
            Parameters.fnClose(Sink);
            Sink = null;
        }

        void IPreviewWpf.Set(Action<IntPtr> setBackBuffer, Action invalidateVideoImage)
        {
            ThrowIfDisposed();
            Parameters.fnSetWpfPreview(setBackBuffer, invalidateVideoImage);
        }

        void IPreviewHandle.Set(IntPtr handle)
        {
            ThrowIfDisposed();
            Parameters.fnSetHandlePreview(handle);
        }

        void IPreviewHandle.SetMaintainAspectRatio(bool flag)
        {
            ThrowIfDisposed();
        }

        void IVolumeControllable.SetVolume(int volume)
        {
            ThrowIfDisposed();
            Parameters.fnSetVolume(volume);
        }

        public void ChannelVolume(int channel, int volume)
        {
            // ChannelVolumeAsync runs its callback synchronously and returns an already completed
            // task. Wait therefore returns at once, and any exception from the callback is thrown
            // directly rather than wrapped.
            ChannelVolumeAsync(channel, volume).Wait();
        }

        public Task ChannelVolumeAsync(int channel, int volume)
        {
            Parameters.fnSetChannelVolume(channel, volume);
            return Task.CompletedTask;
        }

        void IAudioOutputDevice.SetOutputAudioDevice(string deviceName)
        {
            ThrowIfDisposed();
            Parameters.fnSetAudioDevice(deviceName);
        }

        void IAudioOutputDevice.SetStereo(bool isStereo)
        {
            ThrowIfDisposed();
            Parameters.fnSetStereo?.Invoke(isStereo);
        }

        void IAudioOutputDevice.SetBalance(double balance)
        {
            ThrowIfDisposed();
            Parameters.fnSetBalance?.Invoke(balance);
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
