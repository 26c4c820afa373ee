/*
 * Fills the session notes log panel from the loaded session and keeps the panel following
 * playback. On SessionDataReady it clears both lists and branches by session type. Notewise 3
 * notes go straight into SessionNotes with speaker colours. JVL events are all kept in
 * AllSessionEvents, and only those whose category passes the user's display settings are copied
 * into SessionNotes. PreferencesSaved re-reads the settings and re-runs that filter for JVL
 * sessions, the selection timer scrolls to the latest note before the playback time unless a
 * search is running, and zoom messages change font and row size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Commands;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.Events.Reports;
using EVTEVO.UniViewer.UI.Models;
using JvlEventType = EVTEVO.UniViewer.Core.Utilities.JVL.EventTypeCategory;


namespace EVTEVO.UniViewer.UI.LogPanel
{
    /// <summary>
    /// The constructor subscribes this instance to the event aggregator, so the four Handle methods
    /// run whenever those messages are published.
    /// </summary>
    public class SessionNotesViewModel : LogPanelBaseClass,
        IHandle<SessionDataReady>,
        IHandle<SelectionTimerElapsed>,
        IHandle<SessionNotesZoomChange>,
        IHandle<PreferencesSaved>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly PlaybackService _playbackService;
        private readonly IConfigProvider<UserSettings> _configProvider;
        private readonly UniViewerState _state;
        private UserSettings _userSettings;
        private double _fontSize;
        /// <summary>
        /// True while NoteSearch is awaiting; the selection timer does not auto-scroll then, so it
        /// does not jump away from search results.
        /// </summary>
        private bool _isSearching;
        /// <summary>
        /// Note the selection timer last scrolled to, so the same note is not scrolled to again on
        /// every tick.
        /// </summary>
        private SessionNotesBaseModel _lastNote;

        public string Image { get; set; } = "/Images/JVL/Event_24.png";

        public SessionNotesViewModel(IEventAggregator eventAggregator, PlaybackService playbackService,
            IConfigProvider<UserSettings> configProvider, UniViewerState state)
            : base(playbackService, eventAggregator, state)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            // The starting size of 14 gives a RowHeight of 28.
            _fontSize = 14;
            _playbackService = playbackService;
            _configProvider = configProvider;
            // Settings are read once here, and Handle(PreferencesSaved) replaces this copy.
            _userSettings = _configProvider.GetConfig();
            _state = state;
            SessionNotes = new System.Collections.ObjectModel.ObservableCollection<SessionNotesBaseModel>();
            AllSessionEvents = new List<JvlSessionNotesModel>();
            Keyword = null;
        }

        #region Properties

        public System.Collections.ObjectModel.ObservableCollection<SessionNotesBaseModel> SessionNotes { get; set; }

        private string _timeColumnHeader;

        public string TimeColumnHeader
        {
            get { return _timeColumnHeader; }
            set { _timeColumnHeader = value; NotifyOfPropertyChange(() => TimeColumnHeader); }
        }

        private string _column3Header;

        public string Column3Header
        {
            get { return _column3Header; }
            set { _column3Header = value; NotifyOfPropertyChange(() => Column3Header); }
        }

        /// <summary>
        /// The setter does not notify RowHeight; Handle(SessionNotesZoomChange) raises that change
        /// after setting this.
        /// </summary>
        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                NotifyOfPropertyChange("FontSize");
            }
        }

        /// <summary>
        /// Sizes map in pairs, for example 12 and 13 both give 24 and 16 and 17 both give 34. Any
        /// size outside 10 to 18, or a fractional one such as 14.5, matches no constant and falls
        /// back to 28.
        /// </summary>
        public double RowHeight => FontSize switch
        {
            10 => 20,
            11 => 22,
            12 => 24,
            13 => 24,
            14 => 28,
            15 => 28,
            16 => 34,
            17 => 34,
            18 => 40,
            _ => 28
        };

        private bool _isJVL;

        public bool IsJVL
        {
            get { return _isJVL; }
            set { _isJVL = value; NotifyOfPropertyChange(() => IsJVL); }
        }

        #endregion

        #region Event collections

        /// <summary>
        /// Every JVL event of the session, unfiltered; SessionNotes gets only the filtered subset,
        /// so filters can be reapplied without reloading the session.
        /// </summary>
        private List<JvlSessionNotesModel> AllSessionEvents { get; set; }

        #endregion

        #region Event handlers

        /// <summary>
        /// Each read builds a new RelayCommand, which publishes a copy of the rows currently shown,
        /// so for JVL only the filtered events are sent.
        /// </summary>
        public ICommand PrintSelectionCommand => new RelayCommand(() =>
        {
            _eventAggregator.PublishOnUIThread(new OpenAsPDF(_state.Session, SessionNotes.ToList()));
        }, null);

        public ICommand SaveSelectionCommand => new RelayCommand(() =>
        {
            _eventAggregator.PublishOnUIThread(new SaveAsPDF(_state.Session, SessionNotes.ToList()));
        }, null);

        #endregion

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        /// <summary>
        /// Converts the note's absolute time to seconds from session start; for example, a note at
        /// 10:02:30 in a session starting at 10:00:00 gives 150. It then clears any search and
        /// plays from that point.
        /// </summary>
        public async Task JumpToTimeInMedia(SessionNotesBaseModel note)
        {
            var position = (note.Time - _state.Session.DataObject.StartTime).TotalSeconds;
            ResetSearch();
            await _playbackService.PlayMedia(position);
        }

        /// <summary>
        /// Collects the allowed JVL category IDs from the settings and appends the matching events
        /// to SessionNotes in their stored time order. The five system categories count only when
        /// ShowSystemEvents is on, while standard log events depend on ShowStandardEvents alone. It
        /// appends without clearing, so callers clear SessionNotes first. With every setting off
        /// the list is empty and no rows appear.
        /// </summary>
        private void FilterSessionEvents()
        {
            var filters = new List<Guid>();
            if (_userSettings.ShowSystemEvents)
            {
                if (_userSettings.ShowRecordingEvents)
                {
                    filters.Add(JvlEventType.Recording);
                }

                if (_userSettings.ShowSystemModeEvents)
                {
                    filters.Add(JvlEventType.SystemModes);
                }

                if (_userSettings.ShowPublicPrivateModeEvents)
                {
                    filters.Add(JvlEventType.PrivatePublic);
                }

                if (_userSettings.ShowReviewEvents)
                {
                    filters.Add(JvlEventType.Review);
                }

                if (_userSettings.ShowCameraLockEvents)
                {
                    filters.Add(JvlEventType.CameraLock);
                }
            }

            if (_userSettings.ShowStandardEvents)
            {
                filters.Add(JvlEventType.LogEvents);
            }

            var matchingSessionLogEntries = AllSessionEvents.Where(se => filters.Contains(se.EventTypeID)).ToList();

            foreach (var jvlSessionNotesBaseModel in matchingSessionLogEntries)
            {
                SessionNotes.Add(jvlSessionNotesBaseModel);
            }
        }

        /// <summary>
        /// Notewise rows go straight into SessionNotes in timestamp order, with no category
        /// filtering.
        /// </summary>
        private void OnNwSessionReady()
        {
            var nwSession = _state.Session.GetSession<Notewise3PublishSession>();
            
            foreach (var note in nwSession.OriginalEntity.Events.OrderBy(e => e.TimeStamp))
            {
                // The colour stays empty when the note has no speaker or no audio channel has that
                // name, and it becomes null when no session channel has the matching number.
                var color = string.Empty;
                if (note.Speaker != null)
                {
                    var channelObj = nwSession.OriginalEntity.AudioChannels.FirstOrDefault(x => x.Name == note.Speaker);
                    if (channelObj != null)
                    {
                        // The Notewise channel's SessionChannelIndex is matched against the
                        // session channel numbers to find the colour for that speaker.
                        var matchingChannel = _state.Session.DataObject.AudioChannels.FirstOrDefault(x => x.ChannelNumber == channelObj.SessionChannelIndex);
                        color = matchingChannel?.Color;
                    }
                }

                SessionNotes.Add(new NW3SessionNotesModel() { Speaker = note.Speaker, Note = note.Notes, Time = note.TimeStamp, Color = color });
            }

            TimeColumnHeader = "Time/Date";
            Column3Header = "Speaker";
            IsJVL = false;
            // The selection timer compares note times against DeckDateTimeCode, so it is anchored
            // to the Notewise session start here.
            DeckDateTimeCode = nwSession.StartTime;
        }

        private void OnJvlSessionReady()
        {
            // Flattens the events of every sub-session into one sequence sorted by timestamp.
            var allEvents = _state.Session.GetSession<JvlPublishSession>().OriginalEntity.Sessions
                .SelectMany(s => s.Events).OrderBy(e => e.TimeStamp);

            foreach (var jvlEventInfo in allEvents)
            {
                AllSessionEvents.Add(new JvlSessionNotesModel()
                {
                    Event = jvlEventInfo.Name,
                    Note = (jvlEventInfo.EventNotes.Any() ? jvlEventInfo.EventNotes.Select(en => en.Note).Aggregate((prev, next) => prev + Environment.NewLine + next) : string.Empty),
                    Time = jvlEventInfo.TimeStamp,
                    EventTypeID = jvlEventInfo.EventTypeCategoryId
                });
            }

            TimeColumnHeader = "Time";
            Column3Header = "Event";
            IsJVL = true;

            // Only filtered events reach SessionNotes, and the full list stays in AllSessionEvents
            // for later preference changes.
            FilterSessionEvents();
        }

        #region Searching Methods

        public override async Task NoteSearch()
        {
            // The flag covers the whole awaited base search, so timer ticks that arrive meanwhile
            // do not scroll the list.
            _isSearching = true;
            await base.NoteSearch();
            _isSearching = false;
        }

        #endregion

        #region Event Handlers

        public void Handle(SessionDataReady message)
        {
            // Both lists are cleared first so a new session never mixes with old rows; session
            // types other than these two leave the panel empty.
            SessionNotes.Clear();
            AllSessionEvents.Clear();

            // Add all of the events to the log.
            switch (_state.Session.SessionType)
            {
                case SessionType.Notewise3:
                    OnNwSessionReady();
                    break;
                case SessionType.JVL:
                    OnJvlSessionReady();
                    break;
            }

            // Highlights the first row, if there is one, when a session has just loaded.
            if (SessionNotes.Count > 0)
            {
                SessionNotes[0].IsSelected = true;
            }

            // The collection instance is unchanged, so this notification makes bindings read the
            // property again.
            NotifyOfPropertyChange(() => SessionNotes);
        }

        public void Handle(PreferencesSaved message)
        {
            // Settings are re-read for every session type because the copy taken in the
            // constructor is stale after a save, and a JVL session opened later filters with it.
            _userSettings = _configProvider.GetConfig();
            // Only JVL rows depend on these filters, so Notewise rows are left untouched.
            if (_state.Session.SessionType == SessionType.JVL)
            {
                // Clearing is needed because FilterSessionEvents only appends.
                SessionNotes?.Clear();
                FilterSessionEvents();

                NotifyOfPropertyChange(() => SessionNotes);
            }
        }

        public void Handle(SelectionTimerElapsed message)
        {
            // Picks the latest note strictly before DeckDateTimeCode; for example, with notes at
            // 10:00:05 and 10:00:20 and a deck time of 10:00:20, the 10:00:05 note is chosen.
            // Nothing happens if no note comes earlier, if that note was already scrolled to, or
            // while a search runs.
            var closestNote = SessionNotes
                .Where(n => n.Time < DeckDateTimeCode)
                .OrderBy(n => n.Time).LastOrDefault();
            if (closestNote != null && _lastNote != closestNote && !_isSearching)
            {
                _lastNote = closestNote;
                ExecuteCommand.SafeExecuteCommand(ScrollCommand, closestNote);
            }
        }

        public void Handle(SessionNotesZoomChange message)
        {
            FontSize = message.FontSize;
            NotifyOfPropertyChange(() => RowHeight);
        }

        #endregion
    }
}
