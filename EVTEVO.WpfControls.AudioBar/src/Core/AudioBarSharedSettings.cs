/*
 * Builds the audio bar's shared timing settings. LoadFromConfig starts from fixed defaults and
 * then overrides only MinimumBlockDuration, MinimumTimeBetweenBlocks and SkipBackTime from
 * application settings. A key that is missing or does not parse as an int keeps its default. Being
 * a struct, each returned value is an independent copy.
 */
using System.Configuration;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    public struct AudioBarSharedSettings
    {
        public int FramesPerSecond { get; set; }

        public int MinimumBlockDuration { get; set; }

        public int MinimumTimeBetweenBlocks { get; set; }

        public int MinimumTimeBetweenMomentaryBlocks { get; set; }

        public int SecondsToDisplaySettings { get; set; }

        public int TickMarkInterval { get; set; }

        public int SkipBackTime { get; set; }

        /// <summary>
        /// The other four properties always keep their defaults, because no config key is read for
        /// them.
        /// </summary>
        public static AudioBarSharedSettings LoadFromConfig()
        {
            var settings = GetDefault();
            if (TryGetSetting("MinimumBlockDuration", out int val))
            {
                settings.MinimumBlockDuration = val;
            }
            if (TryGetSetting("MinimumTimeBetweenBlocks", out int mval))
            {
                settings.MinimumTimeBetweenBlocks = mval;
            }
            if (TryGetSetting("SkipBackTime", out int sval))
            {
                settings.SkipBackTime = sval;
            }
            return settings;
        }

        private static AudioBarSharedSettings GetDefault()
        {
            return new AudioBarSharedSettings
            {
                FramesPerSecond = 30,
                MinimumBlockDuration = 100,
                MinimumTimeBetweenBlocks = 2_000,
                MinimumTimeBetweenMomentaryBlocks = 2_000,
                SecondsToDisplaySettings = 60,
                TickMarkInterval = 15,
                SkipBackTime = 5_000
            };
        }

        /// <summary>
        /// A missing key gives null, which int.TryParse rejects, setting result to 0 and returning
        /// false. Parsing uses the current culture.
        /// </summary>
        private static bool TryGetSetting(string name, out int result)
        {
            return int.TryParse(ConfigurationManager.AppSettings[name], out result);
        }
    }
}
