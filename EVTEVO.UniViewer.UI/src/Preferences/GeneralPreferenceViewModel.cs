using Caliburn.Micro;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.UniViewer.Core;

namespace EVTEVO.UniViewer.UI.Preferences
{
    public class GeneralPreferenceViewModel : Screen
	{
        private readonly PlaybackService _playbackService;

        private EvtevoAudioOutputChannels _speakerSetting;
        private Theme _selectedTheme;
        private double _selectedSkipRate;
        private bool _isAppOnTop;
        private bool _reopenLastFile;
        private bool _rememberLastPoint;
        private bool _showSystemEvents;
        private bool _showStandardEvents;
        private bool _showRecordingEvents;
        private bool _showCameralockEvents;
        private bool _showReviewEvents;
        private bool _showPublicPrivateModeEvents;
        private bool _showSystemModeEvents;
        private bool _isMaximizeOpenEnabled;
		public GeneralPreferenceViewModel(PlaybackService playbackService)
		{
            _playbackService = playbackService;
			// Skip choices in seconds-style steps; a saved rate not in this list leaves the combo
			// box with no visible selection.
			SkipRates = new List<double> { 1, 5, 10, 30, 60 };
		}

		public Theme SelectedTheme
		{
			get { return _selectedTheme; }
			// Setting the theme applies it to the whole app at once, and raises no change notice.
			set
			{
				_selectedTheme = value;
				var themeParsed = Theme.Sky;
				// The value is already a Theme, so the parse round trip only succeeds for named
				// members; a number with no name is not applied.
				if (Theme.TryParse(_selectedTheme.ToString(), out themeParsed))
				{
					App.ChangeTheme(themeParsed);
				}
			}
		}
		/// <summary>
		/// A new list is built on every read, listing every member of the enum in declared order.
		/// </summary>
		public List<Theme> Themes
		{
			get
			{
                return System.Enum.GetValues(typeof(Theme)).Cast<Theme>().ToList();
			}
		}

		public double SelectedSkipRate
		{
            get { return _selectedSkipRate; }
			set
			{
				_selectedSkipRate = value;
				NotifyOfPropertyChange(nameof(SelectedSkipRate));
			}
		}

		/// <summary>
		/// Gets a list of speaker selector options.
		/// </summary>
		public List<EvtevoAudioOutputChannels> Speakers
		{
			get
			{
				return System.Enum.GetValues(typeof(EvtevoAudioOutputChannels)).Cast<EvtevoAudioOutputChannels>().ToList();
			}
		}

		/// <summary>
		/// Gets or sets the speaker setting to use for playback.
		/// </summary>
		public EvtevoAudioOutputChannels SelectedSpeaker
		{
			get { return _speakerSetting; }
			// The speaker change is sent to playback at once, not on save.
			set
			{
				_speakerSetting = value;
				var audiosettingParsed = EvtevoAudioOutputChannels.Stereo;
				if (System.Enum.TryParse(_speakerSetting.ToString(), out audiosettingParsed))
				{
					_playbackService.SetSpeaker(audiosettingParsed);
				}

                // This call runs whether or not parsing succeeded, so a failed parse still sends
                // the speaker value the parse left behind.
                _playbackService.SetSpeaker(audiosettingParsed);
                NotifyOfPropertyChange(nameof(SelectedSpeaker));
			}
		}

		/// <summary>
		/// Gets or sets a boolean to determine if app is always on top
		/// </summary>
		public bool IsAppOnTop
		{
            get { return _isAppOnTop; }
			set
			{
				_isAppOnTop = value;
				NotifyOfPropertyChange(nameof(IsAppOnTop));
			}
		}

        // Gets or sets a boolean to determine if maximize on open is enabled.
        public bool IsMaximizeOpenEnabled
        {
            get { return _isMaximizeOpenEnabled; }
            set
            {
                _isMaximizeOpenEnabled = value;
                NotifyOfPropertyChange(nameof(IsMaximizeOpenEnabled));
            }
        }

        /// <summary>
        /// Gets or sets a boolean to determine if the application reopens the last file used on startup.
        /// </summary>
        public bool ReopenLastFile
        {
            get { return _reopenLastFile; }
            // Turning reopen off also turns remember-last-point off, since the view disables that
            // box while reopen is off.
            set
            {
                _reopenLastFile = value;
                if (!value)
                {
                    // This goes through the property so its change notice is raised too.
                    RememberLastPoint = value;
                }
                NotifyOfPropertyChange(nameof(ReopenLastFile));
            }
        }

        /// <summary>
        /// Gets or sets a boolean to determine if the application reopens the last point used on startup.
        /// </summary>
        public bool RememberLastPoint
        {
            get { return _rememberLastPoint; }
            set
            {
                _rememberLastPoint = value;
                NotifyOfPropertyChange(nameof(RememberLastPoint));
            }
        }

        /// <summary>
        /// Gets a list of skip rate options.
        /// </summary>
        public List<double> SkipRates { get; set; }

        ///<summary>
        /// BOOKMARKS
        /// ---------------------------------------------------------------
        /// See if the user wants to see different types
        /// of events in the Event Log
        /// </summary>////
        public bool ShowSystemEvents
        {
            get { return _showSystemEvents; }
            set
            {
                _showSystemEvents = value;
                NotifyOfPropertyChange(nameof(ShowSystemEvents));
            }

        }

        ///<summary>
        /// BOOKMARKS
        /// ---------------------------------------------------------------
        /// See if the user wants to see different types
        /// of events in the Event Log
        /// </summary>
        public bool ShowStandardEvents
        {
            get { return _showStandardEvents; }
            set
            {
                _showStandardEvents = value;
                NotifyOfPropertyChange(nameof(ShowStandardEvents));
            }

        }

        ///<summary>
        /// BOOKMARKS
        /// ---------------------------------------------------------------
        /// See if the user wants to see different types
        /// of events in the Event Log
        /// </summary>
        public bool ShowRecordingEvents
        {
            get { return _showRecordingEvents; }
            set
            {
                _showRecordingEvents = value;
                NotifyOfPropertyChange(nameof(ShowRecordingEvents));
            }

        }
		///<summary>
		/// BOOKMARKS
		/// ---------------------------------------------------------------
		/// See if the user wants to see different types
		/// of events in the Event Log
		/// </summary>
		public bool ShowSystemModeEvents
		{
			get { return _showSystemModeEvents; }
			set
			{
				_showSystemModeEvents = value;
				NotifyOfPropertyChange(nameof(ShowSystemModeEvents));
			}

		}

		///<summary>
		/// BOOKMARKS
		/// ---------------------------------------------------------------
		/// See if the user wants to see different types
		/// of events in the Event Log
		/// </summary>
		public bool ShowPublicPrivateModeEvents
		{
			get { return _showPublicPrivateModeEvents; }
			set
			{
				_showPublicPrivateModeEvents = value;
				NotifyOfPropertyChange(nameof(ShowPublicPrivateModeEvents));
			}

		}

		///<summary>
		/// BOOKMARKS
		/// ---------------------------------------------------------------
		/// See if the user wants to see different types
		/// of events in the Event Log
		/// </summary>
		public bool ShowReviewEvents
        {
            get { return _showReviewEvents; }
            set
            {
                _showReviewEvents = value;
                NotifyOfPropertyChange(nameof(ShowReviewEvents));

            }

        }

        ///<summary>
        /// BOOKMARKS
        /// ---------------------------------------------------------------
        /// See if the user wants to see different types
        /// of events in the Event Log
        /// </summary>
        public bool ShowCameraLockEvents
        {
            get { return _showCameralockEvents; }
            set
            {
                _showCameralockEvents = value;
                NotifyOfPropertyChange(nameof(ShowCameraLockEvents));
            }
        }
    }
}
