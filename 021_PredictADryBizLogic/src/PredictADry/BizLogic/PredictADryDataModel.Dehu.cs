/*
 * Defines the typed table and row for dehumidifiers placed on logs, each with a start and an end
 * meter reading. The constructor lists the columns and then makes DEHU_ID_NB auto-increment, and
 * NewRowFromBuilder returns DRY_DEHURow so rows can be cast to it. Getters cast the stored value
 * directly, so each column must be set before it is read, or InvalidCastException follows.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_DEHU
        /// <summary>
        /// The dehumidifiers placed on the dehumidifier logs (LOG_GUID_TX), with their meter readings.
        /// </summary>
        public class DRY_DEHUDataTable : ModelTable<DRY_DEHURow>
        {
            /// <summary>
            /// Nothing here sets AutoIncrementSeed or AutoIncrementStep, whose DataColumn defaults
            /// are 0 and 1, so the first three rows added locally get DEHU_ID_NB 0, 1 and 2 and
            /// stay distinct.
            /// </summary>
            public DRY_DEHUDataTable() : base("DRY_DEHU", "DEHU_ID_NB", typeof(long), "GUID_TX", typeof(string), "LOG_GUID_TX", typeof(string),
                "LGR_ID_NB", typeof(long), "LGR_NM", typeof(string), "DEHU_LABEL", typeof(string),
                "BARCODE", typeof(string), "START_READING", typeof(double), "END_READING", typeof(double),
                "ACTIVE", typeof(bool))
            {
                // The database numbers new rows (IDENTITY); Save does not write this column.
                Columns["DEHU_ID_NB"].AutoIncrement = true;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_DEHURow(builder);
            }
        }

        public class DRY_DEHURow : DataRow
        {
            internal DRY_DEHURow(DataRowBuilder builder) : base(builder) { }
            public long DEHU_ID_NB { get { return (long)this["DEHU_ID_NB"]; } set { this["DEHU_ID_NB"] = value; } }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string LOG_GUID_TX { get { return (string)this["LOG_GUID_TX"]; } set { this["LOG_GUID_TX"] = value; } }
            /// <summary>
            /// LGR_ID_NB and LGR_NM have the same names and types as the id and name columns of
            /// LGR_HUMIDITY.
            /// </summary>
            public long LGR_ID_NB { get { return (long)this["LGR_ID_NB"]; } set { this["LGR_ID_NB"] = value; } }
            public string LGR_NM { get { return (string)this["LGR_NM"]; } set { this["LGR_NM"] = value; } }
            public string DEHU_LABEL { get { return (string)this["DEHU_LABEL"]; } set { this["DEHU_LABEL"] = value; } }
            public string BARCODE { get { return (string)this["BARCODE"]; } set { this["BARCODE"] = value; } }
            /// <summary>
            /// The two readings are stored as separate doubles, for example 1200.5 and 1250.0, and
            /// the table has no column for their difference.
            /// </summary>
            public double START_READING { get { return (double)this["START_READING"]; } set { this["START_READING"] = value; } }
            public double END_READING { get { return (double)this["END_READING"]; } set { this["END_READING"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
