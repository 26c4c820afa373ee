/*
 * Turns a numeric binding value into a Visibility. The value is Visible when it is strictly
 * greater than the threshold given as the string ConverterParameter, and Hidden otherwise, so the
 * element keeps its layout space. An unparsable parameter, or a value that is not an int, a double
 * or a numeric string, yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EVTEVO.WpfControls.AudioBar
{
    public class GreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string. Any other type becomes null through the "as" cast,
            // and TryParse rejects it.
            if (!double.TryParse(parameter as string, out double threshold))
            {
                return DependencyProperty.UnsetValue;
            }
            if (value is int)
            {
                int v = (int)value;
                // With threshold "0", the value 0 gives Hidden and 1 gives Visible.
                if (v > threshold)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
            else if (value is double)
            {
                double v = (double)value;
                if (v > threshold)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
            else if (value is string strVal && double.TryParse(strVal, out double val))
            {
                if (val > threshold)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// The converter supports one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
