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
    }
}
