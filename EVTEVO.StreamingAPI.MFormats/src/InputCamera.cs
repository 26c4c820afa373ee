/*
 * Wraps one live capture device, either a camera or the screen, as a frame source in the graph.
 * SetupAsync must run first: it creates the JWrapLive wrapper and configures it through
 * ConfigureDevice, choosing the screen-capture branch only when the device name equals
 * DeviceScreenCapture. Both branches set internal audio to none and name no external audio device.
 * When converted frames are wanted, the source A/V properties are read into AVProperties and
 * adjusted, and GetFrame then asks for frames converted to them; otherwise it wraps the live
 * object directly. StartAsync and StopAsync only log, while TeardownAsync and Dispose release the
 * wrapper.
 */
using System;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.Logging;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputCamera : IFilterSetup, IStartable, IFrameSource,
        IFilterFindable, IDiagnosticDumpable, IDisposable
    {
        #region Private Constants (4)

        private const int MAX_AUDIO_CHANNELS = 16;
        /// <summary>
        /// Target format for converted frames. It is filled by the configure methods and passed by
        /// ref to SourceFrameConvertedGet on every converted GetFrame.
        /// </summary>
        private MFORMATSLib.M_AV_PROPS AVProperties;
        private bool _isDisposed;
        private const string DeviceScreenCapture = "Medialooks DXGI/DX11 ScreenCapture";
        private const string FormatScreenCapture = "(HDYC) 1920x1080@30.000";
        private const string CaptureAudioNone = "none";

        #endregion Private Constants

        #region Private Properties (5)

        private JWrapLive Live { get; set; }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private GlobalConfiguration GlobalConfig { get; }

        private SourceVideoDevice VideoDevice { get; }

        /// <summary>
        /// Exact, case-sensitive comparison against the device constant, so a differently spelled
        /// name takes the camera branch.
        /// </summary>
        private bool IsScreenCapture => VideoDevice.Name == DeviceScreenCapture;

        private Func<MFORMATSLib.M_AUDIO_LOUDNESS, AudioLevelsEventArgs> FnLevelsArgs { get; }

        private Action<bool[]> FnUpdateMutes { get; }

        /// <summary>
        /// Set only during configuration. It is always true for screen capture, and true for a
        /// camera only when VideoDevice.UseConverted is set.
        /// </summary>
        private bool UseConverted { get; set; }

        #endregion Private Properties

        #region Constructors (1)

        public InputCamera(string name, GlobalConfiguration globalconfig, SourceVideoDevice videoDevice)
        {
            Name = name;
            GlobalConfig = globalconfig;
            VideoDevice = videoDevice;
        }

        #endregion Constructors

        #region Public Methods and Operators (5)

        public void StartAsync()
        {
            // Requires SetupAsync to have run, because Live is only created there.
            ThrowIfDisposed();
            Log.LogInformation(MFUtils.PropertiesToString(Live.Live, Name));
        }

        public void StopAsync()
        {
            ThrowIfDisposed();
            Log.LogInformation(DumpDiagnostics());
        }

        public string Name { get; }

        public ICoreFrame GetFrame()
        {
            ThrowIfDisposed();

            if (UseConverted)
            {
                // AVProperties is passed by ref as the format the returned frame is converted to.
                Live.Live.SourceFrameConvertedGet(ref AVProperties, -1L, out var frame, "");
                return new CoreMFormatsFrame(frame);
            }

            // Without conversion, the live object itself is handed to CoreMFormatsFrame instead of
            // a fetched frame.
            return new CoreMFormatsFrame(Live.Live);
        }

        /// <summary>
        /// Exact, case-sensitive match on Name. A null id throws NullReferenceException.
        /// </summary>
        bool IFilterFindable.IsThisYou(string id) => id.Equals(Name);

        public string DumpDiagnostics()
        {
            ThrowIfDisposed();

            return DiagnosticStatsDumper.DumpStats(Live.Live, Name);
        }
        #endregion Public Methods

        #region IDispose Support & Helpers (1)

        /// <summary>
        /// A second call returns at once. After the flag is set, every method guarded by
        /// ThrowIfDisposed throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            Live?.Dispose();
            Live = null;
        }
        #endregion IDispose Support & Helpers

        #region Private Methods (9)

        private Exception DisposedException => new ObjectDisposedException(nameof(InputAVCombined));

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
                throw DisposedException;
        }

        public void SetupAsync()
        {
            ThrowIfDisposed();

            // Every later call reaches the device through this wrapper via Live.
            Live = new JWrapLive();

            ConfigureDevice();
        }
        private void ConfigureDevice()
        {
            Live.SetName(Name);

            if (IsScreenCapture)
            {
                ConfigureScreenCapture();
            }
            else
            {
                ConfigureCamera();
            }
        }

        private void ConfigureCamera()
        {
            // Records in the shared configuration that a camera input exists.
            GlobalConfig.HasCamera = true;

            Live.SetVideoDevice(VideoDevice.Name);
            Live.SetVideoFormat(VideoDevice.SelectedFormat);
            Live.SetInternalAudioDeviceToNone();
            Live.SetExternalAudioDevice("<No External Audio>");

            if (VideoDevice.UseConverted)
            {
                // The device's current properties are read and then passed by ref to
                // VideoDevice.SetVidProps, so they can be adjusted before GetFrame uses them.
                Live.Live.SourceAVPropsGet(ref AVProperties);
                VideoDevice.SetVidProps(ref AVProperties);

                UseConverted = true;
            }
        }

        private void ConfigureScreenCapture()
        {
            GlobalConfig.HasScreenRecorder = true;

            Live.SetVideoDevice(DeviceScreenCapture);
            Live.SetVideoFormat(FormatScreenCapture);
            Live.SetInternalAudioDeviceToNone();
            Live.SetExternalAudioDevice("<No External Audio>");
            Live.SetCaptureAudio(CaptureAudioNone);

            // Starts from the source's own properties, then overrides only the video part: custom
            // format, 1280x720, 30 fps. Row bytes are 2 per pixel, so 2 * 1280 = 2560.
            Live.Live.SourceAVPropsGet(ref AVProperties);
            AVProperties.vidProps.eVideoFormat = eMVideoFormat.eMVF_Custom;
            AVProperties.vidProps.nWidth = 1280;
            AVProperties.vidProps.nHeight = 720;
            AVProperties.vidProps.nRowBytes = 2 * AVProperties.vidProps.nWidth;
            AVProperties.vidProps.dblRate = 30.0;

            UseConverted = true;

            Live.SetCaptureMinDelay(false);
            Live.SetCaptureHighlightMouse(false);
            // Capture size matches the 1280x720 conversion target set above.
            Live.SetCaptureFrameSize("1280x720");
        }

        public void TeardownAsync()
        {
            ThrowIfDisposed();

            // Live is null-checked, so teardown before setup, or a second teardown, does nothing.
            Live?.Dispose();
            Live = null;
        }
        #endregion Private Methods
    }
}
