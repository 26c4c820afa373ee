using System;
using Caliburn.Micro;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// The scrub bar: the length of the loaded session or file, and the play position on it,
    /// refreshed on every selection timer tick. Moving the bar moves the player.
    /// </summary>
    public class ScrubBarViewModel : Screen, IHandle<SelectionTimerElapsed>
    {
        private readonly PlaybackService _playbackService;
        private readonly UniViewerState _state;

        public ScrubBarViewModel(IEventAggregator eventAggregator, PlaybackService playbackService, UniViewerState state)
        {
            _playbackService = playbackService;
            _state = state;
            eventAggregator.Subscribe(this);
        }

        /// <summary>
        /// The session's length, or the single file's when no session is loaded; null when
        /// nothing is loaded.
        /// </summary>
        public TimeSpan? Duration => _state.Session.Duration ?? _state.FileDataModel?.MediaInfo?.Duration;

        public double Maximum => Duration?.TotalSeconds ?? 0;

        /// <summary>
        /// The position in seconds on the scrub bar (pauses left out for sessions).
        /// </summary>
        public double Position
        {
            get => _playbackService.ScrubBarMarker;
            set
            {
                if (Math.Abs(value - _playbackService.ScrubBarMarker) < .001) return;
                _ = _state.Session.IsLoaded
                    ? _playbackService.SessionScrubAsync(value)
                    : _playbackService.MoveMarkerAndKeepPlayerState(value);
            }
        }

        public void Handle(SelectionTimerElapsed message)
        {
            NotifyOfPropertyChange(() => Maximum);
            NotifyOfPropertyChange(() => Position);
        }
    }
}
