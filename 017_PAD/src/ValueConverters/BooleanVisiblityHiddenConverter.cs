/*
 * Turns a boolean into Visible or Hidden for WPF bindings, with the converter parameter deciding
 * whether the mapping is inverted. A missing parameter means no inversion, and a parameter that
 * cannot be read as a boolean inverts. ConvertBack reverses the same mapping, counting Collapsed
 * as not visible too.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PAD.ValueConverters
{
    public class BooleanVisiblityHiddenConverter :IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool parameterValue = GetConverterParameter(parameter);

            bool isVisible = System.Convert.ToBoolean(value);
            // reverse value if parameter is False
            if (!parameterValue) isVisible = !isVisible;

            // Hidden keeps the element's layout space; for example, value true with parameter
            // "False" gives Hidden.
            return isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = (Visibility)value;
            bool isVisible = !(visibility == Visibility.Collapsed || visibility == Visibility.Hidden);
            return GetConverterParameter(parameter) ? isVisible : !isVisible;
        }

        private bool GetConverterParameter(object parameter)
        {
            try
            {
                bool result = true;
                // A string such as "abc" throws FormatException and ends in the catch, so the
                // result is false.
                if (parameter != null) result = System.Convert.ToBoolean(parameter);
                return result;
            }
            catch
            {
                return false;
            }
        }
    }
}
