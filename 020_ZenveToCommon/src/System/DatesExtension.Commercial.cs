namespace System
{
    public static partial class DatesExtension
    {
        /// <summary>
        /// True when the text is a date (in the user's format).
        /// </summary>
        public static bool IsDate(this string text)
        {
            DateTime value;
            return DateTime.TryParse(text, out value);
        }
    }
}
