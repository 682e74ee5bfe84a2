using System;
using System.Data;
using PAD.Mitigation;

namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        #region Floor plan
        /// <summary>
        /// True when the selected loss may use the classic floor planner: its Setting has FLOORPLANCLASSIC, or no
        /// setting at all (as the window factory reads it).
        /// </summary>
        public bool GetFloorPlanClassicAvailability()
        {
            int setting = CurrentlySelectedLoss == null ? 0 : CurrentlySelectedLoss.Setting;
            return setting <= 0 || ((Setting)setting).HasFlag(Setting.FLOORPLANCLASSIC);
        }

        /// <summary>
        /// The number of objects drawn on the level in the classic floor planner.
        /// </summary>
        public int GetLevelDetails(string levelId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT COUNT(*) FROM FloorObject WHERE FloorId = @LevelId AND ISNULL(Active, 1) = 1");
            Bridge.DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command));
        }

        /// <summary>
        /// The number of active rooms of the level.
        /// </summary>
        public int GetAreaDetails(string levelId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT COUNT(*) FROM DRY_AREA WHERE PARENT_ID_TX = @LevelId AND ISNULL(ACTIVE, 1) = 1");
            Bridge.DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command));
        }
        #endregion

        #region Recommendation standard
        /// <summary>
        /// True when the loss's program (its insurance company, table RECOMMENDATION_SLA) prescribes a recommendation
        /// method; set by GetSLARecommendation.
        /// </summary>
        public bool IsSLARecommendationPresent { get; private set; }

        /// <summary>
        /// The prescribed method is the simple one; set by GetSLARecommendation.
        /// </summary>
        public bool IsSLARecommendationSimple { get; private set; }

        /// <summary>
        /// The recommendation method that the loss's program prescribes: true simple, false detailed, null none.
        /// </summary>
        public bool? GetSLARecommendation(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT R.SIMPLE_FL FROM RECOMMENDATION_SLA R
                INNER JOIN LOSS L ON L.INSURANCE_NM = R.INSURANCE_NM WHERE L.GUID_TX = @LossId");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            object value = Bridge.DBFactory.ExecuteScalar(command);
            IsSLARecommendationPresent = value != null && value != DBNull.Value;
            IsSLARecommendationSimple = IsSLARecommendationPresent && Convert.ToBoolean(value);
            return IsSLARecommendationPresent ? IsSLARecommendationSimple : (bool?)null;
        }

        /// <summary>
        /// The drying environment (the factors of the detailed dehumidifier calculation) may be used; option (OPT)
        /// DryingEnvironment, set by the master data.
        /// </summary>
        public bool IsDryingenvAvailable
        {
            get { return GetFlag("DryingEnvironment", true); }
        }
        #endregion
    }
}
