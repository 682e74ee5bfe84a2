/*
 * Refreshes the franchise's stored dehumidifier models (LGRHumidity records) from the GETLGR
 * service. It uses the shared Bridge.ServiceHandler and passes the franchise id in the header
 * rather than the body. For each reply row it removes the stored model of that id and saves one
 * built from the reply's short column names. Tag carries the number of reply rows.
 */
using System;
using System.Data;
using PredictADry.BizLogic.Services;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class DownLoadDataUtil
    {
        private const string CON_LGR_SERVICE = "GETLGR";
        private const string CON_LGR_TABLE = "lgr";

        /// <summary>
        /// Downloads the franchise's dehumidifier models (GETLGR: id, name, AHAM capacity, the two rating
        /// temperatures) into LGR_HUMIDITY, replacing the stored ones of the same ids. The tag is their number.
        /// </summary>
        public ReturnMessage<bool> DownloadLGRHumidity(string franId)
        {
            ReturnMessage<bool> message = new ReturnMessage<bool>();
            try
            {
                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(CON_LGR_SERVICE);
                handler.Header.FranId = franId;
                // A call that succeeds but has no lgr table in its reply also fails, with the
                // handler's message as text.
                if (!handler.ProcessService() || !handler.ReturnDataset.Tables.Contains(CON_LGR_TABLE))
                {
                    message.TextMessage = handler.Message;
                    return message;
                }
                GenericDataFactory db = Bridge.DBFactory;
                DataTable models = handler.ReturnDataset.Tables[CON_LGR_TABLE];
                foreach (DataRow model in models.Rows)
                {
                    LGRHumidity dehumidifier = new LGRHumidity() { DBFactory = db };
                    // Remove is called with only the id set. The other fields are filled on the
                    // same object after it, then Save writes the record.
                    dehumidifier.Row.LGR_ID_NB = Convert.ToInt64(model["id"]);
                    dehumidifier.Remove();
                    dehumidifier.Row.LGR_NM = DataUtil.GetDataRowColumnValue(model, "nm", string.Empty);
                    dehumidifier.Row.AHAM_NB = DataUtil.GetDataRowColumnValue(model, "aham", 0L);
                    dehumidifier.Row.TEMP1 = DataUtil.GetDataRowColumnValue(model, "t1", 0d);
                    dehumidifier.Row.TEMP2 = DataUtil.GetDataRowColumnValue(model, "t2", 0d);
                    dehumidifier.Row.FRANID = franId;
                    dehumidifier.Row.ACTIVE = true;
                    dehumidifier.Save();
                }
                // Status and ReturnValue both become true even for an empty reply, and Tag is then
                // 0.
                message.Status = message.ReturnValue = true;
                message.Tag = models.Rows.Count;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                // Here only ExceptionMessage is set, while the service failure above sets only
                // TextMessage.
                message.ExceptionMessage = ex.Message;
            }
            return message;
        }
    }
}
