/*
 * Gives window code one place to reach the loss, level, area, rule, export and database helpers.
 * Every member forwards to PADDataManager.DataUtil or to the LossExplorer beneath it, read anew on
 * each access. The bridge keeps no state of its own, so replacing any of those objects shows
 * through here at once.
 */
using PredictADry.BizLogic;
using System.Data.SqlClient;
using PAD.DataAccessors;
using ZenveTo.DataLayer;

namespace PAD
{
    public class DataBridge
    {
        public DataManager DataUtil
        {
            get
            {
                return PADDataManager.DataUtil;
            }
        }

        public LevelAreaLineItems ItemUtils
        {
            get
            {
                return DataUtil.ItemUtils;
            }
        }

        /// <summary>
        /// The setter replaces the chamber helper on the DataManager itself, so every later read
        /// through DataUtil gets the new value.
        /// </summary>
        public ChamberUtil ChamberUtil
        {
            get
            {
                return DataUtil.ChamberUtil;
            }
            set
            {
                DataUtil.ChamberUtil = value;
            }
        }

        /// <summary>
        /// Reports whichever loss LossExplorer holds at the moment of the call; it is not captured
        /// when the bridge is made.
        /// </summary>
        public string LossId
        {
            get
            {
                return LossExplorer.CurrentLossId;
            }
        }

        public PredictADry.BizLogic.Loss GetLoss(string lossId)
        {
            return LossExplorer.GetLoss(lossId);
        }

        public Levels GetLevels(string lossId)
        {
            return LossExplorer.LevelUtils.GetLevels(lossId);
        }

        public Areas GetAreas(string levelId)
        {
            return LossExplorer.AreaUtils.GetAreas(levelId);
        }

        public LossUtils LossExplorer
        {
            get
            {
                return DataUtil.LossExplorer;
            }
        }
        
        public RuleManagement RuleManagementUtils
        {
            get
            {
                return DataUtil.RuleManagementUtils;
            }
        }

        public GenericDataFactory DBFactory
        {
            get
            {
                return DataUtil.DBFactory;
            }
        }

        /// <summary>
        /// Levels and Areas read and write the collections held on the level and area helpers,
        /// whereas GetLevels and GetAreas call those helpers with an id.
        /// </summary>
        public Levels Levels
        {
            get
            {
                return LossExplorer.LevelUtils.Levels;
            }
            set
            {
                LossExplorer.LevelUtils.Levels = value;
            }
        }

        public Areas Areas
        {
            get
            {
                return LossExplorer.AreaUtils.Areas;
            }
            set
            {
                LossExplorer.AreaUtils.Areas = value;
            }
        }

        public ExportData ExportDataUtils
        {
            get
            {
                return DataUtil.ExportDataUtils;
            }
        }
    }
}
