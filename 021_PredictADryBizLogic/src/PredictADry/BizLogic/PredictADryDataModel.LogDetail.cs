/*
 * Defines a typed readings table and a derived table for outside readings that reuses its columns.
 * DRY_LOG_DETAILDataTable lists the columns and makes LOG_DETAIL_ID_NB auto-increment.
 * DRY_OUTSIDE_LOG_DETAILDataTable runs that same constructor and then renames itself, and both its
 * GetRowType and its NewRowFromBuilder return DRY_OUTSIDE_LOG_DETAILRow, which only inherits the
 * base row's accessors. All getters cast directly, so a null column throws when it is read.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_LOG_DETAIL
        /// <summary>
        /// The readings of the psychrometric logs (outside and unaffected ones in DRY_OUTSIDE_LOG_DETAIL): temperature, relative humidity, grains per pound and depression.
        /// </summary>
        public class DRY_LOG_DETAILDataTable : ModelTable<DRY_LOG_DETAILRow>
        {
            /// <summary>
            /// TRIPID and DEHU_ID_NB are long columns unboxed as long. An int passed to a setter is
            /// converted to the column's type by the DataColumn, so later reads still match the
            /// cast.
            /// </summary>
            public DRY_LOG_DETAILDataTable() : base("DRY_LOG_DETAIL", "LOG_DETAIL_ID_NB", typeof(long), "GUID_TX", typeof(string),
                "PARENT_ID_TX", typeof(string), "TEMP_DC", typeof(double), "RH_DC", typeof(double),
                "GPP_DC", typeof(double), "TIMESTAMP", typeof(DateTime), "TRIPID", typeof(long),
                "ACTIVE", typeof(bool), "GD_DC", typeof(double), "DEHU_ID_NB", typeof(long),
                "DEHU_READING", typeof(double))
            {
                // The database numbers new rows (IDENTITY); Save does not write this column.
                Columns["LOG_DETAIL_ID_NB"].AutoIncrement = true;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_LOG_DETAILRow(builder);
            }
        }

        public class DRY_LOG_DETAILRow : DataRow
        {
            internal DRY_LOG_DETAILRow(DataRowBuilder builder) : base(builder) { }
            public long LOG_DETAIL_ID_NB { get { return (long)this["LOG_DETAIL_ID_NB"]; } set { this["LOG_DETAIL_ID_NB"] = value; } }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public double TEMP_DC { get { return (double)this["TEMP_DC"]; } set { this["TEMP_DC"] = value; } }
            public double RH_DC { get { return (double)this["RH_DC"]; } set { this["RH_DC"] = value; } }
            public double GPP_DC { get { return (double)this["GPP_DC"]; } set { this["GPP_DC"] = value; } }
            public DateTime TIMESTAMP { get { return (DateTime)this["TIMESTAMP"]; } set { this["TIMESTAMP"] = value; } }
            public long TRIPID { get { return (long)this["TRIPID"]; } set { this["TRIPID"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public double GD_DC { get { return (double)this["GD_DC"]; } set { this["GD_DC"] = value; } }
            public long DEHU_ID_NB { get { return (long)this["DEHU_ID_NB"]; } set { this["DEHU_ID_NB"] = value; } }
            public double DEHU_READING { get { return (double)this["DEHU_READING"]; } set { this["DEHU_READING"] = value; } }
        }

        /// <summary>
        /// The readings of the outside and unaffected logs: the columns of DRY_LOG_DETAIL.
        /// </summary>
        public class DRY_OUTSIDE_LOG_DETAILDataTable : DRY_LOG_DETAILDataTable
        {
            /// <summary>
            /// The implicit base call builds every DRY_LOG_DETAIL column and the auto-increment
            /// first, and only the name changes afterwards. This lets both tables sit in one
            /// DataSet, which rejects two tables with the same name.
            /// </summary>
            public DRY_OUTSIDE_LOG_DETAILDataTable()
            {
                TableName = "DRY_OUTSIDE_LOG_DETAIL";
            }

            /// <summary>
            /// DataTable creates its typed row arrays, such as the ones Select returns, with this
            /// element type. It must therefore match the row type that NewRowFromBuilder returns.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(DRY_OUTSIDE_LOG_DETAILRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_OUTSIDE_LOG_DETAILRow(builder);
            }
        }

        public class DRY_OUTSIDE_LOG_DETAILRow : DRY_LOG_DETAILRow
        {
            /// <summary>
            /// Internal like the base row's constructor, so only code in this assembly creates
            /// these rows.
            /// </summary>
            internal DRY_OUTSIDE_LOG_DETAILRow(DataRowBuilder builder) : base(builder) { }
        }
        #endregion
    }
}
