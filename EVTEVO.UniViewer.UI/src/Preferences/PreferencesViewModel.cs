/*
 * Preferences dialog that copies the stored user settings into three child page view models on
 * creation, then copies the edited values back and persists them on Save. The settings object is
 * loaded once in the constructor and kept for the dialog's lifetime, so Save writes into that same
 * instance. Save also rewrites each hotkey string to carry its action ID, saves the configuration,
 * and publishes update messages. It then closes through CloseDialog, which reapplies the stored
 * theme.
 */
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.UI.Core;
using System.Linq;
using System.Windows;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.UI.Core.HotKeys;

namespace EVTEVO.UniViewer.UI.Preferences
{
    public class PreferencesViewModel : Screen
    {
        /// <summary>
        /// Loads the settings once and pushes them into the child pages. Speaker and theme are
        /// stored as text and are applied only when they parse as enum values, so an unrecognized
        /// or missing value leaves the page's own default in place.
        /// </summary>
        public PreferencesViewModel(
            GeneralPreferenceViewModel generalPreferenceVM,
            FootPedalPreferenceViewModel footPedalPreferenceVM,
            HotkeyPreferenceViewModel hotkeyPreferenceVM,
            IConfigProvider<UserSettings> configProvider,
            IEventAggregator eventAggregator)
        {
            GeneralPreferenceVM = generalPreferenceVM;
            FootPedalPreferenceVM = footPedalPreferenceVM;
            HotkeyPreferenceVM = hotkeyPreferenceVM;
            _configProvider = configProvider;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _userSettings = _configProvider.GetConfig();

            // Foot-pedal button actions and step and skip rates are copied one to one; Save writes
            // the same six fields back.
            FootPedalPreferenceVM.LeftPedalActionSelected = _userSettings.FootPedalConfiguration.LeftButtonAction;
            FootPedalPreferenceVM.RightPedalActionSelected = _userSettings.FootPedalConfiguration.RightButtonAction;
            FootPedalPreferenceVM.MiddlePedalActionSelected = _userSettings.FootPedalConfiguration.MiddleButtonAction;
            FootPedalPreferenceVM.StepBackRateSelected = _userSettings.FootPedalConfiguration.FootpedalStepBackRate;
            FootPedalPreferenceVM.SkipBackwardRateSelected = _userSettings.FootPedalConfiguration.FootpedalSkipBackwardRate;
            FootPedalPreferenceVM.SkipForwardRateSelected = _userSettings.FootPedalConfiguration.FootpedalSkipForwardRate;

            if (System.Enum.TryParse(_userSettings.SelectedSpeaker, out EvtevoAudioOutputChannels outputChannel))
            {
                GeneralPreferenceVM.SelectedSpeaker = outputChannel;
            }

            if (System.Enum.TryParse(_userSettings.Theme, out Theme theme))
            {
                GeneralPreferenceVM.SelectedTheme = theme;
            }
            // Uses the constructor parameter, which at this point is the same instance as
            // GeneralPreferenceVM.
            generalPreferenceVM.SelectedSkipRate = _userSettings.SelectedSkipRate;
            GeneralPreferenceVM.IsAppOnTop = _userSettings.IsAppOnTop;
            // Maximize-on-open is read here through GetMaximizeOnOpen(), but Save writes the
            // IsMaximizeOpenEnabled property directly.
            GeneralPreferenceVM.IsMaximizeOpenEnabled = _userSettings.GetMaximizeOnOpen();
            // The remaining general options are flags copied as they are; Save writes each one
            // back.
            GeneralPreferenceVM.ReopenLastFile = _userSettings.ReopenLastFile;
            GeneralPreferenceVM.RememberLastPoint = _userSettings.RememberLastPoint;
            GeneralPreferenceVM.ShowSystemEvents = _userSettings.ShowSystemEvents;
            GeneralPreferenceVM.ShowRecordingEvents = _userSettings.ShowRecordingEvents;
            GeneralPreferenceVM.ShowSystemModeEvents = _userSettings.ShowSystemModeEvents;
            GeneralPreferenceVM.ShowPublicPrivateModeEvents = _userSettings.ShowPublicPrivateModeEvents;
            GeneralPreferenceVM.ShowReviewEvents = _userSettings.ShowReviewEvents;
            GeneralPreferenceVM.ShowCameraLockEvents = _userSettings.ShowCameraLockEvents;
            GeneralPreferenceVM.ShowStandardEvents = _userSettings.ShowStandardEvents;
        }

        public GeneralPreferenceViewModel GeneralPreferenceVM { get; set; }
        public FootPedalPreferenceViewModel FootPedalPreferenceVM { get; set; }
        public HotkeyPreferenceViewModel HotkeyPreferenceVM { get; set; }

        #region Private Members
        /// <summary>
        /// The single settings instance loaded at construction. Save changes it in place and hands
        /// it back to the provider.
        /// </summary>
        private readonly UserSettings _userSettings;
        private readonly IConfigProvider<UserSettings> _configProvider;
        private readonly IEventAggregator _eventAggregator;
        #endregion Private Members

        #region Public Methods
        /// <summary>
        /// Publishes ClosePreferences, then reapplies the theme held in the settings object. After
        /// closing without saving, that is still the theme loaded at construction; after Save it is
        /// the newly chosen one. Finally closes the screen.
        /// </summary>
        public void CloseDialog()
        {
            _eventAggregator.PublishOnUIThread(new ClosePreferences());
            if (System.Enum.TryParse(_userSettings.Theme, out Theme theme))
            {
                App.ChangeTheme(theme);
            }
            TryClose();
        }

        public void DragWindow()
        {
            // Window.DragMove only works while the left mouse button is pressed, so this has to be
            // triggered from a mouse-down action on the preferences window.
            Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.Name == "PreferencesWindow").DragMove();
        }

        /// <summary>
        /// Copies page values into the settings and applies the theme at once. It then rewrites and
        /// stores hotkeys and saves the configuration. Listeners are notified with
        /// UpdateFileMenuHotkeys first, then PreferencesSaved, which carries the on-top flag and
        /// the maximize setting read back through GetMaximizeOnOpen. The configuration is saved
        /// again after publishing, then the dialog closes.
        /// </summary>
        public void Save()
        {
            _userSettings.FootPedalConfiguration.FootpedalStepBackRate = FootPedalPreferenceVM.StepBackRateSelected;
            _userSettings.FootPedalConfiguration.FootpedalSkipBackwardRate = FootPedalPreferenceVM.SkipBackwardRateSelected;
            _userSettings.FootPedalConfiguration.FootpedalSkipForwardRate = FootPedalPreferenceVM.SkipForwardRateSelected;
            _userSettings.FootPedalConfiguration.LeftButtonAction = FootPedalPreferenceVM.LeftPedalActionSelected;
            _userSettings.FootPedalConfiguration.RightButtonAction = FootPedalPreferenceVM.RightPedalActionSelected;
            _userSettings.FootPedalConfiguration.MiddleButtonAction = FootPedalPreferenceVM.MiddlePedalActionSelected;
            // Enum choices are stored by name, the form the constructor parses back with TryParse.
            _userSettings.Theme = GeneralPreferenceVM.SelectedTheme.ToString();
            _userSettings.SelectedSpeaker = GeneralPreferenceVM.SelectedSpeaker.ToString();
            // Parses the name just written and applies the chosen theme immediately, before the
            // remaining fields are copied.
            if (System.Enum.TryParse(_userSettings.Theme, out Theme theme))
            {
                App.ChangeTheme(theme);
            }
            _userSettings.SelectedSkipRate = GeneralPreferenceVM.SelectedSkipRate;
            _userSettings.IsAppOnTop = GeneralPreferenceVM.IsAppOnTop;
            _userSettings.IsMaximizeOpenEnabled = GeneralPreferenceVM.IsMaximizeOpenEnabled;
            _userSettings.ReopenLastFile = GeneralPreferenceVM.ReopenLastFile;
            _userSettings.RememberLastPoint = GeneralPreferenceVM.RememberLastPoint;
            _userSettings.ShowSystemEvents = GeneralPreferenceVM.ShowSystemEvents;
            _userSettings.ShowRecordingEvents = GeneralPreferenceVM.ShowRecordingEvents;
            _userSettings.ShowSystemModeEvents = GeneralPreferenceVM.ShowSystemModeEvents;
            _userSettings.ShowPublicPrivateModeEvents = GeneralPreferenceVM.ShowPublicPrivateModeEvents;
            _userSettings.ShowReviewEvents = GeneralPreferenceVM.ShowReviewEvents;
            _userSettings.ShowCameraLockEvents = GeneralPreferenceVM.ShowCameraLockEvents;
            _userSettings.ShowStandardEvents = GeneralPreferenceVM.ShowStandardEvents;

            // The hotkey strings are rewritten and copied into the settings before SaveConfig, so
            // the saved file carries the ID-suffixed strings.
            SaveChannelHotKeys();
            SavePlaybackHotKeys();
            _configProvider.SaveConfig(_userSettings);

            _eventAggregator.PublishOnUIThread(new UpdateFileMenuHotkeys());
            _eventAggregator.PublishOnUIThread(new PreferencesSaved
            {
                IsOnTop = GeneralPreferenceVM.IsAppOnTop,
                IsMaximizeOpenEnabled = _userSettings.GetMaximizeOnOpen()
            });
            _configProvider.SaveConfig(_userSettings);
            CloseDialog();
        }
        /// <summary>
        /// Rewrites every channel hotkey string in place on the page's own items, then copies each
        /// named action's string into the settings. Each stored string ends with "+ID", or is just
        /// the ID when no key is bound.
        /// </summary>
        private void SaveChannelHotKeys()
        {
            foreach (var hotkey in HotkeyPreferenceVM.ChannelHotKeyActions)
            {
                string[] keySplit = hotkey.HotKeyString?.Split('+');
                if (keySplit != null)
                {
                    // In a "Modifier+Key" form a digit key gets a "D" prefix, so "Ctrl+1" with
                    // ID 5 becomes "Ctrl+D1+5"; a single key only has the ID appended.
                    if (keySplit.Length > 1 && char.IsDigit(keySplit[1].First()))
                        hotkey.HotKeyString = keySplit[0] + "+D" + keySplit[1] + "+" + hotkey.HotKeyID;
                    else
                        hotkey.HotKeyString = hotkey.HotKeyString + "+" + hotkey.HotKeyID;
                }
                else
                {
                    // No key bound: the stored string is only the ID, for example "5".
                    hotkey.HotKeyString = hotkey.HotKeyID.ToString();
                }
            }

            string GetHotKey(string name)
            {
                // First throws InvalidOperationException when no action has that name, so each
                // name below must exist in the page's list. If names repeat, the first match wins.
                return HotkeyPreferenceVM.ChannelHotKeyActions.First(hk => hk.Name == name).HotKeyString;
            }

            // Each of the nineteen channel actions is looked up by its fixed name and stored in
            // the matching settings field.
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MasterVolumeUp = GetHotKey("MasterVolumeUp");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MasterVolumeDown = GetHotKey("MasterVolumeDown");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteAllChannels = GetHotKey("MuteAllChannels");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelOne = GetHotKey("MuteChannelOne");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelTwo = GetHotKey("MuteChannelTwo");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelThree = GetHotKey("MuteChannelThree");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelFour = GetHotKey("MuteChannelFour");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelFive = GetHotKey("MuteChannelFive");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelSix = GetHotKey("MuteChannelSix");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelSeven = GetHotKey("MuteChannelSeven");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.MuteChannelEight = GetHotKey("MuteChannelEight");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelOne = GetHotKey("IsolateChannelOne");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelTwo = GetHotKey("IsolateChannelTwo");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelThree = GetHotKey("IsolateChannelThree");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelFour = GetHotKey("IsolateChannelFour");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelFive = GetHotKey("IsolateChannelFive");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelSix = GetHotKey("IsolateChannelSix");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelSeven = GetHotKey("IsolateChannelSeven");
            _userSettings.HotKeyConfiguration.ChannelHotKeys.IsolateChannelEight = GetHotKey("IsolateChannelEight");
        }
        /// <summary>
        /// Same rewrite-then-copy steps as for the channel keys, applied to the six playback
        /// actions.
        /// </summary>
        private void SavePlaybackHotKeys()
        {
            foreach (var hotkey in HotkeyPreferenceVM.PlaybackHotKeyActions)
            {
                // As with the channel keys, a null string means no key is bound; it is stored as
                // just the ID.
                string[] keySplit = hotkey.HotKeyString?.Split('+');
                // Example: "Ctrl+5" with ID 3 becomes "Ctrl+D5+3", and "Ctrl+Space" with ID 3
                // becomes "Ctrl+Space+3".
                if (keySplit == null)
                    hotkey.HotKeyString = hotkey.HotKeyID.ToString();
                else if(char.IsDigit(keySplit[1].First()))
                    hotkey.HotKeyString = keySplit[0] + "+D" + keySplit[1] + "+" + hotkey.HotKeyID;
                else
                    hotkey.HotKeyString = hotkey.HotKeyString + "+" + hotkey.HotKeyID;
            }

            string GetHotKey(string name)
            {
                // Same lookup as for the channel keys: a name missing from the list throws, and
                // the first match wins.
                return HotkeyPreferenceVM.PlaybackHotKeyActions.First(hk => hk.Name == name).HotKeyString;
            }

            _userSettings.HotKeyConfiguration.PlaybackHotKeys.PlayPause = GetHotKey("PlayPause");
            _userSettings.HotKeyConfiguration.PlaybackHotKeys.SkipForward = GetHotKey("SkipForward");
            _userSettings.HotKeyConfiguration.PlaybackHotKeys.SkipBackward = GetHotKey("SkipBackward");
            _userSettings.HotKeyConfiguration.PlaybackHotKeys.PlaybackSpeedUp = GetHotKey("PlaybackSpeedUp");
            _userSettings.HotKeyConfiguration.PlaybackHotKeys.PlaybackSpeedDown = GetHotKey("PlaybackSpeedDown");
            _userSettings.HotKeyConfiguration.PlaybackHotKeys.PlaybackSpeedNormal = GetHotKey("PlaybackSpeedNormal");
        }
        #endregion Public Methods
    }
}
