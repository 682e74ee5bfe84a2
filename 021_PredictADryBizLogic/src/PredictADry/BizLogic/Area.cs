using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using AreaDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_AREADataTable;
using AreaRow = PredictADry.BizLogic.PredictADryDataModel.DRY_AREARow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A room of a level (table DRY_AREA): the room drawn in the floor planner has the same global id, its class and
    /// category of water damage and its affected surfaces.
    /// </summary>
    public partial class Area : BFTableRow<AreaRow, AreaDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Area() { }

        /// <summary>
        /// The stored area of this global id; a new one, saved by Save, when none is stored.
        /// </summary>
        public Area(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_AREA WHERE GUID_TX = @GlobalId");
            DBFactory.AddParameter(command, "@GlobalId", DbType.String, globalId);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = globalId;
                Row.ACTIVE = true;
            }
        }

        #region Properties
        public string AreaId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
            set { Row.GUID_TX = value; }
        }

        public string AreaName
        {
            get { return Row.GetDataRowColumnValue("AREA_NM", string.Empty); }
            set { Row.AREA_NM = value; }
        }

        /// <summary>
        /// The global id of the area's level.
        /// </summary>
        public string ParentId
        {
            get { return Row.GetDataRowColumnValue("PARENT_ID_TX", string.Empty); }
            set { Row.PARENT_ID_TX = value; }
        }

        public int ClassId
        {
            get { return Row.GetDataRowColumnValue("CLS_ID_NB", 0); }
            set { Row.CLS_ID_NB = value; }
        }

        public int CategoryId
        {
            get { return Row.GetDataRowColumnValue("CAT_ID_NB", 0); }
            set { Row.CAT_ID_NB = value; }
        }

        /// <summary>
        /// Whether the moisture areas of the room are still to be made (they are made when the floor plan is left).
        /// </summary>
        public bool NeedMMCreation
        {
            get { return Row.GetDataRowColumnValue("NEED_MM_CREATION", false); }
            set { Row.NEED_MM_CREATION = value; }
        }

        /// <summary>
        /// Whether the area is checked in a list of areas (not stored).
        /// </summary>
        public bool IsChecked { get; set; }

        public string LevelName
        {
            get
            {
                IDbCommand command = DBFactory.GetCommand("SELECT LEVEL_NM FROM DRY_LEVEL WHERE GUID_TX = @LevelId");
                DBFactory.AddParameter(command, "@LevelId", DbType.String, ParentId);
                return Convert.ToString(DBFactory.ExecuteScalar(command));
            }
        }

        /// <summary>
        /// The height of the room drawn for this area, 0 when none is drawn.
        /// </summary>
        public float Height
        {
            get
            {
                IDbCommand command = DBFactory.GetCommand("SELECT Height FROM FloorObject WHERE UniqueId = @AreaId");
                DBFactory.AddParameter(command, "@AreaId", DbType.String, AreaId);
                object height = DBFactory.ExecuteScalar(command);
                return height == null || height == DBNull.Value ? 0f : Convert.ToSingle(height);
            }
        }

        /// <summary>
        /// Whether the room drawn for this area has its moisture areas (floor, ceiling, walls).
        /// </summary>
        public bool HasMoistureAreas
        {
            get
            {
                IDbCommand command = DBFactory.GetCommand(@"SELECT COUNT(*) FROM FloorObject
                    WHERE ParentId = @AreaId AND [Type] = 'MoistureArea' AND ISNULL(Active, 1) = 1");
                DBFactory.AddParameter(command, "@AreaId", DbType.String, AreaId);
                return Convert.ToInt32(DBFactory.ExecuteScalar(command)) > 0;
            }
        }
        #endregion
    }

    /// <summary>
    /// The active areas of a level.
    /// </summary>
    public class Areas : BFTableRows<Area, AreaDataTable, AreaRow>
    {
        public Areas(string levelId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_AREA WHERE PARENT_ID_TX = @LevelId AND ISNULL(ACTIVE, 1) = 1 ORDER BY AREA_NM");
            DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId);
            FillTable(command);
        }
    }
}
