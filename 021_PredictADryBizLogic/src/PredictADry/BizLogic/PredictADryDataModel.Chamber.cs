/*
 * Defines the typed table and row for drying chambers. The table constructor passes the table
 * name, then alternating column names and types, to ModelTable, and afterwards makes CHAMBER_ID_NB
 * auto-increment. NewRowFromBuilder makes every row the table creates a DRY_CHAMBERRow. Each row
 * property reads and writes its column by name through the DataRow indexer and casts the stored
 * value to the type declared in the constructor.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_CHAMBER
        /// <summary>
        /// The drying chambers of a loss (PARENT_ID_TX): name, colour, dry-out and the factors of the dehumidifier calculation.
        /// </summary>
        public class DRY_CHAMBERDataTable : ModelTable<DRY_CHAMBERRow>
        {
            /// <summary>
            /// The property casts depend on these declared types. Unboxing to any other type throws
            /// InvalidCastException, so changing a type here (double to decimal, say) means
            /// changing the matching property too. Nothing here sets AutoIncrementSeed or
            /// AutoIncrementStep, whose DataColumn defaults are 0 and 1. Rows added locally
            /// therefore get CHAMBER_ID_NB 0, 1, 2 in order, and reading the id on them does not
            /// hit DBNull.
            /// </summary>
            public DRY_CHAMBERDataTable() : base("DRY_CHAMBER", "CHAMBER_ID_NB", typeof(long), "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string),
                "COLOR", typeof(string), "ACTIVE", typeof(bool), "LOSS_ID_NB", typeof(long),
                "CHAMBER_NM", typeof(string), "CHAMBER_DESC", typeof(string),
                "DRYOUT_CONFIRM_IN", typeof(bool), "DRYOUT_TS", typeof(DateTime),
                "BC_INDEX", typeof(double), "BC_FACTOR", typeof(double), "BOD_INDEX", typeof(double),
                "BOD_FACTOR", typeof(double), "HVAC_INDEX", typeof(double), "HVAC_FACTOR", typeof(double),
                "TBE_INDEX", typeof(double), "TBE_FACTOR", typeof(double), "WC_INDEX", typeof(double),
                "WEATHER_FACTOR", typeof(double), "CLASS_FACTOR", typeof(double),
                "DTL_DEHHU_CALC", typeof(bool))
            {
                // The database numbers new rows (IDENTITY); Save does not write this column.
                Columns["CHAMBER_ID_NB"].AutoIncrement = true;
            }

            /// <summary>
            /// DataTable calls this whenever it builds a row, through NewRow, Rows.Add of values or
            /// a load. That is what lets every row in this table be cast to DRY_CHAMBERRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_CHAMBERRow(builder);
            }
        }

        public class DRY_CHAMBERRow : DataRow
        {
            /// <summary>
            /// Internal, so code outside this assembly cannot construct rows and must go through
            /// the table's NewRow, which supplies the builder.
            /// </summary>
            internal DRY_CHAMBERRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// No accessor here checks for DBNull. A column holding DBNull makes the cast throw
            /// InvalidCastException, so every column that will be read must be filled first, for
            /// example when the row is created.
            /// </summary>
            public long CHAMBER_ID_NB { get { return (long)this["CHAMBER_ID_NB"]; } set { this["CHAMBER_ID_NB"] = value; } }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string COLOR { get { return (string)this["COLOR"]; } set { this["COLOR"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public long LOSS_ID_NB { get { return (long)this["LOSS_ID_NB"]; } set { this["LOSS_ID_NB"] = value; } }
            public string CHAMBER_NM { get { return (string)this["CHAMBER_NM"]; } set { this["CHAMBER_NM"] = value; } }
            public string CHAMBER_DESC { get { return (string)this["CHAMBER_DESC"]; } set { this["CHAMBER_DESC"] = value; } }
            public bool DRYOUT_CONFIRM_IN { get { return (bool)this["DRYOUT_CONFIRM_IN"]; } set { this["DRYOUT_CONFIRM_IN"] = value; } }
            public DateTime DRYOUT_TS { get { return (DateTime)this["DRYOUT_TS"]; } set { this["DRYOUT_TS"] = value; } }
            /// <summary>
            /// LOSS has the same index and factor columns, along with CLASS_FACTOR, WEATHER_FACTOR
            /// and DTL_DEHHU_CALC. There a null one reads as 0 or false; here it throws instead.
            /// </summary>
            public double BC_INDEX { get { return (double)this["BC_INDEX"]; } set { this["BC_INDEX"] = value; } }
            public double BC_FACTOR { get { return (double)this["BC_FACTOR"]; } set { this["BC_FACTOR"] = value; } }
            public double BOD_INDEX { get { return (double)this["BOD_INDEX"]; } set { this["BOD_INDEX"] = value; } }
            public double BOD_FACTOR { get { return (double)this["BOD_FACTOR"]; } set { this["BOD_FACTOR"] = value; } }
            public double HVAC_INDEX { get { return (double)this["HVAC_INDEX"]; } set { this["HVAC_INDEX"] = value; } }
            public double HVAC_FACTOR { get { return (double)this["HVAC_FACTOR"]; } set { this["HVAC_FACTOR"] = value; } }
            public double TBE_INDEX { get { return (double)this["TBE_INDEX"]; } set { this["TBE_INDEX"] = value; } }
            public double TBE_FACTOR { get { return (double)this["TBE_FACTOR"]; } set { this["TBE_FACTOR"] = value; } }
            public double WC_INDEX { get { return (double)this["WC_INDEX"]; } set { this["WC_INDEX"] = value; } }
            public double WEATHER_FACTOR { get { return (double)this["WEATHER_FACTOR"]; } set { this["WEATHER_FACTOR"] = value; } }
            public double CLASS_FACTOR { get { return (double)this["CLASS_FACTOR"]; } set { this["CLASS_FACTOR"] = value; } }
            public bool DTL_DEHHU_CALC { get { return (bool)this["DTL_DEHHU_CALC"]; } set { this["DTL_DEHHU_CALC"] = value; } }
        }
        #endregion
    }
}
