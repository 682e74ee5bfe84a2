namespace System
{
    /// <summary>
    /// Checks of the numbers that the screens read from their boxes.
    /// </summary>
    public static class Numbers
    {
        /// <summary>
        /// True when the text is a number (in the user's or the invariant format).
        /// </summary>
        public static bool IsNumber(this string text)
        {
            return text.IsNumeric();
        }
    }
}
