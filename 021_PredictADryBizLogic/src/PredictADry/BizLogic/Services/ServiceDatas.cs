using System;
using System.Collections.Generic;
using System.Data;
using TORRERIO.Timecard.Data.TableClasses;
using TimecardDataModel;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;

namespace PredictADry.BizLogic.Services
{
    /// <summary>
    /// The requests that a user queued on this device for the master service (ServiceData, the user named in their
    /// header), oldest first; only those not sent yet when asked.
    /// </summary>
    public class ServiceDatas : BFTableRows<ServiceData, ServiceDataDataTable, ServiceDataRow>
    {
        public ServiceDatas(string userName, bool isUnprocessedOnly, GenericDataFactory dbFactory) : base(dbFactory)
        {
            string sql = "SELECT * FROM ServiceData" + (isUnprocessedOnly ? " WHERE IsNull(IsProcessed, 0) = 0" : string.Empty);
            IDbCommand command = dbFactory.GetCommand(sql);
            List<string> names = new List<string>();
            foreach (DataRow row in dbFactory.ExecuteTable(dbFactory.GetCommand(sql)).Rows)
            {
                if (new TopInfo(row["Header"] == DBNull.Value ? string.Empty : row["Header"].ToString()).UserName != userName)
                    continue;
                names.Add("@Id" + names.Count);
                dbFactory.AddParameter(command, names[names.Count - 1], DbType.String, row["ClientId"].ToString());
            }
            command.CommandText = sql + (isUnprocessedOnly ? " AND " : " WHERE ")
                + (names.Count > 0 ? "ClientId IN (" + string.Join(", ", names) + ")" : "1 = 0") + " ORDER BY TimeStamp";
            FillTable(command);
        }
    }
}
