using System;

namespace ZenveTo.Common.Utils
{
    /// <summary>
    /// Settings of the running program that the libraries share: the date and time that new
    /// readings and equipment get, which the user may set to another moment than now, and its texts.
    /// </summary>
    public static class PADResources
    {
        /// <summary>The moment the user chose for new entries (used while IsDateTimeModified).</summary>
        public static DateTime DefaultDateTime { get; set; }

        /// <summary>True once the user chose a moment of their own for new entries.</summary>
        public static bool IsDateTimeModified { get; set; }

        /// <summary>True when the signed-in user may choose that moment (the home window's time button).</summary>
        public static bool HasPermission { get; set; }

        /// <summary>
        /// The text of the key in the running program's resources (the language dictionary); the key when it has none.
        /// </summary>
        public static string GetItem(string key)
        {
            object text = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.TryFindResource(key);
            return text as string ?? key;
        }

        /// <summary>The moment a new entry gets: the chosen one, or now when none was chosen.</summary>
        public static DateTime GetDefaultDateTime()
        {
            return IsDateTimeModified ? DefaultDateTime : DateTime.Now;
        }
    }
}
