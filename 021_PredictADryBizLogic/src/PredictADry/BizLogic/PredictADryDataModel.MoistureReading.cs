/*
 * Typed table and row for MOISTUREREADING, the widest of the moisture tables at thirteen columns.
 * The constructor passes the table name and alternating column names and types to ModelTable, and
 * NewRowFromBuilder makes each row a MOISTUREREADINGRow. Every column has a property of the
 * declared type that casts the cell from the string indexer and writes the value back unchanged.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region MOISTUREREADING
        public class MOISTUREREADINGDataTable : ModelTable<MOISTUREREADINGRow>
        {
            /// <summary>
            /// The names here are mixed-case (UniqueId, Height_Tx, METERID) and have to match the
            /// strings used in the row properties, because a name the table cannot find makes the
            /// indexer throw ArgumentException on the first read. Height (double) and Height_Tx
            /// (string) are separate columns, and writing one does not update the other.
            /// </summary>
            public MOISTUREREADINGDataTable() : base("MOISTUREREADING", "UniqueId", typeof(string), "ParentId", typeof(string),
                "Reading", typeof(double), "EMC", typeof(double), "TimeStamp", typeof(DateTime), "TRIPID", typeof(long),
                "ACTIVE", typeof(bool), "STANDARD_EMC", typeof(double), "Height", typeof(double), "Height_Tx", typeof(string),
                "Temperature", typeof(double), "VapourPressure", typeof(double), "METERID", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MOISTUREREADINGRow(builder);
            }
        }

        public class MOISTUREREADINGRow : DataRow
        {
            internal MOISTUREREADINGRow(DataRowBuilder builder) : base(builder) { }
            public string UniqueId { get { return (string)this["UniqueId"]; } set { this["UniqueId"] = value; } }
            public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
            public double Reading { get { return (double)this["Reading"]; } set { this["Reading"] = value; } }
            public double EMC { get { return (double)this["EMC"]; } set { this["EMC"] = value; } }
            /// <summary>
            /// TimeStamp is returned as stored, with no time-zone conversion here. Like every
            /// property of this row, it throws InvalidCastException when the cell holds DBNull.
            /// </summary>
            public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
            public long TRIPID { get { return (long)this["TRIPID"]; } set { this["TRIPID"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public double STANDARD_EMC { get { return (double)this["STANDARD_EMC"]; } set { this["STANDARD_EMC"] = value; } }
            public double Height { get { return (double)this["Height"]; } set { this["Height"] = value; } }
            public string Height_Tx { get { return (string)this["Height_Tx"]; } set { this["Height_Tx"] = value; } }
            public double Temperature { get { return (double)this["Temperature"]; } set { this["Temperature"] = value; } }
            public double VapourPressure { get { return (double)this["VapourPressure"]; } set { this["VapourPressure"] = value; } }
            public string METERID { get { return (string)this["METERID"]; } set { this["METERID"] = value; } }
        }
        #endregion
    }
}
