/*
 * Typed tables and rows for two price tables, PRICE_LIST and PRICE_LIST_CLASS. Each constructor
 * hands ModelTable the table name with alternating column names and types, and each
 * NewRowFromBuilder override makes the table build its own typed row. Every column has a property
 * that casts the same-named cell from the indexer.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region PRICE_LIST (as the franchise's price lists)
        public class FRANCHISE_PRICE_LISTDataTable : ModelTable<FRANCHISE_PRICE_LISTRow>
        {
            /// <summary>
            /// The table is named PRICE_LIST even though the class is
            /// FRANCHISE_PRICE_LISTDataTable, so any lookup of this table by name, such as in a
            /// DataSet's Tables collection, has to use PRICE_LIST.
            /// </summary>
            public FRANCHISE_PRICE_LISTDataTable() : base("PRICE_LIST", "FRAN_PRL_ID_NB", typeof(long), "PRL_NM", typeof(string),
                "ZIP_CD", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FRANCHISE_PRICE_LISTRow(builder);
            }
        }

        public class FRANCHISE_PRICE_LISTRow : DataRow
        {
            internal FRANCHISE_PRICE_LISTRow(DataRowBuilder builder) : base(builder) { }
            public long FRAN_PRL_ID_NB { get { return (long)this["FRAN_PRL_ID_NB"]; } set { this["FRAN_PRL_ID_NB"] = value; } }
            public string PRL_NM { get { return (string)this["PRL_NM"]; } set { this["PRL_NM"] = value; } }
            public string ZIP_CD { get { return (string)this["ZIP_CD"]; } set { this["ZIP_CD"] = value; } }
        }
        #endregion

        #region PRICE_LIST_CLASS
        public class PRICE_LIST_CLASSDataTable : ModelTable<PRICE_LIST_CLASSRow>
        {
            public PRICE_LIST_CLASSDataTable() : base("PRICE_LIST_CLASS", "PRICE_LIST_ID", typeof(long), "CAT_ID", typeof(long),
                "CLS_ID", typeof(long), "UNIT_PRICE", typeof(double)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PRICE_LIST_CLASSRow(builder);
            }
        }

        public class PRICE_LIST_CLASSRow : DataRow
        {
            internal PRICE_LIST_CLASSRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Every getter here unboxes straight from the indexer, so a DBNull in PRICE_LIST_ID,
            /// CAT_ID, CLS_ID or UNIT_PRICE throws InvalidCastException. UNIT_PRICE is stored and
            /// returned as a double, not a decimal.
            /// </summary>
            public long PRICE_LIST_ID { get { return (long)this["PRICE_LIST_ID"]; } set { this["PRICE_LIST_ID"] = value; } }
            public long CAT_ID { get { return (long)this["CAT_ID"]; } set { this["CAT_ID"] = value; } }
            public long CLS_ID { get { return (long)this["CLS_ID"]; } set { this["CLS_ID"] = value; } }
            public double UNIT_PRICE { get { return (double)this["UNIT_PRICE"]; } set { this["UNIT_PRICE"] = value; } }
        }
        #endregion
    }
}
