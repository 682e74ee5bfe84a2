namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// Escapes text values placed inside quoted SQL literals.
    /// </summary>
    internal static class SqlLiteral
    {
        internal static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
