/*
 * Reads a component's settings from a string dictionary and reports failures with the component
 * name. Required parameters throw when missing. Optional ones fall back to defaults. Numeric ones
 * go through ConstrainValue to get a default and a clamped range. Boolean flags count as true only
 * when the value equals "true", ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
    class ValidateParameters
    {
        string _name;
        Dictionary<string, string> _parameters;
        private Random _randomGenerator = new Random();

        public ValidateParameters(string name, Dictionary<string,string> parameters)
        {
            _name = name;
            // A null dictionary becomes an empty one, so every lookup works, and every required
            // parameter then throws.
            _parameters = parameters ?? new  Dictionary<string, string>();
        }

        /// <summary>
        /// Missing, empty or unparsable text returns the default without clamping it, and parsed
        /// values are clamped. With ChunkTime's limits, "90" gives 60, "0" gives 1 and "abc" gives
        /// 6.
        /// </summary>
        int ConstrainValue(string value, int min, int max, int defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            if (!int.TryParse(value, out int converted))
            {
                return defaultValue;
            }

            if (converted < min)
            {
                return min;
            }

            if (converted > max)
            {
                return max;
            }

            return converted;
        }

        public string RequiredParameter(string key)
        {
            if (_parameters.TryGetValue(key, out string value))
            {
                return value;
            }

            // The exception message starts with the component name so that it shows which
            // component's settings are incomplete.
            throw new KeyNotFoundException(_name + ": Missing required parameter: " + key);
        }

        public string OptionalParameter(string key, string defaultValue)
        {
            if (_parameters.TryGetValue(key, out string value))
            {
                return value;
            }

            return defaultValue;
        }



        public string WriterPrefix()
        {
            string prefix = RequiredParameter("Prefix");
            // An empty prefix is allowed. The length is counted in UTF-16 characters, and nine or
            // more throws.
            if (prefix.Length > 8)
            {
                throw new ArgumentException(_name + ": Prefix must be between 0 and 8 characters long");
            }
            return prefix;
        }

        public string WriterExtension()
        {
            return RequiredParameter("Extension");
        }

        public string WriterEncoding()
        {
            return RequiredParameter("Encoding");
        }

        public int ChunkTime()
        {
            // A missing key leaves value null, which ConstrainValue treats as absent and answers
            // with the default.
            _parameters.TryGetValue("ChunkTime", out string value);
            return ConstrainValue(value, 1, 60, 6); // in minutes
        }

        public int ChunkOverlap()
        {
            _parameters.TryGetValue("ChunkOverlap", out string value);
            return ConstrainValue(value, 0, 60, 5); // in seconds
        }

        public string SignalingServer()
        {
            // The default is a fixed server address, used only when the key is absent.
            return OptionalParameter("SignalingServer", "https://rtc.medialooks.com:8889");
        }

        public int RoomNumber()
        {
            _parameters.TryGetValue("RoomNumber", out string value);
            return ConstrainWebRtcNumber(value);
        }

        public int StreamerNumber()
        {
            _parameters.TryGetValue("StreamerNumber", out string value);
            return ConstrainWebRtcNumber(value);
        }

        int ConstrainWebRtcNumber(string value)
        {
            // Missing, unparsable, zero and negative values, which clamp to 0, all become a random
            // number from 1 to 9999, because Next excludes its upper bound. Each call draws again,
            // so an unset RoomNumber can differ between calls.
            int converted = ConstrainValue(value, 0, 9999, 0);
            if (converted == 0)
            {
                converted = _randomGenerator.Next(1, 10000);
            }
            return converted;
        }

        public string InputFilename(string path, string key)
        {
            string Fullname(string s1, string s2)
            {
                // With no directory, the file name is checked as given, relative to the current
                // directory.
                if (string.IsNullOrEmpty(s1)) return s2;
                return Path.Combine(s1, s2);
            }

            string filename = RequiredParameter(key);
            string value = Fullname(path, filename);
            // File.Exists returns false for a directory, so a folder name also throws
            // FileNotFoundException, with the combined path in the message.
            if (File.Exists(value))
            {
                return value;
            }

            throw new FileNotFoundException(_name + ": File not found: " + value);
        }

        public string InputUrl()
        {
            return RequiredParameter("Url");
        }

        public bool IsMaster(bool defaultValue = false)
        {
            // bool.ToString gives "True" or "False", which survives the lowercasing. Any other
            // text, including "1" or "yes", reads as false.
            string value = OptionalParameter("IsMaster", defaultValue.ToString());
            return value.ToLower().Equals("true");
        }

        public bool InsertDownmix(bool defaultValue = false)
        {
            string value = OptionalParameter("InsertDownmix", defaultValue.ToString());
            return value.ToLower().Equals("true");
        }

        public bool EnableAudio(bool defaultValue = false)
        {
            string value = OptionalParameter("EnableAudio", defaultValue.ToString());
            return value.ToLower().Equals("true");
        }

        public string VideoDevice()
        {
            return RequiredParameter("VideoDevice");
        }

        public string VideoFormat()
        {
            return RequiredParameter("VideoFormat");
        }

        public VideoResolution ScaledResolution()
        {
            var value = OptionalParameter("ScaledResolution", VideoResolution.Undefined.ToString());
            // The default is Undefined. Enum.Parse is case-sensitive and throws ArgumentException
            // for unknown names.
            return (VideoResolution)Enum.Parse(typeof(VideoResolution), value);
        }

        public string AudioDevice(string defaultName = "")
        {
            return OptionalParameter("AudioDevice", defaultName);
        }

        public string DeviceName()
        {
            return RequiredParameter("DeviceName");
        }

        public string Format()
        {
            return RequiredParameter("Format");
        }

        public int NumberActiveChannels(int defaultValue)
        {
            // The value is not clamped, and unparsable text returns the default.
            string value = OptionalParameter("ActiveChannels", defaultValue.ToString());
            bool success = int.TryParse(value, out int channels);
            if (!success)
            {
                return defaultValue;
            }

            return channels;
        }

        public bool UseLooopback(bool defaultValue)
        {
            string value = OptionalParameter("UseLoopback", "false");
            // bool.TryParse ignores case and surrounding whitespace, and a missing or unparsable
            // value gives false.
            bool success = bool.TryParse(value, out bool useLoopback);
            if (!success)
            {
                return false;
            }

            return useLoopback;
        }


        public int TimeWait()
        {
            // A missing key gives -1, but text that fails to parse gives 0, because TryParse
            // writes 0 on failure.
            string value = OptionalParameter("TimeWait", "-1");
            int.TryParse(value, out int result);
            return result;
        }

        public bool Playable(bool defaultValue = false)
        {
            string value = OptionalParameter("Playable", defaultValue.ToString());
            return value.ToLower().Equals("true");
        }

        public bool FastTranscode(bool defaultValue = false)
        {
            string value = OptionalParameter("FastTranscode", defaultValue.ToString());
            return value.ToLower().Equals("true");
        }

        public int DefaultSwitchIndex(int defaultValue = 0)
        {
            // The key read here is "DefaultIndex", and the value is clamped to 0 to 31. The
            // default passes through without clamping.
            _parameters.TryGetValue("DefaultIndex", out string value);
            return ConstrainValue(value, 0, 31, defaultValue);
        }
    }
}
