/*
 * Defines the typed table and row for comments, which are attached to a parent record by
 * PARENT_ID_TX and PARENT_TYPE. Apart from GUID_TX, every getter goes through
 * GetDataRowColumnValue with a second argument of the property's type, while every setter writes
 * the column directly. ParentId, ParentType and ProjectId pass through to the three parent
 * columns, so a write through either name lands in the same column.
 */
using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region COMMENTS
        public class COMMENTSDataTable : ModelTable<COMMENTSRow>
        {
            public COMMENTSDataTable() : base("COMMENTS", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string), "PARENT_TYPE", typeof(string),
                "PROJECT_ID_TX", typeof(string), "COMMENT_TX", typeof(string), "CATEGORY_CD", typeof(string), "CATEGORY_NM", typeof(string),
                "VISIBILITY_CD", typeof(string), "SENDTOXACT", typeof(bool), "CREATED_BY", typeof(string), "TIMESTAMP_DT", typeof(DateTime),
                "UPLOADED", typeof(bool)) { }

            /// <summary>
            /// Returning COMMENTSRow here is what lets rows created by NewRow, Rows.Add or a load
            /// be cast to COMMENTSRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new COMMENTSRow(builder);
            }
        }

        public class COMMENTSRow : DataRow
        {
            internal COMMENTSRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// GUID_TX alone is cast directly, so it must be set before it is read. If it holds
            /// DBNull, the cast throws InvalidCastException instead of going through
            /// GetDataRowColumnValue like the other columns.
            /// </summary>
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return this.GetDataRowColumnValue("PARENT_ID_TX", string.Empty); } set { this["PARENT_ID_TX"] = value; } }
            public string PARENT_TYPE { get { return this.GetDataRowColumnValue("PARENT_TYPE", string.Empty); } set { this["PARENT_TYPE"] = value; } }
            public string PROJECT_ID_TX { get { return this.GetDataRowColumnValue("PROJECT_ID_TX", string.Empty); } set { this["PROJECT_ID_TX"] = value; } }
            public string COMMENT_TX { get { return this.GetDataRowColumnValue("COMMENT_TX", string.Empty); } set { this["COMMENT_TX"] = value; } }
            public string CATEGORY_CD { get { return this.GetDataRowColumnValue("CATEGORY_CD", string.Empty); } set { this["CATEGORY_CD"] = value; } }
            public string CATEGORY_NM { get { return this.GetDataRowColumnValue("CATEGORY_NM", string.Empty); } set { this["CATEGORY_NM"] = value; } }
            public string VISIBILITY_CD { get { return this.GetDataRowColumnValue("VISIBILITY_CD", string.Empty); } set { this["VISIBILITY_CD"] = value; } }
            /// <summary>
            /// The second argument's type has to agree with the column type declared in the
            /// constructor: false for the bool SENDTOXACT and UPLOADED, DateTime.MinValue for
            /// TIMESTAMP_DT. Keep the two in step if a column's type changes.
            /// </summary>
            public bool SENDTOXACT { get { return this.GetDataRowColumnValue("SENDTOXACT", false); } set { this["SENDTOXACT"] = value; } }
            public string CREATED_BY { get { return this.GetDataRowColumnValue("CREATED_BY", string.Empty); } set { this["CREATED_BY"] = value; } }
            public DateTime TIMESTAMP_DT { get { return this.GetDataRowColumnValue("TIMESTAMP_DT", DateTime.MinValue); } set { this["TIMESTAMP_DT"] = value; } }
            // The names under which the drying-chamber screens set the parent of a comment.
            public string ParentId { get { return PARENT_ID_TX; } set { PARENT_ID_TX = value; } }
            public string ParentType { get { return PARENT_TYPE; } set { PARENT_TYPE = value; } }
            public string ProjectId { get { return PROJECT_ID_TX; } set { PROJECT_ID_TX = value; } }
            public bool UPLOADED { get { return this.GetDataRowColumnValue("UPLOADED", false); } set { this["UPLOADED"] = value; } }
        }
        #endregion
    }
}
