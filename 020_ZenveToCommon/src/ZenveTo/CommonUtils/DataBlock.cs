using System.Data;
using ZenveTo.Common.Utils;

namespace ZenveTo.CommonUtils
{
    /// <summary>
    /// Reading values out of data rows as text.
    /// </summary>
    public static class DataBlock
    {
        /// <summary>
        /// The value of the column as text; an empty string when the row or the column is
        /// missing or the value is null.
        /// </summary>
        public static string GetRowValue(this DataRow row, string columnName)
        {
            return DataUtil.GetDataRowColumnValue<object>(row, columnName, string.Empty).ToString();
        }
    }
}
