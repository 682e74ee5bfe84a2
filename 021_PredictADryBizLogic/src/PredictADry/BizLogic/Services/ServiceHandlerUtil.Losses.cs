using System.Data;
using ZenveTo.ServiceUtils;

namespace PredictADry.BizLogic.Services
{
    public partial class ServiceHandlerUtil
    {
        /// <summary>
        /// Of the losses given (a LOSS table of GUID_TX and VERSION_ID_NB), those that the server has in a newer version
        /// (GETUPDATEDLOSSES); null when the server cannot be asked.
        /// </summary>
        public DataTable GetUpdatedLossNamesFromServer(DataString losses)
        {
            SetServiceHeader("GETUPDATEDLOSSES");
            Body = losses.ToString();
            if (!ProcessService())
                return null;
            return ReturnDataset.Tables.Contains("LOSS") ? ReturnDataset.Tables["LOSS"] : new DataTable("LOSS");
        }

        /// <summary>
        /// Sends the queued requests given (such as the moves of external equipment) to the master service, each
        /// marked as sent once the service took it. True when there were some and all were sent.
        /// </summary>
        public bool SynchronizeExternalEqpWithServer(ServiceDatas serviceDatas)
        {
            if (serviceDatas == null || serviceDatas.Count == 0)
                return false;
            var handler = new DataManager(DBFactory).TimecardBridge.NewServiceHandler;
            bool isAllSent = true;
            foreach (var serviceData in serviceDatas)
                isAllSent &= string.IsNullOrEmpty(handler.SyncWithTorrerioServer(serviceData));
            return isAllSent;
        }
    }
}
