/*
 * Menu view model for the shell window that turns menu clicks into event-aggregator messages and
 * keeps menu captions and check states in step with aggregator events. Menu actions cover opening
 * and closing files, playback, mark in and out, channel mute or isolation, speaker choice and PDF
 * export. Shared state comes from UniViewerState (session and markers), PlaybackService (player
 * state and scrub positions) and the config provider (recent files and speaker). The update flow
 * is a chain of calls. ApplicationUpdate runs the check task, the IsApplicationUpdateAvailable
 * handler starts the download, and the ApplicationUpdateDownloadComplete handler asks the user and
 * then either publishes RunInstaller or remembers the download. Channel hotkey lists are rebuilt
 * from the hotkey registry whenever file or session data becomes ready.
 */
using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Core.Commands;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;
using EVTEVO.UniViewer.UI.Core.Events.Reports;
using EVTEVO.UniViewer.UI.Core.HotKeys;
using EVTEVO.UniViewer.UI.Core.Reports;
using EVTEVO.UniViewer.UI.Core.Tasks;
using EVTEVO.UniViewer.UI.Help;
using EVTEVO.UniViewer.UI.Models;
using EVTEVO.UniViewer.UI.Preferences;
using EVTEVO.UniViewer.UI.Search;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using EVTEVO.Flex.Core;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.UIAudit;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.UI.Controls;
using EVTEVO.UniViewer.UI.Core;
using Environment = System.Environment;

namespace EVTEVO.UniViewer.UI.Shell
{
  /// <summary>
  /// Each IHandle or IHandleWithTask interface listed here is a message type this view model reacts
  /// to once the constructor has subscribed it to the aggregator.
  /// </summary>
  public class MenuViewModel : Screen, IHandleWithTask<IsApplicationUpdateAvailable>,
                                            IHandleWithTask<ApplicationUpdateDownloadComplete>,
                                            IHandle<PreferencesSaved>,
                                            IHandle<LaunchSession>,
                                            IHandle<OpenWith>,
                                            IHandle<ApplicationUpdateWaiting>,
                                            IHandle<ClosePreferences>,
                                            IHandle<MarkInMarkOut>,
                                            IHandle<FileDataReady>,
                                            IHandle<SessionDataReady>,
                                            IHandle<GlobalMuteChanged>,
                                            IHandle<UpdateFileMenuHotkeys>,
                                            IHandle<ChannelStateChanged>
  {
    private readonly ILogger _logger;
    private readonly DialogManager _dialogManager;
    private readonly IConfigProvider<UserSettings> _configProvider;
    private readonly IEventAggregator _eventAggregator;
    private readonly UIAuditor _auditor;
    private readonly ApplicationService _applicationService;
    private readonly CheckForApplicationUpdateTask _checkForApplicationUpdateTask;
    private readonly HotKeyRegistry _hotKeyRegistry;
    /// <summary>
    /// The constructor replaces the injected instance with the object read from the config
    /// provider. The Audio* methods change SelectedSpeaker on that object and save it back.
    /// </summary>
    private readonly UserSettings _userSettings;
    private readonly PlaybackService _playbackService;
    private readonly UniViewerState _state;
    /// <summary>
    /// Set when the user declines to install a downloaded update or when ApplicationUpdateWaiting
    /// arrives. While true, ApplicationUpdate goes straight back to the install prompt instead of
    /// checking again.
    /// </summary>
    private bool _isUpdateAlreadyDownloaded;
    private bool _isCloseEnabled;
    private bool _isMaximizeVisible;
    /// <summary>
    /// Starts true. Preferences sets it to false and the ClosePreferences handler sets it back, so
    /// only one preferences window is offered at a time.
    /// </summary>
    private bool _canOpenPreferences = true;

    public ICommand OpenRecentCommand { get; set; }
    public ICommand ToggleChannelCommand { get; set; }
    public ICommand IsolateChannelCommand { get; set; }

    public WindowStateTracker WindowStateTracker { get; }

    /// <summary>
    /// The constructor raises a change for this caption on any WindowStateTracker property change,
    /// so it follows maximize and restore done outside the menu.
    /// </summary>
    public string MaximizeCaption => WindowStateTracker.WindowMaximized ? "Restore Down" : "Maximize";
    public BindableCollection<string> RecentFiles { get; set; }
    /// <summary>
    /// This derived flag raises no change notice of its own. RefreshRecentFileList and
    /// SaveRecentFile raise it by name after changing the list.
    /// </summary>
    public bool RecentEnabled => RecentFiles.Any();
    public BindableCollection<HotKeyProperties> MuteChannelHotKeyActions { get; set; }
    public BindableCollection<HotKeyProperties> IsolateChannelHotKeyActions { get; set; }

    public string MarkInHeader => "Mark In " + MarkInTimeStamp;

    /// <summary>
    /// A marker above zero counts as set. At zero the header falls back to a single space, so
    /// MarkInHeader reads "Mark In " plus that space.
    /// </summary>
    private string MarkInTimeStamp
    {
      get
      {
        return _state.MarkInMarker > 0
          ? _state.SessionMarkInTimeStampWithPause.ToString()
          : " ";
      }
    }

    public string MarkOutHeader => "Mark Out " + MarkOutTimeStamp;

    /// <summary>
    /// Follows the same rule as the mark-in timestamp: a positive MarkOutMarker shows the
    /// pause-inclusive timestamp, and anything else shows a space.
    /// </summary>
    private string MarkOutTimeStamp
    {
      get
      {
        return _state.MarkOutMarker > 0
          ? _state.SessionMarkOutTimeStampWithPause.ToString()
          : " ";
      }
    }

    /// <summary>
    /// True only when a file was opened through this menu or a session launch (IsCloseEnabled) and
    /// the session also reports itself loaded.
    /// </summary>
    public bool IsSessionLoaded => IsCloseEnabled && _state.Session.IsLoaded;
    public static bool IsCreateReportEnabled => true;
    public static bool IsMarkFunctionalityEnabled => true;

    public bool IsCloseEnabled
    {
      get { return _isCloseEnabled; }
      set
      {
        _isCloseEnabled = value;
        NotifyOfPropertyChange(() => IsCloseEnabled);

        // this logic is needed to disable the save, play and clear segment 
        // buttons if no file is loaded
        NotifyOfPropertyChange(() => IsSessionLoaded);
      }
    }

    public bool IsMaximizeVisible
    {
      get { return _isMaximizeVisible; }
      set
      {
        _isMaximizeVisible = value;
        NotifyOfPropertyChange(() => IsMaximizeVisible);
      }
    }

    public string Version
    {
      get
      {
        FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        return "Version: " + fileVersion.ProductMajorPart + "." + fileVersion.ProductMinorPart + "." + fileVersion.ProductBuildPart + "." + fileVersion.ProductPrivatePart;
      }
    }

    public bool IsUpdateAlreadyDownloaded
    {
      get { return _isUpdateAlreadyDownloaded; }
      set
      {
        // Returning early on an unchanged value keeps bindings from seeing a change notice when
        // nothing changed.
        if (_isUpdateAlreadyDownloaded == value) return;
        _isUpdateAlreadyDownloaded = value;
        NotifyOfPropertyChange(() => IsUpdateAlreadyDownloaded);
      }
    }

    public bool IsBackgroundUpdateEnabled => true;

    public bool IsSegmentReady => _state.IsSegmentReady;

    public string UpdateAvailableText => "Update Available";
    public string CheckForUpdateText => "Check for Update";

    public bool CanOpenPreferences
    {
      get
      {
        return _canOpenPreferences;
      }
      set
      {
        _canOpenPreferences = value;
        NotifyOfPropertyChange(() => CanOpenPreferences);
      }
    }

    public string MuteHeader { get; set; }

    /// <summary>
    /// These four flags compare against the exact strings written by AudioLeft, AudioRight,
    /// AudioStereo and AudioMono. A stored value spelled any other way leaves all four unchecked.
    /// </summary>
    public bool IsLeftChecked => _userSettings.SelectedSpeaker == "Left";
    public bool IsRightChecked => _userSettings.SelectedSpeaker == "Right";
    public bool IsStereoChecked => _userSettings.SelectedSpeaker == "Stereo";
    public bool IsMonoChecked => _userSettings.SelectedSpeaker == "Mono";

    /// <summary>
    /// Only Notewise3 and JVL sessions carry pause-inclusive markers. MarkIn and MarkOut use this
    /// flag to decide whether to record them.
    /// </summary>
    public bool IsSessionFile => _state.Session.SessionType == SessionType.Notewise3 || _state.Session.SessionType == SessionType.JVL;
    /// <summary>
    /// Refreshed through the PlayerStateChanged subscription made in the constructor.
    /// </summary>
    public string PlayPauseHeader => _playbackService.CurrentPlayerState == Playback.PlayerState.Playing ? "Pause" : "Play";

    public MenuViewModel(IEventAggregator eventAggregator,
                          ILogger<MenuViewModel> logger,
                          DialogManager dialogManager,
                          IConfigProvider<UserSettings> configProvider,
                          UIAuditor auditor,
                          CheckForApplicationUpdateTask checkForApplicationUpdateTask,
                          ApplicationService applicationService,
                          HotKeyRegistry hotKeyRegistry,
                          UserSettings userSettings,
                          PlaybackService playbackService,
                          WindowStateTracker windowStateTracker,
                          UniViewerState state)
    {
      _eventAggregator = eventAggregator;
      // Subscribing registers this instance for every message type in the class's IHandle list.
      _eventAggregator.Subscribe(this);
      _applicationService = applicationService;
      _logger = logger;
      _dialogManager = dialogManager;
      _configProvider = configProvider;
      _logger.LogDebug("<Menu VM>");
      _auditor = auditor;
      _checkForApplicationUpdateTask = checkForApplicationUpdateTask;
      _hotKeyRegistry = hotKeyRegistry;
      _userSettings = userSettings;
      _playbackService = playbackService;
      _state = state;

      // Needs _configProvider, which is assigned above, because it reads the saved recent-file
      // list.
      RefreshRecentFileList();

      MuteChannelHotKeyActions = new BindableCollection<HotKeyProperties>();

      IsolateChannelHotKeyActions = new BindableCollection<HotKeyProperties>();

      // Each command passes its bound parameter (a file path or a hotkey row) to the matching
      // async method.
      OpenRecentCommand = new AsyncRelayCommand<string>(OpenRecent, null);
      ToggleChannelCommand = new AsyncRelayCommand<HotKeyProperties>(ToggleChannels, null);
      IsolateChannelCommand = new AsyncRelayCommand<HotKeyProperties>(IsolateChannels, null);
      WindowStateTracker = windowStateTracker;

      // From here on, _userSettings is the object returned by GetConfig, and this is the object
      // the speaker methods save.
      _userSettings = _configProvider.GetConfig();

      // These handlers keep the play or pause caption and the maximize caption in step with the
      // services.
      _playbackService.PlayerStateChanged += () => NotifyOfPropertyChange(() => PlayPauseHeader);
      WindowStateTracker.PropertyChanged += (s, e) => NotifyOfPropertyChange(() => MaximizeCaption);
    }

    private void RefreshRecentFileList()
    {
      // Builds a new collection from saved config, so its order is the saved most-recent-first
      // order.
      RecentFiles = new BindableCollection<string>();
      var cfg = _configProvider.GetConfig();
      foreach (var item in cfg.RecentFiles)
      {
        RecentFiles.Add(item);
      }
      NotifyOfPropertyChange("RecentEnabled");
    }

    /// <summary>
    /// Moves the path to the front without duplicates, then saves at most the first ten entries and
    /// records it as LastFilePath. For example, opening b with [a, b, c] gives [b, a, c]. The
    /// in-memory list is not trimmed; only the saved list is capped.
    /// </summary>
    private void SaveRecentFile(string recentFile)
    {
      if (RecentFiles.Contains(recentFile))
      {
        RecentFiles.Remove(recentFile);
      }
      RecentFiles.Insert(0, recentFile);
      var cfg = _configProvider.GetConfig();
      cfg.RecentFiles = RecentFiles.Take(RecentFiles.Count > 10 ? 10 : RecentFiles.Count);
      cfg.LastFilePath = recentFile;
      _configProvider.SaveConfig(cfg);
      NotifyOfPropertyChange("RecentEnabled");
    }

    /// <summary>
    /// If an update was already downloaded, this re-publishes ApplicationUpdateDownloadComplete to
    /// show the install prompt again, with no network check. Otherwise it marks the check as
    /// manual, stops with a message when the network is down, and runs the check task. That task's
    /// result comes back through the IsApplicationUpdateAvailable handler.
    /// </summary>
    public async void ApplicationUpdate()
    {
      if (IsUpdateAlreadyDownloaded)
      {
        await _eventAggregator.PublishOnUIThreadAsync(new ApplicationUpdateDownloadComplete());
        return;
      }

      _checkForApplicationUpdateTask.IsManualCheck = true;

      if (!_applicationService.NetworkIsAvailable)
      {
        _dialogManager.ShowMessageBox("Unable to check for updates. Check network connection.");
        return;
      }

      await _checkForApplicationUpdateTask.ExecuteAsync();
    }

    /// <summary>
    /// Builds a report model from the underlying Notewise3 or JVL entity of the current session.
    /// Any other session type throws InvalidOperationException.
    /// </summary>
    private SessionReportModel CreateSessionReportModel()
    {
      var reportModel = new SessionReportModel();
      switch (_state.Session.SessionType)
      {
        case SessionType.Notewise3:
          var n3Session = _state.Session.GetSession<Notewise3PublishSession>().OriginalEntity;
          reportModel.CopyFromNotewise3Session(n3Session);
          return reportModel;
        case SessionType.JVL:
          var jvlSession = _state.Session.GetSession<JvlPublishSession>().OriginalEntity;
          reportModel.CopyFromJvlSession(jvlSession);
          return reportModel;
        default:
          throw new InvalidOperationException(
            "This method currently only supports sessions from NW or S7");
      }
    }

    /// <summary>
    /// Rebuilds both channel lists from the registry in registry order. A hotkey joins the mute
    /// list when its ID starts with "10" and its name contains "Mute", and the isolate list when
    /// its ID starts with "11" and its name contains "Isolate". For example, an ID of 1003 named
    /// "Mute Channel 3" goes to the mute list.
    /// </summary>
    private void UpdateChannels()
    {
      var hotkeyList = _hotKeyRegistry.GetAllHotKeys();
      MuteChannelHotKeyActions.Clear();
      IsolateChannelHotKeyActions.Clear();
      foreach (var hotKey in hotkeyList)
      {
        // Takes the first two characters of the decimal ID. A single-digit ID yields one character
        // and matches neither list.
        var hotKeyActionType = string.Concat(hotKey.HotKeyID.ToString().Take(2));
        if (hotKeyActionType == "10" && hotKey.FormattedName.Contains("Mute"))
        {
          MuteChannelHotKeyActions.Add(hotKey);
        }

        if (hotKeyActionType == "11" && hotKey.FormattedName.Contains("Isolate"))
        {
          IsolateChannelHotKeyActions.Add(hotKey);
        }
      }
    }

    #region Event Handlers

    /// <summary>
    /// A launched session counts as an open file, so Close is enabled and the session's path goes
    /// to the top of the recent list.
    /// </summary>
    public void Handle(LaunchSession message)
    {
      IsCloseEnabled = true;
      SaveRecentFile(message.Session.FilePath);
    }

    public void Handle(OpenWith message)
    {
      IsCloseEnabled = true;
      SaveRecentFile(message.FilePath);
    }

    public void Handle(ClosePreferences message)
    {
      CanOpenPreferences = true;
    }

    /// <summary>
    /// When an update exists, this looks up the latest client version and starts downloading it.
    /// Completion arrives later as ApplicationUpdateDownloadComplete. Otherwise it tells the user
    /// the installed version is current.
    /// </summary>
    public async Task Handle(IsApplicationUpdateAvailable message)
    {
      if (message.IsAvailable)
      {
        var latestUiClientVersion = await _applicationService.GetLatestUIClientVersion();
        await _applicationService.StartUpdateDownload(latestUiClientVersion.Version);
      }
      else
      {
        _dialogManager.ShowMessageBox("Latest version is installed.", "Check for Update");
      }
    }

    /// <summary>
    /// Yes publishes RunInstaller. No sets IsUpdateAlreadyDownloaded, so the next ApplicationUpdate
    /// skips the check and asks again.
    /// </summary>
    public async Task Handle(ApplicationUpdateDownloadComplete message)
    {
      var messageBoxResult = _dialogManager.ShowMessageBox("Application update available. Install now?",
                                            title: "Check for Update",
                                            options: MessageBoxOptions.YesNo);
      if (messageBoxResult == MessageBoxResponse.Yes)
      {
        await _eventAggregator.PublishOnUIThreadAsync(new RunInstaller());
      }
      else
      {
        IsUpdateAlreadyDownloaded = true;
      }
    }

    public void Handle(ApplicationUpdateWaiting message)
    {
      IsUpdateAlreadyDownloaded = true;
    }

    /// <summary>
    /// Also receives the MarkInMarkOut messages this class publishes itself. It only refreshes the
    /// segment flag and both headers.
    /// </summary>
    public void Handle(MarkInMarkOut message)
    {
      NotifyOfPropertyChange(() => IsSegmentReady);
      NotifyOfPropertyChange(() => MarkInHeader);
      NotifyOfPropertyChange(() => MarkOutHeader);
    }

    /// <summary>
    /// Rebuilds the hotkey rows, then drops the rows above the file's audio channel count.
    /// </summary>
    public void Handle(FileDataReady message)
    {
      UpdateChannels();

      // If there are more hotkeys registered to channels than the session has, remove the extras
      int sessionChannelCount = message.Model.MediaInfo.AudioInfo.ChannelCount;
      if (MuteChannelHotKeyActions.Count > sessionChannelCount)
      {
        // Removes from the end of both lists at the same index. For example, with 4 mute rows and
        // 2 channels it removes index 3, then index 2. This relies on the mute and isolate lists
        // holding channel rows in matching order and count.
        for (int i = MuteChannelHotKeyActions.Count - 1; i >= sessionChannelCount; i--)
        {
          MuteChannelHotKeyActions.RemoveAt(i);
          IsolateChannelHotKeyActions.RemoveAt(i);
        }
      }

      NotifyOfPropertyChange(() => MuteChannelHotKeyActions);
      NotifyOfPropertyChange(() => IsolateChannelHotKeyActions);

      NotifyOfPropertyChange(() => IsSessionLoaded);
      NotifyOfPropertyChange(() => IsSessionFile);
      NotifyOfPropertyChange(() => IsSegmentReady);
      NotifyOfPropertyChange(() => MarkInHeader);
      NotifyOfPropertyChange(() => MarkOutHeader);
    }

    /// <summary>
    /// Works like the FileDataReady handler, but takes the channel count from the session's audio
    /// channel array and also shows the maximize item.
    /// </summary>
    public void Handle(SessionDataReady message)
    {
      IsMaximizeVisible = true;

      UpdateChannels();

      // If there are more hotkeys registered to channels than the session has, remove the extras
      int sessionChannelCount = _state.Session.DataObject.AudioChannels.Length;
      if (MuteChannelHotKeyActions.Count > sessionChannelCount)
      {
        for (int i = MuteChannelHotKeyActions.Count - 1; i >= sessionChannelCount; i--)
        {
          MuteChannelHotKeyActions.RemoveAt(i);
          IsolateChannelHotKeyActions.RemoveAt(i);
        }
      }

      NotifyOfPropertyChange(() => MuteChannelHotKeyActions);
      NotifyOfPropertyChange(() => IsolateChannelHotKeyActions);

      NotifyOfPropertyChange(() => IsSessionLoaded);
      NotifyOfPropertyChange(() => IsSessionFile);
      NotifyOfPropertyChange(() => IsSegmentReady);
      NotifyOfPropertyChange(() => MarkInHeader);
      NotifyOfPropertyChange(() => MarkOutHeader);
    }

    public void Handle(GlobalMuteChanged message)
    {
      // The header names the action the click will take, so a muted state shows "Un-mute".
      MuteHeader = message.IsMuted ? "Un-mute" : "Mute";
      NotifyOfPropertyChange(() => MuteHeader);
    }

    public void Handle(ChannelStateChanged message)
    {
      foreach (SessionChannelModel channel in message.Channels)
      {
        // For example, channel 0 in the message matches the hotkey row whose ChannelNumber is 1.
        var channelIndex = channel.ChannelNumber + 1; // Hotkeys started at 1 instead of 0 in EVTEVO.Input lib
        var mutedChannel = MuteChannelHotKeyActions.FirstOrDefault(x => x.ChannelNumber == channelIndex);
        // Channels with no matching row, such as rows trimmed to the channel count, are skipped.
        if (mutedChannel != null)
        {
          mutedChannel.IsChannelOn = !channel.IsMuted;
        }

        var isolatedChannel = IsolateChannelHotKeyActions.FirstOrDefault(x => x.ChannelNumber == channelIndex);
        if (isolatedChannel != null)
        {
          isolatedChannel.IsChannelIsolated = channel.IsIsolated;
        }
      }
    }

    #endregion

    /// <summary>
    /// Publishes CallingShutdown and awaits it so subscribers can react first. It then asks the WPF
    /// application to shut down and stops the auditor thread.
    /// </summary>
    public async Task Shutdown()
    {
      await _eventAggregator.PublishOnUIThreadAsync(new CallingShutdown());
      System.Windows.Application.Current.Shutdown();
      _auditor.StopThread();
    }

    public Task ExitProgram()
    {
      return Shutdown();
    }

    /// <summary>
    /// The filter shows one entry whose pattern lists every supported extension. For example,
    /// ".mp3" and ".wav" give " All files  | *.mp3;*.wav;". A cancelled dialog is still audited,
    /// with an empty path.
    /// </summary>
    public async Task OpenFilePickerAsync()
    {
      var ofd = new OpenFileDialog
      {
        Filter = SupportedMediaTypes.AllSupportedExtensions.Aggregate(" All files  | ", (acc, ext) => acc + "*" + ext + ";")
      };
      var result = ofd.ShowDialog();
      if (result == false)
      {
        _auditor.OpenFileHandler(false, string.Empty);
        return;
      }
      _auditor.OpenFileHandler(true, ofd.FileName);
      await OpenRecent(ofd.FileName);
      IsCloseEnabled = true;
    }

    /// <summary>
    /// An existing file is saved to the recent list before FileDialogFileSelected is published. A
    /// missing file is logged and reported, and the recent list stays unchanged.
    /// </summary>
    public async Task OpenRecent(string recentFile)
    {
      if (File.Exists(recentFile))
      {
        SaveRecentFile(recentFile);
        await _eventAggregator.PublishOnUIThreadAsync(new FileDialogFileSelected(recentFile));
        IsCloseEnabled = true;
      }
      else
      {
        var message = "The selected file could not be found.";
        _logger.LogError(message);
        _dialogManager.ShowMessageBox(message, "Error");
        return;
      }
    }

    /// <summary>
    /// Sends the row's 1-based hotkey channel number, not a 0-based channel index.
    /// </summary>
    public Task ToggleChannels(HotKeyProperties channelToToggle)
    {
      return _eventAggregator.PublishOnUIThreadAsync(new ToggleChannelMute(channelToToggle.ChannelNumber));
    }

    public Task IsolateChannels(HotKeyProperties channelToToggle)
    {
      return _eventAggregator.PublishOnUIThreadAsync(new ToggleChannelIsolation(channelToToggle.ChannelNumber));
    }

    public Task MuteChannels()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new ToggleGlobalMute());
    }

    /// <summary>
    /// The folder browser starts on the Desktop. A null or empty result counts as a cancel and
    /// opens no window.
    /// </summary>
    public void OpenMultiSessionSearchWindow()
    {
      var defaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
      var folderPath = _dialogManager.ShowFolderBrowser(defaultFolder);
      if (string.IsNullOrEmpty(folderPath))
      {
        return;
      }

      _dialogManager.ShowWindow<MultiSessionSearchViewModel>(vm => vm.FolderPath = folderPath);
    }

    public void ReleaseNotes()
    {
      _dialogManager.ShowWindow<ReleaseNotesViewModel>();
    }

    public void About()
    {
      _dialogManager.ShowWindow<AboutViewModel>();
    }

    /// <summary>
    /// Disables the preferences item until a ClosePreferences message re-enables it.
    /// </summary>
    public void Preferences()
    {
      _dialogManager.ShowWindow<PreferencesViewModel>();
      CanOpenPreferences = false;
    }

    public void Manual()
    {
      // Looks for the manual in the directory of the executing assembly and opens it through
      // Process.Start when it exists. Otherwise a message box explains it is missing.
      var result = Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "Viewer8_Manual.pdf");

      if (File.Exists(result))
      {
        System.Diagnostics.Process.Start(result);
        return;
      }

      _dialogManager.ShowMessageBox("User Manual could not be found. Please ensure Viewer8_Manual.pdf has not been deleted from you install folder.");
    }

    public void Minimize()
    {
      WindowStateTracker.Minimize();
    }

    public void Maximize()
    {
      WindowStateTracker.ToggleMaximize();
    }

    /// <summary>
    /// Publishes the current session with a null second argument. The subscriber does the export.
    /// </summary>
    public Task SaveAsPDF()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new SaveAsPDF(_state.Session, null));
    }

    public Task OpenAsPDF()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new OpenAsPDF(_state.Session, null));
    }

    /// <summary>
    /// Records the scrub bar position, plus the pause-inclusive session position for session files.
    /// It refreshes the header, then publishes MarkInSelected, whose handler here also refreshes
    /// IsSegmentReady.
    /// </summary>
    public async Task MarkIn()
    {
      _state.MarkInMarker = _playbackService.ScrubBarMarker;

      if (IsSessionFile)
      {
        _state.MarkInMarkerWithPauses = _playbackService.SessionMarker;
      }

      NotifyOfPropertyChange(() => MarkInHeader);
      await _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.MarkInSelected));
    }

    /// <summary>
    /// Mirrors MarkIn for the out point and publishes MarkOutSelected.
    /// </summary>
    public async Task MarkOut()
    {
      _state.MarkOutMarker = _playbackService.ScrubBarMarker;

      if (IsSessionFile)
      {
        _state.MarkOutMarkerWithPauses = _playbackService.SessionMarker;
      }

      NotifyOfPropertyChange(() => MarkOutHeader);
      await _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.MarkOutSelected));
    }

    /// <summary>
    /// Like SaveSelection and ClearSelection, this only publishes the option. The segment work
    /// happens in the subscribers.
    /// </summary>
    public Task PlaySegment()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.PlaySelected));
    }

    public Task SaveSelection()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.SaveSelected));
    }

    public Task ClearSelection()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.ClearSelected));
    }

    /// <summary>
    /// The three playback actions publish a PlayRecording option. The caption follows through
    /// PlayerStateChanged rather than here.
    /// </summary>
    public Task PlayPause()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new PlayRecording(PlayRecording.PlayOptions.PlayPause));
    }

    public Task Rewind()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new PlayRecording(PlayRecording.PlayOptions.Rewind));
    }

    public Task FastForward()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new PlayRecording(PlayRecording.PlayOptions.FastForward));
    }

    public Task CloseFile()
    {
      return _eventAggregator.PublishOnUIThreadAsync(new CloseOutFile());
    }

    /// <summary>
    /// Publishes the speaker change, then saves the choice and refreshes all four check flags. One
    /// change unchecks one option and checks another.
    /// </summary>
    public async Task AudioLeft()
    {
      await _eventAggregator.PublishOnUIThreadAsync(new ChangeSelectedSpeaker(EvtevoAudioOutputChannels.Left));
      _userSettings.SelectedSpeaker = "Left";
      _configProvider.SaveConfig(_userSettings);
      NotifyOfIsChecked();
    }
    /// <summary>
    /// Same sequence as AudioLeft, for the right speaker.
    /// </summary>
    public async Task AudioRight()
    {
      await _eventAggregator.PublishOnUIThreadAsync(new ChangeSelectedSpeaker(EvtevoAudioOutputChannels.Right));
      _userSettings.SelectedSpeaker = "Right";
      _configProvider.SaveConfig(_userSettings);
      NotifyOfIsChecked();
    }

    /// <summary>
    /// Same sequence as AudioLeft, for stereo output.
    /// </summary>
    public async Task AudioStereo()
    {
      await _eventAggregator.PublishOnUIThreadAsync(new ChangeSelectedSpeaker(EvtevoAudioOutputChannels.Stereo));
      _userSettings.SelectedSpeaker = "Stereo";
      _configProvider.SaveConfig(_userSettings);
      NotifyOfIsChecked();
    }

    /// <summary>
    /// Same sequence as AudioLeft, for mono output.
    /// </summary>
    public async Task AudioMono()
    {
      await _eventAggregator.PublishOnUIThreadAsync(new ChangeSelectedSpeaker(EvtevoAudioOutputChannels.Mono));
      _userSettings.SelectedSpeaker = "Mono";
      _configProvider.SaveConfig(_userSettings);
      NotifyOfIsChecked();
    }

    /// <summary>
    /// Raises all four flags because each derives from the one SelectedSpeaker string.
    /// </summary>
    public void NotifyOfIsChecked()
    {
      NotifyOfPropertyChange(() => IsLeftChecked);
      NotifyOfPropertyChange(() => IsRightChecked);
      NotifyOfPropertyChange(() => IsStereoChecked);
      NotifyOfPropertyChange(() => IsMonoChecked);
    }

    /// <summary>
    /// Acts only when the saved preferences enable maximizing on open. It shows the maximize item
    /// and maximizes the window, and it never hides the item.
    /// </summary>
    public void Handle(PreferencesSaved message)
    {
      if (!message.IsMaximizeOpenEnabled)
      {
        return;
      }

      IsMaximizeVisible = true;
      WindowStateTracker.MaximizeWindow();
    }

    /// <summary>
    /// Rebuilds the hotkey rows after a hotkey change. Unlike the data-ready handlers, it does not
    /// trim to the channel count and only announces the mute list.
    /// </summary>
    public void Handle(UpdateFileMenuHotkeys message)
    {
      MuteChannelHotKeyActions.Clear();
      UpdateChannels();

      NotifyOfPropertyChange(() => MuteChannelHotKeyActions);
    }
  }
}
