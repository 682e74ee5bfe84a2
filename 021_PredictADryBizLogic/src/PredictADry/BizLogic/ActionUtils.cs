using System;
using System.Data;
using PredictADry.GlobalShare;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The action items of the losses and the status that each user gives them (ACTION_ITEM_STATUS: C created,
    /// A acknowledged, D done, I ignored).
    /// </summary>
    public class ActionUtils
    {
        public ActionUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        /// <summary>
        /// True when the user's action item of this name was already made on the loss (by a rule or by hand).
        /// </summary>
        public bool GetAutoAIStatus(string userName, string lossId, string actionName)
        {
            try
            {
                IDbCommand command = DBFactory.GetCommand("SELECT COUNT(*) FROM ACTION_ITEM WHERE PROJECT_ID = @LossId AND ACT_NM = @ActionName AND CREATED_BY = @UserName");
                DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
                DBFactory.AddParameter(command, "@ActionName", DbType.String, actionName);
                DBFactory.AddParameter(command, "@UserName", DbType.String, userName ?? string.Empty);
                return Convert.ToInt32(DBFactory.ExecuteScalar(command)) > 0;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }

        /// <summary>
        /// Stores the current user's status of the action item (it replaces the user's earlier one); it is uploaded
        /// with the next upload of the item's loss.
        /// </summary>
        public void SaveActionItemStatus(string actionId, string status, DateTime statusDateUtc)
        {
            IDbCommand delete = DBFactory.GetCommand("DELETE FROM ACTION_ITEM_STATUS WHERE ACT_ID = @ActionId AND USER_NM = @UserName");
            DBFactory.AddParameter(delete, "@ActionId", DbType.String, actionId);
            DBFactory.AddParameter(delete, "@UserName", DbType.String, UserData.Username ?? string.Empty);
            DBFactory.ExecuteNonQuery(delete);
            IDbCommand insert = DBFactory.GetCommand("INSERT INTO ACTION_ITEM_STATUS (ACT_ID, STATUS_CD, USER_NM, STATUS_DT, IS_UPLOADED) VALUES (@ActionId, @Status, @UserName, @StatusDate, 0)");
            DBFactory.AddParameter(insert, "@ActionId", DbType.String, actionId);
            DBFactory.AddParameter(insert, "@Status", DbType.String, status);
            DBFactory.AddParameter(insert, "@UserName", DbType.String, UserData.Username ?? string.Empty);
            DBFactory.AddParameter(insert, "@StatusDate", DbType.DateTime, statusDateUtc);
            DBFactory.ExecuteNonQuery(insert);
        }

        /// <summary>
        /// The active action items that the current user may see, with the status the user gave each (STATUS_CD):
        /// those of the loss, or of every loss when lossId is empty (the global list). Private items are the
        /// creator's only.
        /// </summary>
        public DataTable GetActionItems(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT AI.*, IsNull(ST.STATUS_CD, 'C') AS STATUS_CD FROM ACTION_ITEM AI " +
                "LEFT JOIN ACTION_ITEM_STATUS ST ON ST.ACT_ID = AI.GUID_TX AND ST.USER_NM = @UserName " +
                "WHERE IsNull(AI.ACTIVE, 1) = 1 AND (@LossId = '' OR AI.PROJECT_ID = @LossId) " +
                "AND (IsNull(AI.IS_PRIVATE, 0) = 0 OR AI.CREATED_BY = @UserName) ORDER BY AI.CREATION_DT");
            DBFactory.AddParameter(command, "@UserName", DbType.String, UserData.Username ?? string.Empty);
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Deletes the action item and its statuses on this device.
        /// </summary>
        public void DeleteActionItem(string actionId)
        {
            foreach (string sql in new[] { "DELETE FROM ACTION_ITEM_STATUS WHERE ACT_ID = @ActionId", "DELETE FROM ACTION_ITEM WHERE GUID_TX = @ActionId" })
            {
                IDbCommand command = DBFactory.GetCommand(sql);
                DBFactory.AddParameter(command, "@ActionId", DbType.String, actionId);
                DBFactory.ExecuteNonQuery(command);
            }
        }
    }
}
