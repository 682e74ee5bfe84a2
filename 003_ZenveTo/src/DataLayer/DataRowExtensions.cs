using System.Data;
using ZenveTo.Common.Utils;

namespace ZenveTo.DataLayer
{
    /// <summary>
    /// Column access on rows, in the form the table classes call it.
    /// </summary>
    public static class DataRowExtensions
    {
        /// <summary>
        /// The value of the column, or <paramref name="defaultValue"/> when the column is missing, null or of another kind.
        /// </summary>
        public static T GetDataRowColumnValue<T>(this DataRow row, string columnName, T defaultValue)
        {
            return DataUtil.GetDataRowColumnValue(row, columnName, defaultValue);
        }
    }
}
