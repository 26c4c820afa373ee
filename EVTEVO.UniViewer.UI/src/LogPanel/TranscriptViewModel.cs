/*
 * Shows the session transcript as rows sorted by start time and keeps the grid scrolled to the
 * line being played. When the tab is activated, it reloads only if the session's transcript data
 * reference has changed, and then reruns the note search. Selecting a row moves the playback
 * marker to that entry's start. The selection timer picks the last entry that starts no more than
 * one second after the current playback offset, and scrolls to it only when that entry changes.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Models;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    public class TranscriptViewModel : LogPanelBaseClass,
        IHandle<SelectionTimerElapsed>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly PlaybackService _playbackService;
        private readonly UniViewerState _state;
        /// <summary>
        /// The transcript data last loaded; it is compared by reference to skip needless reloads.
        /// </summary>
        private IEnumerable<TranscriptEntry> _allTranscriptEntries;
        private BindableCollection<TranscriptEntryDisplayModel> _activeTranscript;
        private TranscriptEntryDisplayModel _lastNote;
        
        public TranscriptViewModel(IEventAggregator eventAggregator, PlaybackService playbackService, UniViewerState state) : base(playbackService, eventAggregator, state)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _playbackService = playbackService;
            _state = state;
            Keyword = null;
            Transcript = new BindableCollection<TranscriptEntryDisplayModel>();
        }

        public BindableCollection<TranscriptEntryDisplayModel> Transcript
        {
            get => _activeTranscript;
            set
            {
                _activeTranscript = value;
                NotifyOfPropertyChange(nameof(Transcript));
            }
        }

        public override async Task ActivateTabAsync()
        {
            // A reference comparison, so the same data object is never reloaded, and a null
            // transcript replacing earlier data loads an empty list.
            if (_allTranscriptEntries != _state.Session.Transcript?.Data)
            {
                _allTranscriptEntries = _state.Session.Transcript?.Data;
                LoadTranscript();
            }

            await NoteSearch();
        }

        public async Task JumpToTimeInMedia(DataGrid sender)
        {
            // The selected row carries its own entry, since the rows are sorted by start time.
            var entry = (sender.SelectedItem as TranscriptEntryDisplayModel)?.DataObject;
            if (entry != null)
            {
                // Entry start is an offset, so its TotalSeconds is the position passed on; for
                // example, 00:01:30 becomes 90.
                await _playbackService.MoveMarkerAndKeepPlayerState(entry.Start.TotalSeconds);
            }
        }

        private void LoadTranscript()
        {
            // The query is deferred, so sorting and wrapping happen as the loop below enumerates
            // it.
            var entries = (_allTranscriptEntries ?? Enumerable.Empty<TranscriptEntry>()).OrderBy(t => t.Start).Select(entry => new TranscriptEntryDisplayModel
            {
                DataObject = entry,
                SessionStart = _state.Session.DataObject.StartTime
            });

            // A fresh collection replaces the old one and raises Transcript's change notification
            // before any rows are added.
            Transcript = new BindableCollection<TranscriptEntryDisplayModel>();
            foreach (var transcript in entries)
            {
                // Each row is added through the dispatcher at SystemIdle priority, and Invoke
                // returns only after that add has run.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Transcript.Add(transcript);
                }, System.Windows.Threading.DispatcherPriority.SystemIdle);
            }
        }

        public void Handle(SelectionTimerElapsed message)
        {
            if (Transcript != null && Transcript.Any())
            {
                // Playback offset from media start, in the same terms as the entry start offsets.
                var durationIntoSession = DeckDateTimeCode - _state.MediaStartTime;

                // The one-second margin lets a line starting just ahead of playback be chosen; for
                // example, at 12.4 s, entries at 10 s and 13 s select the 13 s one.
                var closestNote = Transcript
                    .Where(n => n.DataObject.Start <= durationIntoSession + System.TimeSpan.FromSeconds(1))
                    .OrderByDescending(n => n.DataObject.Start).FirstOrDefault();
                if (closestNote != null)
                {
                    // Scrolls only when the chosen row changes, so ticks do not repeat the same
                    // scroll.
                    if (_lastNote == null || _lastNote != closestNote)
                    {
                        _lastNote = closestNote;
                        ExecuteCommand.SafeExecuteCommand(ScrollCommand, closestNote);
                    }
                }
            }
        }
    }
}
