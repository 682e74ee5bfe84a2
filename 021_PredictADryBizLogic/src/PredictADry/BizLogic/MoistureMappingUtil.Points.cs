using System;
using System.Data;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// Points of the moisture map of a loss: the meter and EMC a new point of a material starts from, the EMC of a
    /// material handed on to every point of it in the loss.
    /// </summary>
    public partial class MoistureMappingUtil
    {
        #region Points
        /// <summary>
        /// The meter (PMETERID), its EMC (STANDARD_EMC) and the goal (PEMC) of the point of this material in the loss
        /// last saved with a meter: one row, or none when no point of the material has a meter.
        /// </summary>
        public DataTable GetDefaultMeterDSForNewPoint(string lossId, long materialId)
        {
            DataTable table = new DataTable("DefaultMeter");
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT TOP 1 MMP.PMETERID, MMP.STANDARD_EMC, MMP.PEMC
                    FROM MoistureMappingPoints MMP
                    INNER JOIN VW_TB_MM_POINTS P ON P.PointId = MMP.UniqueId
                    WHERE P.LossId = @LossId AND MMP.ContentId = @MaterialId AND IsNull(MMP.Active, 1) = 1
                      AND IsNull(MMP.PMETERID, '') <> ''
                    ORDER BY MMP.UPDATE_DT DESC");
                Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
                Bridge.DBFactory.AddParameter(command, "@MaterialId", DbType.Int64, materialId);
                table = Bridge.DBFactory.ExecuteTable(command);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return table;
        }

        /// <summary>
        /// Every active point of this material in the loss gets <paramref name="emc"/> as its goal (PEMC).
        /// </summary>
        public void SetEMCValueForMaterialInLoss(string lossId, long materialId, double emc)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(@"UPDATE MoistureMappingPoints SET PEMC = @Emc
                    WHERE ContentId = @MaterialId AND IsNull(Active, 1) = 1
                      AND UniqueId IN (SELECT P.PointId FROM VW_TB_MM_POINTS P WHERE P.LossId = @LossId)");
                Bridge.DBFactory.AddParameter(command, "@Emc", DbType.Double, emc);
                Bridge.DBFactory.AddParameter(command, "@MaterialId", DbType.Int64, materialId);
                Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
                Bridge.DBFactory.ExecuteNonQuery(command);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
        }

        /// <summary>
        /// The goal EMC of a material in the loss: the EMC of its latest reading there, else the EMC of the material.
        /// </summary>
        public double GetGoalEMC(string lossId, long materialId)
        {
            double? latest = GetLatestEMCValue(lossId, materialId);
            if (latest.HasValue) return latest.Value;
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand("SELECT EMC_VAL_DC FROM DRY_MOISTURE_CONTENT WHERE CONTENT_ID_NB = @MaterialId");
                Bridge.DBFactory.AddParameter(command, "@MaterialId", DbType.Int64, materialId);
                object emc = Bridge.DBFactory.ExecuteScalar(command);
                if (emc != null && emc != DBNull.Value) return Convert.ToDouble(emc);
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return 0;
        }
        #endregion
    }
}
