using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using UsersDataTable = PredictADry.BizLogic.PredictADryDataModel.USERSDataTable;
using UsersRow = PredictADry.BizLogic.PredictADryDataModel.USERSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A user who signed in on this machine (table USERS), by the server's user id.
    /// </summary>
    public class User : BFTableRow<UsersRow, UsersDataTable>
    {
        public override void initialize()
        {
            AddKey("USER_ID");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public User() { }

        /// <summary>
        /// The stored user of this id; a new one, saved by Save, when none is stored.
        /// </summary>
        public User(long userId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            System.Data.IDbCommand command = DBFactory.GetCommand("SELECT * FROM USERS WHERE USER_ID = @UserId");
            DBFactory.AddParameter(command, "@UserId", System.Data.DbType.Int64, userId);
            SetRow(command);
            Row.USER_ID = userId;
        }

        /// <summary>
        /// True while the user's screen is locked.
        /// </summary>
        public bool ISLOCKED
        {
            get { return Row.GetDataRowColumnValue("ISLOCKED", false); }
            set { Row.ISLOCKED = value; }
        }
    }
}
