/*
 * Defines two typed tables. In COMMERCIAL_SAVED_ITEM each row holds a project, timestamp, user id
 * and active flag; in COMMERCIAL_SAVED_ITEMS each row holds an item id and quantity under a
 * PARENT_ID. Every getter in both rows calls GetDataRowColumnValue with a second argument typed to
 * match the property, and each table's NewRowFromBuilder returns its own row type, so rows can be
 * cast back.
 */
using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region COMMERCIAL_SAVED_ITEM
        public class COMMERCIAL_SAVED_ITEMDataTable : ModelTable<COMMERCIAL_SAVED_ITEMRow>
        {
            /// <summary>
            /// Neither table makes any column auto-increment, unlike DRY_CHAMBER, so adding rows
            /// generates no local key values.
            /// </summary>
            public COMMERCIAL_SAVED_ITEMDataTable() : base("COMMERCIAL_SAVED_ITEM", "GUID_TX", typeof(string), "PROJECT_ID", typeof(string), "TIMESTAMP", typeof(DateTime), "USER_ID", typeof(long), "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new COMMERCIAL_SAVED_ITEMRow(builder);
            }
        }

        public class COMMERCIAL_SAVED_ITEMRow : DataRow
        {
            internal COMMERCIAL_SAVED_ITEMRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string PROJECT_ID { get { return this.GetDataRowColumnValue("PROJECT_ID", string.Empty); } set { this["PROJECT_ID"] = value; } }
            public DateTime TIMESTAMP { get { return this.GetDataRowColumnValue("TIMESTAMP", DateTime.MinValue); } set { this["TIMESTAMP"] = value; } }
            /// <summary>
            /// The L suffix makes the second argument a long, like USER_ID; a bare 0 would be an
            /// int.
            /// </summary>
            public long USER_ID { get { return this.GetDataRowColumnValue("USER_ID", 0L); } set { this["USER_ID"] = value; } }
            public bool ACTIVE { get { return this.GetDataRowColumnValue("ACTIVE", false); } set { this["ACTIVE"] = value; } }
        }
        #endregion

        #region COMMERCIAL_SAVED_ITEMS
        public class COMMERCIAL_SAVED_ITEMSDataTable : ModelTable<COMMERCIAL_SAVED_ITEMSRow>
        {
            /// <summary>
            /// ITEM_QTY is a double column, so a fractional quantity such as 2.5 is kept as given.
            /// </summary>
            public COMMERCIAL_SAVED_ITEMSDataTable() : base("COMMERCIAL_SAVED_ITEMS", "GUID_TX", typeof(string), "PARENT_ID", typeof(string), "ITEM_ID", typeof(string), "ITEM_QTY", typeof(double), "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new COMMERCIAL_SAVED_ITEMSRow(builder);
            }
        }

        public class COMMERCIAL_SAVED_ITEMSRow : DataRow
        {
            internal COMMERCIAL_SAVED_ITEMSRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string PARENT_ID { get { return this.GetDataRowColumnValue("PARENT_ID", string.Empty); } set { this["PARENT_ID"] = value; } }
            public string ITEM_ID { get { return this.GetDataRowColumnValue("ITEM_ID", string.Empty); } set { this["ITEM_ID"] = value; } }
            /// <summary>
            /// The d suffix keeps the second argument a double, matching ITEM_QTY's column type.
            /// </summary>
            public double ITEM_QTY { get { return this.GetDataRowColumnValue("ITEM_QTY", 0d); } set { this["ITEM_QTY"] = value; } }
            public bool ACTIVE { get { return this.GetDataRowColumnValue("ACTIVE", false); } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
