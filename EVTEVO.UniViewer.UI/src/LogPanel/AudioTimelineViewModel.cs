/*
 * Connects the audio timeline panel to playback, the shared viewer state and the event aggregator.
 * When SessionDataReady arrives for a Notewise3 session, it builds the block player from controls
 * on the attached view, so OnViewAttached has to have run first; other session types get no block
 * player. The Mark In/Mark Out methods copy markers from the shared state onto the bar, play the
 * marked segment and save it. Segment play hooks a Tick handler that pauses once the out marker is
 * passed. Channel selection is synced both ways with the aggregator, and a flag stops a change
 * from echoing back.
 */
using Caliburn.Micro;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.WpfControls.AudioBar.Core;
using EVTEVO.WpfControls.AudioBar.Models;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    public class AudioTimelineViewModel : Screen, IHandle<SessionDataReady>, IHandle<SelectedChannel>
    {
        private readonly PlaybackService _playbackService;
        private readonly IEventAggregator _eventAggregator;
        private readonly UniViewerState _state;
        private AudioTimelineView _audioTimelineView;
        /// <summary>
        /// Set true just before this class changes channel selection itself, so the PropertyChanged
        /// events that causes are not published back as SelectedABChannel.
        /// </summary>
        private bool _fromChannels = false;

        /// <summary>
        /// Held in a field so the same delegate instance can be removed from Tick again; a new
        /// lambda at each call could not be unsubscribed.
        /// </summary>
        private System.EventHandler _playSegmentHandler;

        public AudioTimelineViewModel(IEventAggregator eventAggregator, PlaybackService playbackService, UniViewerState state)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _playbackService = playbackService;
            _state = state;
            _playSegmentHandler = (s, e) =>
            {
                CheckIfPastMarkOut();
            };
        }

        /// <summary>
        /// Stays null unless a Notewise3 session has been loaded, so the callers below check the
        /// session type or null before using it.
        /// </summary>
        public AudioBlockPlayer AudioBlockPlayer { get; private set; }

        /// <summary>
        /// Notewise3 and JVL sessions are timed on a session clock that includes pauses, so the
        /// WithPauses markers and SessionMarker apply to them.
        /// </summary>
        private bool IsSessionFile => (_state.Session.SessionType == SessionType.Notewise3) || (_state.Session.SessionType == SessionType.JVL);

        /// <summary>
        /// Synchronous; the completed task only lets it be bound as an async action, and it throws
        /// while AudioBlockPlayer is null.
        /// </summary>
        public Task NextBlock()
        {
            AudioBlockPlayer.NextBlock();
            return Task.CompletedTask;
        }

        public Task PrevBlock()
        {
            AudioBlockPlayer.PreviousBlock();
            return Task.CompletedTask;
        }

        #region Mark In / Mark Out

        /// <summary>
        /// The out marker is cleared first, so a new in point never sits with an out point left
        /// over from an earlier segment.
        /// </summary>
        public void MarkIn()
        {
            // to limit risk, this will be hidden completely for radio
            if (_state.Session.SessionType == SessionType.Notewise3)
            {
                AudioBlockPlayer.MarkOutMarker = 0;

                AudioBlockPlayer.MarkInMarker = _state.MarkInMarker;
            }
        }

        public void MarkOut()
        {
            // to limit risk, this will be hidden completely for radio
            if (_state.Session.SessionType == SessionType.Notewise3)
            {
                AudioBlockPlayer.MarkOutMarker = _state.MarkOutMarker;
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription, so pressing play repeatedly does
        /// not run the mark-out check several times per tick.
        /// </summary>
        public async Task MarkInMarkOutPlay()
        {
            // Notewise and JVL sessions start at the session position, which counts pauses.
            await _playbackService.PlayMedia(IsSessionFile ? _state.MarkInMarkerWithPauses : _state.MarkInMarker);
            _playbackService.Tick -= _playSegmentHandler;
            _playbackService.Tick += _playSegmentHandler;
        }

        /// <summary>
        /// Runs on each playback Tick during segment play. With out marker 120 and position 119.8
        /// nothing happens; at 120.1 the handler unsubscribes and then pauses. Unsubscribing comes
        /// before the await so ticks during the pause do not pause again.
        /// </summary>
        public async void CheckIfPastMarkOut()
        {
            if (_state.MarkOutMarker > 0)
            {
                // Notewise and JVL sessions compare against the session marker, other types against
                // the scrub bar position.
                if (IsSessionFile)
                {
                    if (_state.MarkOutMarkerWithPauses <= _playbackService.SessionMarker)
                    {
                        _playbackService.Tick -= _playSegmentHandler;
                        await _playbackService.PauseMedia();
                    }
                }
                else
                {
                    if (_state.MarkOutMarker <= _playbackService.ScrubBarMarker)
                    {
                        _playbackService.Tick -= _playSegmentHandler;
                        await _playbackService.PauseMedia();
                    }
                }
            }
            else
            {
                // An out marker of 0 means no out point is set, so the segment plays on and the
                // check simply stops listening.
                _playbackService.Tick -= _playSegmentHandler;
            }
        }

        /// <summary>
        /// Media export uses the plain markers, unlike session export below, which uses the
        /// pause-inclusive ones.
        /// </summary>
        public async Task<bool> MarkInMarkOutSaveMedia(string folder)
        {
            return await _playbackService.MarkInMarkOutMedia(folder, _state.MarkInMarker, _state.MarkOutMarker);
        }

        public async Task<string[]> MarkInMarkOutSaveSession(string folder)
        {
            return await _playbackService.MarkInMarkOutSession(folder, _state.MarkInMarkerWithPauses, _state.MarkOutMarkerWithPauses);
        }

        /// <summary>
        /// The shared state markers are reset for every session type, but the bar is touched only
        /// for Notewise3, the only type that has a block player.
        /// </summary>
        public void MarkInMarkOutClear()
        {
            // to limit risk, this will be hidden completely for radio
            if (_state.Session.SessionType == SessionType.Notewise3)
            {
                AudioBlockPlayer.MarkInMarker = 0;
                AudioBlockPlayer.MarkOutMarker = 0;
            }

            _state.MarkInMarker = 0;
            _state.MarkOutMarker = 0;
        }

        #endregion Mark In / Mark Out

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // Kept for Handle(SessionDataReady), which needs this view's two audio bar controls;
            // it is null if the view is of another type.
            _audioTimelineView = view as AudioTimelineView;
        }

        #region Handle

        public void Handle(SessionDataReady message)
        {
            if (_state.Session.SessionType == SessionType.Notewise3)
            {
                AudioBlockPlayer = new UniViewerBlockPlayer(_audioTimelineView.AudioBarsControlPlayback,
                                                            _audioTimelineView.AudioBarsControlPlaybackOverview,
                                                            _state.Session.DataObject,
                                                            PlaybackServiceFacade.Wrap(_playbackService));
                AudioBlockPlayer.Initialize();

                foreach (var ch in AudioBlockPlayer.Channels)
                {
                    // Each channel's property changes are forwarded to the aggregator so other
                    // panels can mirror the selection.
                    ch.PropertyChanged += Channel_PropertyChanged;
                }

                NotifyOfPropertyChange(() => AudioBlockPlayer);
            }
        }

        private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_fromChannels)
            {
                AudioBlockChannelVisual audioBlockChannel = (AudioBlockChannelVisual)sender;
                _eventAggregator.PublishOnUIThread(new SelectedABChannel(audioBlockChannel.ChannelIndex, audioBlockChannel.IsSelected));
            }
            // Reset after every change, so only the first change after Handle(SelectedChannel) is
            // suppressed.
            _fromChannels = false;
        }

        public void Handle(SelectedChannel message)
        {
            // False when there is no block player, because no channel events can follow in that
            // case.
            _fromChannels = AudioBlockPlayer != null;

            if(AudioBlockPlayer != null)
            {
                // An index of -1 applies the selection to all channels; otherwise First throws if
                // no channel has that index.
                if (message.SelectedIndex != -1)
                    AudioBlockPlayer.Channels.First(ch => ch.ChannelIndex == message.SelectedIndex).IsSelected = message.IsChannelSelected;
                else
                {
                    foreach (var ch in AudioBlockPlayer.Channels)
                    {
                        ch.IsSelected = message.IsChannelSelected;
                    }
                }
            }
        }

        #endregion Handle
    }
}
