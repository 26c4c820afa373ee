/*
 * Formats a DateTime as 12-hour clock time with an AM or PM suffix for display, and parses text
 * back into a DateTime.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EVTEVO.UniViewer.UI.Converters
{
    public class DateTimeToSessionNoteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var date = (DateTime)value;
                // The suffix is chosen from the 24-hour Hour, while hh prints the 12-hour hour and
                // the colons are escaped as literals, so 13:05:09 becomes 01:05:09 PM.
                var suffix = date.Hour >= 12 ? " PM" : " AM";
                return date.ToString("hh\\:mm\\:ss") + suffix;
            }
            return "Unable to convert DateTime to string";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string date && DateTime.TryParse(date, out DateTime dateTime))
            {
                return dateTime;
            }
            // A value that isn't a string, or text that doesn't parse, yields null.
            return null;
        }
    }
}
