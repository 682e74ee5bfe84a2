/*
 * Doubles every single quote, so it's becomes it''s; a null value stays null.
 */
using System;

namespace ZenveTo.FloorPlanner.DataUtil
{
    internal static class SqlText
    {
        public static string Escape(string value)
        {
            if (value == null)
                return null;

            return value.Replace("'", "''");
        }
    }
}
