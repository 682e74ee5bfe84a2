using System;
using System.Collections.Generic;
using PredictADry.BizLogic.Services;

namespace PredictADry.BizLogic
{
    public partial class DownLoadDataUtil
    {
        /// <summary>
        /// Downloads the losses that the server has assigned to the signed-in user (GETASSIGNEDLOSSES) and stores them.
        /// </summary>
        /// <returns>the global ids stored; the server's message when it refuses</returns>
        public ReturnMessage<string> DownloadAssignedLoss()
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                ServiceHandlerUtil service = Bridge.LossExplorer.NewServiceHandler("GETASSIGNEDLOSSES");
                result.Status = service.ProcessService();
                result.TextMessage = service.Message;
                if (result.Status)
                {
                    List<Exception> errors = new List<Exception>();
                    result.ReturnValue = string.Join(",", Bridge.LossExplorer.ImportLossData(service.ReturnDataset, errors));
                    if (errors.Count > 0)
                    {
                        result.Status = false;
                        result.TextMessage = errors[0].Message;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.Status = false;
                result.TextMessage = ex.Message;
            }
            return result;
        }
    }
}
