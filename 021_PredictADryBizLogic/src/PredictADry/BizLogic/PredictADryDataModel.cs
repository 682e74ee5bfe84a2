/*
 * The typed DataSet of the program's tables, in the form a generated one gives them: per table a DataTable class
 * (XDataTable) whose columns are those of the database table in 013's Database_Script.sql, and a DataRow class
 * (XRow) with a typed property per column, both nested in PredictADryDataModel. It is partial: each part of the
 * business logic adds the tables it reads and writes.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel : DataSet
    {
        /// <summary>
        /// A typed table: its name, its columns (pairs of name and type) and rows of the row class.
        /// </summary>
        public abstract class ModelTable<TRow> : DataTable where TRow : DataRow
        {
            /// <summary>
            /// Columns come in pairs, a name followed by its type: ("USERS", "USER_ID",
            /// typeof(long)) adds one long column named USER_ID. The list must hold an even count
            /// with each name before its type, or the casts and columns[i + 1] fail.
            /// </summary>
            protected ModelTable(string tableName, params object[] columns) : base(tableName)
            {
                // Steps by two so that i always points at a name and i + 1 at its type; columns
                // are added in the order given.
                for (int i = 0; i < columns.Length; i += 2)
                    Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }

            /// <summary>
            /// Casts the stored row to TRow. This holds only because each derived table overrides
            /// NewRowFromBuilder to build TRow; a table without that override gets plain DataRow
            /// objects, and the cast throws.
            /// </summary>
            public TRow this[int index]
            {
                get { return (TRow)Rows[index]; }
            }

            /// <summary>
            /// Tells the DataTable which row class its rows belong to, so that methods that create
            /// or copy rows by type use TRow.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        #region USERS
        public class USERSDataTable : ModelTable<USERSRow>
        {
            /// <summary>
            /// USER_ID is a long here but a string in UserConfigurations, so a lookup between the
            /// two tables must convert it.
            /// </summary>
            public USERSDataTable() : base("USERS", "USER_ID", typeof(long), "PRI_ACCT_CD", typeof(string), "FRANID", typeof(string),
                "USER_NAME", typeof(string), "USER_PWD", typeof(string), "FIRST_NAME", typeof(string), "LAST_NAME", typeof(string),
                "EMAIL_ID", typeof(string), "PHONE_N", typeof(string), "FRAN_LIST", typeof(string), "USER_ACTIVE_IN", typeof(bool),
                "ACCESS_TOKEN", typeof(string), "ISLOCKED", typeof(bool)) { }

            /// <summary>
            /// Builds the row as a USERSRow so that the table's indexer and the row's typed
            /// properties can cast it.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new USERSRow(builder);
            }
        }

        public class USERSRow : DataRow
        {
            /// <summary>
            /// Internal, so rows are made by the table (NewRow or loading), never by callers
            /// directly.
            /// </summary>
            internal USERSRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Each typed getter casts the raw column value; a column that holds DBNull throws
            /// InvalidCastException, so check IsNull("USER_ID") first on rows that may lack it.
            /// </summary>
            public long USER_ID { get { return (long)this["USER_ID"]; } set { this["USER_ID"] = value; } }
            public string PRI_ACCT_CD { get { return (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
            public string FRANID { get { return (string)this["FRANID"]; } set { this["FRANID"] = value; } }
            public string USER_NAME { get { return (string)this["USER_NAME"]; } set { this["USER_NAME"] = value; } }
            public string USER_PWD { get { return (string)this["USER_PWD"]; } set { this["USER_PWD"] = value; } }
            public string FIRST_NAME { get { return (string)this["FIRST_NAME"]; } set { this["FIRST_NAME"] = value; } }
            public string LAST_NAME { get { return (string)this["LAST_NAME"]; } set { this["LAST_NAME"] = value; } }
            public string EMAIL_ID { get { return (string)this["EMAIL_ID"]; } set { this["EMAIL_ID"] = value; } }
            public string PHONE_N { get { return (string)this["PHONE_N"]; } set { this["PHONE_N"] = value; } }
            public string FRAN_LIST { get { return (string)this["FRAN_LIST"]; } set { this["FRAN_LIST"] = value; } }
            /// <summary>
            /// The bool columns behave the same way: a null USER_ACTIVE_IN or ISLOCKED throws on
            /// read instead of reading as false.
            /// </summary>
            public bool USER_ACTIVE_IN { get { return (bool)this["USER_ACTIVE_IN"]; } set { this["USER_ACTIVE_IN"] = value; } }
            public string ACCESS_TOKEN { get { return (string)this["ACCESS_TOKEN"]; } set { this["ACCESS_TOKEN"] = value; } }
            public bool ISLOCKED { get { return (bool)this["ISLOCKED"]; } set { this["ISLOCKED"] = value; } }
        }
        #endregion

        #region UserConfigurations
        public class UserConfigurationsDataTable : ModelTable<UserConfigurationsRow>
        {
            /// <summary>
            /// All three columns are strings, so TYPE and CONFIG_VALUE are compared and stored as
            /// text.
            /// </summary>
            public UserConfigurationsDataTable() : base("UserConfigurations", "USER_ID", typeof(string), "TYPE", typeof(string), "CONFIG_VALUE", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Builds the row as a UserConfigurationsRow so that the indexer cast in ModelTable
                // succeeds.
                return new UserConfigurationsRow(builder);
            }
        }

        public class UserConfigurationsRow : DataRow
        {
            internal UserConfigurationsRow(DataRowBuilder builder) : base(builder) { }
            public string USER_ID { get { return (string)this["USER_ID"]; } set { this["USER_ID"] = value; } }
            public string TYPE { get { return (string)this["TYPE"]; } set { this["TYPE"] = value; } }
            public string CONFIG_VALUE { get { return (string)this["CONFIG_VALUE"]; } set { this["CONFIG_VALUE"] = value; } }
        }
        #endregion
    }
}
