/*
 * Maps a boolean to a red brush for true and a white brush for false, and a brush back to a
 * boolean.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PAD.ValueConverters
{
    public class ColorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unconvertible value throws from here, outside the try, back to the binding.
            var booleanValue = System.Convert.ToBoolean(value);
            try
            {
                return booleanValue
                    ? new SolidColorBrush(System.Windows.Media.Colors.Red)
                    : new SolidColorBrush(System.Windows.Media.Colors.White);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new SolidColorBrush(System.Windows.Media.Colors.White);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var colorValue = value as SolidColorBrush;
            // Any brush color other than pure white reads back as true, not only red.
            return colorValue.Color != System.Windows.Media.Colors.White;
        }
    }
}
