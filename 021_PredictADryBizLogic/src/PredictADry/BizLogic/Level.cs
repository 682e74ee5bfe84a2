using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LevelDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_LEVELDataTable;
using LevelRow = PredictADry.BizLogic.PredictADryDataModel.DRY_LEVELRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A level (floor) of a loss (table DRY_LEVEL), whose floor plan holds its rooms (areas).
    /// </summary>
    public class Level : BFTableRow<LevelRow, LevelDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Level() { }

        /// <summary>
        /// The stored level of this global id; a new active one, saved by Save, when none is stored.
        /// </summary>
        public Level(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_LEVEL WHERE GUID_TX = @GlobalId");
            DBFactory.AddParameter(command, "@GlobalId", DbType.String, globalId);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = globalId;
                Row.ACTIVE = true;
            }
        }

        public string Id
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }
    }

    /// <summary>
    /// The active levels of a loss, by name.
    /// </summary>
    public class Levels : BFTableRows<Level, LevelDataTable, LevelRow>
    {
        public Levels(string lossId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_LEVEL WHERE PARENT_ID_TX = @LossId AND ISNULL(ACTIVE, 1) = 1 ORDER BY LEVEL_NM");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            FillTable(command);
        }
    }
}
