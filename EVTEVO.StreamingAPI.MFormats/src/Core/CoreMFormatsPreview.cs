/*
 * Wraps MFPreviewClass as a frame sink for playback and on-screen preview. Most setters write
 * straight into preview properties: volume, per-channel gain, channel routing, renderer, and the
 * window or WPF target. The audio and video enable flags are only applied in OpenSink, so device
 * and target setup must come before it. PushFrame passes each frame to the preview together with
 * the master flag. CoreMFormatsPreviewD3d listens for preview events. On every "wpf_nextframe"
 * event it forwards the surface pointer and a redraw request to WPF callbacks, which another
 * thread can swap through Set.
 */
using System;
using MFORMATSLib;
using EVTEVO.StreamingAPI.Graph;
using System.Runtime.InteropServices;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    /// <summary>
    /// Core Source and Sink classes are specific to the implementation
    /// </summary>

    internal class CoreMFormatsPreview : ICoreFrameSink, IDisposable
    {
        private MFPreviewClass Preview { get; set; } = new MFPreviewClass();
        private CoreMFormatsPreviewD3d D3dControl { get; set; }
        private bool IsAudioEnabled { get; set; }
        private bool IsVideoEnabled { get; set; }
        /// <summary>
        /// Kept so OpenSink can reapply the last volume.
        /// </summary>
        private double _volume;
        private PropertyAudioGain AudioGains { get; }
        private bool IsMaster { get; }
        private string Name { get; }
        public CoreMFormatsPreview(string name,bool isMaster)
        {
            Name = name;
            IsMaster = isMaster;
            AudioGains = new PropertyAudioGain(Constant.MAX_AUDIO_CHANNELS);
        }

        private double Volume { set { _volume = value; Preview.PreviewAudioVolumeSet("", -1, value); } }
        private (bool audio, bool video) Enable { set { Preview.PreviewEnable("", value.audio ? 1 : 0, value.video ? 1 : 0); } }
        private string AudioRenderer { set { Preview.PropsSet("audio_renderer", value); } }
        private bool EnableWpfPreview { set { Preview.PropsSet("wpf_preview", value ? "true" : "false"); } }


        #region ICoreFrameSink

        public void SetEnable(bool audio,bool video)
        {
            Enable = (audio,video);
        }
        public void SetVolume(int volume)
        {
            Volume = Util.VolumeToDb(volume);
        }
        /// <summary>
        /// Updates one entry in the 16-channel gain table and rewrites the whole table to
        /// "audio_gain" on every call.
        /// </summary>
        public void SetVolume(int channel,int volume)
        {
            AudioGains.SetGain(channel,volume);
            Preview.PropsSet("audio_gain", AudioGains.ToString());
        }
        public void SetStereo(bool isStereo)
        {
            // Each comma-separated part is one output built from "+"-joined input channels. Stereo
            // sends even channels 0–10 to the first output and odd channels 1–11 to the second;
            // otherwise all twelve go to both outputs.
            if (isStereo) { Preview.PropsSet("audio_channels", "0+2+4+6+8+10,1+3+5+7+9+11"); }
            else { Preview.PropsSet("audio_channels", "0+1+2+3+4+5+6+7+8+9+10+11,0+1+2+3+4+5+6+7+8+9+10+11"); }
        }
        /// <summary>
        /// SetBalance writes the same "audio_channels" property as SetStereo, so whichever runs
        /// last wins.
        /// </summary>
        public void SetBalance(double balance)
        {
            // Balance is all-or-nothing: a negative value mutes the right output (-1), a positive
            // value mutes the left, and zero plays both.
            if (balance < 0) { Preview.PropsSet("audio_channels", "0+1+2+3+4+5+6+7+8+9+10+11,-1"); }
            else if (balance > 0) { Preview.PropsSet("audio_channels", "-1,0+1+2+3+4+5+6+7+8+9+10+11"); }
            else { Preview.PropsSet("audio_channels", "0+1+2+3+4+5+6+7+8+9+10+11,0+1+2+3+4+5+6+7+8+9+10+11"); }
        }
        /// <summary>
        /// Also marks audio as enabled, which takes effect at the next OpenSink.
        /// </summary>
        public void SetAudioDevice(string device)
        {
            AudioRenderer = device;
            IsAudioEnabled = true;
        }

        /// <summary>
        /// Returns the preview itself as the sink and applies the enable flags gathered by the
        /// setup calls, then reapplies the stored volume.
        /// </summary>
        public ICoreFrameSink OpenSink()
        {
            SetEnable(IsAudioEnabled,IsVideoEnabled);
            Volume = _volume;
            return this;
        }
        public void CloseSink(ICoreFrameSink sink)
        {
        }
        /// <summary>
        /// The D3d control is created and WPF preview switched on only on the first call; later
        /// calls just hand over new callbacks.
        /// </summary>
        public void SetWpfPreview(Action<IntPtr> setBackBuffer, Action invalidateVideoImage)
        {
            if (D3dControl == null)
            {
                D3dControl = new CoreMFormatsPreviewD3d(Preview);
                EnableWpfPreview = true;
                IsVideoEnabled = true;
            }
            D3dControl.Set(setBackBuffer,invalidateVideoImage);
        }
        public void SetHandlePreview(IntPtr handle)
        {
            Preview.PreviewWindowSet("",(long)handle);
            IsVideoEnabled = true;
        }

        public void PushFrame(ICoreFrame frame)
        {
            frame.PushTo(Preview,IsMaster);
        }
        private bool _isDisposed;
        /// <summary>
        /// The D3d control is disposed first so its event callback is unregistered before the
        /// preview it listens to is closed and released.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) { return; }
            _isDisposed = true;

            D3dControl?.Dispose();
            D3dControl = null;
            Preview.MFClose();
            if (Marshal.IsComObject(Preview)) Marshal.ReleaseComObject(Preview);
            Preview = null;
        }
        #endregion
    }

    #region Preview D3d Control

    /// <summary>
    /// The D3d control provides a WPF-compatible interface to the underlying D3d surface the MF core uses for preview
    /// This passes through D3d direct surface preview stored in IntPtr, and an event capable of telling WPF to redraw
    /// </summary>
    internal partial class CoreMFormatsPreviewD3d : IPreviewWpf, IDisposable
    {
        /// <summary>
        /// Set writes the _fnNew* pair and raises the flag under the lock. The event thread copies
        /// them into the active pair, so callbacks are never read half-updated.
        /// </summary>
        private bool _flagNewCallbacks;
        private Action<IntPtr> _fnNewSetBackBuffer;
        private Action _fnNewInvalidateVideoImage;
        private Action<IntPtr> _fnSetBackBuffer;
        private Action _fnInvalidateVideoImage;
        private IntPtr _mSavedPointer;   // IntPtr isn't disposable, so no need to track multiple
        private Action FnUnregisterCallback { get; }
        private readonly object _lockObject = new object();
        /// <summary>
        /// Preview properties are set before registering for events, so frames arrive with dropping
        /// enabled from the first event.
        /// </summary>
        public CoreMFormatsPreviewD3d(MFPreviewClass preview)
        {
            preview.PropsSet("preview.drop_frames", "true");
            preview.PropsSet("wpf_preview.update", "0");
            // Keeps the action returned by Register so Dispose can unregister with it.
            FnUnregisterCallback = Register(preview);
        }
        /// <summary>
        /// Can be called from any thread; the new callbacks take effect at the next "wpf_nextframe"
        /// event.
        /// </summary>
        public void Set(Action<IntPtr> setBackBuffer, Action invalidateVideoImage)
        {
            lock (_lockObject)
            {
                _fnNewSetBackBuffer = setBackBuffer;
                _fnNewInvalidateVideoImage = invalidateVideoImage;
                _flagNewCallbacks = true;
            }
        }
        /// <summary>
        /// Events other than "wpf_nextframe" are ignored. Any exception is swallowed, and the
        /// finally block still releases the event object's COM reference, even on the early return.
        /// </summary>
        private void Preview_OnEventSafe(String bsChannelId,String bsEventName,String bsEventParam,object pEventObject)
        {
            try
            {
                switch (bsEventName)
                {
                    case "wpf_nextframe": WpfNextFrame(pEventObject);
                        break;
                }
            }
            catch (Exception) {return;}
            finally
            {
                if (Marshal.IsComObject(pEventObject)) Marshal.ReleaseComObject(pEventObject);
            }
        }
        private void WpfNextFrame(object pEventObject)
        {
            // The single "|" makes both checks always run. Example: new callbacks with an
            // unchanged surface still returns true, so the new back-buffer callback receives the
            // current pointer. Invalidate runs on every frame.
            if (CheckForNewCallbacks() | GetBufferPtr(pEventObject))
            {
                _fnSetBackBuffer?.Invoke(_mSavedPointer);
            }
            _fnInvalidateVideoImage?.Invoke();
        }
        private bool CheckForNewCallbacks()
        {
            // The flag is checked without the lock as a fast path; the copy itself happens under
            // the lock.
            if (!_flagNewCallbacks) { return false; }
            lock (_lockObject)
            {
                _fnSetBackBuffer = _fnNewSetBackBuffer;
                _fnInvalidateVideoImage = _fnNewInvalidateVideoImage;
                _flagNewCallbacks = false;
                return true;
            }
        }
        /// <summary>
        /// GetIUnknownForObject adds a reference that is released right away. Only the address is
        /// kept, to tell whether the surface changed since the last frame.
        /// </summary>
        private bool GetBufferPtr(object pEventObject)
        {
            bool result = false;
            IntPtr ptr = Marshal.GetIUnknownForObject(pEventObject);
            if (ptr != _mSavedPointer)
            {
                _mSavedPointer = ptr;
                result = true;
            }

            if (ptr != IntPtr.Zero) { Marshal.Release(ptr); }

            return result;
        }
        private bool _isDisposed;
        /// <summary>
        /// Only unregisters the event callback; the preview itself is closed by its owner.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) { return; }
            _isDisposed = true;

            FnUnregisterCallback();
        }
    }
    #endregion
}
