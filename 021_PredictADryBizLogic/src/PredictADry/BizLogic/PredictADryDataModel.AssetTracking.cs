/*
 * Typed tables and rows for CONTENT_HOLDER and CONTENT_HOLDER_DETAILS, each declared by column
 * name/type pairs with a row factory that makes built rows the matching row class. Every getter
 * reads through GetDataRowColumnValue and passes a fallback of the property's own type instead of
 * using a bare cast. That helper is not a DataRow member, so it is called as an extension method.
 */
using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region CONTENT_HOLDER
        public class CONTENT_HOLDERDataTable : ModelTable<CONTENT_HOLDERRow>
        {
            /// <summary>
            /// Nine columns: eight strings and the ACTIVE flag.
            /// </summary>
            public CONTENT_HOLDERDataTable() : base("CONTENT_HOLDER", "GUID_TX", typeof(string), "HOLDER_NM", typeof(string), "BARCODE", typeof(string), "HOLDER_TYPE", typeof(string), "REF_ID", typeof(string), "NOTE_TX", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string), "ACTIVE", typeof(bool)) { }

            /// <summary>
            /// Makes every row this table builds a CONTENT_HOLDERRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CONTENT_HOLDERRow(builder);
            }
        }

        /// <summary>
        /// Setters write straight through the indexer; only reads go through the helper.
        /// </summary>
        public class CONTENT_HOLDERRow : DataRow
        {
            internal CONTENT_HOLDERRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The fallback sets the helper's generic type argument, so string.Empty makes the call
            /// read a string.
            /// </summary>
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string HOLDER_NM { get { return this.GetDataRowColumnValue("HOLDER_NM", string.Empty); } set { this["HOLDER_NM"] = value; } }
            public string BARCODE { get { return this.GetDataRowColumnValue("BARCODE", string.Empty); } set { this["BARCODE"] = value; } }
            public string HOLDER_TYPE { get { return this.GetDataRowColumnValue("HOLDER_TYPE", string.Empty); } set { this["HOLDER_TYPE"] = value; } }
            public string REF_ID { get { return this.GetDataRowColumnValue("REF_ID", string.Empty); } set { this["REF_ID"] = value; } }
            public string NOTE_TX { get { return this.GetDataRowColumnValue("NOTE_TX", string.Empty); } set { this["NOTE_TX"] = value; } }
            public string FRANID { get { return this.GetDataRowColumnValue("FRANID", string.Empty); } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return this.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); } set { this["PRI_ACCT_CD"] = value; } }
            /// <summary>
            /// The false literal makes the helper read a bool.
            /// </summary>
            public bool ACTIVE { get { return this.GetDataRowColumnValue("ACTIVE", false); } set { this["ACTIVE"] = value; } }
        }
        #endregion

        #region CONTENT_HOLDER_DETAILS
        public class CONTENT_HOLDER_DETAILSDataTable : ModelTable<CONTENT_HOLDER_DETAILSRow>
        {
            /// <summary>
            /// Fifteen columns: strings, the DAMAGED, SERVER_STATUS and ACTIVE flags, a long
            /// USER_ID and a DateTime TIMESTAMP.
            /// </summary>
            public CONTENT_HOLDER_DETAILSDataTable() : base("CONTENT_HOLDER_DETAILS", "GUID_TX", typeof(string), "ITEM_NM", typeof(string), "BARCODE", typeof(string), "REF_ID", typeof(string), "REF_TYPE", typeof(string), "PARENT_ID", typeof(string), "DAMAGED", typeof(bool), "ENTITY_CATEGORY_CD", typeof(string), "ENTITY_CATEGORY_NM", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string), "USER_ID", typeof(long), "TIMESTAMP", typeof(DateTime), "SERVER_STATUS", typeof(bool), "ACTIVE", typeof(bool)) { }

            /// <summary>
            /// Makes every row this table builds a CONTENT_HOLDER_DETAILSRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CONTENT_HOLDER_DETAILSRow(builder);
            }
        }

        public class CONTENT_HOLDER_DETAILSRow : DataRow
        {
            internal CONTENT_HOLDER_DETAILSRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string ITEM_NM { get { return this.GetDataRowColumnValue("ITEM_NM", string.Empty); } set { this["ITEM_NM"] = value; } }
            public string BARCODE { get { return this.GetDataRowColumnValue("BARCODE", string.Empty); } set { this["BARCODE"] = value; } }
            public string REF_ID { get { return this.GetDataRowColumnValue("REF_ID", string.Empty); } set { this["REF_ID"] = value; } }
            public string REF_TYPE { get { return this.GetDataRowColumnValue("REF_TYPE", string.Empty); } set { this["REF_TYPE"] = value; } }
            public string PARENT_ID { get { return this.GetDataRowColumnValue("PARENT_ID", string.Empty); } set { this["PARENT_ID"] = value; } }
            /// <summary>
            /// The false fallback makes the helper read the flag as a bool.
            /// </summary>
            public bool DAMAGED { get { return this.GetDataRowColumnValue("DAMAGED", false); } set { this["DAMAGED"] = value; } }
            public string ENTITY_CATEGORY_CD { get { return this.GetDataRowColumnValue("ENTITY_CATEGORY_CD", string.Empty); } set { this["ENTITY_CATEGORY_CD"] = value; } }
            public string ENTITY_CATEGORY_NM { get { return this.GetDataRowColumnValue("ENTITY_CATEGORY_NM", string.Empty); } set { this["ENTITY_CATEGORY_NM"] = value; } }
            public string FRANID { get { return this.GetDataRowColumnValue("FRANID", string.Empty); } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return this.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); } set { this["PRI_ACCT_CD"] = value; } }
            /// <summary>
            /// 0L keeps the inferred type argument long, the same as the column and the property. A
            /// plain 0 would infer int.
            /// </summary>
            public long USER_ID { get { return this.GetDataRowColumnValue("USER_ID", 0L); } set { this["USER_ID"] = value; } }
            /// <summary>
            /// DateTime.MinValue makes the helper read a DateTime, matching the TIMESTAMP column.
            /// </summary>
            public DateTime TIMESTAMP { get { return this.GetDataRowColumnValue("TIMESTAMP", DateTime.MinValue); } set { this["TIMESTAMP"] = value; } }
            public bool SERVER_STATUS { get { return this.GetDataRowColumnValue("SERVER_STATUS", false); } set { this["SERVER_STATUS"] = value; } }
            /// <summary>
            /// Same bool fallback pattern as DAMAGED and SERVER_STATUS.
            /// </summary>
            public bool ACTIVE { get { return this.GetDataRowColumnValue("ACTIVE", false); } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
