/*
 * Reads typed settings out of a string dictionary that may be null. Each getter returns the
 * caller's default when the dictionary is null or the key is absent. Otherwise it converts the
 * stored text to the requested type.
 */
using System.Collections.Generic;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
    class DictionaryHelper
    {
        readonly Dictionary<string, string> _dict;
        /// <summary>
        /// The dictionary reference is stored as given, with no copy, so later changes to it show
        /// up in reads, and null is allowed.
        /// </summary>
        public DictionaryHelper(Dictionary<string, string> dict)
        {
            _dict = dict;
        }

        public string GetString(string key, string defaultValue)
        {
            if (_dict == null)
            {
                return defaultValue;
            }

            // A null key reaches Dictionary.TryGetValue only when the dictionary exists, and then
            // it throws ArgumentNullException.
            if (_dict.TryGetValue(key, out string value))
            {
                return value;
            }

            return defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            if (_dict == null)
            {
                return defaultValue;
            }

            var result = defaultValue;
            if (_dict.TryGetValue(key, out string value))
            {
                // bool.TryParse writes false on failure and overrides the default, so with default
                // true a stored "yes" yields false.
                bool.TryParse(value, out result);
            }

            return result;
        }

        public int GetInt(string key, int defaultValue)
        {
            if (_dict == null)
            {
                return defaultValue;
            }

            int result = defaultValue;
            if (_dict.TryGetValue(key, out string value))
            {
                // On a parse failure int.TryParse writes 0 over the default, so "abc" yields 0
                // whatever default was passed.
                int.TryParse(value, out result);
            }

            return result;
        }

        public AudioChannelsMix GetMix(string key, AudioChannelsMix defaultValue)
        {
            if (_dict == null)
            {
                return defaultValue;
            }

            if (_dict.TryGetValue(key, out string value))
            {
                // Names must match exactly, case included, so "stereoonly" or any unknown text
                // falls through to the default.
                switch (value)
                {
                    case "MonoOnly": return AudioChannelsMix.MonoOnly;
                    case "StereoOnly": return AudioChannelsMix.StereoOnly;
                    case "DiscreteOnly": return AudioChannelsMix.DiscreteOnly;
                    case "StereoPlusDiscrete": return AudioChannelsMix.StereoPlusDiscrete;
                }
            }

            return defaultValue;
        }

    }
}
