/*
 * Typed table and row for DRY_AREA. A row pairs an in-memory, auto-numbered id with the GUID_TX
 * and PARENT_ID_TX text ids, and carries the area's measurements, affected amounts and
 * percentages, class, and factor and index values. The constructor declares the columns in
 * name/type pairs and then turns AREA_ID_NB into an auto-increment column. NewRowFromBuilder makes
 * each row the table builds a DRY_AREARow. The row's properties unbox each column straight to its
 * declared type, so every property type has to match its column.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_AREA
        public class DRY_AREADataTable : ModelTable<DRY_AREARow>
        {
            /// <summary>
            /// Forty-seven columns follow the table name as name/type pairs. Most numbers are
            /// double, but the four AREA_AFFECTED and AFF_ PERCENT columns are float, and
            /// CLS_ID_NB, CAT_ID_NB, AREA_OBST_NB and REC_CLASS are int. Changing a type here
            /// without changing its property breaks that property's cast.
            /// </summary>
            public DRY_AREADataTable() : base("DRY_AREA", "AREA_ID_NB", typeof(long), "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string),
                "AREA_NM", typeof(string), "CLS_ID_NB", typeof(int), "CAT_ID_NB", typeof(int), "ACTIVE", typeof(bool),
                "AREA_SQ_FEET_DC", typeof(double), "AREA_LN_FEET_DC", typeof(double), "AREA_CB_FEET_DC", typeof(double),
                "AREA_AFFECTED_SQ_FEET", typeof(float), "AREA_AFFECTED_LN_FEET", typeof(float), "AFF_SQ_FT_PERCENT_DC", typeof(float),
                "AFF_LN_FT_PERCENT_DC", typeof(float), "AREA_OBST_NB", typeof(int), "FLOOR_SQFT", typeof(double), "CEIL_SQFT", typeof(double),
                "WALL_SQFT", typeof(double), "LOWER_WALL_SQFT", typeof(double), "TOT_SQFT", typeof(double),
                "FLOOR_AFF_SQFT_DC", typeof(double), "FLOOR_AFF_SQFT_PER", typeof(double), "CEIL_AFF_SQFT_DC", typeof(double),
                "CEIL_AFF_SQFT_PER", typeof(double), "WALL_AFF_SQFT_DC", typeof(double), "WALL_AFF_SQFT_PER", typeof(double),
                "LOWER_WALL_AFF_SQFT_DC", typeof(double), "LOWER_WALL_AFF_SQFT_PER", typeof(double), "TOT_AFF_SQFT_DC", typeof(double),
                "TOT_AFF_SQFT_PER", typeof(double), "FLOOR_WET_ONLY", typeof(bool), "SIG_ABSORB", typeof(bool), "REC_CLASS", typeof(int),
                "CLASS_FACTOR", typeof(double), "BC_INDEX", typeof(double), "BC_FACTOR", typeof(double), "BOD_INDEX", typeof(double),
                "BOD_FACTOR", typeof(double), "HVAC_INDEX", typeof(double), "HVAC_FACTOR", typeof(double), "TBE_INDEX", typeof(double),
                "TBE_FACTOR", typeof(double), "WC_INDEX", typeof(double), "WEATHER_FACTOR", typeof(double), "DTL_DEHHU_CALC", typeof(bool),
                "NEED_MM_CREATION", typeof(bool), "AM_NOTE_TX", typeof(string))
            {
                // This must follow the base constructor, because the column only exists once the
                // base has added it; otherwise the indexer yields null. With the default seed 0
                // and step 1, the first three rows this table instance creates get 0, 1 and 2.
                // Since long is an integer type, the column keeps long. On a non-integer column,
                // setting AutoIncrement would coerce the type to Int32 and the (long) cast in the
                // getter would fail.
                Columns["AREA_ID_NB"].AutoIncrement = true;
            }

            /// <summary>
            /// Makes every row this table builds a DRY_AREARow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_AREARow(builder);
            }
        }

        /// <summary>
        /// Each property unboxes the stored value directly. A column holding DBNull therefore
        /// throws InvalidCastException on read; no default is returned.
        /// </summary>
        public class DRY_AREARow : DataRow
        {
            /// <summary>
            /// Internal, so rows come from the table rather than from outside this assembly.
            /// </summary>
            internal DRY_AREARow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Reads the number the table's counter gave the row; that number exists only in this
            /// table object, unlike GUID_TX.
            /// </summary>
            public long AREA_ID_NB { get { return (long)this["AREA_ID_NB"]; } set { this["AREA_ID_NB"] = value; } }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string AREA_NM { get { return (string)this["AREA_NM"]; } set { this["AREA_NM"] = value; } }
            public int CLS_ID_NB { get { return (int)this["CLS_ID_NB"]; } set { this["CLS_ID_NB"] = value; } }
            public int CAT_ID_NB { get { return (int)this["CAT_ID_NB"]; } set { this["CAT_ID_NB"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            /// <summary>
            /// The square, linear and cubic feet amounts are doubles, while the affected amounts a
            /// few columns below are floats.
            /// </summary>
            public double AREA_SQ_FEET_DC { get { return (double)this["AREA_SQ_FEET_DC"]; } set { this["AREA_SQ_FEET_DC"] = value; } }
            public double AREA_LN_FEET_DC { get { return (double)this["AREA_LN_FEET_DC"]; } set { this["AREA_LN_FEET_DC"] = value; } }
            public double AREA_CB_FEET_DC { get { return (double)this["AREA_CB_FEET_DC"]; } set { this["AREA_CB_FEET_DC"] = value; } }
            /// <summary>
            /// Unboxing needs the exact type: the column stores a float, so a (double) cast here
            /// would throw even though float widens to double in ordinary arithmetic.
            /// </summary>
            public float AREA_AFFECTED_SQ_FEET { get { return (float)this["AREA_AFFECTED_SQ_FEET"]; } set { this["AREA_AFFECTED_SQ_FEET"] = value; } }
            public float AREA_AFFECTED_LN_FEET { get { return (float)this["AREA_AFFECTED_LN_FEET"]; } set { this["AREA_AFFECTED_LN_FEET"] = value; } }
            /// <summary>
            /// The affected percentages are float as well, matching their column types.
            /// </summary>
            public float AFF_SQ_FT_PERCENT_DC { get { return (float)this["AFF_SQ_FT_PERCENT_DC"]; } set { this["AFF_SQ_FT_PERCENT_DC"] = value; } }
            public float AFF_LN_FT_PERCENT_DC { get { return (float)this["AFF_LN_FT_PERCENT_DC"]; } set { this["AFF_LN_FT_PERCENT_DC"] = value; } }
            public int AREA_OBST_NB { get { return (int)this["AREA_OBST_NB"]; } set { this["AREA_OBST_NB"] = value; } }
            /// <summary>
            /// The floor, ceiling, wall, lower-wall and total square-foot columns, and their
            /// affected amounts and percentages below, are all doubles.
            /// </summary>
            public double FLOOR_SQFT { get { return (double)this["FLOOR_SQFT"]; } set { this["FLOOR_SQFT"] = value; } }
            public double CEIL_SQFT { get { return (double)this["CEIL_SQFT"]; } set { this["CEIL_SQFT"] = value; } }
            public double WALL_SQFT { get { return (double)this["WALL_SQFT"]; } set { this["WALL_SQFT"] = value; } }
            public double LOWER_WALL_SQFT { get { return (double)this["LOWER_WALL_SQFT"]; } set { this["LOWER_WALL_SQFT"] = value; } }
            public double TOT_SQFT { get { return (double)this["TOT_SQFT"]; } set { this["TOT_SQFT"] = value; } }
            public double FLOOR_AFF_SQFT_DC { get { return (double)this["FLOOR_AFF_SQFT_DC"]; } set { this["FLOOR_AFF_SQFT_DC"] = value; } }
            public double FLOOR_AFF_SQFT_PER { get { return (double)this["FLOOR_AFF_SQFT_PER"]; } set { this["FLOOR_AFF_SQFT_PER"] = value; } }
            public double CEIL_AFF_SQFT_DC { get { return (double)this["CEIL_AFF_SQFT_DC"]; } set { this["CEIL_AFF_SQFT_DC"] = value; } }
            public double CEIL_AFF_SQFT_PER { get { return (double)this["CEIL_AFF_SQFT_PER"]; } set { this["CEIL_AFF_SQFT_PER"] = value; } }
            public double WALL_AFF_SQFT_DC { get { return (double)this["WALL_AFF_SQFT_DC"]; } set { this["WALL_AFF_SQFT_DC"] = value; } }
            public double WALL_AFF_SQFT_PER { get { return (double)this["WALL_AFF_SQFT_PER"]; } set { this["WALL_AFF_SQFT_PER"] = value; } }
            public double LOWER_WALL_AFF_SQFT_DC { get { return (double)this["LOWER_WALL_AFF_SQFT_DC"]; } set { this["LOWER_WALL_AFF_SQFT_DC"] = value; } }
            public double LOWER_WALL_AFF_SQFT_PER { get { return (double)this["LOWER_WALL_AFF_SQFT_PER"]; } set { this["LOWER_WALL_AFF_SQFT_PER"] = value; } }
            public double TOT_AFF_SQFT_DC { get { return (double)this["TOT_AFF_SQFT_DC"]; } set { this["TOT_AFF_SQFT_DC"] = value; } }
            public double TOT_AFF_SQFT_PER { get { return (double)this["TOT_AFF_SQFT_PER"]; } set { this["TOT_AFF_SQFT_PER"] = value; } }
            /// <summary>
            /// The bool flags read as DBNull and throw when unset; they do not fall back to false.
            /// </summary>
            public bool FLOOR_WET_ONLY { get { return (bool)this["FLOOR_WET_ONLY"]; } set { this["FLOOR_WET_ONLY"] = value; } }
            public bool SIG_ABSORB { get { return (bool)this["SIG_ABSORB"]; } set { this["SIG_ABSORB"] = value; } }
            /// <summary>
            /// REC_CLASS is int, unlike the double CLASS_FACTOR that follows it.
            /// </summary>
            public int REC_CLASS { get { return (int)this["REC_CLASS"]; } set { this["REC_CLASS"] = value; } }
            public double CLASS_FACTOR { get { return (double)this["CLASS_FACTOR"]; } set { this["CLASS_FACTOR"] = value; } }
            /// <summary>
            /// Each INDEX and FACTOR column is a double.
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
            public bool DTL_DEHHU_CALC { get { return (bool)this["DTL_DEHHU_CALC"]; } set { this["DTL_DEHHU_CALC"] = value; } }
            public bool NEED_MM_CREATION { get { return (bool)this["NEED_MM_CREATION"]; } set { this["NEED_MM_CREATION"] = value; } }
            /// <summary>
            /// The last of the forty-seven columns; a DBNull note throws rather than reading as
            /// empty.
            /// </summary>
            public string AM_NOTE_TX { get { return (string)this["AM_NOTE_TX"]; } set { this["AM_NOTE_TX"] = value; } }
        }
        #endregion
    }
}
