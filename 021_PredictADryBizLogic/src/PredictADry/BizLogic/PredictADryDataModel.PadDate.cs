/*
 * Typed table and row for PAD_DATE, declared with fourteen columns that include creator and
 * updater ids with their timestamps. ModelTable receives the table name with column name and type
 * pairs, and NewRowFromBuilder makes every row a PAD_DATERow. Each of the fourteen columns has a
 * property that casts the same-named cell from the string indexer and writes the value back as
 * given.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region PAD_DATE
        /// <summary>
        /// The dates of a loss, one row per code (ID insured contacted, SD start, LD loss, AD inspection, TS/TC target start and completion, ND vendor received, CC completion, DD dry-out), with their upload to the third party (TP) and where they were set.
        /// </summary>
        public class PAD_DATEDataTable : ModelTable<PAD_DATERow>
        {
            /// <summary>
            /// DT_LAT and DT_LON are declared as string rather than a numeric type, so any
            /// arithmetic on a location needs a parse first. DT_TS, TP_UPDATE_TS, CREATION_DT and
            /// UPDATE_DT are DateTime, and the two user ids are long.
            /// </summary>
            public PAD_DATEDataTable() : base("PAD_DATE", "LOSS_GUID_TX", typeof(string), "DT_CD", typeof(string), "DT_NM", typeof(string),
                "DT_TS", typeof(DateTime), "IS_TP_TS", typeof(bool), "DT_LAT", typeof(string),
                "DT_LON", typeof(string), "TP_STATUS", typeof(string), "TP_UPDATE_TS", typeof(DateTime),
                "ACTIVE", typeof(bool), "CREATION_USER_ID", typeof(long), "CREATION_DT", typeof(DateTime),
                "UPDATE_USER_ID", typeof(long), "UPDATE_DT", typeof(DateTime)) { }

            /// <summary>
            /// DataTable calls this for each row it builds, whether through NewRow or while
            /// loading, so every row of PAD_DATE is a PAD_DATERow and can be cast to that class.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PAD_DATERow(builder);
            }
        }

        public class PAD_DATERow : DataRow
        {
            internal PAD_DATERow(DataRowBuilder builder) : base(builder) { }
            public string LOSS_GUID_TX { get { return (string)this["LOSS_GUID_TX"]; } set { this["LOSS_GUID_TX"] = value; } }
            public string DT_CD { get { return (string)this["DT_CD"]; } set { this["DT_CD"] = value; } }
            public string DT_NM { get { return (string)this["DT_NM"]; } set { this["DT_NM"] = value; } }
            /// <summary>
            /// The DateTime, bool and long getters unbox directly, so a date that was never set and
            /// still holds DBNull throws InvalidCastException on read. Guard such reads with IsNull
            /// on the column, for example before reading TP_UPDATE_TS.
            /// </summary>
            public DateTime DT_TS { get { return (DateTime)this["DT_TS"]; } set { this["DT_TS"] = value; } }
            public bool IS_TP_TS { get { return (bool)this["IS_TP_TS"]; } set { this["IS_TP_TS"] = value; } }
            public string DT_LAT { get { return (string)this["DT_LAT"]; } set { this["DT_LAT"] = value; } }
            public string DT_LON { get { return (string)this["DT_LON"]; } set { this["DT_LON"] = value; } }
            public string TP_STATUS { get { return (string)this["TP_STATUS"]; } set { this["TP_STATUS"] = value; } }
            public DateTime TP_UPDATE_TS { get { return (DateTime)this["TP_UPDATE_TS"]; } set { this["TP_UPDATE_TS"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public long CREATION_USER_ID { get { return (long)this["CREATION_USER_ID"]; } set { this["CREATION_USER_ID"] = value; } }
            public DateTime CREATION_DT { get { return (DateTime)this["CREATION_DT"]; } set { this["CREATION_DT"] = value; } }
            public long UPDATE_USER_ID { get { return (long)this["UPDATE_USER_ID"]; } set { this["UPDATE_USER_ID"] = value; } }
            public DateTime UPDATE_DT { get { return (DateTime)this["UPDATE_DT"]; } set { this["UPDATE_DT"] = value; } }
        }
        #endregion
    }
}
