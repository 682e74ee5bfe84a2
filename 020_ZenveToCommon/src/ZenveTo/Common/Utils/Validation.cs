using System;
using System.Net.Mail;

namespace ZenveTo.Common.Utils
{
    /// <summary>
    /// Checks of what the user types.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// True when the text is one e-mail address.
        /// </summary>
        public static bool IsEmail(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            try
            {
                return new MailAddress(text.Trim()).Address == text.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
