/*
 * Binds an enum property to a checked state such as a radio button: the converter parameter names
 * one enum member, and Convert reports whether the bound value is that member.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EVTEVO.UniViewer.UI.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumString = parameter as string;

            if (enumString == null)
                return DependencyProperty.UnsetValue;

            // A bound value with no named member, such as a cast number, yields UnsetValue instead
            // of false.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // The parameter is parsed in the bound value's own enum type, so the two compare as
            // the same type; for parameter B and value B the result is true.
            var enumValue = Enum.Parse(value.GetType(), enumString);
            return enumValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumString = parameter as string;
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            // Back: the member named by the parameter when checked; an unchecked button leaves
            // the property alone.
            return true.Equals(value) ? Enum.Parse(targetType, enumString) : Binding.DoNothing;
        }
    }
}
