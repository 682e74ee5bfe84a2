/*
 * Loads and represents area type records from the AreaTypes table. AreaTypes fills its table with
 * the active area types when it is built and lets callers pick a current row by key or by
 * position. Each AreaType wraps one row, either handed in from that collection or loaded by its
 * AreaTypeId. Property getters fall back to defaults instead of throwing, so a row with missing
 * values still yields values.
 */
using ZenveTo.BaseClasses;
using ZenveTo.FloorPlanner.DataUtil.Data;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// AreaTypes class
    /// </summary>
    public class AreaTypes : BFTableRows<AreaType, FloorPlannerDataModel.AreaTypesDataTable, FloorPlannerDataModel.AreaTypesRow>
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="dbFactory"></param>
        public AreaTypes(GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // A NULL Active counts as active, so only rows explicitly set to 0 are left out, and
            // the list comes back sorted by description.
            string sql = "Select * From AreaTypes Where ISNULL(ACTIVE,1)=1 ORDER BY AreaDescription";
            FillTable(sql);
        }

        /// <summary>
        /// Set Current Row using Id of Row
        /// </summary>
        /// <param name="id">AreaTypeId</param>
        public void SetCurrentRow(string id)
        {
            // Looks the row up through the base class indexer by the AreaTypeId key registered in
            // AreaType.initialize.
            CurrentRow = this[id];
        }
        /// <summary>
        /// Selects by position in the filled table, which is in the description order the
        /// constructor loaded.
        /// </summary>
        public void SetCurrentRow(int index)
        {
            CurrentRow = this[index];
        }
    }

    /// <summary>
    /// AreaType class
    /// </summary>
    public class AreaType : BFTableRow<FloorPlannerDataModel.AreaTypesRow, FloorPlannerDataModel.AreaTypesDataTable>
    {

        /// <summary>
        /// Initialize method of class
        /// </summary>
        public override void initialize()
        {
            // AreaTypeId is the single key used for lookups and saves, and changes to this table
            // are not written to the transaction log.
            AddKey("AreaTypeId");
            TableName = "AreaTypes";
            MaintainTransactionLog = false;
        }

        public AreaType()
            : base()
        {
        }

        /// <summary>
        /// parameterized Constructor
        /// </summary>
        /// <param name="dr">AreaType Row of Data Set</param>
        /// <param name="dbfactory">Factory</param>
        public AreaType(FloorPlannerDataModel.AreaTypesRow dr, GenericDataFactory dbfactory)
            : base(dr, dbfactory)
        {
        }
        /// <summary>
        /// parameterized Constructor
        /// </summary>
        /// <param name="areaTypeId">AreaTypeId</param>
        /// <param name="dbFactory">Factory</param>
        public AreaType(string areaTypeId, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sql = "Select * From AreaTypes Where AreaTypeId ='" + SqlLiteral.Escape(areaTypeId) + "'";
            SetRow(sql);
            // The id is assigned after SetRow, so whichever row SetRow leaves, loaded or new,
            // carries the requested AreaTypeId.
            AreaTypeId = areaTypeId;
        }

        public string AreaTypeId
        {
            get
            {
                // Any failure reading the field yields an empty string instead of an exception,
                // and AreaName and AreaDescription behave the same way.
                try
                {
                    return Row.AreaTypeId;
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                Row.AreaTypeId = value;
            }
        }

        public string AreaName
        {
            get
            {
                try { return Row.AreaName; }
                catch { return ""; }
            }
            set { Row.AreaName = value; }
        }

        public string AreaDescription
        {
            get
            {
                try
                {
                    return Row.AreaDescription;
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                Row.AreaDescription = value;
            }
        }

        public bool Active
        {
            get
            {
                try
                {
                    return Row.Active;
                }
                catch
                {
                    // An unreadable Active value counts as active, matching the NULL handling in
                    // the AreaTypes query.
                    return true;
                }
            }
            set { Row.Active = value; }
        }

        /// <summary>
        /// Makes the area name the text shown wherever the object is converted to a string.
        /// </summary>
        public override string ToString()
        {
            return AreaName;
        }



    }
}
