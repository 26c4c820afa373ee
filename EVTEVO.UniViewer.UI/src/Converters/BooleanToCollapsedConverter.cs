/*
 * Converts a bool binding to Visibility, collapsing the element only for false; null and true both
 * show it, and only Visible converts back to true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EVTEVO.UniViewer.UI.Converters
{
    public class BooleanToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && !(bool) value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && (Visibility) value == Visibility.Visible;
        }
    }
}
