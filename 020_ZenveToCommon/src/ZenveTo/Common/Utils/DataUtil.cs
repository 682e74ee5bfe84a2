using System;
using System.Data;

namespace ZenveTo.Common.Utils
{
    public static class DataUtil
    {
        /// <summary>
        /// The value of the column converted to T, or <paramref name="defaultValue"/> when the row or column is
        /// missing, the value is null, or it does not convert.
        /// </summary>
        public static T GetDataRowColumnValue<T>(DataRow row, string columnName, T defaultValue)
        {
            try
            {
                if (row == null || row.Table == null || !row.Table.Columns.Contains(columnName))
                    return defaultValue;

                object value = row[columnName];
                if (value == null || value == DBNull.Value)
                    return defaultValue;
                if (value is T)
                    return (T)value;

                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type == typeof(bool))
                    return (T)(object)Strings.IsTrue(value.ToString());
                return (T)Convert.ChangeType(value, type);
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
