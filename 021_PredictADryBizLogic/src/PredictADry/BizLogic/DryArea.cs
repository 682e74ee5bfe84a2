using System.Data;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The class and category of water damage of the areas of a loss (DataManager.AreaUtil).
    /// </summary>
    public class DryArea
    {
        private const string ClassCategoryQuery = @"SELECT DA.GUID_TX, DA.PARENT_ID_TX, DL.LEVEL_NM, DA.AREA_NM, DA.CLS_ID_NB, DA.CAT_ID_NB,
                DA.AREA_SQ_FEET_DC, DA.AREA_LN_FEET_DC, DA.AREA_AFFECTED_SQ_FEET, DA.AREA_AFFECTED_LN_FEET,
                ISNULL(DA.FLOOR_WET_ONLY, 0) AS FLOOR_WET_ONLY, ISNULL(DA.SIG_ABSORB, 0) AS SIG_ABSORB
            FROM DRY_AREA DA INNER JOIN DRY_LEVEL DL ON DL.GUID_TX = DA.PARENT_ID_TX AND ISNULL(DL.ACTIVE, 1) = 1
            WHERE DL.PARENT_ID_TX = @LossId AND ISNULL(DA.ACTIVE, 1) = 1";

        public DryArea(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The active areas on the active levels of the loss, with their level name, class, category and sizes.
        /// </summary>
        public DataTable GetAreasForClassCategory(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(ClassCategoryQuery + " ORDER BY DL.LEVEL_NM, DA.AREA_NM");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The one area of the loss with this global id, as GetAreasForClassCategory gives it.
        /// </summary>
        public DataTable GetAreaForClassCategory(string lossId, string areaId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(ClassCategoryQuery + " AND DA.GUID_TX = @AreaId");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            Bridge.DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
            return Bridge.DBFactory.ExecuteTable(command);
        }
    }
}
