/*
 * Defines the typed table and row for dehumidifier models, which carry FRANID and PRI_ACCT_CD, an
 * AHAM_NB capacity and the doubles TEMP1 and TEMP2. Unlike the chamber, dehu, log and log-detail
 * tables, this table does not make LGR_ID_NB auto-increment, so it generates no local ids.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region LGR_HUMIDITY
        /// <summary>
        /// The dehumidifier models of a franchise and account: name and AHAM capacity (pints per day).
        /// </summary>
        public class LGR_HUMIDITYDataTable : ModelTable<LGR_HUMIDITYRow>
        {
            public LGR_HUMIDITYDataTable() : base("LGR_HUMIDITY", "LGR_ID_NB", typeof(long), "LGR_NM", typeof(string), "AHAM_NB", typeof(long),
                "TEMP1", typeof(double), "TEMP2", typeof(double), "FRANID", typeof(string),
                "PRI_ACCT_CD", typeof(string), "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LGR_HUMIDITYRow(builder);
            }
        }

        public class LGR_HUMIDITYRow : DataRow
        {
            internal LGR_HUMIDITYRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// No getter here checks for DBNull, so reading any column left null throws
            /// InvalidCastException.
            /// </summary>
            public long LGR_ID_NB { get { return (long)this["LGR_ID_NB"]; } set { this["LGR_ID_NB"] = value; } }
            public string LGR_NM { get { return (string)this["LGR_NM"]; } set { this["LGR_NM"] = value; } }
            /// <summary>
            /// AHAM_NB is declared long, so it holds whole numbers only, and the getter must unbox
            /// it as long.
            /// </summary>
            public long AHAM_NB { get { return (long)this["AHAM_NB"]; } set { this["AHAM_NB"] = value; } }
            public double TEMP1 { get { return (double)this["TEMP1"]; } set { this["TEMP1"] = value; } }
            public double TEMP2 { get { return (double)this["TEMP2"]; } set { this["TEMP2"] = value; } }
            public string FRANID { get { return (string)this["FRANID"]; } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
