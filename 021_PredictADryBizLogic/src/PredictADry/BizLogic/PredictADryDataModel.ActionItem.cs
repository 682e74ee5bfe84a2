/*
 * Typed table and row for ACTION_ITEM. The table's constructor gives the base the table name and
 * its columns. Its row factory makes every row the table builds an ACTION_ITEMRow, whose
 * properties read and write those columns by name. Callers get rows from the table, for example
 * through NewRow, and cast them to ACTION_ITEMRow to use the named properties.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region ACTION_ITEM
        public class ACTION_ITEMDataTable : ModelTable<ACTION_ITEMRow>
        {
            /// <summary>
            /// After the table name the arguments run in name/type pairs, fifteen columns here.
            /// Each row property casts to the type declared for its column, so a type changed here
            /// must also change in the matching property.
            /// </summary>
            public ACTION_ITEMDataTable() : base("ACTION_ITEM", "GUID_TX", typeof(string), "PROJECT_ID", typeof(string), "ACT_NM", typeof(string),
                "ACT_DESC", typeof(string), "ACTIVE", typeof(bool), "CREATED_BY", typeof(string), "IS_DEVICE", typeof(bool),
                "IS_PRIVATE", typeof(bool), "CREATION_DT", typeof(DateTime), "CREATION_USER_ID", typeof(string), "PRI_ACCT_CD", typeof(string),
                "ASSIGN_ID", typeof(string), "ASSIGN_NM", typeof(string), "DUE_DT", typeof(DateTime), "IS_UPLOADED", typeof(bool)) { }

            /// <summary>
            /// DataTable calls this whenever it builds a row, as in NewRow, so the row it hands
            /// back is always an ACTION_ITEMRow and can be cast to it.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ACTION_ITEMRow(builder);
            }
        }

        public class ACTION_ITEMRow : DataRow
        {
            /// <summary>
            /// Internal, so code outside this assembly cannot construct a row and has to get one
            /// from the table.
            /// </summary>
            internal ACTION_ITEMRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Each getter unboxes the stored value straight to its type, so reading a column that
            /// holds DBNull throws InvalidCastException instead of returning a default.
            /// </summary>
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PROJECT_ID { get { return (string)this["PROJECT_ID"]; } set { this["PROJECT_ID"] = value; } }
            public string ACT_NM { get { return (string)this["ACT_NM"]; } set { this["ACT_NM"] = value; } }
            public string ACT_DESC { get { return (string)this["ACT_DESC"]; } set { this["ACT_DESC"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public string CREATED_BY { get { return (string)this["CREATED_BY"]; } set { this["CREATED_BY"] = value; } }
            public bool IS_DEVICE { get { return (bool)this["IS_DEVICE"]; } set { this["IS_DEVICE"] = value; } }
            public bool IS_PRIVATE { get { return (bool)this["IS_PRIVATE"]; } set { this["IS_PRIVATE"] = value; } }
            public DateTime CREATION_DT { get { return (DateTime)this["CREATION_DT"]; } set { this["CREATION_DT"] = value; } }
            public string CREATION_USER_ID { get { return (string)this["CREATION_USER_ID"]; } set { this["CREATION_USER_ID"] = value; } }
            public string PRI_ACCT_CD { get { return (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
            public string ASSIGN_ID { get { return (string)this["ASSIGN_ID"]; } set { this["ASSIGN_ID"] = value; } }
            public string ASSIGN_NM { get { return (string)this["ASSIGN_NM"]; } set { this["ASSIGN_NM"] = value; } }
            /// <summary>
            /// The DateTime cast needs a stored DateTime; an unset due date reads as DBNull and
            /// throws.
            /// </summary>
            public DateTime DUE_DT { get { return (DateTime)this["DUE_DT"]; } set { this["DUE_DT"] = value; } }
            public bool IS_UPLOADED { get { return (bool)this["IS_UPLOADED"]; } set { this["IS_UPLOADED"] = value; } }
        }
        #endregion
    }
}
