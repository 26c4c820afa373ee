/*
 * Supplies audio-only frames from an MFLive object with video disabled. Each frame carries
 * frame-rate info, raises level events, and can have channels muted. The constructor works out the
 * channel totals and captures a setup closure. SetupAsync runs that closure, which closes any
 * previous session, prepares the device, adds the optional loopback and applies the channel
 * layout. GetFrame reads from the session that setup opened. Mutes are kept in _channelMutes, and
 * after setup each change rebuilds the layout with AudioChannelLayoutBuilder.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Extensions.Logging;

using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;

using MFLive = MFORMATSLib.MFLiveClass;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputAudio :
        IFrameSource,
        IFilterSetup,
        IFilterFindable,
        IMutable,
        IAudioLevels,
        IDiagnosticDumpable,
        IDisposable
    {
        private const int MAX_AUDIO_CHANNELS = 16;

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created once and reused across setups. Dispose releases it and sets it to null.
        /// </summary>
        private MFLive AudioSource = new MFLive();
        private readonly Action _fnSetupMFLive;
        private readonly Func<MFORMATSLib.M_AUDIO_LOUDNESS, AudioLevelsEventArgs> _fnLevelsArgs;
        private readonly MFORMATSLib.M_AV_PROPS _props;
        private readonly EvtevoAudioFrameInfo _frameInfo;
        private readonly bool[] _channelMutes = new bool[MAX_AUDIO_CHANNELS];
        private Action<bool[]> _fnUpdateMutes;
        private bool UseLoopback { get; }
        private bool _isDisposed = false;


        private int TotalInputChannels { get; }

        public static InputAudio Create(
            ISourceAudioDevice audioDevice,
            int numberActiveChannels,
            bool useLoopback)
        {
            return new InputAudio(audioDevice, numberActiveChannels, useLoopback);
        }
        private InputAudio(
            ISourceAudioDevice audioDevice,
            int numberActiveChannels,
            bool useLoopback)
            : base()
        {
            Log.LogInformation(audioDevice.ToString());

            Name = nameof(InputAudio);
            UseLoopback = useLoopback;
            // Same clamp as the combined input. Example: 2 device inputs with a request of 0 give
            // 2 mixer channels, and loopback raises the total to 4.
            numberActiveChannels = ((numberActiveChannels < audioDevice.NumberOfInputChannels)
                ? numberActiveChannels
                : audioDevice.NumberOfInputChannels);
            var mixerChannels = ((numberActiveChannels < 2)
                ? audioDevice.NumberOfInputChannels
                : numberActiveChannels);
            TotalInputChannels = mixerChannels + (UseLoopback ? 2 : 0);
            // ShouldInsertStereoAudioTrack returns false in every case, so no stereo track is
            // inserted even when IncludeDownmix is set.
            var isStereoTrackInserted = LocalRegistry.IncludeDownmix
                ? ShouldInsertStereoAudioTrack(TotalInputChannels)
                : false;

            // The cast runs when SetupAsync invokes the closure. An ISourceAudioDevice of another
            // type throws InvalidCastException there.
            _fnSetupMFLive = () => SetupMFLive((SourceAudioDevice)audioDevice, isStereoTrackInserted);
            _fnLevelsArgs = InputAudioLevelsEventArgs.CreateFn(TotalInputChannels, isStereoTrackInserted);
            // The output video properties supply the frame rate stored in _frameInfo, and the same
            // props are the target of frame conversion.
            _props.vidProps = SourceVideoDevice.GetOutputProperties();
            _frameInfo = new EvtevoAudioFrameInfo(_props.vidProps.dblRate);
        }

        private bool ShouldInsertStereoAudioTrack(int numChannels)
        {
            var shouldInsert = false;
            Log.LogInformation($"Inserting stereo track: {shouldInsert}");
            return shouldInsert;
        }

        #region Setup
        private void SetupMFLive(SourceAudioDevice audioDevice, bool bInsertStereoTrack)
        {
            // AudioSource is non-null until Dispose, so every setup first closes the device and
            // the MF object.
            if (AudioSource != null)
                TeardownMFLive();

            MFUtils.SetVideoToNone(AudioSource);

            audioDevice.Prepare(AudioSource);

            if (UseLoopback)
                MFUtils.AddAudioLoopback(AudioSource);

            // Created here, so MuteChannel before setup finds it null and only records the flag.
            _fnUpdateMutes = (mutes) =>
            {
                var channelLayout = AudioChannelLayoutBuilder.Build(
                    TotalInputChannels,
                    bInsertStereoTrack,
                    mutes);
                Log.LogInformation($"Channel layout: {channelLayout}");
                PropertyAudioChannels = channelLayout;
            };
            // Applies any mutes set before setup.
            _fnUpdateMutes.Invoke(_channelMutes);

            Log.LogInformation(MFUtils.PropertiesToString(AudioSource, Name));
        }

        private void TeardownMFLive()
        {
            AudioSource.DeviceClose();
            AudioSource.MFClose();
        }
        /// <summary>
        /// These setters wrap PropsSet with fixed keys. Booleans become "true" or "false", and
        /// integers go through ToString.
        /// </summary>
        private string PropertyName { set => AudioSource.PropsSet("object_name", value); }
        private bool PropertyExternalProcess { set => AudioSource.PropsSet("external_process", (value) ? "true" : "false"); }
        private string PropertyAudioChannels { set => AudioSource.PropsSet("audio_channels", value); }
        private int PropertyWasapiBuffer { set => AudioSource.PropsSet("ext_audio.wasapi_buffer_msec", value.ToString()); }
        #endregion Setup

        #region Events
        public event EventHandler<AudioLevelsEventArgs> AudioLevels;
        private void OnAudioLevels(MFORMATSLib.MFFrame frame)
        {
            if (AudioLevels != null)
            {
                frame.MFAVPropsGet(out MFORMATSLib.M_AV_PROPS props, out int meta);
                AudioLevels.Invoke(this, _fnLevelsArgs(props.ancData.audOutput));
            }
        }
        #endregion Events

        #region IFilterSetup
        public void SetupAsync()
        {
            _fnSetupMFLive();
        }

        public void TeardownAsync()
        {
            // Stats are logged before the session is closed, while they are still readable.
            Log.LogInformation(DiagnosticStatsDumper.DumpStats(AudioSource, Name));

            TeardownMFLive();
        }
        #endregion IFilterSetup

        #region IFilterFindable
        public string Name { get; private set; }

        bool IFilterFindable.IsThisYou(string id)
            => id.Equals(Name);
        #endregion IFilterFindable


        #region IFrameSource
        public ICoreFrame GetFrame()
        {
            MFORMATSLib.MFFrame frame = null;
            try
            {
                // _props is a readonly field and cannot be passed by ref, so a local copy is
                // passed instead.
                var props = _props;
                AudioSource.SourceFrameConvertedGet(ref props, -1, out frame, "");
                // Attaches the frame info to the frame under the key "EvtevoAudioFrameInfo".
                frame.MFObjSet(nameof(EvtevoAudioFrameInfo), _frameInfo);
                OnAudioLevels(frame);
            }
            catch (Exception ex)
            {
                Log.LogError(ex.ToString());
                // The exception is logged and rethrown, so no frame is returned when the fetch
                // fails.
                throw;
            }

            return new CoreMFormatsFrame(frame);
        }
        #endregion IFrameSource

        #region IMutable
        public void MuteChannel(int channel, bool mute)
        {
            // Channels outside 0 to 15 are ignored.
            if (channel < 0 || channel >= MAX_AUDIO_CHANNELS)
                return;
            _channelMutes[channel] = mute;
            _fnUpdateMutes?.Invoke(_channelMutes);
        }
        #endregion IMutable

        #region IDiagnosticDumpable
        public string DumpDiagnostics()
            => DiagnosticStatsDumper.DumpStats(AudioSource, Name);
        #endregion IDiagnosticDumpable

        #region IDisposable
        /// <summary>
        /// A repeated Dispose returns at once. After it, AudioSource is null, so any later call
        /// that uses it throws.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            TeardownMFLive();
            if (Marshal.IsComObject(AudioSource)) Marshal.ReleaseComObject(AudioSource);
            AudioSource = null;
        }
        #endregion IDisposable
    }
}
