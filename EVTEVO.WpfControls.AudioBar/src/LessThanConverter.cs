/*
 * Returns a boxed bool that is true when the value is strictly below the threshold parsed from the
 * string ConverterParameter. It accepts the same value types as GreaterThanConverter and returns
 * UnsetValue in the same cases.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EVTEVO.WpfControls.AudioBar
{
    public class LessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!double.TryParse(parameter as string, out double threshold))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
            if (value is int)
            {
                int v = (int)value;
                // With threshold "10", the value 10 gives false and 9 gives true.
                return v < threshold;
            }
            else if (value is double)
            {
                double v = (double)value;
                return v < threshold;
            }
            else if (value is string strVal && double.TryParse(strVal, out double val))
            {
                return val < threshold;
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
