using System;
using System.Data;
using PredictADry.BizLogic.Services;

namespace PredictADry.BizLogic
{
    public partial class DownLoadDataUtil
    {
        private const string CON_XA_DATE_SERVICE = "UPXADATE";

        /// <summary>
        /// Sends a date of the loss to XactAnalysis through the master service (UPXADATE): the loss, the date's code
        /// (ID insured contacted, AD inspection, SD job started, CC completion) and the time now, the only one it accepts.
        /// </summary>
        public ReturnMessage<bool> UploadXADateData(string lossId, string code)
        {
            ReturnMessage<bool> message = new ReturnMessage<bool>();
            try
            {
                DataTable date = new DataTable("xadate");
                date.Columns.Add("lid", typeof(string));
                date.Columns.Add("cd", typeof(string));
                date.Columns.Add("dt", typeof(string));
                date.Rows.Add(lossId, code, DateTime.Now.ToString(ZenveTo.Common.Utils.Formats.DateTime));
                DataSet body = new DataSet("xadates");
                body.Tables.Add(date);

                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(CON_XA_DATE_SERVICE);
                handler.Body = body.GetXml();
                message.Status = message.ReturnValue = handler.ProcessService();
                message.TextMessage = handler.Message;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                message.ExceptionMessage = ex.Message;
            }
            return message;
        }
    }
}
