/*
 * Declares the contract for a table row (whether it exists, its table name, its notify action, and
 * a value lookup by column name) and the enums for provider kind, filter kind and row type.
 */
using System.Data.Common;
using ZenveTo.BaseClasses;

namespace ZenveTo.BaseClasses
{
    public interface ITableRow
    {
        bool IsExists { get; }
        string TableName { get; }
        string NotifyAction { get; }
        object GetDataValue(string columnName);
    }
}

namespace ZenveTo.DataLayer
{
    public enum ProviderType
    {
        SQLCLIENT,
        OLEDB,
        ORACLE,
        SQLSERVERCE
    }

    public enum etFilterType
    {
        EQUAL,
        IN,
        LIKE
    }

    public enum RowType { ORIGINAL, TRANSACTIONAL }

}
