using System;
using System.Text;

namespace ZenveTo.Common.Utils
{
    /// <summary>
    /// Base64 text as the program stores some values (the user's password, contact details).
    /// </summary>
    public static class Encodings
    {
        /// <summary>
        /// The UTF-8 bytes of the text in Base64; empty for null.
        /// </summary>
        public static string EncodeToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        /// <summary>
        /// The UTF-8 bytes of the text in Base64, nothing more (for a value carried in a web address).
        /// </summary>
        public static string EncodeToBase64Only(string text)
        {
            return EncodeToBase64(text);
        }

        /// <summary>
        /// The text whose UTF-8 bytes the Base64 value holds; empty for null or empty.
        /// </summary>
        public static string DecodeFrom64(this string encoded)
        {
            return string.IsNullOrEmpty(encoded) ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
        }

        /// <summary>
        /// A stored value of the given encoding level (ENCRYPTIONLEVEL): encoded to Base64 that many times (once
        /// when the level is not a number above 0).
        /// </summary>
        public static string DecodeFrom64(this string encoded, string level)
        {
            int times;
            if (!int.TryParse(level, out times) || times < 1)
                times = 1;
            for (int i = 0; i < times; i++)
                encoded = DecodeFrom64(encoded);
            return encoded;
        }
    }
}
