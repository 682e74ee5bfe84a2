using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        /// <summary>
        /// Deletes the contacts of losses no longer stored, and the addresses and phones of contacts no longer stored.
        /// </summary>
        public static void DeleteOrphanRows(GenericDataFactory dbFactory)
        {
            dbFactory.ExecuteNonQuery("DELETE FROM CONTACT WHERE PARENT_ID_TX NOT IN (SELECT GUID_TX FROM LOSS)");
            dbFactory.ExecuteNonQuery("DELETE FROM ADDRESS WHERE PARENT_ID_TX NOT IN (SELECT GUID_TX FROM CONTACT)");
            dbFactory.ExecuteNonQuery("DELETE FROM PHONE WHERE PARENT_ID_TX NOT IN (SELECT GUID_TX FROM CONTACT)");
        }

        /// <summary>
        /// The steps of the mitigation workflow, by priority: each step's action, its source and target states.
        /// </summary>
        public DataTable GetWorkFlowSteps()
        {
            return DBFactory.ExecuteTable(DBFactory.GetCommand("SELECT PRIORITY, ACTION_LABEL, SOURCEDESC, DESTDESC, TARGET_STATE_ID FROM WORKFLOW_STEP ORDER BY PRIORITY"));
        }
    }
}
