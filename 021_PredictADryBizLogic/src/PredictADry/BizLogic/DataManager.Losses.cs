using System.Data;

namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        /// <summary>
        /// The steps of the mitigation workflow, by priority: each step's action, its source and target states.
        /// </summary>
        public DataTable GetWorkFlowSteps()
        {
            return DBFactory.ExecuteTable(DBFactory.GetCommand("SELECT PRIORITY, ACTION_LABEL, SOURCEDESC, DESTDESC, TARGET_STATE_ID FROM WORKFLOW_STEP ORDER BY PRIORITY"));
        }
    }
}
