/*
 * Captures video and audio through a single JWrapLive wrapper, configured as either a camera or a
 * screen capture. It serves frames, audio level events, channel muting and diagnostics. The
 * constructor only computes channel counts. SetupAsync creates Live, configures the device and
 * pushes the first channel layout, and TeardownAsync or Dispose releases Live. StartAsync,
 * StopAsync, GetFrame and DumpDiagnostics dereference Live, so they need SetupAsync to have run
 * first. Mute flags sit in ChannelMutes and survive teardown. Each change to them is turned into a
 * new layout string by MixerLoopbackChannelLayoutBuilder.
 */
using System;

using Microsoft.Extensions.Logging;

using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputAVCombined :
        IFilterSetup,
        IStartable,
        IFrameSource,
        IFilterFindable,
        IMutable,
        IAudioLevels,
        IDiagnosticDumpable,
        IDisposable
    {
        /// <summary>
        /// Size of the mute array. MuteChannel ignores channels outside 0 to 15.
        /// </summary>
        private const int MAX_AUDIO_CHANNELS = 16;
        /// <summary>
        /// Filled from the source during configuration, then passed by ref to
        /// SourceFrameConvertedGet when UseConverted is set.
        /// </summary>
        private MFORMATSLib.M_AV_PROPS AVProperties;


        private const string DeviceScreenCapture = "Medialooks DXGI/DX11 ScreenCapture";
        private const string FormatScreenCapture = "(HDYC) 1920x1080@30.000";

        private const string CaptureAudioPCLoopback = "PC Sounds (Loopback)";
        private const string CaptureAudioNone = "none";

        private GlobalConfiguration GlobalConfig { get; }
        private SourceAudioDevice AudioDevice { get; }
        private SourceVideoDevice VideoDevice { get; }
        private int MaxActiveChannels { get; }
        /// <summary>
        /// This is the smaller of MaxActiveChannels and the device's input count. Example: a device
        /// with 8 inputs and 4 requested gives 4.
        /// </summary>
        private int ActiveDiscreteChannelCount => MaxActiveChannels >= MixerChannelCount
            ? MixerChannelCount
            : MaxActiveChannels;
        private int MixerChannelCount { get; }
        private int LoopbackChannelCount { get; }
        private int TotalChannelCount => DownmixChannelCount + InputChannelCount;
        /// <summary>
        /// Sizes the level array that FnLevelsArgs builds. Example: 4 active channels plus loopback
        /// gives 6.
        /// </summary>
        private int InputChannelCount => ActiveDiscreteChannelCount + LoopbackChannelCount;
        private int DownmixChannelCount
        {
            get
            {
                // The constructor sets HasDownmix to false, so this yields 0 and TotalChannelCount
                // equals InputChannelCount.
                if (!HasDownmix)
                    return 0;
                return 2;
            }
        }
        private bool HasDownmix { get; }
        private bool HasLoopback { get; }
        /// <summary>
        /// Screen capture is chosen only by an exact match of the video device name.
        /// </summary>
        private bool IsScreenCapture { get => VideoDevice.Name == DeviceScreenCapture; }
        private Func<MFORMATSLib.M_AUDIO_LOUDNESS, AudioLevelsEventArgs> FnLevelsArgs { get; }
        private bool UseConverted { get; set; }
        private Action<bool[]> FnUpdateMutes { get; }
        private bool[] ChannelMutes { get; } = new bool[MAX_AUDIO_CHANNELS];

        private JWrapLive Live { get; set; }
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
        private bool _isDisposed = false;

        public InputAVCombined(
            string name,
            GlobalConfiguration globalconfig,
            SourceAudioDevice audioDevice,
            SourceVideoDevice videoDevice,
            int numberActiveChannels,
            bool useLoopback)
        {
            Name = name;
            GlobalConfig = globalconfig;
            AudioDevice = audioDevice;
            VideoDevice = videoDevice;

            // The request is clamped to the device's input count. A result below 2 then means all
            // inputs are used. Example with 8 inputs: a request of 1 gives 8, 6 gives 6, and 12
            // gives 8.
            numberActiveChannels = ((numberActiveChannels < audioDevice.NumberOfInputChannels)
                ? numberActiveChannels
                : audioDevice.NumberOfInputChannels);
            MaxActiveChannels = ((numberActiveChannels < 2)
                ? audioDevice.NumberOfInputChannels
                : numberActiveChannels);
            HasLoopback = useLoopback;
            MixerChannelCount = audioDevice.NumberOfInputChannels;
            // Loopback always adds a pair of channels after the device inputs.
            LoopbackChannelCount = (useLoopback)
                ? 2
                : 0;
            HasDownmix = false;
            // Built once here, so the level array length is fixed by the counts in effect at
            // construction.
            FnLevelsArgs = InputAudioLevelsEventArgs.CreateFn(InputChannelCount, HasDownmix);
        }

        #region Events
        public event EventHandler<AudioLevelsEventArgs> AudioLevels;

        /// <summary>
        /// The frame's properties are read only when someone is subscribed, so no query is made
        /// when no one listens.
        /// </summary>
        private void SendAudioLevels(MFORMATSLib.MFFrame frame)
        {
            if (AudioLevels != null)
            {
                frame.MFAVPropsGet(out MFORMATSLib.M_AV_PROPS props, out int meta);
                AudioLevels.Invoke(this, FnLevelsArgs(props.ancData.audOutput));
            }
        }
        #endregion Events

        #region IStartable

        public void StartAsync()
        {
            ThrowIfDisposed();
            // Live is null before SetupAsync and after TeardownAsync, so calling this then throws
            // NullReferenceException.
            Log.LogInformation(MFUtils.PropertiesToString(Live.Live, Name));
        }

        public void StopAsync()
        {
            ThrowIfDisposed();
            Log.LogInformation(DumpDiagnostics());
        }
        #endregion IStartable

        #region IFilterFindable
        public string Name { get; }

        /// <summary>
        /// string.Equals(string) compares ordinally and is case-sensitive. A null id throws.
        /// </summary>
        bool IFilterFindable.IsThisYou(string id)
            => id.Equals(Name);
        #endregion IFilterFindable

        #region IFrameSource
        public ICoreFrame GetFrame()
        {
            ThrowIfDisposed();
            CoreMFormatsFrame frame;

            // With UseConverted set, the library is asked for a frame converted to AVProperties.
            // Otherwise the frame is built directly from the live object.
            if (UseConverted)
            {
                Live.Live.SourceFrameConvertedGet(ref AVProperties, -1L, out MFORMATSLib.MFFrame outFrame, "");
                frame = new Core.CoreMFormatsFrame(outFrame);
            }
            else
                frame = new Core.CoreMFormatsFrame(Live.Live);

            // Level events are raised on the caller's thread, once for each frame fetched.
            SendAudioLevels(frame.AsMFFrame());

            return frame;
        }
        #endregion IFrameSource

        #region IMutable
        public void MuteChannel(int channel, bool mute)
        {
            ThrowIfDisposed();
            // Out-of-range channel numbers are ignored without an error.
            if (channel < 0 || channel >= MAX_AUDIO_CHANNELS)
                return;
            ChannelMutes[channel] = mute;
            // Before SetupAsync the flag is only stored, and SetupAsync applies it later through
            // UpdateMutes.
            if (Live != null)
                UpdateMutes();
        }
        private void UpdateMutes()
        {
            // The loopback numbering starts at MixerChannelCount, so loopback channels follow all
            // device inputs, and no downmix is added. Example: 8 inputs, 4 active and loopback
            // give "0,1,2,3,8,9". The loopback mute flags then sit at slots 4 and 5.
            var channelLayout = MixerLoopbackChannelLayoutBuilder.Build(
                0,
                ActiveDiscreteChannelCount,
                MixerChannelCount,
                LoopbackChannelCount,
                false,
                ChannelMutes);
            Log.LogInformation($"Channel layout: {channelLayout}");
            Live.SetAudioChannels(channelLayout);
        }
        #endregion IMutable

        #region IDiagnosticDumpable
        public string DumpDiagnostics()
        {
            ThrowIfDisposed();
            return DiagnosticStatsDumper.DumpStats(Live.Live, Name);
        }
        #endregion IDiagnosticDumpable

        #region IDisposable
        /// <summary>
        /// A repeated Dispose returns at once. Live may already be null after a teardown.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            Live?.Dispose();
            Live = null;
        }
        private Exception DisposedException => new ObjectDisposedException(nameof(InputAVCombined));
        private void ThrowIfDisposed()
        {
            if (_isDisposed)
                throw DisposedException;
        }
        #endregion IDisposable

        /// <summary>
        /// Returns "none" without loopback, otherwise the loopback capture name.
        /// </summary>
        private string CaptureAudioDevice
        {
            get
            {
                if (!HasLoopback)
                    return CaptureAudioNone;
                return CaptureAudioPCLoopback;
            }
        }

        #region Setup
        public void SetupAsync()
        {
            ThrowIfDisposed();
            Live = new JWrapLive();

            // The device has to be configured before UpdateMutes, because the layout is set on the
            // configured Live.
            ConfigureDevice();
            UpdateMutes();
        }

        private void ConfigureDevice()
        {
            Live.SetName(Name);
            Live.SetWasapiBuffer(200);

            if (IsScreenCapture)
                ConfigureScreenCapture();
            else
                ConfigureCamera();
        }

        private void ConfigureCamera()
        {
            // Records on the shared configuration that a camera input exists.
            GlobalConfig.HasCamera = true;
            Live.SetVideoDevice(VideoDevice.Name);
            Live.SetVideoFormat(VideoDevice.SelectedFormat);
            Live.SetInternalAudioDeviceToNone();
            Live.SetExternalAudioDevice(AudioDevice.Name);
            if (HasLoopback)
                Live.AddAudioLoopback();

            // Only when the device asks for it, the source properties are read and then adjusted
            // by the device before the first converted frame is fetched.
            if (VideoDevice.UseConverted)
            {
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
            Live.SetExternalAudioDevice(AudioDevice.Name);
            if (HasLoopback)
                Live.AddAudioLoopback();
            // Capture audio is set to "none", so audio comes from the external device and the
            // optional loopback.
            Live.SetCaptureAudio(CaptureAudioNone);
            // The current source properties are read first, so only the listed video fields are
            // overridden. Capture is opened with the 1920x1080 format string, while GetFrame asks
            // for frames converted to these 1280x720 settings.
            Live.Live.SourceAVPropsGet(ref AVProperties);
            #region Set Source Props
            AVProperties.vidProps.eVideoFormat = MFORMATSLib.eMVideoFormat.eMVF_Custom;
            AVProperties.vidProps.nWidth = 1280;
            AVProperties.vidProps.nHeight = 720;
            // The row stride is two bytes per pixel: 2 × 1280 = 2560.
            AVProperties.vidProps.nRowBytes = 2 * AVProperties.vidProps.nWidth;
            AVProperties.vidProps.dblRate = 30;
            #endregion Set Source Props

            UseConverted = true;

            Live.SetCaptureExternalProcess(GlobalConfig.RunScreenRecorderExternal);
            Live.SetCaptureMinDelay(false);
            Live.SetCaptureHighlightMouse(false);
            Live.SetCaptureFrameSize("1280x720");
        }

        /// <summary>
        /// Live is released and nulled, but ChannelMutes is kept, so the next SetupAsync applies
        /// the same mutes again.
        /// </summary>
        public void TeardownAsync()
        {
            ThrowIfDisposed();
            Live?.Dispose();
            Live = null;
        }
        #endregion Setup
    }
}
