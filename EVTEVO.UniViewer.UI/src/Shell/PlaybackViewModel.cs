/*
 * Runs the playback screen: it subscribes itself to the event aggregator and turns hot key, file
 * dialog, session launch, foot pedal, preferences and shutdown messages into calls on the playback
 * service. A path goes through LoadSession into the service, which answers with either the
 * session-data callback or the file-data callback. Both callbacks fill the shared UniViewerState,
 * set up the time control and finish in SharedSetupAsync, which reapplies speaker, rate, mute and
 * start position. Volume, mute, rate and output device choices live here and are pushed to the
 * service. Video can move to a popout window whose render target stands in for the embedded one
 * until the popout reports it has closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Caliburn.Micro;
using EVTEVO.Controls;
using EVTEVO.Flex.Core.Config;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.FootPedal;
using EVTEVO.UniViewer.UI.Controls;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Commands;
using EVTEVO.UniViewer.UI.Core.Events;
using HotKeyEvents = EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;
using EVTEVO.UniViewer.UI.Help;
using EVTEVO.UniViewer.UI.Models;
using EVTEVO.UniViewer.UI.Shell.Popout;
using EVTEVO.WpfControls.Wheel;
using Microsoft.Extensions.Logging;

namespace EVTEVO.UniViewer.UI.Shell
{
    /// <summary>
    /// Each IHandle or IHandleWithTask interface names a message this view model receives once the
    /// constructor subscribes it. The Task-returning handlers await playback service calls, and the
    /// void handlers only change state.
    /// </summary>
    public class PlaybackViewModel : Screen, IHandleWithTask<FileDialogFileSelected>, IHandleWithTask<LaunchSession>,
        IHandleWithTask<HotKeyEvents.TogglePlayPause>, IHandleWithTask<HotKeyEvents.PlaybackSkip>,
        IHandleWithTask<HotKeyEvents.ToggleGlobalMute>, IHandleWithTask<PlayRecording>,
        IHandleWithTask<HotKeyEvents.AdjustGlobalVolume>,
        IHandle<CallingShutdown>, IHandle<EnableTimer>, IHandle<HotKeyEvents.AdjustPlaybackSpeed>,
        IHandle<ClosePreferences>, IHandle<CloseOutFile>, IHandle<ChangeSelectedSpeaker>,
        IHandle<SessionPropertySelected>
    {
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Source of user settings. RefreshConfig copies its result into _userSettings, which Skip
        /// re-reads on every call. The public UserSettings property is assigned only once, in the
        /// constructor.
        /// </summary>
        private readonly EVTEVO.Flex.Core.Config.IConfigProvider<EVTEVO.UniViewer.Core.Configuration.UserSettings>
            _configProvider;

        private readonly EVTEVO.UniViewer.Core.PlaybackService _playbackService;
        private readonly EVTEVO.UniViewer.Core.FootPedal.FootPedalService _footPedalService;
        private readonly EVTEVO.UniViewer.UI.Core.DialogManager _dialogManager;
        private readonly EVTEVO.UniViewer.UI.Core.UniViewerState _state;
        private PlaybackView _playbackView;
        private EVTEVO.UniViewer.Core.Configuration.UserSettings _userSettings;
        /// <summary>
        /// A System.Timers.Timer created by SetTimer. It raises Elapsed on a pool thread, which is
        /// why SelectionTimerOnElapsed publishes through the UI thread. The CallingShutdown handler
        /// disposes it and sets it to null.
        /// </summary>
        private Timer _selectionTimer;
        public ICommand SelectDeviceCommand { get; set; }
        public UserSettings UserSettings { get; set; }
        /// <summary>
        /// Starts at 100. GlobalMute sets it to 0 while muted and puts back the value held in
        /// SavedVolume when unmuting.
        /// </summary>
        public int GlobalVolume { get; set; } = 100;
        /// <summary>
        /// Steps of 20, the same step the AdjustGlobalVolume hot key handler adds or subtracts.
        /// </summary>
        public IList<int> AvailableVolumes { get; } = new[] {100, 80, 60, 40, 20};
        public double PlaybackRate { get; set; } = 1d;
        /// <summary>
        /// Normal speed 1 is not in this list. GetNewRate appends it, so stepping the rate by hot
        /// key passes through 1.
        /// </summary>
        public IList<double> AvailablePlaybackRates { get; } = new[] {2, 1.5, 1.4, 1.3, 1.2, 1.1, 0.9, 0.8};

        public IEvtevoCanRender EVTEVOCanRender { get; protected set; }
        public AudioChannelsViewModel AudioChannels { get; set; }
        public ScrubBarViewModel ScrubBar { get; set; }
        public TimeControlViewModel TimeControl { get; set; }

        public WindowStateTracker WindowStateTracker { get; }

        /// <summary>
        /// Read live from the service. The PlayerStateChanged handler attached in OnViewAttached
        /// raises change notices for this property and for the two properties that depend on it.
        /// </summary>
        public PlayerState PlayerState => _playbackService.CurrentPlayerState;
        public bool IsPlaying => PlayerState == PlayerState.Playing;
        public string PlayPauseAutomationName => IsPlaying ? "Pause" : "Play";

        /// <summary>
        /// While a session is ready, exactly one of the two expand arrows is visible, depending on
        /// whether the log panel is open. Without a session, neither arrow shows.
        /// </summary>
        public bool IsExpandRightVisible => CanOpenLogPanel && WindowStateTracker.LogPanelExpanded;
        public bool IsExpandLeftVisible => CanOpenLogPanel && !WindowStateTracker.LogPanelExpanded;

        public PopoutViewModel PopoutViewModel { get; protected set; }

        public List<UniViewer.UI.Models.SessionPropertyModel> ViewableSessionProperties { get; set; }

        /// <summary>
        /// PopoutVisible and PopinVisible exclude each other when there is video, and both are
        /// false without video.
        /// </summary>
        public bool PopoutVisible => (HasVideo && PopoutViewModel is null);

        public bool PopinVisible => (HasVideo && !(PopoutViewModel is null));

        public bool VideoInPopoutModeVisible => PopinVisible;

        private bool _sessionReady;

        /// <summary>
        /// Backed by _sessionReady. OnSessionDataReady sets it to true, and the file dialog and
        /// close-file handlers set it to false.
        /// </summary>
        public bool CanOpenLogPanel
        {
            get { return _sessionReady; }
            set
            {
                _sessionReady = value;
                NotifyOfPropertyChange(() => CanOpenLogPanel);
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
            }
        }

        private bool _isGlobalVolumeOpen;

        /// <summary>
        /// Writing the same value returns early, so closing a popup that is already closed raises
        /// no notice.
        /// </summary>
        public bool IsGlobalVolumeOpen
        {
            get => _isGlobalVolumeOpen;
            set
            {
                if (_isGlobalVolumeOpen == value) return;
                _isGlobalVolumeOpen = value;
                NotifyOfPropertyChange(() => IsGlobalVolumeOpen);
            }
        }

        private bool _playbackRateOpen;

        public bool PlaybackRateOpen
        {
            get => _playbackRateOpen;
            set
            {
                if (_playbackRateOpen == value) return;
                _playbackRateOpen = value;
                NotifyOfPropertyChange(() => PlaybackRateOpen);
            }
        }

        public ObservableCollection<EVTEVO.UniViewer.UI.Models.OutputDeviceModel> OutputDevices { get; set; }

        private string _outputDevice;

        /// <summary>
        /// Assigning the current device again returns before anything is sent to the service.
        /// SelectDevice also calls SetAudioOutputDevice after assigning this property.
        /// </summary>
        public string SelectedOutputDevice
        {
            get => _outputDevice;
            set
            {
                if (_outputDevice == value) return;

                _outputDevice = value;
                NotifyOfPropertyChange(() => SelectedOutputDevice);
                // Only a service that also implements IEvtevoAudioOutput receives the new device.
                if (_playbackService is IEvtevoAudioOutput outputable)
                {
                    // The discard means the setter does not wait for the device switch to finish.
                    _ = outputable.SetAudioOutput(value);
                }
            }
        }

        private bool _isMediaLoaded;

        public bool IsMediaLoaded
        {
            get => _isMediaLoaded;
            set
            {
                _isMediaLoaded = value;
                NotifyOfPropertyChange(() => IsMediaLoaded);
            }
        }

        private int _selectedIndex;

        /// <summary>
        /// MediaHasVideo is compared with true, so an unknown (null) value counts as no video.
        /// </summary>
        public bool HasVideo => _state.MediaHasVideo == true;

        public List<SessionChannelModel> Channels { get; private set; }

        private bool _hasFirstVideoLoaded;
        private bool _isMuted;

        /// <summary>
        /// The setter raises notices and publishes GlobalMuteChanged on every write, even when the
        /// value is unchanged, as the assignment at the end of OnViewAttached does.
        /// </summary>
        public bool IsMuted
        {
            get { return _isMuted; }
            set
            {
                _isMuted = value;
                NotifyOfPropertyChange(() => IsMuted);
                NotifyOfPropertyChange(() => MuteActionText);
                _eventAggregator.PublishOnUIThread(new GlobalMuteChanged(_isMuted));
            }
        }

        public string MuteActionText => IsMuted ? "Unmute" : "Mute";

        public bool ShowSingleFileTC => _state.Session.SessionType == SessionType.SingleFile;

        public DateTime? CurrentPlayerDateTime => TimeControl.CurrentDateTime;
        public TimeSpan CurrentPlayerTimeSpan => TimeControl.CurrentTimeSpan;

        /// <summary>
        /// Falls back to the file path when the session has no title, which is the single-file
        /// case.
        /// </summary>
        public string Title => _state.Session.SessionTitle ?? _state.FileDataModel.FilePath;

        /// <summary>
        /// A single file always starts at zero. Otherwise the scrub bar start is shown on a 12-hour
        /// clock in lower case, so 14:05:09 becomes "02:05:09 pm". The result is null when there is
        /// no start time.
        /// </summary>
        public string MediaStart
        {
            get
            {
                if (_state.Session.SessionType == SessionType.SingleFile)
                {
                    return "00:00:00";
                }

                return _state.ScrubBarStartTime?.ToString("hh\\:mm\\:ss tt").ToLower();
            }
        }

        /// <summary>
        /// Shows zero until either session data or media info exists. A session shows its end clock
        /// time in the same format as MediaStart, and a single file shows its length, for example
        /// 3723 seconds as "1:02:03".
        /// </summary>
        public string MediaEnd
        {
            get
            {
                if (_state.Session.DataObject is null && _state.FileDataModel.MediaInfo is null)
                {
                    return "00:00:00";
                }

                if (_state.Session.SessionType != SessionType.SingleFile)
                {
                    return _state.ScrubBarEndTime?.ToString("hh\\:mm\\:ss tt").ToLower();
                }
                else
                {
                    return _state.FileDataModel?.MediaInfo?.Duration.ToString("h\\:mm\\:ss");
                }
            }
        }

        /// <summary>
        /// The session duration is used when present, otherwise the media info duration. For
        /// example, 3725 seconds gives "Duration: 1:02:05". The result is null when neither exists.
        /// </summary>
        public string Duration
        {
            get
            {
                if (_state.Session.Duration == null && _state.FileDataModel.MediaInfo is null)
                {
                    return null;
                }

                if (_state.Session.Duration == null && _state.FileDataModel.MediaInfo is not null)
                {
                    return "Duration: " + _state.FileDataModel.MediaInfo.Duration.ToString("h\\:mm\\:ss");
                }
                else
                {
                    return "Duration: " + _state.Session.Duration?.ToString("h\\:mm\\:ss");
                }
            }
        }

        /// <summary>
        /// Holds the volume from before a mute, so unmuting can restore it.
        /// </summary>
        private int SavedVolume { get; set; }

        /// <summary>
        /// The constructor wires three service events and the window tracker's change event, then
        /// starts the selection timer. Subscribing to the aggregator happens first, but messages
        /// only reach the handlers later, once fields such as _playbackService and _state are set
        /// below.
        /// </summary>
        public PlaybackViewModel(ILogger<PlaybackViewModel> logger, IEventAggregator eventAggregator,
            IConfigProvider<UserSettings> configProvider, PlaybackService playbackService,
            FootPedalService footPedalService,
            DialogManager dialogManager, AudioChannelsViewModel audioChannelsViewModel, ScrubBarViewModel scrubBar,
            TimeControlViewModel timeControl, WindowStateTracker windowStateTracker, UniViewerState state)
        {
            _logger = logger;
            _logger.LogDebug("<Playback VM>");
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _configProvider = configProvider;

            // Needs _configProvider, so it must stay after the assignment above.
            RefreshConfig();

            _playbackService = playbackService;
            _playbackService.SessionDataReady += OnSessionDataReady;
            _playbackService.TranscriptDataReady += TranscriptDataReady;
            // The async lambda lets the Task-returning FileDataReadyAsync act as the handler. The
            // service does not wait for it to complete.
            _playbackService.FileDataReady += async mediaInfo => { await FileDataReadyAsync(mediaInfo); };
            _footPedalService = footPedalService;
            _dialogManager = dialogManager;
            _state = state;
            AudioChannels = audioChannelsViewModel;
            ScrubBar = scrubBar;
            TimeControl = timeControl;
            WindowStateTracker = windowStateTracker;
            Channels = new List<SessionChannelModel>();
            OutputDevices = new ObservableCollection<EVTEVO.UniViewer.UI.Models.OutputDeviceModel>();
            SetTimer();
            UserSettings = _configProvider.GetConfig();

            SelectDeviceCommand =
                new AsyncRelayCommand<EVTEVO.UniViewer.UI.Models.OutputDeviceModel>(SelectDevice);

            // The two expand-arrow properties depend on LogPanelExpanded, so any tracker change
            // refreshes them.
            WindowStateTracker.PropertyChanged += (s, e) =>
            {
                NotifyOfPropertyChange(() => IsExpandRightVisible);
                NotifyOfPropertyChange(() => IsExpandLeftVisible);
            };
        }

        /// <summary>
        /// Runs as async void once the view exists. It fills the device list, captures the embedded
        /// render control and, when the app was started with a file, loads it. For a single-file
        /// start it returns early, so base.OnViewAttached, the release notes check and the IsMuted
        /// reset below are not reached in that case.
        /// </summary>
        protected override async void OnViewAttached(object view, object context)
        {
            _playbackService.PlayerStateChanged += () =>
            {
                NotifyOfPropertyChange(() => PlayerState);
                NotifyOfPropertyChange(() => IsPlaying);
                NotifyOfPropertyChange(() => PlayPauseAutomationName);
            };
            // The first device from the service is taken as the default and marked checked. The
            // rest follow in the order they were returned. No default is set if the service
            // returns no devices.
            List<string> outputDevices = (await _playbackService.QueryAudioOutputDevices()).ToList();
            if (outputDevices.Count > 0)
            {
                var defaultDevice = outputDevices.ElementAt(0);
                OutputDevices.Add(new EVTEVO.UniViewer.UI.Models.OutputDeviceModel(defaultDevice, true));
                SelectedOutputDevice = defaultDevice;
                outputDevices.RemoveAt(0);
            }
            foreach (var outputDevice in outputDevices)
            {
                OutputDevices.Add(new EVTEVO.UniViewer.UI.Models.OutputDeviceModel(outputDevice, false));
            }

            NotifyOfPropertyChange(() => OutputDevices);

            // The render control must be captured before LoadSession, because LoadMedia is handed
            // this render target.
            _playbackView = view as PlaybackView;

            EVTEVOCanRender = _playbackView.EvtevoRenderPlaybackControl;

            // A start path means the app was opened with a file, which is loaded before the normal
            // attach steps.
            if (!string.IsNullOrEmpty(StartupInstructions.StartFilePath))
            {
                await LoadSession(StartupInstructions.StartFilePath);

                _eventAggregator.PublishOnUIThread(
                    new OpenWith(EVTEVO.UniViewer.UI.Core.StartupInstructions.StartFilePath));

                if (_state.Session.SessionType == SessionType.SingleFile)
                {
                    // A single file counts time from zero and shows the hour field only when the
                    // media is an hour or longer.
                    TimeControl.TimeControlInfo = new TimeControlModel(TimeSpan.Zero);
                    TimeControl.IsHourVisible = _state.FileDataModel?.MediaInfo?.Duration.Hours > 0;
                    TimeControl.IsDateVisible = false;
                    NotifyOfPropertyChange(() => TimeControl);
                    return;
                }
            }

            base.OnViewAttached(view, context);
            DisplayReleaseNotesAfterApplicationUpdate();

            // With nothing loaded, the time control shows a fixed date with both the hour and date
            // fields visible.
            if (!IsMediaLoaded)
            {
                TimeControl.TimeControlInfo = new TimeControlModel(new DateTime(1955, 11, 12, 22, 4, 0));
                TimeControl.IsHourVisible = true;
                TimeControl.IsDateVisible = true;
                NotifyOfPropertyChange(() => TimeControl);
            }
            // Publishes GlobalMuteChanged(false), so listeners start in the unmuted state.
            IsMuted = false;
        }

        public void ToggleLogPanel()
        {
            WindowStateTracker.ToggleLogPanel();
        }

        public void TogglePropertiesPanel()
        {
            WindowStateTracker.TogglePropPanel();
        }

        /// <summary>
        /// Shows the release notes once after an update. It clears the VersionUpdated flag on
        /// _userSettings and saves it, so the next start skips the window.
        /// </summary>
        private void DisplayReleaseNotesAfterApplicationUpdate()
        {
            if (_configProvider.GetConfig().VersionUpdated)
            {
                _dialogManager.ShowWindow<ReleaseNotesViewModel>();
                _userSettings.VersionUpdated = false;
                _configProvider.SaveConfig(_userSettings);
            }
        }

        /// <summary>
        /// The interval is 16 ms with AutoReset, so the timer fires about 62 times a second. It
        /// stays disabled while the Elapsed handler is attached, then is switched on.
        /// </summary>
        private void SetTimer()
        {
            _selectionTimer = new Timer
            {
                AutoReset = true,
                Enabled = false,
                Interval = 16
            };

            _selectionTimer.Elapsed += SelectionTimerOnElapsed;

            _selectionTimer.Enabled = true;
        }

        /// <summary>
        /// Errors are turned into a message for the user. A cancelled login is only logged, because
        /// errorMessage stays empty and no dialog opens. CurrentFilePath changes only when
        /// LoadMedia does not throw.
        /// </summary>
        private async Task LoadSession(string path)
        {
            string errorMessage = string.Empty;
            try
            {
                await _playbackService.LoadMedia(path, SelectedOutputDevice, EVTEVOCanRender);
                _state.CurrentFilePath = path;
            }
            catch (LoginCancelledException e)
            {
                _logger.LogDebug(e, "Login Cancelled");
            }
            catch (FileTypeNotSupportedException e)
            {
                errorMessage = "Selected file is in a format that is not supported.";
                _logger.LogError(e, errorMessage);
            }
            catch (SessionParsingException e)
            {
                errorMessage = "Selected session file is not in the correct format.";
                _logger.LogError(e, errorMessage);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                _logger.LogError(e, errorMessage);
            }
            finally
            {
                // must display after work is complete
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    _dialogManager.ShowMessageBox(errorMessage, "Error", MessageBoxOptions.Ok);
                }
            }
        }

        /// <summary>
        /// An async void handler for a multi-channel session. It clears the file model and stores
        /// the session, then shows clock time starting at MediaStartTime. After SharedSetupAsync it
        /// announces the session, applies the maximize preference and builds the property list.
        /// </summary>
        private async void OnSessionDataReady(IEvtevoSession session)
        {
            _state.FileDataModel = new SingleFileDataModel();
            _state.Session.DataObject = session;
            // Duration.Value expects the session to carry a duration. The foot pedal service gets
            // the length in seconds.
            _footPedalService.SessionDurationTotalSeconds = _state.Session.Duration.Value.TotalSeconds;
            _logger.LogInformation("Session data Ready");
            CanOpenLogPanel = true;
            TimeControl.TimeControlInfo = new TimeControlModel(_state.MediaStartTime.Value);
            TimeControl.IsHourVisible = _state.Session.DataObject.StartTime.Hour > 0;
            TimeControl.IsDateVisible = true;
            await SharedSetupAsync();

            _eventAggregator.PublishOnUIThread(new SessionDataReady());
            WindowStateTracker.UpdateHeightForChannels();
            // Publishes the user's maximize-on-open choice, whereas FileDataReadyAsync always
            // publishes false.
            MaximizeByDefault();
            // CreatePropertyModels refreshes the viewable list before its result is stored, so the
            // call on the next line is what shows the new properties.
            _state.SessionProperties = CreatePropertyModels();
            UpdateViewableSessionProperties();
        }

        private void MaximizeByDefault()
        {
            _eventAggregator.PublishOnUIThread(new PreferencesSaved(_userSettings.GetMaximizeOnOpen()));
        }

        private void TranscriptDataReady(TranscriptData transcript)
        {
            _state.Session.Transcript = transcript;
        }

        /// <summary>
        /// A single media file replaces the session with an empty SessionModel and a file model
        /// built from the media info. The time control counts from zero with no date. The
        /// properties panel then holds only the file name, already checked.
        /// </summary>
        private async Task FileDataReadyAsync(IEvtevoUniViewerMediaInfo mediaInfo)
        {
            _state.FileDataModel = new SingleFileDataModel(mediaInfo);
            _state.Session = new SessionModel();
            _footPedalService.SessionDurationTotalSeconds = _state.FileDataModel.MediaInfo.Duration.TotalSeconds;

            _eventAggregator.PublishOnUIThread(new PreferencesSaved(false));

            TimeControl.TimeControlInfo = new TimeControlModel(TimeSpan.Zero);
            TimeControl.IsDateVisible = false;
            TimeControl.IsHourVisible = _state.FileDataModel.MediaInfo.Duration.Hours > 0;
            // Awaited, so subscribers see the new FileDataModel before the window height is
            // recalculated.
            await _eventAggregator.PublishOnUIThreadAsync(new FileDataReady(_state.FileDataModel));
            WindowStateTracker.UpdateHeightForChannels();

            _logger.LogInformation("File data Ready");
            await SharedSetupAsync();

            // SessionProperties is cleared, so a later SessionPropertySelected would filter
            // nothing. The single file-name row is built directly instead.
            _state.SessionProperties = null;
            ViewableSessionProperties = new();
            ViewableSessionProperties.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("File Name",
                _state.FileDataModel.MediaInfo.FileInfo.Filename, true));
            NotifyOfPropertyChange(() => ViewableSessionProperties);
        }

        /// <summary>
        /// Shared by both load paths. It pulls video back from a popout and applies the saved
        /// speaker only if its text parses as a channel enum value. It also reapplies the current
        /// rate, marks the media loaded, resets the foot pedal position and refreshes every derived
        /// property.
        /// </summary>
        private async Task SharedSetupAsync()
        {
            if (!(PopoutViewModel is null))
            {
                Popin();
            }

            if (Enum.TryParse(_userSettings.SelectedSpeaker, out EvtevoAudioOutputChannels channel))
            {
                _playbackService.SetSpeaker(channel);
            }

            SetPlaybackRate(PlaybackRate);
            IsMediaLoaded = true;
            _footPedalService.ResetFootpedalPlayPosition();

            NotifyOfPropertyChange(() => ShowSingleFileTC);
            NotifyOfPropertyChange(() => MediaStart);
            NotifyOfPropertyChange(() => MediaEnd);
            NotifyOfPropertyChange(() => HasVideo);
            NotifyOfPropertyChange(() => Title);
            NotifyOfPropertyChange(() => Duration);
            NotifyOfPropertyChange(() => IsExpandLeftVisible);
            NotifyOfPropertyChange(() => IsExpandRightVisible);
            NotifyOfPropertyChange(() => PopoutVisible);
            NotifyOfPropertyChange(() => PopinVisible);
            NotifyOfPropertyChange(() => VideoInPopoutModeVisible);

            // The player is muted while the start position is set, then put back to the user's
            // mute state at the end.
            await _playbackService.Mute(true);
            // The last point is resumed only on the first load of this run, with RememberLastPoint
            // on, and when the startup file is the last file used. The offset is added to Marker,
            // so Marker 0 and LastPoint 125 move to 125. Every other case starts at 0.
            if (_userSettings.RememberLastPoint && _hasFirstVideoLoaded == false &&
                StartupInstructions.StartFilePath ==
                _userSettings.LastFilePath)
            {
                await _playbackService.MoveMarkerAndKeepPlayerState(_playbackService.Marker +
                                                                    _userSettings.LastPoint);
            }
            else
            {
                await _playbackService.MoveMarkerAndKeepPlayerState(0);
            }

            // Set after the first setup, so any later load in the same run starts at 0.
            _hasFirstVideoLoaded = true;
            await _playbackService.Mute(IsMuted);
        }

        /// <summary>
        /// Builds the properties panel rows as label, value and checked. A row is checked when its
        /// label is in NWSelectedProperties for Notewise3 sessions or S7SelectedProperties for JVL
        /// sessions. Any other session type gives an empty list.
        /// </summary>
        public List<EVTEVO.UniViewer.UI.Models.SessionPropertyModel> CreatePropertyModels()
        {
            List<EVTEVO.UniViewer.UI.Models.SessionPropertyModel> propertyModels = new();
            switch (_state.Session.SessionType)
            {
                case SessionType.Notewise3:
                {
                    UniSessionDto<Notewise3PublishSession> dto =
                        _state.Session.GetSession<Notewise3PublishSession>();
                    Notewise3PublishSession notewisePublishSession = dto.OriginalEntity;

                    propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Session Name",
                        notewisePublishSession.Name,
                        UserSettings.NWSelectedProperties.Contains("Session Name")));
                    propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Description",
                        notewisePublishSession.Description,
                        UserSettings.NWSelectedProperties.Contains("Description")));

                    // A null CustomFields list adds no rows. Each custom field's label serves both
                    // as the row label and as its lookup key in the selected list.
                    var customFieldPropertyModels = dto.OriginalEntity.CustomFields?.Select(cf =>
                        new EVTEVO.UniViewer.UI.Models.SessionPropertyModel(cf.Label, cf.Value,
                            UserSettings.NWSelectedProperties.Contains(cf.Label))).ToList();
                    if (customFieldPropertyModels != null)
                    {
                        propertyModels.AddRange(customFieldPropertyModels);
                    }

                    break;
                }
                case SessionType.JVL:
                {
                    var jvlSession = _state.Session.GetSession<JvlPublishSession>().OriginalEntity;

                    // A claimant SSN chooses the 14-row hearing layout. Without one, only Session
                    // Name and Department are shown.
                    if (jvlSession.ClaimantSSN is not null)
                    {
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Session Name",
                            jvlSession.Id,
                            UserSettings.S7SelectedProperties.Contains("Session Name")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Claimant SSN",
                            jvlSession.ClaimantSSN, UserSettings.S7SelectedProperties.Contains("Claimant SSN")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Claimant First Name",
                            jvlSession.ClaimantFirstName,
                            UserSettings.S7SelectedProperties.Contains("Claimant First Name")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Claimant Last Name",
                            jvlSession.ClaimantLastName,
                            UserSettings.S7SelectedProperties.Contains("Claimant Last Name")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Hearing Office Code",
                            jvlSession.HearingOfficeCode,
                            UserSettings.S7SelectedProperties.Contains("Hearing Office Code")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Hearing Reporter",
                            jvlSession.HearingReporter,
                            UserSettings.S7SelectedProperties.Contains("Hearing Reporter")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Digital Recording ID",
                            jvlSession.DigitalRecordingIdNumber,
                            UserSettings.S7SelectedProperties.Contains("Digital Recording ID")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Administrative Law Judge",
                            jvlSession.Judge, UserSettings.S7SelectedProperties.Contains("Administrative Law Judge")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Representative",
                            jvlSession.Representative,
                            UserSettings.S7SelectedProperties.Contains("Representative")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Medical Expert",
                            jvlSession.MedicalExpert,
                            UserSettings.S7SelectedProperties.Contains("Medical Expert")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Hearing Location",
                            jvlSession.HearingLocation,
                            UserSettings.S7SelectedProperties.Contains("Hearing Location")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Claim Type",
                            jvlSession.ClaimType, UserSettings.S7SelectedProperties.Contains("Claim Type")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Vocational Expert",
                            jvlSession.VocationalExpert,
                            UserSettings.S7SelectedProperties.Contains("Vocational Expert")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Witness",
                            jvlSession.Witness, UserSettings.S7SelectedProperties.Contains("Witness")));
                    }
                    else
                    {
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Session Name",
                            jvlSession.Id,
                            UserSettings.S7SelectedProperties.Contains("Session Name")));
                        propertyModels.Add(new EVTEVO.UniViewer.UI.Models.SessionPropertyModel("Department",
                            jvlSession.Department, UserSettings.S7SelectedProperties.Contains("Department")));
                    }

                    break;
                }
            }

            // This filters _state.SessionProperties, which at this point still holds the previous
            // list and not the one being returned.
            UpdateViewableSessionProperties();
            return propertyModels;
        }

        /// <summary>
        /// Keeps only the checked rows in a new list. The result is null when SessionProperties is
        /// null, as it is after a single file loads.
        /// </summary>
        public void UpdateViewableSessionProperties()
        {
            ViewableSessionProperties =
                _state.SessionProperties?.FindAll(property => property.PropertyChecked);
            NotifyOfPropertyChange(() =>
                ViewableSessionProperties);
        }

        public void Handle(SessionPropertySelected message)
        {
            UpdateViewableSessionProperties();
        }

        /// <summary>
        /// Marks only the chosen model as checked, so exactly one device shows a tick when the
        /// chosen model is in the list. It sets the property, closes the volume popup, then tells
        /// the service to switch devices.
        /// </summary>
        private async Task SelectDevice(
            EVTEVO.UniViewer.UI.Models.OutputDeviceModel outputDevice)
        {
            foreach (var model in OutputDevices)
            {
                model.IsChecked = (model == outputDevice);
            }

            SelectedOutputDevice = outputDevice.OutputDevice;

            IsGlobalVolumeOpen = false;
            await _playbackService.SetAudioOutputDevice(outputDevice.OutputDevice);
            NotifyOfPropertyChange(() => OutputDevices);
        }

        /// <summary>
        /// Applies mute and volume first, then picks where to start. For a single file, a position
        /// at zero restarts. A position within 0.001 s of the scrub bar end also restarts, so
        /// 599.9995 of 600 restarts, and any other position before the end plays from there. A
        /// session works the same way using clock time measured from MediaStartTime.
        /// </summary>
        public async Task Play()
        {
            await _playbackService.Mute(IsMuted);

            if (IsMuted == false)
            {
                await _playbackService.ChangeVolume(GlobalVolume);
            }

            if (_state.Session.SessionType == SessionType.SingleFile)
            {
                if (CurrentPlayerTimeSpan.Hours <= 0 && CurrentPlayerTimeSpan.Minutes <= 0 &&
                    CurrentPlayerTimeSpan.Seconds <= 0)
                {
                    await _playbackService.RestartMedia();
                }

                if (ScrubBar.Duration.Value.TotalSeconds - _playbackService.ScrubBarMarker < .001)
                {
                    await _playbackService.RestartMedia();
                }
                else if (CurrentPlayerTimeSpan < _state.FileDataModel.MediaInfo.Duration)
                {
                    await _playbackService.PlayMedia(CurrentPlayerTimeSpan.TotalSeconds);
                }
            }
            else
            {
                // This is null if either time is null. Its Value is read only in the branch where
                // both times are inside the media range. For example, a start of 10:00:00 and a
                // current time of 10:02:30 play from 150 s.
                var valueChangedDuration = CurrentPlayerDateTime - _state.MediaStartTime;
                if (CurrentPlayerDateTime <= _state.MediaStartTime)
                {
                    await _playbackService.RestartMedia();
                }

                if (ScrubBar.Duration.Value.TotalSeconds -
                    _playbackService.ScrubBarMarker < .001)
                {
                    await _playbackService.RestartMedia();
                }
                else if (_state.MediaStartTime < CurrentPlayerDateTime &&
                         CurrentPlayerDateTime < _state.MediaEndTime)
                {
                    await _playbackService.PlayMedia(valueChangedDuration.Value.TotalSeconds);
                }
            }
        }

        /// <summary>
        /// Does nothing unless playing, so a hot key pause on stopped media has no effect.
        /// </summary>
        public async Task Pause()
        {
            if (PlayerState == PlayerState.Playing)
            {
                await _playbackService.PauseMedia();
            }
        }

        public async Task PlayPause()
        {
            // Ready and ended states also count as paused, so the toggle starts play from
            // them.
            if (_playbackService.CurrentPlayerState == PlayerState.Paused ||
                _playbackService.CurrentPlayerState == PlayerState.Ready ||
                _playbackService.CurrentPlayerState == PlayerState.Ended)
            {
                await Play();
            }
            else if (_playbackService.CurrentPlayerState == PlayerState.Playing)
            {
                await Pause();
            }
        }

        /// <summary>
        /// Only a paused player is resumed.
        /// </summary>
        public async Task Resume()
        {
            if (PlayerState == PlayerState.Paused)
            {
                await _playbackService.ResumeMedia();
            }
        }

        /// <summary>
        /// Re-reads settings so a skip rate changed in preferences applies right away. A skip that
        /// would leave the media range is dropped rather than clamped.
        /// </summary>
        public async Task Skip(SkipDirection direction)
        {
            RefreshConfig();
            // The player has no fast-forward or rewind state (PlayerState), so every skip is tried.
            {
                // Backward needs the result to stay above 0. Marker 12 with rate 10 skips to 2,
                // while marker 8 does nothing. Forward must end before the media or session
                // length, so marker 590 with rate 10 and length 600 does nothing.
                if (direction == SkipDirection.Backward)
                {
                    if (_playbackService.ScrubBarMarker - _userSettings.SelectedSkipRate > 0)
                    {
                        await _playbackService.Skip(direction, _userSettings.SelectedSkipRate);
                    }
                }
                else
                {
                    double maxViewerTime = _state.Session.DataObject is null
                        ? _state.FileDataModel.MediaInfo.Duration.TotalSeconds
                        : _state.Session.Duration.Value.TotalSeconds;

                    if (_playbackService.ScrubBarMarker + _userSettings.SelectedSkipRate < maxViewerTime)
                    {
                        await _playbackService.Skip(direction, _userSettings.SelectedSkipRate);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles mute. Muting stores the volume and shows 0, and unmuting restores it, so 60
        /// becomes 0 and then 60 again. The IsMuted setter also publishes GlobalMuteChanged.
        /// </summary>
        public async Task GlobalMute()
        {
            IsMuted = !IsMuted;

            if (IsMuted)
            {
                SavedVolume = GlobalVolume;
                GlobalVolume = 0;
            }
            else
            {
                GlobalVolume = SavedVolume;
            }

            await _playbackService.Mute(IsMuted);

            IsGlobalVolumeOpen = false;
            NotifyOfPropertyChange(() => IsMuted);
            NotifyOfPropertyChange(() => GlobalVolume);
        }

        /// <summary>
        /// The wheel item's DataContext holds one of the AvailableVolumes integers.
        /// </summary>
        public async Task SetGlobalVolume(ActionExecutionContext context)
        {
            if (context.EventArgs is WheelClickEventArgs wheelClickEventArgs)
            {
                await SetGlobalVolume((int) wheelClickEventArgs.DataContext);
            }
        }

        /// <summary>
        /// Choosing any volume also unmutes, which publishes GlobalMuteChanged(false), and closes
        /// the popup.
        /// </summary>
        public async Task SetGlobalVolume(int volume)
        {
            GlobalVolume = volume;
            await _playbackService.ChangeVolume(volume);

            IsGlobalVolumeOpen = false;
            IsMuted = false;
            NotifyOfPropertyChange(() => GlobalVolume);
            NotifyOfPropertyChange(() => IsMuted);
        }

        /// <summary>
        /// The wheel item's DataContext holds one of the AvailablePlaybackRates doubles.
        /// </summary>
        public void SetPlaybackRateWithContext(ActionExecutionContext context)
        {
            if (context.EventArgs is WheelClickEventArgs wheelClickEventArgs)
            {
                SetPlaybackRate((double) wheelClickEventArgs.DataContext);
            }
        }

        /// <summary>
        /// The service is told first. The property, the popup and the notice follow.
        /// SharedSetupAsync calls this to reapply the current rate after each load.
        /// </summary>
        public void SetPlaybackRate(double rate)
        {
            _playbackService.PlaybackRate(rate);
            PlaybackRate = rate;
            PlaybackRateOpen = false;
            NotifyOfPropertyChange(() => PlaybackRate);
        }

        /// <summary>
        /// Runs on a pool thread, so the message is sent through the UI thread.
        /// </summary>
        private void SelectionTimerOnElapsed(object? sender, ElapsedEventArgs e)
        {
            _eventAggregator.PublishOnUIThread(new SelectionTimerElapsed());
        }

        /// <summary>
        /// Hot key speed changes step through the sorted rate list.
        /// </summary>
        public void Handle(HotKeyEvents.AdjustPlaybackSpeed message)
        {
            var newRate = GetNewRate(message.Adjustment);
            SetPlaybackRate(newRate);
        }

        /// <summary>
        /// The foot pedal service reloads its own settings once preferences close.
        /// </summary>
        public void Handle(ClosePreferences message)
        {
            _footPedalService.RefreshConfig();
        }

        /// <summary>
        /// Sorts the rates with 1 added, giving 0.8, 0.9, 1, 1.1, 1.2, 1.3, 1.4, 1.5, 2, and finds
        /// the current rate by exact match. Up from 1.5 gives 2, and up at 2 stays at 2. Down at
        /// 0.8 stays at 0.8. Reset always gives 1.
        /// </summary>
        private double GetNewRate(HotKeyEvents.SpeedAdjustment adjustment)
        {
            var list = AvailablePlaybackRates.Append(1d).OrderBy(x => x).ToList();
            int index = list.IndexOf(PlaybackRate);
            switch (adjustment)
            {
                case HotKeyEvents.SpeedAdjustment.Down:

                    return index == 0 ? list[index] : list[index - 1];

                case HotKeyEvents.SpeedAdjustment.Up:
                    return index == list.Count - 1 ? list[index] : list[index + 1];

                case HotKeyEvents.SpeedAdjustment.Reset:
                    return 1d;

                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        public void RefreshConfig()
        {
            _userSettings = _configProvider.GetConfig();
        }


        /// <summary>
        /// Moves rendering back to the embedded control and clears the popout, so the pop-out
        /// button shows again. Nothing happens when no popout exists.
        /// </summary>
        public void InformPopoutDeactivated(EVTEVO.UniViewer.UI.Shell.Popout.PopoutViewModel popout)
        {
            if (!(PopoutViewModel is null))
            {
                if (!(_playbackService.EvtevoRenderer is null))
                {
                    _playbackService.EvtevoRenderer.SetD3DRenderer(EVTEVOCanRender);
                }

                PopoutViewModel = null;
                NotifyOfPropertyChange(() => PopinVisible);
                NotifyOfPropertyChange(() => PopoutVisible);
                NotifyOfPropertyChange(() => VideoInPopoutModeVisible);
            }
        }

        /// <summary>
        /// Only one popout exists at a time. Rendering moves to it only when it raises
        /// GotEvtevoCanRender with its own render target.
        /// </summary>
        public void Popout()
        {
            if (!(PopoutViewModel is null))
            {
                return;
            }

            PopoutViewModel = new PopoutViewModel {Parent = this};
            PopoutViewModel.GotEvtevoCanRender += PlaybackPopoutGotEvtevoCanRender;
            _dialogManager.ShowWindow(PopoutViewModel);
            NotifyOfPropertyChange(() => PopinVisible);
            NotifyOfPropertyChange(() => PopoutVisible);
            NotifyOfPropertyChange(() => VideoInPopoutModeVisible);
        }

        /// <summary>
        /// Nothing happens when no popout exists.
        /// </summary>
        public void Popin()
        {
            PopoutViewModel?.Popin();
        }

        /// <summary>
        /// Renderer switches are skipped while the service has no renderer.
        /// </summary>
        private void PlaybackPopoutGotEvtevoCanRender(object sender, GotEvtevoCanRender gotEvtevoCanRender)
        {
            if (!(_playbackService.EvtevoRenderer is null))
            {
                _playbackService.EvtevoRenderer.SetD3DRenderer(gotEvtevoCanRender.EvtevoCanRender);
            }
        }

        /// <summary>
        /// Stops the timer and detaches the handler before disposing it, so no tick publishes
        /// during shutdown. It then releases the player and closes any popout.
        /// </summary>
        public void Handle(CallingShutdown message)
        {
            _selectionTimer.Enabled = false;
            _selectionTimer.Elapsed -= SelectionTimerOnElapsed;
            _selectionTimer.Dispose();
            _selectionTimer = null;
            _playbackService.DisposePlayer();

            if (!(PopoutViewModel is null))
            {
                Popin();
            }
        }

        public void Handle(EnableTimer message)
        {
            _selectionTimer.Enabled = true;
        }

        /// <summary>
        /// Turns off the log panel until the new session reports ready, and pauses the current
        /// media before loading.
        /// </summary>
        public async Task Handle(FileDialogFileSelected message)
        {
            CanOpenLogPanel = false;
            await Pause();
            await LoadSession(message.FilePath);
        }

        /// <summary>
        /// Returns the load task directly, without awaiting it here.
        /// </summary>
        public Task Handle(LaunchSession message)
        {
            return LoadSession(message.Session.FilePath);
        }

        public async Task Handle(HotKeyEvents.TogglePlayPause message)
        {
            await PlayPause();
        }

        public async Task Handle(HotKeyEvents.PlaybackSkip message)
        {
            await Skip(message.Direction);
        }

        public async Task Handle(HotKeyEvents.ToggleGlobalMute message)
        {
            await GlobalMute();
        }

        /// <summary>
        /// Up is allowed only at 80 or below, so 80 becomes 100 and 100 stays. Down is allowed
        /// while above 0, so 20 becomes 0. Each step goes through SetGlobalVolume, which also
        /// unmutes.
        /// </summary>
        public async Task Handle(HotKeyEvents.AdjustGlobalVolume message)
        {
            if (message.IsVolumeUp && GlobalVolume <= 80)
            {
                await SetGlobalVolume(GlobalVolume + 20);
            }
            else if (message.IsVolumeUp == false && GlobalVolume > 0)
            {
                await SetGlobalVolume(GlobalVolume - 20);
            }
        }

        /// <summary>
        /// Maps play/pause, rewind and fast forward onto the same paths the hot keys use. Any other
        /// option is ignored.
        /// </summary>
        public async Task Handle(PlayRecording message)
        {
            switch (message.SelectedPlayOption)
            {
                case PlayRecording.PlayOptions.PlayPause:
                    await PlayPause();
                    break;
                case PlayRecording.PlayOptions.Rewind:
                    await Skip(SkipDirection.Backward);
                    break;
                case PlayRecording.PlayOptions.FastForward:
                    await Skip(SkipDirection.Forward);
                    break;
            }
        }

        /// <summary>
        /// Closes both side panels and any popout, then drops the session data, so MediaEnd falls
        /// back to the zero display when no media info is left. It also clears the loaded and ready
        /// flags, refreshes the dependent visibility properties and resets the audio channels.
        /// </summary>
        public void Handle(CloseOutFile message)
        {
            WindowStateTracker.LogPanelExpanded = false;
            WindowStateTracker.PropPanelExpanded = false;

            if (PopoutViewModel is not null)
            {
                Popin();
            }

            _state.Session.DataObject = null;
            IsMediaLoaded = false;
            NotifyOfPropertyChange(() => HasVideo);
            NotifyOfPropertyChange(() => PopinVisible);
            NotifyOfPropertyChange(() => PopoutVisible);
            NotifyOfPropertyChange(() => VideoInPopoutModeVisible);
            CanOpenLogPanel = false;
            NotifyOfPropertyChange(() => IsExpandRightVisible);
            NotifyOfPropertyChange(() => IsExpandLeftVisible);
            AudioChannels.SetChannelsToDefault();
        }

        public void Handle(ChangeSelectedSpeaker message)
        {
            // Passes the chosen speaker straight to the service.
            _playbackService.SetSpeaker(message.SelectedSpeaker);
        }
    }
}
