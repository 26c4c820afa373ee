/*
 * A resource dictionary whose Source follows the application's current theme. The map holds one
 * URI slot per Theme value. Setting any of the five non-dark source properties stores that URI and
 * then reloads Source for App.Theme. The dark-variant properties are plain stored values that do
 * not touch the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EVTEVO.UniViewer.UI.Core
{
    public class ThemeResourceDictionary : ResourceDictionary
    {
        private readonly Dictionary<Theme, Uri> _sources = new Dictionary<Theme, Uri>();

        public ThemeResourceDictionary()
        {
            // Filling every Theme member with null up front means the getters and UpdateSource
            // never hit a missing key.
            foreach (Theme point in Enum.GetValues(typeof(Theme)).Cast<Theme>())
            {
                _sources.Add(point, null);
            }
        }

        public Uri CyanSource { get => _sources[Theme.Cyan]; set => SetSource(value, Theme.Cyan); }

        public Uri LilacSource { get => _sources[Theme.Lilac]; set => SetSource(value, Theme.Lilac); }

        public Uri RoseSource { get => _sources[Theme.Rose]; set => SetSource(value, Theme.Rose); }

        public Uri SkySource { get => _sources[Theme.Sky]; set => SetSource(value, Theme.Sky); }

        public Uri SmokeSource { get => _sources[Theme.Smoke]; set => SetSource(value, Theme.Smoke); }

        public Uri CyanDarkSource { get; set; }

        public Uri LilacDarkSource { get; set; }

        public Uri RoseDarkSource { get; set; }

        public Uri SkyDarkSource { get; set; }

        public Uri SmokeDarkSource { get; set; }

        private void SetSource(Uri value, Theme theme)
        {
            _sources[theme] = value;
            UpdateSource();
        }

        public void UpdateSource()
        {
            // Source only changes when the current theme has a non-null Uri, so a theme with no
            // source keeps whatever was loaded before. Until a theme is chosen the first one is used.
            var source = _sources[App.Theme ?? default(Theme)];
            // Comparing against the current Source skips reloading when the same URI is assigned
            // again.
            if (source != null && Source != source)
            {
                Source = source;
            }
        }
    }
}
