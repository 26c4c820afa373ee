using System;
using System.IO;
using System.Linq;

namespace EVTEVO.UniViewer.Core.Utilities
{
    /// <summary>
    /// Small formatting helpers the UI uses for times and file names.
    /// </summary>
    public static class FormattingExtensions
    {
        /// <summary>
        /// Writes a date or time part with two digits, "7" as "07".
        /// </summary>
        public static string AddZero(this int value)
        {
            return value.ToString("00");
        }

        /// <summary>
        /// Writes a duration as hh:mm:ss, with the whole hours past a day kept in the hours.
        /// </summary>
        public static string TimeSpanConverter(this TimeSpan value)
        {
            return $"{(int)value.TotalHours:00}:{value.Minutes:00}:{value.Seconds:00}";
        }

        /// <summary>
        /// Drops the characters a file name may not hold, so the text can name a file.
        /// </summary>
        public static string GetValidPath(this string value)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(value.Where(c => !invalid.Contains(c)).ToArray());
        }
    }
}
