using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class WorkAuthorizationUtils
    {
        /// <summary>
        /// The values that a smart form's fields show from the program's own data: the columns (names separated by
        /// commas, from the field's definition) of the row of the data source (a table) whose GUID_TX is the project
        /// (the loss, or the line item); an empty table when there is none.
        /// </summary>
        public DataTable SmartFormTemplateWithReplaceValue(string projectId, string dataSourceName, string columns)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(string.Format("SELECT {0} FROM {1} WHERE GUID_TX = @ProjectId", columns, dataSourceName));
                Bridge.DBFactory.AddParameter(command, "@ProjectId", DbType.String, projectId);
                return Bridge.DBFactory.ExecuteTable(command);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new DataTable();
            }
        }

        /// <summary>
        /// The words of a smart-form expression's message to replace (SRCTXT by REPTXT) on the loss: those of every
        /// franchise and of the loss's franchise.
        /// </summary>
        public DataTable GetSmartFormConfirmMsgReplaceData(string lossId, string expressionId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT SRCTXT, REPTXT FROM SMART_MSG_REPLACE WHERE EXPRESSION_ID = @ExpressionId " +
                "AND (IsNull(FRANID, '') = '' OR FRANID IN (SELECT FRANID FROM LOSS WHERE GUID_TX = @LossId))");
            Bridge.DBFactory.AddParameter(command, "@ExpressionId", DbType.String, expressionId);
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return Bridge.DBFactory.ExecuteTable(command);
        }
    }
}
