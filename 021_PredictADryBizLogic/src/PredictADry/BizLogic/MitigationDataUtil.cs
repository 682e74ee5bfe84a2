using System.Data;
using ZenveTo.RuleEngine;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the moisture-map alerts that the screens keep while they list the areas of a loss.
    /// </summary>
    public class MitigationDataUtil
    {
        public MitigationDataUtil(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The areas (AreaId, AreaName) of the loss last read that have no moisture reading; set it to null to read them again.
        /// </summary>
        public DataTable NoReadingsAreas { get; set; }

        /// <summary>
        /// The areas of the loss that have no moisture reading, as stored now when NoReadingsAreas was cleared, else as last read.
        /// </summary>
        public DataTable PupulateNoReadingsAreas(string lossId)
        {
            if (NoReadingsAreas == null)
                NoReadingsAreas = new MitigationExceptionUtil(Bridge.DBFactory).NoMMReadings(lossId);
            return NoReadingsAreas;
        }
    }
}
