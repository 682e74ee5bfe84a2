/*
 * Typed table and row for DRY_TRIP. ModelTable receives the table name with six column name and
 * type pairs, and NewRowFromBuilder makes every row a DRY_TRIPRow.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_TRIP
        public class DRY_TRIPDataTable : ModelTable<DRY_TRIPRow>
        {
            public DRY_TRIPDataTable() : base("DRY_TRIP", "TRIP_ID_NB", typeof(long), "LOSS_GUID_TX", typeof(string),
                "TRIP_DAY", typeof(int), "TRIP_NB", typeof(int), "MIN_DT", typeof(DateTime), "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_TRIPRow(builder);
            }
        }

        public class DRY_TRIPRow : DataRow
        {
            internal DRY_TRIPRow(DataRowBuilder builder) : base(builder) { }
            public long TRIP_ID_NB { get { return (long)this["TRIP_ID_NB"]; } set { this["TRIP_ID_NB"] = value; } }
            public int TRIP_DAY { get { return (int)this["TRIP_DAY"]; } set { this["TRIP_DAY"] = value; } }
            public int TRIP_NB { get { return (int)this["TRIP_NB"]; } set { this["TRIP_NB"] = value; } }
            /// <summary>
            /// The property is named Active but reads and writes the ACTIVE column. LOSS_GUID_TX
            /// and MIN_DT have no property and are reached only through the indexer.
            /// </summary>
            public bool Active { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
