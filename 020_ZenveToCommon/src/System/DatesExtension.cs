using System.Globalization;

namespace System
{
    /// <summary>
    /// Checks of the texts that the screens read from their boxes.
    /// </summary>
    public static partial class DatesExtension
    {
        /// <summary>
        /// True when the text is a number (in the user's or the invariant format).
        /// </summary>
        public static bool IsNumeric(this string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// True when the text is a date, with or without its time (in the user's or the invariant format).
        /// </summary>
        public static bool IsDate(this string text)
        {
            DateTime value;
            return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
        }
    }
}
