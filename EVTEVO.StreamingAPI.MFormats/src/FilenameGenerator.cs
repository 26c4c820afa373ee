/*
 * Builds output file paths from a directory, an optional prefix, a time stamp and an extension.
 * The time stamp comes from an injected function, such as TimeStampGenerator.GetTimeStamp, which
 * formats the local clock.
 */
using System;
using System.IO;

namespace EVTEVO.StreamingAPI.MFormats
{
    class TimeStampGenerator
    {
        string _timeStamp;
        public TimeStampGenerator()
        {
            SetTimeStamp();
        }

        public void SetTimeStamp()
        {
            _timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.fff");
        }

        /// <summary>
        /// The stamp is refreshed on every call, so the value set by the constructor is never
        /// returned.
        /// </summary>
        public string GetTimeStamp()
        {
            SetTimeStamp();
            return _timeStamp;
        }
    }

    class FilenameGenerator
    {
        readonly string _path;
        readonly string _prefix;
        readonly string _extension;
        readonly Func<string> _fnTimeStamp;

        int _index;

        public FilenameGenerator(string path, string prefix, string extension, Func<string> fnTimeStamp)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("path may not be null or empty");
            }

            if (string.IsNullOrEmpty(extension))
            {
                throw new ArgumentException("extension may not be null or empty");
            }

            _path = path;
            _prefix = prefix;
            _extension = extension;
            // Path and extension must be non-empty. The prefix may be null or empty, and then the
            // path gets no prefix segment.
            _fnTimeStamp = fnTimeStamp ?? throw new ArgumentNullException("fnTimeStamp");
        }

        public string GenerateFilename()
        {
            string timeStamp = _fnTimeStamp();
            // For example, the prefix "cam" becomes "cam_".
            string prefix = string.IsNullOrEmpty(_prefix) ? "" : _prefix + "_";
            return Path.Combine(_path, prefix + timeStamp + "." + _extension);
        }

        public string GenerateIndexedFilename()
        {
            string timeStamp = _fnTimeStamp();
            string prefix = string.IsNullOrEmpty(_prefix) ? "" : _prefix + "_";
            // _index starts at 0 and increases with each call, padded by D3, so a stamp T with
            // prefix "cam" and extension "mp4" gives cam_T.000.mp4, then cam_T.001.mp4. Index 1000
            // prints as four digits.
            return Path.Combine(_path, $"{prefix}{timeStamp}.{_index++:D3}.{_extension}");
        }

    }
}
