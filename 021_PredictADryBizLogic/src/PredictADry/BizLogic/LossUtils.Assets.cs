using System;
using System.Data;
using System.Linq;
using PredictADry.GlobalShare;

namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        /// <summary>
        /// Makes the stored loss of this global id the one being worked on (the losses are read again).
        /// </summary>
        public void SetCurrentLoss(string globalId)
        {
            _losses = null;
            Losses.SetCurrentRow(globalId);
        }

        /// <summary>
        /// Brings a loss of the franchise from the master service onto this device (found by its id on the service,
        /// among the losses named like lossName); the result's value is its global id here.
        /// </summary>
        public ReturnMessage<string> GetLoss(string franId, string lossId, string lossName)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                DataRow found = Bridge.TimecardBridge.SearchLosses(lossName ?? string.Empty, string.Empty, string.Empty, string.Empty).Rows.Cast<DataRow>()
                    .FirstOrDefault(row => row["LOSS_ID_NB"].ToString().Trim() == lossId && row["FRANID"].ToString().Trim() == franId);
                if (found == null)
                {
                    result.TextMessage = "The loss was not found on the server.";
                    return result;
                }
                Loss loss = Losses.FirstOrDefault(l => l.LossName == found["LOSS_NM"].ToString() && l.FranId == franId)
                    ?? new Loss(Guid.NewGuid().ToString(), Bridge.DBFactory);
                loss.Row.FRANID = franId;
                loss.Row.PRI_ACCT_CD = found.Table.Columns.Contains("PRI_ACCT_CD") ? found["PRI_ACCT_CD"].ToString() : UserData.PrimaryAccount;
                loss.Row.LOSS_NM = found["LOSS_NM"].ToString();
                loss.Save();
                _losses = null;
                result.ReturnValue = loss.GlobalId;
                result.Status = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }
    }
}
