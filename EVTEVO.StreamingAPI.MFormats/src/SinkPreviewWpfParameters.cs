using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    /// <summary>
    /// Holds the lookup name and the callbacks SinkPreviewWpf forwards to: sink open and close,
    /// audio device, volume, per-channel volume, stereo, balance, WPF back-buffer and window-handle
    /// preview setup, and teardown.
    /// </summary>
    internal class SinkPreviewWpfParameters
    {
        public string name;
        public Func<ICoreFrameSink> fnOpen;
        public Action<ICoreFrameSink> fnClose;
        public Action<string> fnSetAudioDevice;
        public Action<int> fnSetVolume;
        public Action<int, int> fnSetChannelVolume;
        public Action<bool> fnSetStereo;
        public Action<double> fnSetBalance;
        public Action<Action<IntPtr>, Action> fnSetWpfPreview;
        public Action<IntPtr> fnSetHandlePreview;
        public Action fnDispose;
    }
}
