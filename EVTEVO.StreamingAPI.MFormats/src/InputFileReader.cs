/*
 * Plays a media file through an MFReaderClass as a frame source, with seeking, mark-in and
 * mark-out, end-of-media, per-channel mute and gain, level events and playback rate. The
 * constructor only stores a deferred setup action. SetupAsync opens the file, reads metadata to
 * learn whether a stereo track precedes the discrete channels, sizes the mute and gain tables, and
 * rebuilds the position tracker from the source's A/V properties. StartAsync pushes mute and gain
 * strings to the reader. Each GetFrame reads by time after a seek, otherwise sequentially. It then
 * advances the position, raises level, tick, end-of-media and mark-out events, and can switch to a
 * queued next file at the last frame.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.Logging;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputFileReader : IFrameSource, IFilterSetup, IStartable,
        IFilterFindable, ISourcePosition, IMarkinMarkout, ITickProvider,
        IEndOfMediaEvent, IMutable, IChannelVolume, IAudioLevels, IPrePostGainAudioLevels,
        IPlaybackRate, IFileReader, IDisposable
    {
        #region Private Constants (3)

        private const int FRAMES_PER_SECOND = 30;
        private const int MAX_AUDIO_CHANNELS = 16;
        /// <summary>
        /// Captures the url so the file is opened in SetupAsync rather than in the constructor.
        /// Each call creates a new MFReaderClass.
        /// </summary>
        private readonly Action _fnSetupMFReader;

        #endregion Private Constants

        #region Private Variables (10)

        private MFReaderClass _mfReader;
        private string _nextFilename;
        private readonly object _lockPosition = new object();
        /// <summary>
        /// Replaced in SetupAsync. Until then the default tracker counts at 30 per second.
        /// </summary>
        private InputFileReaderPosition _Position;
        /// <summary>
        /// Set when the last frame is read and no next file is queued. It stops GetFrame from
        /// reading, and only StartAsync clears it.
        /// </summary>
        private bool _isEndOfMedia;
        private EvtevoAudioFrameInfo _frameInfo;
        private int _numberChannels;
        /// <summary>
        /// Must be settled by metadata before NumberOfChannels is assigned, because that setter
        /// reads it.
        /// </summary>
        private bool IsStereoTrackInserted;
        private Func<M_AUDIO_LOUDNESS, AudioLevelsEventArgs> _fnLevelsArgs;
        private bool _isDisposed;

        #endregion Private Variables

        #region Instance Properties (1)

        private AudioChannelsMix Mix { get; }
        #endregion Instance Properties

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private double PlaybackRate { get; set; } = 1;

        #region Constructors (2)

        public static InputFileReader Create(string name, string filename, AudioChannelsMix mix, bool fastTranscode)
        {
            return new InputFileReader(name, filename, mix, fastTranscode);
        }

        private int NumberOfChannels
        {
            get => _numberChannels;
            // Excludes the inserted stereo pair from the stored count. For example, 8 reported
            // channels with a stereo track stored gives 6, and without one gives 8.
            set => _numberChannels = IsStereoTrackInserted ? value - 2 : value;
        }

        private int DownmixChannelCount { get; set; }
        private int MixerChannelCount { get; set; }
        private int LoopbackChannelCount { get; set; }
        private PropertyAudioMutes AudioMutes { get; set; }
        private PropertyAudioGain AudioGains { get; set; }
        private bool FastTranscode { get; }

        private InputFileReader(string name, string url, AudioChannelsMix mix, bool fastTranscode)
        {
            Name = name;
            Mix = mix;
            FastTranscode = fastTranscode;

            _fnSetupMFReader = () => { SetupMFReader(url); };

            _Position = new InputFileReaderPosition();
            _frameInfo = new EvtevoAudioFrameInfo(FRAMES_PER_SECOND);
        }

        private void SetupMFReader(string url)
        {
            _mfReader = new MFReaderClass();

            // All properties here are set before ReaderOpen. The property setters use _mfReader?.,
            // so they do nothing while the reader is null.
            MfCodecs = true;

            if (FastTranscode)
            {
                SetFastTranscode();
            }

            PropertyAudioTrack = "all";
            // Lists sixteen channel indices, 0 to 15. StartAsync later replaces this with the mute
            // string.
            PropertyAudioChannels = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15";

            _mfReader.ReaderOpen(url, "");
        }

        #endregion Constructors

        /// <summary>
        /// This and the next three properties are write-only pass-throughs to PropsSet. They do
        /// nothing before setup or after teardown, when _mfReader is null.
        /// </summary>
        private string PropertyAudioTrack
        {
            set => _mfReader?.PropsSet("audio_track", value);
        }

        private string PropertyAudioChannels
        {
            set => _mfReader?.PropsSet("audio_channels", value);
        }

        private string PropertyAudioGains
        {
            set => _mfReader?.PropsSet("audio_gain", value);
        }

        private bool MfCodecs
        {
            // Maps the bool to the strings "true" or "false".
            set => _mfReader?.PropsSet("experimental.mfcodecs", value ? "true" : "false");
        }

        private void SetFastTranscode()
        {
            _mfReader.PropsSet("external_process", "false");
            _mfReader.PropsSet("experimental.out_video_packets", "true");
            _mfReader.PropsSet("experimental.out_audio_packets", "true");
        }

        #region Public Methods (6)

        public void SetupAsync()
        {
            // Setup MFReader and audio settings
            _fnSetupMFReader();
            // Runs before NumberOfChannels is set, since the channel count depends on
            // IsStereoTrackInserted.
            ProcessMetatdata();

            // Use audio properties to establish number of channels
            M_AV_PROPS avProps = default;
            _mfReader.SourceAVPropsGet(ref avProps);
            NumberOfChannels = avProps.audProps.nChannels;
            // The level-args factory used by OnAudioLevels depends on the channel count and on
            // whether Mix is StereoPlusDiscrete.
            _fnLevelsArgs = InputAudioLevelsEventArgs.CreateFn(NumberOfChannels, Mix == AudioChannelsMix.StereoPlusDiscrete);

            // Setup the mutes and gains
            AudioMutes = AudioMutes ?? new PropertyAudioMutes(NumberOfChannels, IsStereoTrackInserted, Mix);
            AudioGains = AudioGains ?? new PropertyAudioGain(NumberOfChannels);

            // Setup the position
            lock (_lockPosition)
            {
                // The new tracker takes the old sample count, rescaled to the new rate, and the
                // pending-seek flag. A seek made before setup on the 30-per-second default is
                // therefore kept.
                _Position = new InputFileReaderPosition(avProps, _Position);
            }
        }
        
        /// <summary>
        /// Closes the file and releases the COM reader. A second call finds null and does nothing.
        /// </summary>
        public void TeardownAsync()
        {
            if (_mfReader != null)
            {
                _mfReader.ReaderClose();
                if (Marshal.IsComObject(_mfReader)) Marshal.ReleaseComObject(_mfReader);
                _mfReader = null;
            }
        }

        public void StartAsync()
        {
            // Clears end-of-media so GetFrame reads again. It needs SetupAsync first, because
            // AudioMutes and AudioGains are created there.
            _isEndOfMedia = false;

            var mutes = AudioMutes.ToString();
            PropertyAudioChannels = mutes;

            var gains = AudioGains.ToString();
            PropertyAudioGains = gains;

            Log.LogInformation("Mutes: " + mutes);
            Log.LogInformation("Gains: " + gains);
        }

        public void StopAsync()
        {
        }

        public string Name { get; private set; }

        public ICoreFrame GetFrame()
        {
            // Don't call SourceFrameGet when we're at the end of media.
            // doing so will mess up the internal state of the reader.
            if (_isEndOfMedia)
            {
                return new CoreMFormatsNullFrame();
            }

            // A pending seek is read by time once; after that frames are read in order. Every
            // frame read is counted.
            var frame = _Position.IsNewPosition
                ? GetFrameByTime()
                : GetNextFrame();

            // Order matters below: levels are taken from this frame, and the tick comes before the
            // end-of-media check, so the last frame still ticks. Mark-out is tested after the
            // position has advanced.
            _frameInfo.Set(frame);

            OnAudioLevels(frame);

            ProvideTick();
            CheckEndOfMedia(frame);
            CheckMarkout();

            return new CoreMFormatsFrame(frame);
        }

        private MFFrame GetNextFrame()
        {
            // The rate is formatted with the invariant culture, so 0.5 always becomes "rate=0.5"
            // and never "rate=0,5".
            _mfReader.SourceFrameGet(-1L, out var frame, "rate=" + PlaybackRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _Position.IncrementPosition(frame);
            return frame;
        }

        private MFFrame GetFrameByTime()
        {
            // Reading NewPosition clears the pending-seek flag, so the next GetFrame reads
            // sequentially.
            var position = _Position.NewPosition;
            _mfReader.SourceFrameGetByTime(position, -1L, out var frame, "");
            // The frame read by time is counted too. A seek to 10 s at 30 fps stores 300, and
            // after this frame the position is 301.
            _Position.IncrementPosition(frame);
            return frame;
        }

        private void ProvideTick()
        {
            if (_isEndOfMedia)
            {
                return;
            }

            try
            {
                // Exceptions from tick handlers are logged and swallowed, so the frame is still
                // returned.
                Tick?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                Log.LogError(e.ToString());
            }
        }

        private void CheckEndOfMedia(MFFrame frame)
        {
            if (_isEndOfMedia)
            {
                return;
            }

            ((IMFFrame)frame).MFTimeGet(out var time);
            // The last-frame flag in the frame's time info marks the end of the current file.
            if ((time.eFFlags & eMFrameFlags.eMFF_Last) != 0)
            {
                if (string.IsNullOrEmpty(_nextFilename))
                {
                    _isEndOfMedia = true;
                    if (EndOfMedia != null)
                    {
                        // Raised on a thread-pool task, so handlers do not block GetFrame and may
                        // run after later calls return.
                        Task.Run(() => { EndOfMedia?.Invoke(this, new EventArgs()); });
                    }
                }
                else
                {
                    // Reopens the same reader on the queued file and pushes mutes and gains to it
                    // again. _Position is not reset, so CurrentPosition keeps counting across
                    // files.
                    _mfReader.ReaderClose();
                    _mfReader.ReaderOpen(_nextFilename, "");
                    PropertyAudioChannels = AudioMutes.ToString();
                    PropertyAudioGains = AudioGains.ToString();
                    _nextFilename = null;
                }
            }
        }

        private void CheckMarkout()
        {
            // Strictly greater than the mark-out. With Markout 5.0 at 30 fps, this fires at
            // 151/30, about 5.03 s. Mark-out is disabled before raising, so it fires once per Set.
            if (MarkoutEnabled && Markout < CurrentPosition)
            {
                LocalMarkoutReset();
                if (MarkoutSignaled != null)
                {
                    Task.Run(() => { MarkoutSignaled?.Invoke(this, new EventArgs()); });
                }
            }
        }

        bool IFilterFindable.IsThisYou(string id) => id.Equals(Name);
        #endregion Public Methods

        #region Public Readers (1)

        /// <summary>
        /// Used only when a last frame is read. A null or empty name means end of media instead.
        /// </summary>
        public void SetNextFile(string filename) => _nextFilename = filename;

        #endregion Public Readers
        #region Interface ISourcePosition

        public double CurrentPosition
        {
            get
            {
                lock (_lockPosition)
                {
                    return _Position.CurrentPosition;
                }
            }

            set
            {
                lock (_lockPosition)
                {
                    // Setting a position records a pending seek, which the next GetFrame consumes
                    // with a read by time.
                    _Position.CurrentPosition = value;
                }
            }
        }

        #endregion Interface ISourcePosition
        #region Interface IMarkinMarkout
        
        private bool MarkoutEnabled { get; set; }

        private double Markout { get; set; }

        void IMarkinMarkout.Set(double markin, double markout)
        {
            // Seeks to the mark-in, then arms the mark-out check that GetFrame runs.
            CurrentPosition = markin;
            Markout = markout;
            MarkoutEnabled = true;
        }

        void IMarkinMarkout.Reset()
        {
            LocalMarkoutReset();
        }

        private void LocalMarkoutReset()
        {
            MarkoutEnabled = false;
        }

        public event EventHandler MarkoutSignaled;
        #endregion Interface IMarkInMarkOut
        
        #region Interface ITickProvider

        public double TicksPerSecond => FRAMES_PER_SECOND;
        public event EventHandler Tick;
        #endregion Interface ITickProvider

        #region Interface IEndOfMediaEvent
        public event EventHandler EndOfMedia;

        #endregion Interface IEndOfMediaEvent

        #region Mutable, Audio and Gain

        public void MuteChannel(int channel, bool mute)
        {
            // The async version completes synchronously, so Wait returns at once.
            MuteChannelAsync(channel, mute).Wait();
        }

        public Task MuteChannelAsync(int channel, bool mute)
        {
            // The updated mute table's string form becomes the reader's audio_channels property.
            var mutes = AudioMutes.SetMute(channel, mute).ToString();
            PropertyAudioChannels = mutes;

            return Task.CompletedTask;
        }

        public void ChannelVolume(int channel, int volume)
        {
            ChannelVolumeAsync(channel, volume).Wait();
        }

        public Task ChannelVolumeAsync(int channel, int volume)
        {
            // Same pattern as mutes: the gain table's string form is pushed as audio_gain.
            var gains = AudioGains.SetGain(channel, volume).ToString();
            PropertyAudioGains = gains;

            return Task.CompletedTask;
        }

        #endregion

        #region Audio Levels Event
        public event EventHandler<AudioLevelsEventArgs> AudioLevels;
        public event EventHandler<AudioLevelsEventArgs> PreGain;
        public event EventHandler<AudioLevelsEventArgs> PostGain;

        private void OnAudioLevels(MFFrame frame)
        {
            // Frame properties are read only when a handler is attached. PreGain gets the original
            // levels, while PostGain and AudioLevels share one args object built from the output
            // levels.
            if (AudioLevels != null || PreGain != null || PostGain != null)
            {
                frame.MFAVPropsGet(out var props, out var n);
                PreGain?.Invoke(this, _fnLevelsArgs(props.ancData.audOriginal));

                if (AudioLevels != null || PostGain != null)
                {
                    var args = _fnLevelsArgs(props.ancData.audOutput);
                    PostGain?.Invoke(this, args);
                    AudioLevels?.Invoke(this, args);
                }
            }
        }
        #endregion Audio Levels Event

        /// <summary>
        /// Applied on the next sequential read only. Reads by time pass no rate.
        /// </summary>
        public void SetPlaybackRate(double rate) => PlaybackRate = rate;
        
        #region IDispose Support & Helpers

        /// <summary>
        /// Releases the reader the same way TeardownAsync does, guarded so it runs once.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (_mfReader != null)
            {
                _mfReader.ReaderClose();
                if (Marshal.IsComObject(_mfReader)) Marshal.ReleaseComObject(_mfReader);
                _mfReader = null;
            }
        }

        #endregion IDispose Support & Helpers
        
        private void ProcessMetatdata()
        {
            // The genre field serves as a metadata version tag. Only "v2" selects version 2;
            // missing or any other value uses version 1.
            _mfReader.PropsGet("info::metadata::genre", out var metadataVersion);

            if (metadataVersion == null)
            {
                ProcessMetatdataVersion1();
                return;
            }
            
            if (metadataVersion == "v2")
            {
                ProcessMetatdataVersion2();
                return;
            }

            ProcessMetatdataVersion1();
        }

        private void ProcessMetatdataVersion1()
        {
            _mfReader.PropsGet("info::metadata::comment", out var comment);
            // Version 1: a stereo track is inserted when the comment contains "StereoChannels". A
            // missing comment means false.
            IsStereoTrackInserted = comment?.Contains("StereoChannels") ?? false;
        }

        private const int MetadataDownmixChannelsIndex = 0;
        private const int MetadataMixerChannelsIndex = 1;
        private const int MetadataLoopbackChannelsIndex = 2;

        private void ProcessMetatdataVersion2()
        {
            // Version 2: the comment holds ';'-separated key:value fields in a fixed order of
            // downmix, mixer and loopback. For example, "x:2;y:6;z:2" gives 2, 6 and 2, and
            // IsStereoTrackInserted becomes true.
            _mfReader.PropsGet("info::metadata::comment", out var comment);

            if (comment != null)
            {
                var fields = comment.Split(';').ToList();
                DownmixChannelCount = GetIntValue(fields, MetadataDownmixChannelsIndex);
                MixerChannelCount = GetIntValue(fields, MetadataMixerChannelsIndex);
                LoopbackChannelCount = GetIntValue(fields, MetadataLoopbackChannelsIndex);
                IsStereoTrackInserted = DownmixChannelCount > 0;
            }
        }

        /// <summary>
        /// A field beyond the end of the list gives 0.
        /// </summary>
        private int GetIntValue(System.Collections.Generic.List<string> list, int index)
        {
            if (list.Count > index)
            {
                return GetIntValue(list[index]);
            }

            return 0;
        }

        private int GetIntValue(string pair)
        {
            // Anything other than exactly one ':' gives 0. A value that fails to parse leaves
            // TryParse's result at 0.
            var fields = pair.Split(':');
            if (fields.Length == 2)
            {
                int.TryParse(fields[1], out var value);
                return value;
            }
            return 0;
        }
    }
}
