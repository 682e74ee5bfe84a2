/*
 * Typed ADO.NET table and row for DRY_MOISTURE_CONTENT, nested in the partial
 * PredictADryDataModel. The table constructor hands ModelTable the table name followed by
 * alternating column names and CLR types. The NewRowFromBuilder override makes the table build
 * DRY_MOISTURE_CONTENTRow instances, so its rows can be cast to that class and read through typed
 * properties that map one to one onto the same-named columns.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_MOISTURE_CONTENT
        public class DRY_MOISTURE_CONTENTDataTable : ModelTable<DRY_MOISTURE_CONTENTRow>
        {
            public DRY_MOISTURE_CONTENTDataTable() : base("DRY_MOISTURE_CONTENT", "CONTENT_ID_NB", typeof(long), "MAT_NM", typeof(string),
                "EMC_VAL_DC", typeof(double), "MAT_UNIT", typeof(string), "PRI_ACCT_CD", typeof(string), "FRANID", typeof(string),
                "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_MOISTURE_CONTENTRow(builder);
            }
        }

        public class DRY_MOISTURE_CONTENTRow : DataRow
        {
            internal DRY_MOISTURE_CONTENTRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Each getter unboxes the cell directly, so a DBNull value throws InvalidCastException
            /// instead of giving a default; call IsNull on the column first when it may be empty.
            /// </summary>
            public long CONTENT_ID_NB { get { return (long)this["CONTENT_ID_NB"]; } set { this["CONTENT_ID_NB"] = value; } }
            public string MAT_NM { get { return (string)this["MAT_NM"]; } set { this["MAT_NM"] = value; } }
            public double EMC_VAL_DC { get { return (double)this["EMC_VAL_DC"]; } set { this["EMC_VAL_DC"] = value; } }
            public string MAT_UNIT { get { return (string)this["MAT_UNIT"]; } set { this["MAT_UNIT"] = value; } }
            public string PRI_ACCT_CD { get { return (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
            public string FRANID { get { return (string)this["FRANID"]; } set { this["FRANID"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
