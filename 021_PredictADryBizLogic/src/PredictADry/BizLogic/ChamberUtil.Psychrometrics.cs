using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class ChamberUtil
    {
        #region Constants
        /// <summary>
        /// Sea-level air pressure (hPa), and the ratio of the molar masses of water and dry air.
        /// </summary>
        private const double CON_AIR_PRESSURE = 1013.25;
        private const double CON_WATER_AIR_RATIO = 0.62198;
        private const double CON_GRAINS_PER_POUND = 7000;
        #endregion

        #region Psychrometric arithmetic
        /// <summary>
        /// The grains of water per pound of dry air (GPP) of air at <paramref name="temperature"/> °F and
        /// <paramref name="relativeHumidity"/> %: the saturation pressure of water vapour by the Magnus formula, the
        /// vapour's part of it by the relative humidity, and the humidity ratio at sea-level pressure.
        /// </summary>
        public static double RHtoGR(double temperature, double relativeHumidity)
        {
            double celsius = (temperature - 32) * 5 / 9;
            double saturation = 6.112 * Math.Exp(17.62 * celsius / (243.12 + celsius));
            double vapour = saturation * relativeHumidity / 100;
            return Math.Round(CON_GRAINS_PER_POUND * CON_WATER_AIR_RATIO * vapour / (CON_AIR_PRESSURE - vapour), 1);
        }

        /// <summary>
        /// How many grains per pound a reading lies below the air it is measured against, at its time: a dehumidifier
        /// or HVAC outlet against the chamber's latest reading, the chamber against the latest outside reading.
        /// 0 for other logs, or when there is no reading to measure against.
        /// </summary>
        public static double GetGrainsDepression(string lossId, string chamberId, string logType, double grainsPerPound, DateTime timestamp, GenericDataFactory dbFactory)
        {
            string referenceType;
            switch ((logType ?? string.Empty).Trim().ToUpper())
            {
                case CON_LOG_DEHU:
                case CON_LOG_HVAC:
                    referenceType = CON_LOG_CHAMBER;
                    break;
                case CON_LOG_CHAMBER:
                    referenceType = CON_LOG_OUTSIDE;
                    break;
                default:
                    return 0;
            }
            double? reference = FindLatestGpp(lossId, chamberId, referenceType, timestamp, dbFactory);
            return reference.HasValue ? Math.Round(reference.Value - grainsPerPound, 1) : 0;
        }

        /// <summary>
        /// The grains per pound of the latest reading at or before <paramref name="timestamp"/> of the loss's logs of
        /// the type (outside, unaffected), or of the chamber's (chamber log); 0 when none.
        /// </summary>
        public static double GetLatestGpp(string lossId, string chamberId, string logType, DateTime timestamp, GenericDataFactory dbFactory)
        {
            return FindLatestGpp(lossId, chamberId, logType, timestamp, dbFactory) ?? 0;
        }

        private static double? FindLatestGpp(string lossId, string chamberId, string logType, DateTime timestamp, GenericDataFactory dbFactory)
        {
            bool isOutside = IsOutsideLog(logType);
            IDbCommand command = dbFactory.GetCommand(string.Format("SELECT TOP 1 D.GPP_DC FROM {0} D INNER JOIN DRY_LOG L ON L.GUID_TX = D.PARENT_ID_TX " +
                "WHERE L.LOG_TYPE = @LogType AND {1} AND IsNull(L.ACTIVE, 1) = 1 AND IsNull(D.ACTIVE, 1) = 1 AND D.GPP_DC IS NOT NULL AND D.TIMESTAMP <= @TimeStamp ORDER BY D.TIMESTAMP DESC",
                isOutside ? "DRY_OUTSIDE_LOG_DETAIL" : "DRY_LOG_DETAIL", isOutside ? "L.LOSS_GUID_TX = @Id" : "L.CHAMBER_GUID_TX = @Id"));
            dbFactory.AddParameter(command, "@LogType", DbType.String, logType);
            dbFactory.AddParameter(command, "@Id", DbType.String, isOutside ? lossId : chamberId);
            dbFactory.AddParameter(command, "@TimeStamp", DbType.DateTime, timestamp);
            object value = dbFactory.ExecuteScalar(command);
            return value == null || value == DBNull.Value ? (double?)null : Convert.ToDouble(value);
        }

        /// <summary>
        /// Computes and saves the reading's grains per pound and depression; after a chamber reading, the depressions
        /// of the chamber's later dehumidifier and HVAC readings follow.
        /// </summary>
        public static void SetPsychrometricReadingValues(string lossId, ILog log, ILogDetail logDetail, DateTime timeStamp, GenericDataFactory dbFactory)
        {
            try
            {
                string chamberId = new Log(log.LogId, dbFactory).ChamberId;
                logDetail.GrainsPerPound = RHtoGR(logDetail.Temparature, logDetail.RelativeHumidity);
                logDetail.GrainsDepression = GetGrainsDepression(lossId, chamberId, log.LogType, logDetail.GrainsPerPound, timeStamp, dbFactory);
                logDetail.Save();
                if (CON_LOG_CHAMBER.Equals(log.LogType.Trim().ToUpper()))
                    LogDetails.UpdateLatestDehuAndHVACGrainsDepression(lossId, chamberId, timeStamp, dbFactory);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion
    }
}
