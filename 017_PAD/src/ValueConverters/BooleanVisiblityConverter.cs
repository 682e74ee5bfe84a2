using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PAD.ValueConverters
{
    /// <summary>
    /// Shows an element while the bound value is true and collapses it otherwise.
    /// </summary>
    public class BooleanVisiblityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToBoolean(value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }
    }
}
