/*
 * Backs a log panel with a session-notes tab, a transcript tab and an audio timeline, and sends
 * search, font zoom and mark-in/mark-out actions to whichever child view model is active. The
 * constructor subscribes it to the event aggregator, and it reacts to LaunchSession,
 * SessionDataReady and MarkInMarkOut messages. Mark-in and mark-out copy playback positions into
 * the shared UniViewerState, then publish a MarkInMarkOut message that this class also handles to
 * update the audio timeline. Search state is split between KeywordFilter here and Keyword and
 * WordPressedEnterOn on the active child, so tab changes copy it back.
 */
namespace EVTEVO.UniViewer.UI.LogPanel
{
    using Caliburn.Micro;
    using EVTEVO.Flex.Core;
    using EVTEVO.Flex.Core.Config;
    using EVTEVO.UniViewer.Core;
    using EVTEVO.UniViewer.Core.Configuration;
    using EVTEVO.UniViewer.Core.Entities;
    using EVTEVO.UniViewer.Core.Utilities.JVL;
    using EVTEVO.UniViewer.UI.Core;
    using EVTEVO.UniViewer.UI.Core.Commands;
    using EVTEVO.UniViewer.UI.Core.Events;
    using Microsoft.Extensions.Logging;
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public class LogPanelViewModel : Screen, IHandle<LaunchSession>, IHandleWithTask<SessionDataReady>, IHandle<MarkInMarkOut>
    {
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        private readonly DialogManager _dialogManager;
        private readonly PlaybackService _playbackService;
        private readonly JVLUtility _jvlUtility;
        private readonly UniViewerState _state;
        private readonly IConfigProvider<UserSettings> _configProvider;
        /// <summary>
        /// Re-read from the config provider on every save, so the suggested directory follows the
        /// latest stored LastSavedSegmentDirectory.
        /// </summary>
        private UserSettings _userSettings;
        private int _selectedTabIndex;
        private bool _isAudioTimelineVisible;
        private bool _isZoomOpen;
        /// <summary>
        /// Starts at 14. IncreaseFont and DecreaseFont keep it between 10 and 18 in steps of 1, but
        /// the FontSize setter itself applies no bound.
        /// </summary>
        private double _fontSize = 14;

        public LogPanelViewModel(
            IEventAggregator eventAggregator,
            ILogger<LogPanelViewModel> logger,
            SessionNotesViewModel sessionNotesViewModel,
            TranscriptViewModel transcriptViewModel,
            AudioTimelineViewModel audioTimelineViewModel,
            DialogManager dialogManager,
            PlaybackService playbackService,
            JVLUtility jvlUtility,
            UniViewerState state,
            IConfigProvider<UserSettings> configProvider)
        {
            _eventAggregator = eventAggregator;
            // Subscribing here lets the handlers run as soon as anything publishes, including the
            // MarkInMarkOut messages this class sends itself.
            _eventAggregator.Subscribe(this);
            _logger = logger;
            _logger.LogDebug("<LogPanel VM>");

            _dialogManager = dialogManager;
            _playbackService = playbackService;
            _jvlUtility = jvlUtility;
            _state = state;
            _configProvider = configProvider;

            SessionNotesVM = sessionNotesViewModel;
            TranscriptVM = transcriptViewModel;
            AudioTimelineVM = audioTimelineViewModel;

            SearchCommand = new AsyncRelayCommand<KeyEventArgs>(SearchNote);
        }

        /// <summary>
        /// Is false when either the transcript or its data is null. The session itself is
        /// dereferenced without a check.
        /// </summary>
        public bool IsTranscriptAvailable => _state.Session.Transcript?.Data != null;

        public static bool MarkFunctionalityEnabled => true;

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set 
            { 
                _selectedTabIndex = value;
                NotifyOfPropertyChange();
                // CurrentlyActiveVM is computed from the index, so bindings to it must be told
                // separately that it changed.
                NotifyOfPropertyChange(() => CurrentlyActiveVM);
            }
        }

        public SessionNotesViewModel SessionNotesVM
        {
            get;
        }

        public TranscriptViewModel TranscriptVM
        {
            get;
        }

        public AudioTimelineViewModel AudioTimelineVM
        {
            get;
        }

        /// <summary>
        /// Index 0 gives session notes. Every other index, including the 1 set by LaunchSession,
        /// gives the transcript.
        /// </summary>
        public LogPanelBaseClass CurrentlyActiveVM => SelectedTabIndex switch
        {
            0 => SessionNotesVM,
            _ => TranscriptVM,
        };

        public string KeywordFilter
        {
            get; set;
        }

        public ICommand SearchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// A null MediaHasVideo counts as no video.
        /// </summary>
        public bool HasVideo => _state.MediaHasVideo.GetValueOrDefault();

        public bool IsAudioTimelineVisible
        {
            get => _isAudioTimelineVisible;
            // Also raises HasVideo, so its bindings re-read the state whenever the timeline is
            // toggled.
            set { _isAudioTimelineVisible = value; NotifyOfPropertyChange(); NotifyOfPropertyChange(() => HasVideo); }
        }

        public bool IsZoomOpen
        {
            get => _isZoomOpen;
            set
            {
                // Skips the change notification when the value is unchanged.
                if (_isZoomOpen == value)
                {
                    return;
                }

                _isZoomOpen = value;
                NotifyOfPropertyChange();
            }
        }

        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                NotifyOfPropertyChange();
                // FontSizeChanged is async void, so this setter returns without waiting for the
                // zoom message to go out.
                FontSizeChanged();
            }
        }

        public bool IsAudioToolbarVisible => _state.Session.SessionType == SessionType.Notewise3;

        public bool IsMarkInMarkOutSaveEnabled => _state.IsSegmentReady;

        /// <summary>
        /// Notewise3 and JVL both count as session files. These also record pause-inclusive markers
        /// and use the preferences dialog when saving.
        /// </summary>
        public bool IsSessionFile => _state.Session.SessionType == SessionType.Notewise3 ||
            _state.Session.SessionType == SessionType.JVL;

        protected override void OnInitialize()
        {
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate(bool close)
        {
        }

        public async Task NextBlock()
            => await AudioTimelineVM.NextBlock();

        public async Task PreviousBlock()
            => await AudioTimelineVM.PrevBlock();

        public async Task SearchGoForwards()
        {
            await CurrentlyActiveVM.NextNote();
        }

        public async Task SearchGoBackwards()
        {
            await CurrentlyActiveVM.PrevNote();
        }

        public async Task MarkIn()
        {
            // The scrub bar position is always stored. Session files also store SessionMarker, and
            // the published message then makes Handle(MarkInMarkOut) call AudioTimelineVM.MarkIn.
            _state.MarkInMarker = _playbackService.ScrubBarMarker;

            if (IsSessionFile)
            {
                _state.MarkInMarkerWithPauses = _playbackService.SessionMarker;
            }

            await _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.MarkInSelected));
        }

        public async Task MarkOut()
        {
            _state.MarkOutMarker = _playbackService.ScrubBarMarker;

            if (IsSessionFile)
            {
                _state.MarkOutMarkerWithPauses = _playbackService.SessionMarker;
            }

            await _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.MarkOutSelected));
        }

        public async Task MarkInMarkOutPlay()
            => await AudioTimelineVM.MarkInMarkOutPlay();

        public void EscapeZoom(ActionExecutionContext context)
        {
            // Event args that are not KeyEventArgs are ignored, and only Escape closes the zoom.
            var keyArgs = context.EventArgs as KeyEventArgs;
            if (keyArgs != null)
            {
                if (keyArgs.Key == Key.Escape)
                {
                    this.IsZoomOpen = false;
                    return;
                }

                return;
            }
        }

        public void MarkInMarkOutSave()
        {
            _userSettings = _configProvider.GetConfig();
            if (!IsSessionFile)
            {
                // The current media file's extension becomes the filter in the save dialog.
                string extension = new FileInfo(_state.FileDataModel.MediaInfo.FileInfo.Path + "/" + _state.FileDataModel.MediaInfo.FileInfo.Filename).Extension;
                var tempDirectory = string.IsNullOrEmpty(_userSettings.LastSavedSegmentDirectory) ? _state.FileDataModel.MediaInfo.FileInfo.Path : _userSettings.LastSavedSegmentDirectory;
                // Sets the suggested name from the file count. With 0 matching files the name is
                // "Saved Segment", with 1 it is "Saved Segment (2)", and with 2 it is "Saved
                // Segment (3)".
                var numExistingSegments = Directory.GetFiles(tempDirectory).Count(file => file.Contains($"Saved Segment"));
                var tempFileName = numExistingSegments == 0 ? $"Saved Segment" : $"Saved Segment ({numExistingSegments + 1})";
                var filenameWithFilePath = _dialogManager.ShowSaveFileDialog(tempFileName, "Media Format | *" + extension + ";", tempDirectory, true);

                // A null or empty result from the dialog means nothing is saved.
                if (!string.IsNullOrEmpty(filenameWithFilePath))
                {
                    _dialogManager.ShowDialog<SegmentSavingPreferencesViewModel>(
                        async vm => await vm.SaveSingleFile(filenameWithFilePath));
                }
            }
            else
            {
                // Session files open the preferences dialog without a preset target file.
                _dialogManager.ShowDialog<SegmentSavingPreferencesViewModel>();
            }
        }

        public async Task MarkInMarkOutClear()
            => await _eventAggregator.PublishOnUIThreadAsync(new MarkInMarkOut(MarkInMarkOut.MarkInMarkOutOptions.ClearSelected));

        public void ToggleTimeline() => IsAudioTimelineVisible = !IsAudioTimelineVisible;

        public void IncreaseFont()
        {
            // With the default of 14 this allows four increases.
            if (_fontSize >= 18)
            {
                return;
            }

            FontSize += 1;
        }

        public void DecreaseFont()
        {
            if (_fontSize <= 10)
            {
                return;
            }

            FontSize -= 1;
        }

        public async void FontSizeChanged()
        {
            // The lambda reads _fontSize when it runs on the thread pool, not when this method is
            // called.
            await Task.Run(() => _eventAggregator.BeginPublishOnUIThread(new SessionNotesZoomChange(_fontSize)));
        }

        public async Task TabSelectionChanged()
        {
            // Restores the filter text from the newly active child. It re-runs that child's search
            // only if a term had been committed with Enter, and does so before activating the tab.
            this.KeywordFilter = CurrentlyActiveVM.Keyword;
            if (!string.IsNullOrEmpty(CurrentlyActiveVM.WordPressedEnterOn))
            {
                await ReapplySearch();
            }

            await CurrentlyActiveVM.ActivateTabAsync();
            NotifyOfPropertyChange(() => KeywordFilter);
        }

        public Task ReapplySearch()
        {
            return this.CurrentlyActiveVM.NoteSearch();
        }

        /// <summary>
        /// On Enter, an empty term or one different from the last committed term is committed and
        /// searched, while the same term again moves to the next match. For example, typing "cat"
        /// and pressing Enter searches, and a second Enter calls SearchGoForwards.
        /// </summary>
        public async Task SearchNote(KeyEventArgs args)
        {
            if (args.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(this.KeywordFilter) ||
                    KeywordFilter != CurrentlyActiveVM.WordPressedEnterOn)
                {
                    CurrentlyActiveVM.WordPressedEnterOn = KeywordFilter;
                    await this.CurrentlyActiveVM.NoteSearch();
                }
                else
                {
                    await this.SearchGoForwards();
                }
            }
            else
            {
                // Other keys only copy the text to the child. Emptying the box also clears the
                // committed term and runs the search again.
                this.CurrentlyActiveVM.Keyword = KeywordFilter;
                if (string.IsNullOrEmpty(this.KeywordFilter))
                {
                    CurrentlyActiveVM.WordPressedEnterOn = null;
                    await this.CurrentlyActiveVM.NoteSearch();
                }
            }

            // Marks the key as handled so WPF routing stops here.
            args.Handled = true;
        }

        public void SearchTextBox_GotFocus()
        {
            // Turns a null filter into an empty string on focus. LostFocus turns an empty string
            // back into null.
            if (string.IsNullOrEmpty(KeywordFilter))
            {
                KeywordFilter = string.Empty;
            }
            NotifyOfPropertyChange(() => KeywordFilter);
        }

        public void SearchTextBox_LostFocus()
        {
            if (string.IsNullOrEmpty(KeywordFilter))
            {
                KeywordFilter = null;
            }
            NotifyOfPropertyChange(() => KeywordFilter);
        }

        public void Handle(LaunchSession message)
        {
            // The index is set first so CurrentlyActiveVM is already the transcript when it
            // receives the search term.
            SelectedTabIndex = 1;

            KeywordFilter = message.SearchTerm;

            CurrentlyActiveVM.Keyword = message.SearchTerm;

            NotifyOfPropertyChange(() => SelectedTabIndex);
            NotifyOfPropertyChange(() => KeywordFilter);
        }

        public Task Handle(SessionDataReady message)
        {
            if (!IsTranscriptAvailable)
            {
                // Reset back to session notes if transcript no longer available.
                this.SelectedTabIndex = 0;
            }

            // The timeline is shown only for Notewise3 sessions.
            this.IsAudioTimelineVisible = _state.Session.SessionType == SessionType.Notewise3;
            this.KeywordFilter = null;

            // Runs after any reset to tab 0, so it clears the committed term on the tab that ends
            // up active.
            CurrentlyActiveVM.WordPressedEnterOn = null;

            NotifyOfPropertyChange(() => IsMarkInMarkOutSaveEnabled);
            NotifyOfPropertyChange(() => KeywordFilter);
            NotifyOfPropertyChange(() => IsAudioTimelineVisible);
            NotifyOfPropertyChange(() => IsAudioToolbarVisible);
            NotifyOfPropertyChange(() => IsTranscriptAvailable);

            // Returns the child's activation task so the aggregator can await it.
            return CurrentlyActiveVM.ActivateTabAsync();
        }

        public void Handle(MarkInMarkOut message)
        {
            switch (message.SelectedOption)
            {
                case MarkInMarkOut.MarkInMarkOutOptions.MarkInSelected:
                    AudioTimelineVM.MarkIn();
                    NotifyOfPropertyChange(() => IsMarkInMarkOutSaveEnabled);
                    break;
                case MarkInMarkOut.MarkInMarkOutOptions.MarkOutSelected:
                    AudioTimelineVM.MarkOut();
                    NotifyOfPropertyChange(() => IsMarkInMarkOutSaveEnabled);
                    break;
                case MarkInMarkOut.MarkInMarkOutOptions.SaveSelected:
                    MarkInMarkOutSave();
                    break;
                case MarkInMarkOut.MarkInMarkOutOptions.PlaySelected:
                    // The returned task is not awaited. This handler is synchronous, so it returns
                    // while playback continues.
                    MarkInMarkOutPlay();
                    break;
                case MarkInMarkOut.MarkInMarkOutOptions.ClearSelected:
                    AudioTimelineVM.MarkInMarkOutClear();
                    NotifyOfPropertyChange(() => IsMarkInMarkOutSaveEnabled);
                    break;
            }
        }
    }
}
