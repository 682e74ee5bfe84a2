using System.Collections.Generic;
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
            return Summary(lossId, "SELECT P.ContentName, MR.Reading, MR.EMC, MR.[TimeStamp] FROM VW_TB_MM_POINTS P " +
                "INNER JOIN MOISTUREREADING MR ON MR.ParentId = P.PointId AND IsNull(MR.ACTIVE, 1) = 1 " +
                "WHERE P.LossId = @LossId AND IsNull(P.ACTIVE, 1) = 1 ORDER BY MR.[TimeStamp]");
        }

        /// <summary>
        /// The readings of the psychrometric logs in the loss's active drying chambers, by chamber and log, oldest
        /// first (CHAMBER_NM, LOG_NM, TEMP_DC, RH_DC, GPP_DC, GD_DC, TIMESTAMP): the logs the loss summary charts.
        /// </summary>
        public DataTable GetPsychrometricLogReadings(string lossId)
        {
            return Summary(lossId, "SELECT C.CHAMBER_NM, L.LOG_NM, D.TEMP_DC, D.RH_DC, D.GPP_DC, D.GD_DC, D.[TIMESTAMP] " +
                "FROM DRY_CHAMBER C INNER JOIN DRY_LOG L ON L.CHAMBER_GUID_TX = C.GUID_TX AND IsNull(L.ACTIVE, 1) = 1 " +
                "INNER JOIN DRY_LOG_DETAIL D ON D.PARENT_ID_TX = L.GUID_TX AND IsNull(D.ACTIVE, 1) = 1 " +
                "WHERE C.PARENT_ID_TX = @LossId AND IsNull(C.ACTIVE, 1) = 1 ORDER BY C.CHAMBER_NM, L.LOG_NM, D.[TIMESTAMP]");
        }

        /// <summary>
        /// The active moisture points of the loss's rooms, by room and point number (AreaId, PointId, Point_Tx,
        /// ContentName, PEMC): where the quick links take readings.
        /// </summary>
        public DataTable GetMoisturePoints(string lossId)
        {
            return Summary(lossId, "SELECT P.AreaId, P.PointId, MMP.Point_Tx, P.ContentName, MMP.PEMC FROM VW_TB_MM_POINTS P " +
                "INNER JOIN MoistureMappingPoints MMP ON MMP.UniqueId = P.PointId WHERE P.LossId = @LossId AND IsNull(P.ACTIVE, 1) = 1 " +
                "ORDER BY P.AreaId, MMP.Point_Tx");
        }

        /// <summary>
        /// The active levels of the loss with their active rooms and the rooms' figures (LEVEL_NM, AREA_NM, CLS_ID_NB,
        /// CAT_ID_NB, square, linear and affected feet): the floor plans of the loss summary.
        /// </summary>
        public DataTable GetFloorPlanSummary(string lossId)
        {
            return Summary(lossId, "SELECT DL.LEVEL_NM, DA.AREA_NM, DA.CLS_ID_NB, DA.CAT_ID_NB, DA.AREA_SQ_FEET_DC, DA.AREA_LN_FEET_DC, " +
                "DA.AREA_AFFECTED_SQ_FEET, DA.AREA_AFFECTED_LN_FEET FROM DRY_LEVEL DL LEFT JOIN DRY_AREA DA ON DA.PARENT_ID_TX = DL.GUID_TX " +
                "AND IsNull(DA.ACTIVE, 1) = 1 WHERE DL.PARENT_ID_TX = @LossId AND IsNull(DL.ACTIVE, 1) = 1 ORDER BY DL.LEVEL_NM, DA.AREA_ID_NB");
        }

        /// <summary>
        /// The active drying chambers of the loss with the number of their rooms, their class factor and dry-out
        /// (CHAMBER_NM, CHAMBER_DESC, ROOMS, CLASS_FACTOR, DRYOUT_CONFIRM_IN, DRYOUT_TS).
        /// </summary>
        public DataTable GetChamberSummary(string lossId)
        {
            return Summary(lossId, "SELECT C.CHAMBER_NM, C.CHAMBER_DESC, (SELECT COUNT(*) FROM DRY_CHAMBER_AREA CA WHERE CA.CHAMBER_ID_NB = C.CHAMBER_ID_NB) AS ROOMS, " +
                "C.CLASS_FACTOR, C.DRYOUT_CONFIRM_IN, C.DRYOUT_TS FROM DRY_CHAMBER C WHERE C.PARENT_ID_TX = @LossId AND IsNull(C.ACTIVE, 1) = 1 ORDER BY C.CHAMBER_NM");
        }

        /// <summary>
        /// The active trips of the loss, in order, with the number of moisture and psychrometric readings taken in each
        /// (TRIP_DAY, TRIP_NB, MIN_DT, MOISTURE_READINGS, LOG_READINGS).
        /// </summary>
        public DataTable GetTripSummary(string lossId)
        {
            return Summary(lossId, "SELECT T.TRIP_DAY, T.TRIP_NB, T.MIN_DT, " +
                "(SELECT COUNT(*) FROM MOISTUREREADING MR WHERE MR.TRIPID = T.TRIP_ID_NB AND IsNull(MR.ACTIVE, 1) = 1) AS MOISTURE_READINGS, " +
                "(SELECT COUNT(*) FROM DRY_LOG_DETAIL D WHERE D.TRIPID = T.TRIP_ID_NB AND IsNull(D.ACTIVE, 1) = 1) AS LOG_READINGS " +
                "FROM DRY_TRIP T WHERE T.LOSS_GUID_TX = @LossId AND IsNull(T.ACTIVE, 1) = 1 ORDER BY T.TRIP_DAY, T.TRIP_NB");
        }

        /// <summary>
        /// The rules (RULE_STATUS) that apply to the loss and that it fails: those whose stored query ({0} the loss id)
        /// returns a value, by their code, with the loss as their parent and the rule's type.
        /// </summary>
        public List<ExportRuleStatus> GetRuleStatuses(string lossId)
        {
            List<ExportRuleStatus> statuses = new List<ExportRuleStatus>();
            foreach (DataRow row in Summary(lossId, "SELECT R.RULE_TYPE_CD, R.TEXT_CODE, R.QUERY_TX FROM RULE_STATUS R WHERE IsNull(R.ACTIVE, 1) = 1 " +
                "AND (IsNull(R.FRANID, '') = '' OR R.FRANID IN (SELECT L.FRANID FROM LOSS L WHERE L.GUID_TX = @LossId)) ORDER BY R.RULE_ID_NB").Rows)
            {
                string query = row["QUERY_TX"].ToString();
                if (query.Length > 0 && Bridge.CommonDataUtils.GetQueryValue(query.Replace("{0}", lossId)))
                    statuses.Add(new ExportRuleStatus { TextCode = row["TEXT_CODE"].ToString(), ParentId = lossId, ParentType = row["RULE_TYPE_CD"].ToString() });
            }
            return statuses;
        }

        /// <summary>
        /// Runs a query of the loss summary with the loss's id as @LossId.
        /// </summary>
        private DataTable Summary(string lossId, string sql)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(sql);
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            return Bridge.DBFactory.ExecuteTable(command);
        }
        #endregion
    }
}
