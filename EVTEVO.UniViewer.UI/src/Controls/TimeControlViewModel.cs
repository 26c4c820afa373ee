using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.Controls
{
    /// <summary>
    /// Shows the playback position as a running time for single files and as a date otherwise,
    /// and writes the marker to user settings on shutdown.
    /// </summary>
    public class TimeControlViewModel : Screen,
        IHandle<CallingShutdown>
    {
        #region Fields

        private readonly IConfigProvider<UserSettings> _configProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly PlaybackService _playbackService;
        private readonly UniViewerState _state;
        private TimeControlModel _timeControlInfo;
        private UserSettings _userSettings;
        private bool _isFocused = false;
        private bool _isHourVisible = false;
        private bool _isDateVisible = false;
        private DateTime? _currentDateTime = null;
        private TimeSpan _currentTimeSpan = TimeSpan.Zero;
        private Task _playTask;
        private TimeIncrement? _currentTimeIncrement = null;

        #endregion Fields

        #region Constructor

        public TimeControlViewModel
        (
            IConfigProvider<UserSettings> configProvider,
            IEventAggregator eventAggregator,
            PlaybackService playbackService,
            UniViewerState state
        )
        {
            _configProvider = configProvider;
            _eventAggregator = eventAggregator;
            // Subscribing here lets the view model receive CallingShutdown; without it the last
            // point would never be saved.
            _eventAggregator.Subscribe(this);

            _playbackService = playbackService;
            // Every playback tick refreshes the shown time from the marker, which counts seconds
            // from media start.
            _playbackService.Tick += (s, e) => UpdatePlayerDateTime();

            _state = state;

            TimeControlInfo = new TimeControlModel(TimeSpan.Zero);
        }

        #endregion Constructor

        #region Properties

        public TimeIncrement? CurrentTimeIncrement
        {
            get { return _currentTimeIncrement; }
            set { _currentTimeIncrement = value; NotifyOfPropertyChange(() => CurrentTimeIncrement); }
        }

        /// <summary>
        /// Model containing time text box information.
        /// </summary>
        public TimeControlModel TimeControlInfo
        {
            get { return _timeControlInfo; }
            set
            {
                _timeControlInfo = value;
                NotifyOfPropertyChange(() => TimeControlInfo);
            }
        }

        /// <summary>
        /// Whether the hour column is visible.
        /// </summary>
        public bool IsHourVisible
        {
            get { return _isHourVisible; }
            set
            {
                _isHourVisible = value;
                NotifyOfPropertyChange(() => IsHourVisible);
            }
        }

        /// <summary>
        /// Whether the date column is visible.
        /// </summary>
        public bool IsDateVisible
        {
            get { return _isDateVisible; }
            set
            {
                _isDateVisible = value;
                NotifyOfPropertyChange(() => IsDateVisible);
            }
        }

        /// <summary>
        /// Whether the up arrow button is enabled.
        /// </summary>
        public bool IsUpArrowEnabled
        {
            get
            {
                // The lifted subtraction gives null when either time is null, and the coalesce
                // turns that into zero, so the up arrow stays disabled.
                TimeSpan mediaSpan = _state.MediaEndTime - _state.MediaStartTime ?? TimeSpan.Zero;

                // A skip ahead must stay inside the media, e.g. 600 s of media with the marker at
                // 590 allows a 1 s step but not a 60 s one.
                return (CurrentIncrementSeconds + _playbackService.Marker < mediaSpan.TotalSeconds) && _isFocused;
            }
        }

        /// <summary>
        /// Whether the down arrow button is enabled.
        /// </summary>
        public bool IsDownArrowEnabled
        {
            get
            {
                // A skip back must leave the marker above zero, e.g. with the marker at 30 only
                // the seconds step is allowed.
                return ((CurrentIncrementSeconds < _playbackService.Marker) && _isFocused);
            }
        }

        /// <summary>
        /// Current date and time value.
        /// </summary>
        public DateTime? CurrentDateTime
        {
            get { return _currentDateTime; }
            set
            {
                _currentDateTime = value;
                NotifyOfPropertyChange(() => CurrentDateTime);
            }
        }

        /// <summary>
        /// Current time span value.
        /// </summary>
        public TimeSpan CurrentTimeSpan
        {
            get { return _currentTimeSpan; }
            set
            {
                _currentTimeSpan = value;
                NotifyOfPropertyChange(() => CurrentTimeSpan);
            }
        }

        /// <summary>
        /// The number of seconds to sek for the currently selected time increment in the TimeControlView.
        /// </summary>
        private int CurrentIncrementSeconds
        {
            get
            {
                // With no field selected, which only happens when the control is unfocused, the
                // step is zero.
                if (CurrentTimeIncrement != null)
                {
                    switch (CurrentTimeIncrement)
                    {
                        case TimeIncrement.Seconds:
                            return 1;

                        case TimeIncrement.Minutes:
                            return 60;

                        case TimeIncrement.Hours:
                            return 3600;

                        case TimeIncrement.Days:
                            return 86400;
                    }
                }

                return 0;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Updates the player date time according to current position.
        /// </summary>
        private void UpdatePlayerDateTime()
        {
            // Single files show elapsed time; the other branch shows an absolute date built
            // from the media start.
            if (_state.Session.SessionType == SessionType.SingleFile)
            {
                var span = TimeSpan.FromSeconds(_playbackService.Marker);
                CurrentTimeSpan = span;
                TimeControlInfo.CurrentTimeSpan = span;
            }
            else
            {
                DateTime? time = _state.MediaStartTime?.AddSeconds(_playbackService.Marker);
                CurrentDateTime = time;
                // When MediaStartTime is null, time is null too and the model keeps its last value.
                if (time.HasValue)
                    TimeControlInfo.CurrentDateTime = time.Value;
            }
        }

        /// <summary>
        /// Removes focus from the TimeControlView and sets the current time increment to null.
        /// </summary>
        public void TimeControlLostFocus()
        {
            CurrentTimeIncrement = null;
            _isFocused = false;
            // Clearing the increment and the focus disables both arrows.
            NotifyArrows();
        }

        /// <summary>
        /// Sets the current time increment to the incrementSelected parameter as well as flagging the view as focused.
        /// </summary>
        public void TextBoxGotFocus(TimeIncrement incrementSelected)
        {
            CurrentTimeIncrement = incrementSelected;
            _isFocused = true;
            NotifyArrows();
        }

        /// <summary>
        /// Handles up, down, left, & right arrow while focused on the TimeControlView.
        /// </summary>
        public void TextBoxPreviewKeyDown(ActionExecutionContext context)
        {
            KeyEventArgs args = context.EventArgs as KeyEventArgs;
            if (args != null)
            {
                if (args.Key == Key.Up && IsUpArrowEnabled)
                {
                    ArrowUp();
                }

                else if (args.Key == Key.Down && IsDownArrowEnabled)
                {
                    ArrowDown();
                }

                else if (args.Key == Key.Left)
                {
                    ArrowLeft();
                }

                else if (args.Key == Key.Right)
                {
                    ArrowRight();
                }

                // Every key except Tab is marked handled, so typing never edits the text box,
                // while Tab can still move focus away.
                args.Handled = (args.Key != Key.Tab);
            }
        }

        /// <summary>
        /// Skips ahead the amount of seconds according to the current increment selected.
        /// </summary>
        public void ArrowUp()
        {
            //Don't try skipping ahead if we are already attempting to skip.
            if (_playTask == null || _playTask.IsCompleted)
            {
                // Only one skip runs at a time; a key press while a skip is pending is dropped,
                // but the arrows are still refreshed.
                _playTask = _playbackService.Skip(Playback.SkipDirection.Forward, CurrentIncrementSeconds);
            }
            NotifyArrows();
        }

        /// <summary>
        /// Skips backwards the amount of seconds according to the current increment selected.
        /// </summary>
        public void ArrowDown()
        {
            //Don't try rewinding if we are already attempting to skip.
            if (_playTask == null || _playTask.IsCompleted)
            {
                _playTask = _playbackService.Skip(Playback.SkipDirection.Backward, CurrentIncrementSeconds);
            }
            NotifyArrows();
        }

        /// <summary>
        /// Moves the current time increment selected one increment up in the text box.
        /// Wraps around when reached past the days field.
        /// </summary>
        public void ArrowLeft()
        {
            // Left moves to the next larger unit, from Days wrapping to Seconds; this depends on
            // the enum order in TimeIncrement.
            CurrentTimeIncrement = CurrentTimeIncrement == TimeIncrement.Days
                                 ? TimeIncrement.Seconds
                                 : CurrentTimeIncrement + 1;
            NotifyArrows();
        }

        /// <summary>
        /// Moves the current time increment selected one increment down in the text box.
        /// Wrap around when reached past the seconds field.
        /// </summary>
        public void ArrowRight()
        {
            // Right moves to the next smaller unit, from Seconds wrapping to Days.
            CurrentTimeIncrement = CurrentTimeIncrement == TimeIncrement.Seconds
                                 ? TimeIncrement.Days
                                 : CurrentTimeIncrement - 1;
            NotifyArrows();
        }

        /// <summary>
        /// Raises notification that the IsDownArrowEnabled and IsUpArrowEnabled properties have been changed.
        /// </summary>
        private void NotifyArrows()
        {
            NotifyOfPropertyChange(() => IsDownArrowEnabled);
            NotifyOfPropertyChange(() => IsUpArrowEnabled);
        }

        /// <summary>
        /// Saves the last point to the user config.
        /// </summary>
        public void Handle(CallingShutdown message)
        {
            // Settings are read fresh before saving so only LastPoint is changed.
            _userSettings = _configProvider.GetConfig();
            _userSettings.LastPoint = _playbackService.Marker;
            _configProvider.SaveConfig(_userSettings);
        }

        #endregion Methods
    }
}
