/*
 * Gathers a user's viewer preferences: hotkey and pedal configuration, theme, skip rate, speaker,
 * recent files, window options, which event categories are visible, last-file resume data and two
 * selected-property lists.
 */
using System.Collections.Generic;
using System.Configuration;

namespace EVTEVO.UniViewer.Core.Configuration
{
    public class UserSettings
    {
        public HotKeyConfiguration HotKeyConfiguration { get; set; }

        public FootPedalConfiguration FootPedalConfiguration { get; set; }

        public string Theme { get; set; }

        public double SelectedSkipRate { get; set; }

        public string SelectedSpeaker { get; set; }

        /// <summary>
        /// Starts as an empty list, so a fresh object never has a null recent-files collection.
        /// </summary>
        public IEnumerable<string> RecentFiles { get; set; } = new List<string>();
        public bool IsAppOnTop { get; set; }
        /// <summary>
        /// Every event category starts visible, so a new settings object shows all events until a
        /// flag is cleared.
        /// </summary>
        public bool ShowSystemEvents { get; set; } = true;
        public bool ShowStandardEvents { get; set; } = true;
        public bool ShowRecordingEvents { get; set; } = true;
        public bool ShowSystemModeEvents { get; set; } = true;
        public bool ShowPublicPrivateModeEvents { get; set; } = true;
        public bool ShowReviewEvents { get; set; } = true;
        public bool ShowCameraLockEvents { get; set; } = true;
        /// <summary>
        /// Nullable, unlike the plain flags around it, so this choice can also be left unset.
        /// </summary>
        public bool? IsMaximizeOpenEnabled { get; set; }
        public  bool ReopenLastFile { get; set; }
        public bool RememberLastPoint { get; set; }
        public  string LastFilePath { get; set; }
        public  double LastPoint { get; set; }

        public bool VersionUpdated { get; set; }
        public List<string> NWSelectedProperties { get; set; } = new List<string>();
        public List<string> S7SelectedProperties { get; set; } = new List<string>();
        public string LastSavedSegmentDirectory { get; set; }
    }
}
