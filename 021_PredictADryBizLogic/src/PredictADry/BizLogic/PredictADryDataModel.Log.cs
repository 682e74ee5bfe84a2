/*
 * Defines the typed table and row for logs. Each log is tied to a loss by LOSS_GUID_TX and to a
 * chamber by CHAMBER_GUID_TX and has a LOG_TYPE string. The constructor makes LOG_ID_NB
 * auto-increment, and the getters cast directly without DBNull checks.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_LOG
        /// <summary>
        /// The psychrometric logs of a loss and its chambers; LOG_TYPE says what is read (see ILog).
        /// </summary>
        public class DRY_LOGDataTable : ModelTable<DRY_LOGRow>
        {
            /// <summary>
            /// Nothing here sets AutoIncrementSeed or AutoIncrementStep, whose DataColumn defaults
            /// are 0 and 1, so the first log added locally reads LOG_ID_NB 0 and the next reads 1.
            /// </summary>
            public DRY_LOGDataTable() : base("DRY_LOG", "LOG_ID_NB", typeof(long), "GUID_TX", typeof(string), "LOSS_GUID_TX", typeof(string),
                "CHAMBER_GUID_TX", typeof(string), "LOG_TYPE", typeof(string), "ACTIVE", typeof(bool),
                "LOG_NM", typeof(string), "IS_REMOVED", typeof(bool))
            {
                // The database numbers new rows (IDENTITY); Save does not write this column.
                Columns["LOG_ID_NB"].AutoIncrement = true;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_LOGRow(builder);
            }
        }

        public class DRY_LOGRow : DataRow
        {
            internal DRY_LOGRow(DataRowBuilder builder) : base(builder) { }
            public long LOG_ID_NB { get { return (long)this["LOG_ID_NB"]; } set { this["LOG_ID_NB"] = value; } }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID_TX { get { return (string)this["LOSS_GUID_TX"]; } set { this["LOSS_GUID_TX"] = value; } }
            /// <summary>
            /// CHAMBER_GUID_TX is a string cast directly, so it must hold a non-null value before
            /// it is read.
            /// </summary>
            public string CHAMBER_GUID_TX { get { return (string)this["CHAMBER_GUID_TX"]; } set { this["CHAMBER_GUID_TX"] = value; } }
            public string LOG_TYPE { get { return (string)this["LOG_TYPE"]; } set { this["LOG_TYPE"] = value; } }
            /// <summary>
            /// ACTIVE and IS_REMOVED are independent flags, and nothing in this row ties one to the
            /// other.
            /// </summary>
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public string LOG_NM { get { return (string)this["LOG_NM"]; } set { this["LOG_NM"] = value; } }
            public bool IS_REMOVED { get { return (bool)this["IS_REMOVED"]; } set { this["IS_REMOVED"] = value; } }
        }
        #endregion
    }
}
