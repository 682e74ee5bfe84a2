using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        /// <summary>
        /// Gives the loss the highest class and the highest category of its active rooms (0 when none has one) and
        /// saves it.
        /// </summary>
        public void SetLossMaxClassCatValue(Loss loss)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT MAX(DA.CLS_ID_NB) AS CLS_ID_NB, MAX(DA.CAT_ID_NB) AS CAT_ID_NB FROM DRY_AREA DA
                INNER JOIN DRY_LEVEL DL ON DL.GUID_TX = DA.PARENT_ID_TX AND ISNULL(DL.ACTIVE, 1) = 1
                WHERE DL.PARENT_ID_TX = @LossId AND ISNULL(DA.ACTIVE, 1) = 1");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, loss.GlobalId);
            DataRow row = Bridge.DBFactory.ExecuteTable(command).Rows[0];
            loss.Row.CLS_ID_NB = row["CLS_ID_NB"] == DBNull.Value ? 0 : Convert.ToInt32(row["CLS_ID_NB"]);
            loss.Row.CAT_ID_NB = row["CAT_ID_NB"] == DBNull.Value ? 0 : Convert.ToInt32(row["CAT_ID_NB"]);
            loss.Save();
        }
    }
}
