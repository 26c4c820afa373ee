/*
 * Turns a number, or a string holding one, into Visible when it is greater than the threshold
 * given as ConverterParameter, and into Hidden otherwise; for example, 5 with parameter "3" gives
 * Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EVTEVO.UniViewer.UI.Converters
{
    public class GreaterThanConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter and any string value are parsed with the current culture; an
            // unparsable parameter or an unsupported value type yields UnsetValue.
            if (!double.TryParse(parameter as String, out var compare))
            {
                return DependencyProperty.UnsetValue;
            }
            if (value is int i)
            {
                return i > compare ? Visibility.Visible : Visibility.Hidden;
            }
            if (value is double d)
            {
                return d > compare ? Visibility.Visible : Visibility.Hidden;
            }
            if (value is string s && double.TryParse(s, out var parsed))
            {
                return parsed > compare ? Visibility.Visible : Visibility.Hidden;
            }
            return DependencyProperty.UnsetValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
