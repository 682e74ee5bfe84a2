/*
 * Maps a Visibility to a bool for bindings, treating only Visible as true, and maps the bool back
 * to Visible or Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PAD.ValueConverters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;
            if (visibility == Visibility.Collapsed || visibility == Visibility.Hidden)
                return false;
            else
                return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Never yields Hidden, so a Hidden source round-trips as Collapsed.
            Boolean visible = (Boolean)value;
            if (visible)
                return System.Windows.Visibility.Visible;
            else
                return Visibility.Collapsed;
        }
    }
}
