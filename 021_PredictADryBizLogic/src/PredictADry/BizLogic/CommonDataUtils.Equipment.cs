using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        #region Other equipment
        /// <summary>
        /// The active "other" equipment of the franchise and account (table OTHER_EQUIPMENT): its kind (EQUIP_TYPE_NM),
        /// which the floor planner's Other tool offers, and its name (EQUIP_NM).
        /// </summary>
        public DataTable GetOtherTypes(string franId, string primaryAccount)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT EQUIP_TYPE_NM, EQUIP_NM FROM OTHER_EQUIPMENT
                WHERE FRANID = @FranId AND PRI_ACCT_CD = @Account AND ISNULL(ACTIVE, 1) = 1 ORDER BY EQUIP_TYPE_NM, EQUIP_NM");
            Bridge.DBFactory.AddParameter(command, "@FranId", DbType.String, franId);
            Bridge.DBFactory.AddParameter(command, "@Account", DbType.String, primaryAccount);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The kinds of "other" equipment of the franchise and account, each once.
        /// </summary>
        public IEnumerable<string> GetOtherEquipmentTypes(string franId, string primaryAccount)
        {
            return GetOtherTypes(franId, primaryAccount).Rows.Cast<DataRow>().Select(row => row["EQUIP_TYPE_NM"].ToString()).Distinct().ToList();
        }
        #endregion
    }
}
