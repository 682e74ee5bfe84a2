/*
 * Formats a string for display by prefixing the converter parameter or by wrapping the value in
 * parentheses. Null, empty, non-string and "N/A" values display as empty text. The conversion is
 * one way, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PAD.ValueConverters
{
    [ValueConversion(typeof(object), typeof(string))]
    public class FormattingConverter : IValueConverter
    {
        /// <summary>
        /// Converts the Database value to Appropriate Displaying Format value
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterValue = parameter as string;
            var valueString = value as string;

            if (string.IsNullOrEmpty(valueString) || valueString.Equals("N/A")) return "";
            // With no parameter, the value passes through unchanged.
            if (string.IsNullOrEmpty(parameterValue)) return valueString.ToString();

            if (string.IsNullOrEmpty(valueString)) return string.Empty;

            if (parameterValue.Equals("()"))
                return string.Format("({0})", valueString);
            // The comma case adds a leading space, so "5" becomes " , 5"; any other parameter,
            // such as "$", gives "$ 5", and "()" gives "(5)".
            if (parameterValue.Equals(","))
                return string.Format(" {0} {1}", parameterValue, valueString);
            return string.Format("{0} {1}", parameterValue, valueString);
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           throw new NotSupportedException("Dont need to Call");
        }

    }
}
