/*
 * Inverts a Visibility for bindings in both directions: a hidden or collapsed value becomes
 * Visible, and a visible one becomes Collapsed.
 */
using System;
using System.Windows.Data;

namespace PAD.ValueConverters
{

    class RevVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed Visibility, and any other type or null makes the cast
            // throw.
            System.Windows.Visibility visibility = (System.Windows.Visibility)value;
            if (visibility == System.Windows.Visibility.Collapsed || visibility == System.Windows.Visibility.Hidden)
            {
                visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                visibility = System.Windows.Visibility.Collapsed;
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Applies the same inversion as Convert, so Hidden converts to Visible and back to
            // Collapsed rather than Hidden.
            System.Windows.Visibility visibility = (System.Windows.Visibility)value;
            if (visibility == System.Windows.Visibility.Collapsed || visibility == System.Windows.Visibility.Hidden)
            {
                visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                visibility = System.Windows.Visibility.Collapsed;
            }
            return visibility;
        }
    }
}
