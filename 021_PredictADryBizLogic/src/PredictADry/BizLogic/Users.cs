using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using UsersDataTable = PredictADry.BizLogic.PredictADryDataModel.USERSDataTable;
using UsersRow = PredictADry.BizLogic.PredictADryDataModel.USERSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The users who signed in on this machine (table USERS).
    /// </summary>
    public class Users : BFTableRows<User, UsersDataTable, UsersRow>
    {
        public Users(GenericDataFactory dbFactory) : base(dbFactory)
        {
            FillTable("SELECT * FROM USERS");
        }
    }
}
