/*
 * Base for log panel tabs: it steps through search hits in a grid and moves playback to the time
 * of the chosen row. NoteSearch runs the highlight command and jumps to the first hit; NextNote
 * and PrevNote move a wrapping index through RowsToHighlight. Each jump converts the row's data
 * into seconds from the media start and seeks without changing play or pause. Playback Ticks and
 * each jump recompute DeckDateTimeCode, the wall-clock time of the current position.
 */
using Caliburn.Micro;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    public class LogPanelBaseClass : Screen
    {
        private readonly PlaybackService _playbackService;
        private readonly IEventAggregator _eventAggregator;
        private readonly UniViewerState _state;
        /// <summary>
        /// Index into RowsToHighlight of the current hit; it may go out of range, and
        /// FindAndHighlightRow then ignores it.
        /// </summary>
        private int _enterCounter = 0;
        private string _keyword;
        private DataGridRow _highlightedRow;
        private DateTime _deckDateTimeCode;
        /// <summary>
        /// Set by ResetSearch so the next NextNote starts again at the first hit instead of
        /// continuing.
        /// </summary>
        private bool _isResetNeeded;

        protected LogPanelBaseClass(PlaybackService playbackService, IEventAggregator eventAggregator, UniViewerState state)
        {
            _playbackService = playbackService;
            // Keeps the deck clock moving during playback; the lambda is never removed, so it
            // lives as long as the playback service keeps it.
            _playbackService.Tick += (s, e) =>
            {
                UpdateDeckDateTimeCode();
            };

            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _state = state;
        }

        public string Keyword
        {
            get { return _keyword; }
            set
            {
                _keyword = value;
                NotifyOfPropertyChange("Keyword");
            }
        }

        public ICommand HighlightSearchCommand { get; set; }

        public ICommand HighlightRowCommand { get; set; }

        public ICommand ScrollCommand { get; set; }

        public List<DataGridRow> RowsToHighlight { get; set; }

        public string WordPressedEnterOn { get; set; }

        public DateTime DeckDateTimeCode
        {
            get { return _deckDateTimeCode; }
            set
            {
                DateTime parsedValue = value;
                // UTC values are shown as local time. Equal values return early so a Tick that
                // does not change the second raises no notification.
                if (DateTimeKind.Utc == value.Kind)
                {
                    parsedValue = value.ToLocalTime();
                }
                if (parsedValue == _deckDateTimeCode)
                {
                    return;
                }
                _deckDateTimeCode = parsedValue;
                this.NotifyOfPropertyChange(() => DeckDateTimeCode);
            }
        }

        public virtual Task ActivateTabAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Exceptions from the highlight command are swallowed so that the jump to the first hit
        /// still runs.
        /// </summary>
        public virtual async Task NoteSearch()
        {
            _enterCounter = 0;

            try
            {
                HighlightSearchCommand.Execute(null);
            }
            catch
            {
                // a new scope opens which prevents the Find method from doing its job right
            }

            await FindAndHighlightRow();
        }

        public async Task NextNote()
        {
            // With 3 hits, index 2 wraps to 0. With no list the limit is -1, so the index climbs
            // and FindAndHighlightRow returns without doing anything.
            if ((_enterCounter == (RowsToHighlight?.Count ?? 0) - 1) || _isResetNeeded)
            {
                _enterCounter = 0;
            }
            else
            {
                _enterCounter++;
            }

            await FindAndHighlightRow();

            _isResetNeeded = false;
        }

        public async Task PrevNote()
        {
            // From the first hit this wraps to the last; with no hits it becomes -1, which
            // FindAndHighlightRow rejects.
            if (_enterCounter == 0)
            {
                _enterCounter = (RowsToHighlight?.Count ?? 0) - 1;
            }
            else
            {
                _enterCounter--;
            }

            await FindAndHighlightRow();
        }

        public async Task FindAndHighlightRow()
        {
            if (RowsToHighlight == null || _enterCounter < 0 || _enterCounter >= RowsToHighlight.Count)
            {
                return;
            }

            _highlightedRow = RowsToHighlight[_enterCounter];
            ExecuteCommand.SafeExecuteCommand(HighlightRowCommand, _highlightedRow);

            if (_highlightedRow?.DataContext == null)
            {
                return;
            }

            // Notes give their time minus the session start time, and transcript entries give
            // their start offset. Any other row leaves 0, which seeks to the beginning.
            var seconds = 0d;
            var rowData = _highlightedRow?.DataContext as SessionNotesBaseModel;
            if (rowData != null)
            {
                seconds = (rowData.Time - _state.Session.DataObject.StartTime).TotalSeconds;
            }
            else
            {
                var transcriptData = _highlightedRow?.DataContext as TranscriptEntryDisplayModel;

                if (transcriptData != null)
                {
                    seconds = transcriptData.DataObject.Start.TotalSeconds;
                }
            }

            _eventAggregator.PublishOnUIThread(new EnableTimer());

            await _playbackService.MoveMarkerAndKeepPlayerState(seconds);
            UpdateDeckDateTimeCode();
        }

        protected void ResetSearch()
        {
            _isResetNeeded = true;
        }

        private void UpdateDeckDateTimeCode()
        {
            if (_state.MediaStartTime.HasValue)
            {
                // Example: a media start of 10:00:00 and a marker of 90.5 give 10:01:30.5. Without
                // a media start time the clock is left unchanged.
                DeckDateTimeCode = _state.MediaStartTime.Value.AddSeconds(_playbackService.Marker);
            }
        }
    }
}
