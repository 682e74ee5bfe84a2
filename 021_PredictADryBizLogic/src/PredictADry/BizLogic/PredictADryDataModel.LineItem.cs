/*
 * Defines the typed table and row for line items under a parent: category and item codes,
 * activity, notes, a CALC_TX string, a double QTY and a vendor code. The getters cast each stored
 * value directly to the type declared in the constructor, so every column that is read must be
 * non-null.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region LINE_ITEM
        public class LINE_ITEMDataTable : ModelTable<LINE_ITEMRow>
        {
            /// <summary>
            /// QTY is the only numeric column, so a quantity such as 12.5 is kept as a double,
            /// while CALC_TX beside it holds text.
            /// </summary>
            public LINE_ITEMDataTable() : base("LINE_ITEM", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string), "CAT_CD", typeof(string),
                "ITEM_CD", typeof(string), "ACTIVITY", typeof(string), "NOTES", typeof(string), "CALC_TX", typeof(string), "QTY", typeof(double),
                "VENDOR_CODE", typeof(string), "ACTIVE", typeof(bool)) { }

            /// <summary>
            /// Returning LINE_ITEMRow here is what lets callers cast rows from this table to that
            /// type.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LINE_ITEMRow(builder);
            }
        }

        public class LINE_ITEMRow : DataRow
        {
            internal LINE_ITEMRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string CAT_CD { get { return (string)this["CAT_CD"]; } set { this["CAT_CD"] = value; } }
            public string ITEM_CD { get { return (string)this["ITEM_CD"]; } set { this["ITEM_CD"] = value; } }
            public string ACTIVITY { get { return (string)this["ACTIVITY"]; } set { this["ACTIVITY"] = value; } }
            public string NOTES { get { return (string)this["NOTES"]; } set { this["NOTES"] = value; } }
            public string CALC_TX { get { return (string)this["CALC_TX"]; } set { this["CALC_TX"] = value; } }
            public double QTY { get { return (double)this["QTY"]; } set { this["QTY"] = value; } }
            public string VENDOR_CODE { get { return (string)this["VENDOR_CODE"]; } set { this["VENDOR_CODE"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
