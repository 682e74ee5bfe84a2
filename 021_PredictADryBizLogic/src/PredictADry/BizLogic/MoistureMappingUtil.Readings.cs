using System;
using System.Data;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// Readings and materials of the moisture map: the readings of a point, the values a new reading starts from,
    /// the materials of the franchise and the EMC of the points handed on to their readings.
    /// </summary>
    public partial class MoistureMappingUtil
    {
        #region Materials
        /// <summary>
        /// The materials last read by GetContents; set it to null to read them again.
        /// </summary>
        public MoistureContents Contents { get; set; }

        /// <summary>
        /// The materials of the franchise and primary account (kept in Contents until it is cleared).
        /// The stored materials are not kept per insurance company, so every insurance company has the same.
        /// </summary>
        public MoistureContents GetContents(string franId, string insuranceCompany, string primaryAccount)
        {
            try
            {
                if (Contents == null)
                    Contents = new MoistureContents(franId, primaryAccount, Bridge.DBFactory);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return Contents;
        }

        /// <summary>
        /// The EMC of the latest reading in the loss taken at a point of this material; null when there is none.
        /// </summary>
        public double? GetLatestEMCValue(string lossId, long materialId)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT TOP 1 MR.EMC FROM MOISTUREREADING MR
                    INNER JOIN VW_TB_MM_POINTS P ON P.PointId = MR.ParentId
                    WHERE P.LossId = @LossId AND P.ContentId = @MaterialId AND IsNull(P.ACTIVE, 1) = 1
                      AND IsNull(MR.ACTIVE, 1) = 1 AND MR.EMC > 0
                    ORDER BY MR.[TimeStamp] DESC");
                Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
                Bridge.DBFactory.AddParameter(command, "@MaterialId", DbType.Int64, materialId);
                object emc = Bridge.DBFactory.ExecuteScalar(command);
                if (emc != null && emc != DBNull.Value)
                    return Convert.ToDouble(emc);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return null;
        }
        #endregion

        #region Readings
        /// <summary>
        /// The active readings of a point, the latest first, each with its goal (GoalEmc): the EMC of the point,
        /// else that of its material in the franchise.
        /// </summary>
        public MoistureReadings GetMoistureReadingPoints(string pointId, string franId, string insuranceCompany)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT MR.*, IsNull(MMP.PEMC, DMC.EMC_VAL_DC) AS GOAL_EMC
                FROM MOISTUREREADING MR
                INNER JOIN MoistureMappingPoints MMP ON MMP.UniqueId = MR.ParentId
                LEFT JOIN DRY_MOISTURE_CONTENT DMC ON DMC.CONTENT_ID_NB = MMP.ContentId AND DMC.FRANID = @FranId AND IsNull(DMC.ACTIVE, 1) = 1
                WHERE MR.ParentId = @PointId AND IsNull(MR.ACTIVE, 1) = 1
                ORDER BY MR.[TimeStamp] DESC");
            Bridge.DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            Bridge.DBFactory.AddParameter(command, "@PointId", DbType.String, pointId ?? string.Empty);
            return new MoistureReadings(command, Bridge.DBFactory);
        }

        /// <summary>
        /// True when the point has an active reading.
        /// </summary>
        public bool IsPrevReadingsPresent(string pointId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT COUNT(*) FROM MOISTUREREADING WHERE ParentId = @PointId AND IsNull(ACTIVE, 1) = 1");
            Bridge.DBFactory.AddParameter(command, "@PointId", DbType.String, pointId ?? string.Empty);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command)) > 0;
        }

        /// <summary>
        /// The height of the point's latest reading, which a new reading starts from; 0 when it has none.
        /// </summary>
        public double GetLastHeightValue(string pointId)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT TOP 1 Height FROM MOISTUREREADING
                    WHERE ParentId = @PointId AND IsNull(ACTIVE, 1) = 1 ORDER BY [TimeStamp] DESC");
                Bridge.DBFactory.AddParameter(command, "@PointId", DbType.String, pointId ?? string.Empty);
                object height = Bridge.DBFactory.ExecuteScalar(command);
                if (height != null && height != DBNull.Value)
                    return Convert.ToDouble(height);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return 0;
        }

        /// <summary>
        /// Hands the EMC of each active point of the loss (PEMC) on to its active readings. A reading taken with a
        /// meter has the EMC of the meter's scale: it keeps it unless <paramref name="isMeterReadingsIncluded"/>.
        /// </summary>
        public void SetMoistureEMCCascade(string lossId, bool isMeterReadingsIncluded)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(@"UPDATE MOISTUREREADING
                    SET EMC = (SELECT MMP.PEMC FROM MoistureMappingPoints MMP WHERE MMP.UniqueId = MOISTUREREADING.ParentId)
                    WHERE IsNull(ACTIVE, 1) = 1
                      AND ParentId IN (SELECT P.PointId FROM VW_TB_MM_POINTS P WHERE P.LossId = @LossId AND IsNull(P.ACTIVE, 1) = 1)
                      AND EXISTS (SELECT 1 FROM MoistureMappingPoints MMP WHERE MMP.UniqueId = MOISTUREREADING.ParentId AND IsNull(MMP.PEMC, 0) > 0)"
                    + (isMeterReadingsIncluded ? string.Empty : " AND IsNull(METERID, '') = ''"));
                Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
                Bridge.DBFactory.ExecuteNonQuery(command);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
        }
        #endregion
    }
}
