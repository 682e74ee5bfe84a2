using System.Data;

namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        #region Loss summary and quick links
        /// <summary>
        /// The moisture readings of the loss's active points, oldest first, with the material of each point
        /// (ContentName, Reading, EMC, TimeStamp): the readings the loss summary charts.
        /// </summary>
        public DataTable GetMoistureChartReadings(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT P.ContentName, MR.Reading, MR.EMC, MR.[TimeStamp] FROM VW_TB_MM_POINTS P " +
                "INNER JOIN MOISTUREREADING MR ON MR.ParentId = P.PointId AND IsNull(MR.ACTIVE, 1) = 1 " +
                "WHERE P.LossId = @LossId AND IsNull(P.ACTIVE, 1) = 1 ORDER BY MR.[TimeStamp]");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The readings of the psychrometric logs in the loss's active drying chambers, by chamber and log, oldest
        /// first (CHAMBER_NM, LOG_NM, TEMP_DC, RH_DC, GPP_DC, GD_DC, TIMESTAMP): the logs the loss summary charts.
        /// </summary>
        public DataTable GetPsychrometricLogReadings(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT C.CHAMBER_NM, L.LOG_NM, D.TEMP_DC, D.RH_DC, D.GPP_DC, D.GD_DC, D.[TIMESTAMP] " +
                "FROM DRY_CHAMBER C INNER JOIN DRY_LOG L ON L.CHAMBER_GUID_TX = C.GUID_TX AND IsNull(L.ACTIVE, 1) = 1 " +
                "INNER JOIN DRY_LOG_DETAIL D ON D.PARENT_ID_TX = L.GUID_TX AND IsNull(D.ACTIVE, 1) = 1 " +
                "WHERE C.PARENT_ID_TX = @LossId AND IsNull(C.ACTIVE, 1) = 1 ORDER BY C.CHAMBER_NM, L.LOG_NM, D.[TIMESTAMP]");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The active moisture points of the loss's rooms, by room and point number (AreaId, PointId, Point_Tx,
        /// ContentName, PEMC): where the quick links take readings.
        /// </summary>
        public DataTable GetMoisturePoints(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT P.AreaId, P.PointId, MMP.Point_Tx, P.ContentName, MMP.PEMC FROM VW_TB_MM_POINTS P " +
                "INNER JOIN MoistureMappingPoints MMP ON MMP.UniqueId = P.PointId WHERE P.LossId = @LossId AND IsNull(P.ACTIVE, 1) = 1 " +
                "ORDER BY P.AreaId, MMP.Point_Tx");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            return Bridge.DBFactory.ExecuteTable(command);
        }
        #endregion
    }
}
