/*
 * Typed table and row for DRY_MOISTURE_METER, built the same way as the other model tables.
 * ModelTable receives the table name with column name and type pairs, and NewRowFromBuilder makes
 * every row a DRY_MOISTURE_METERRow whose properties cast the same-named cells.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_MOISTURE_METER
        public class DRY_MOISTURE_METERDataTable : ModelTable<DRY_MOISTURE_METERRow>
        {
            public DRY_MOISTURE_METERDataTable() : base("DRY_MOISTURE_METER", "METER_ID_TX", typeof(string), "METER_NM", typeof(string),
                "LOW_RANGE", typeof(double), "HIGH_RANGE", typeof(double), "PRI_ACCT_CD", typeof(string), "FRANID", typeof(string),
                "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_MOISTURE_METERRow(builder);
            }
        }

        public class DRY_MOISTURE_METERRow : DataRow
        {
            internal DRY_MOISTURE_METERRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Only four of the seven declared columns have properties; PRI_ACCT_CD, FRANID and
            /// ACTIVE are reached only through the string indexer, for example row["ACTIVE"]. As
            /// elsewhere, a DBNull cell makes these casts throw InvalidCastException.
            /// </summary>
            public string METER_ID_TX { get { return (string)this["METER_ID_TX"]; } set { this["METER_ID_TX"] = value; } }
            public string METER_NM { get { return (string)this["METER_NM"]; } set { this["METER_NM"] = value; } }
            public double LOW_RANGE { get { return (double)this["LOW_RANGE"]; } set { this["LOW_RANGE"] = value; } }
            public double HIGH_RANGE { get { return (double)this["HIGH_RANGE"]; } set { this["HIGH_RANGE"] = value; } }
        }
        #endregion
    }
}
