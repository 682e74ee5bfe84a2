/*
 * Replaces a franchise's stored rule statuses with the ones the master service returns. Request
 * builds its own ServiceHandlerUtil from the Bridge's machine identification and data factory, and
 * sends the service name and body. It returns the reply dataset, or null with the handler's
 * message. DownloadStatusRules sends the franchise id, deletes that franchise's
 * FRANCHISE_RULE_STATUS rows and inserts one row for each row of the reply's RULE_STATUS table.
 */
using System;
using System.Data;
using PredictADry.BizLogic.Services;

namespace PredictADry.BizLogic
{
    public partial class DownLoadDataUtil
    {
        #region Constants
        private const string CON_RULE_STATUS_SERVICE = "GETRULESTATUS";
        #endregion

        /// <summary>
        /// Sends a request to the master service for the signed-in user: its reply; null when it failed, and the
        /// message says why.
        /// </summary>
        private DataSet Request(string serviceName, string body, out string message)
        {
            // Each request gets a new handler instead of using Bridge.ServiceHandler, so the
            // header and body set here belong to this call alone.
            ServiceHandlerUtil handler = new ServiceHandlerUtil(Bridge.MachineIdentification, Bridge.DBFactory);
            handler.SetServiceHeader(serviceName);
            handler.Body = body;
            bool status = handler.ProcessService();
            message = handler.Message;
            // The reply dataset is handed back only when ProcessService reports success, but the
            // message is filled either way.
            return status ? handler.ReturnDataset : null;
        }

        /// <summary>
        /// Downloads the rule statuses of the franchise (table RULE_STATUS of the reply) in place of the stored ones.
        /// </summary>
        public ReturnMessage<bool> DownloadStatusRules(string franId)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                string message;
                // The franchise id by itself is the whole request body.
                DataSet reply = Request(CON_RULE_STATUS_SERVICE, franId, out message);
                if (reply == null)
                {
                    // On a failed request nothing stored is touched and Status is never set to
                    // true.
                    result.ExceptionMessage = result.TextMessage = message;
                    return result;
                }
                // The delete runs before the table check, so a reply without RULE_STATUS still
                // clears the franchise's statuses and reports success.
                IDbCommand delete = Bridge.DBFactory.GetCommand("DELETE FROM FRANCHISE_RULE_STATUS WHERE FRANID = @FranId");
                Bridge.DBFactory.AddParameter(delete, "@FranId", DbType.String, franId);
                Bridge.DBFactory.ExecuteNonQuery(delete);
                if (reply.Tables.Contains("RULE_STATUS"))
                {
                    // Each value is stored as text through ToString, so a DBNull field becomes an
                    // empty string.
                    foreach (DataRow row in reply.Tables["RULE_STATUS"].Rows)
                    {
                        IDbCommand insert = Bridge.DBFactory.GetCommand("INSERT INTO FRANCHISE_RULE_STATUS(FRANID, RULE_ID, RULE_TYPE, STATUS) VALUES(@FranId, @RuleId, @RuleType, @Status)");
                        Bridge.DBFactory.AddParameter(insert, "@FranId", DbType.String, franId);
                        Bridge.DBFactory.AddParameter(insert, "@RuleId", DbType.String, row["RULE_ID"].ToString());
                        Bridge.DBFactory.AddParameter(insert, "@RuleType", DbType.String, row["RULE_TYPE"].ToString());
                        Bridge.DBFactory.AddParameter(insert, "@Status", DbType.String, row["STATUS"].ToString());
                        Bridge.DBFactory.ExecuteNonQuery(insert);
                    }
                }
                result.Status = true;
                result.ReturnValue = true;
            }
            catch (Exception ex)
            {
                // An exception after the delete keeps whatever rows were already written, and
                // Status stays unset.
                ex.LogThis();
                result.ExceptionMessage = result.TextMessage = ex.Message;
            }
            return result;
        }
    }
}
