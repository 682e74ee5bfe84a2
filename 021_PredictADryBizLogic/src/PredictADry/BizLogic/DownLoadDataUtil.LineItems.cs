using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using PredictADry.BizLogic.Services;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The downloads of the estimate's master data (price lists, adjustments, worksheets, the vendor's items) and the
    /// up- and download of action items.
    /// </summary>
    public partial class DownLoadDataUtil
    {
        #region Constants
        private const string CON_PRICE_LIST = "GETPRICELIST";
        private const string CON_CUSTOM_PRICE_LIST = "GETCUSTPRICELIST";
        private const string CON_ADJUSTMENTS = "GETADJUSTMENTS";
        private const string CON_WORKSHEETS = "GETWORKSHEETS";
        private const string CON_RULE_DETAIL = "GETRULEDETAIL";
        private const string CON_DOWNLOAD_ACTION_ITEMS = "GETACTIONITEMS";
        private const string CON_UPLOAD_ACTION_ITEMS = "UPACTIONITEMS";
        #endregion

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        #region Estimate data
        /// <summary>
        /// Downloads the price lists of the zip code with their prices.
        /// </summary>
        public ReturnMessage<bool> DownloadPriceList(string zipCode)
        {
            return Download(CON_PRICE_LIST, zipCode, "Price list", "pricelist", "PRICE_LIST", "PRICE_LIST_ID", "pricelistitem", "PRICE_LIST_ITEM", "PRICE_LIST_ID",
                "pricelistclass", "PRICE_LIST_CLASS", "PRICE_LIST_ID");
        }

        /// <summary>
        /// Downloads the franchise's own price lists with their prices.
        /// </summary>
        public ReturnMessage<bool> DownloadCustomPriceList(string franId)
        {
            return Download(CON_CUSTOM_PRICE_LIST, franId, "Price list", "pricelist", "PRICE_LIST", "PRICE_LIST_ID", "pricelistitem", "PRICE_LIST_ITEM", "PRICE_LIST_ID",
                "pricelistclass", "PRICE_LIST_CLASS", "PRICE_LIST_ID");
        }

        public ReturnMessage<bool> DownloadAdjustmentList()
        {
            return Download(CON_ADJUSTMENTS, string.Empty, "Adjustments", "adjustment", "ADJUSTMENT", "ADJ_ID");
        }

        /// <summary>
        /// Downloads the worksheets of the franchise and primary account.
        /// </summary>
        public ReturnMessage<bool> DownloadWorksheets(string franId, string primaryAccount)
        {
            return Download(CON_WORKSHEETS, franId + "," + primaryAccount, "Worksheets", "worksheetmaster", "WORKSHEET_MASTER", "WORKSHEET_ID",
                "worksheetdetail", "WORKSHEET_DETAIL", "WORKSHEET_ID");
        }

        /// <summary>
        /// Downloads the vendor's item categories and items, which line items and macro rules are made of.
        /// </summary>
        public ReturnMessage<bool> DownloadRuleDetail(string vendorCode)
        {
            return Download(CON_RULE_DETAIL, vendorCode, "Rule items", "category", "ITEM_CATEGORY", "VENDOR_CODE", "item", "ITEM_MASTER", "VENDOR_CODE");
        }
        #endregion

        #region Action items
        /// <summary>
        /// Uploads the action items of the ids (separated by commas) with their statuses, or, for the global list,
        /// every action item and status not yet uploaded. What the server takes is marked uploaded.
        /// </summary>
        public ReturnMessage<bool> UploadActionItemData(string actionIds, bool isGlobalAction)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                string[] ids = Split(actionIds);
                if (!isGlobalAction && ids.Length == 0)
                {
                    result.Status = true;
                    return result;
                }
                string filter = isGlobalAction ? "IsNull(IS_UPLOADED, 0) = 0" : "GUID_TX IN (" + string.Join(", ", ids.Select((id, i) => "@Id" + i)) + ")";
                DataSet upload = new DataSet("actiondata");
                upload.Tables.Add(IdQuery("SELECT * FROM ACTION_ITEM WHERE " + filter, ids, "actionitems"));
                upload.Tables.Add(IdQuery("SELECT * FROM ACTION_ITEM_STATUS WHERE " + (isGlobalAction ? "IsNull(IS_UPLOADED, 0) = 0" : filter.Replace("GUID_TX", "ACT_ID")), ids, "actionstatus"));

                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(CON_UPLOAD_ACTION_ITEMS);
                handler.Body = new DataString(upload, XmlWriteMode.WriteSchema);
                result.Status = handler.ProcessService();
                result.TextMessage = handler.Message;
                if (result.Status)
                {
                    foreach (DataRow row in upload.Tables["actionitems"].Rows)
                        MarkUploaded("UPDATE ACTION_ITEM SET IS_UPLOADED = 1 WHERE GUID_TX = @Id", row["GUID_TX"].ToString());
                    foreach (DataRow row in upload.Tables["actionstatus"].Rows)
                        MarkUploaded("UPDATE ACTION_ITEM_STATUS SET IS_UPLOADED = 1 WHERE ACT_ID = @Id", row["ACT_ID"].ToString());
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Downloads the action items of the loss, or all of the user's (for the global list, with no loss), with their
        /// statuses; Tag is how many were downloaded.
        /// </summary>
        public ReturnMessage<bool> DownloadActionItems(string lossId)
        {
            ReturnMessage<bool> result = Download(CON_DOWNLOAD_ACTION_ITEMS, lossId, "Action items", "actionitems", "ACTION_ITEM", "GUID_TX", "actionstatus", "ACTION_ITEM_STATUS", "ACT_ID");
            // What comes from the server is not uploaded again.
            if (result.Status)
            {
                DBFactory.ExecuteNonQuery("UPDATE ACTION_ITEM SET IS_UPLOADED = 1 WHERE IS_UPLOADED IS NULL");
                DBFactory.ExecuteNonQuery("UPDATE ACTION_ITEM_STATUS SET IS_UPLOADED = 1 WHERE IS_UPLOADED IS NULL");
            }
            return result;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Sends the request and stores the reply's tables: for each pair of reply table and database table, the
        /// stored rows whose key column has a value of the reply are replaced by the reply's rows.
        /// </summary>
        /// <param name="tables">triples of reply table, database table and key column</param>
        private ReturnMessage<bool> Download(string serviceName, string body, string what, params string[] tables)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(serviceName);
                handler.Body = body;
                if (!handler.ProcessService())
                {
                    result.TextMessage = handler.Message;
                    return result;
                }
                int count = 0;
                for (int i = 0; i < tables.Length; i += 3)
                {
                    if (!handler.ReturnDataset.Tables.Contains(tables[i]))
                        continue;
                    DataTable reply = handler.ReturnDataset.Tables[tables[i]];
                    ReplaceRows(reply, tables[i + 1], tables[i + 2]);
                    count += i == 0 ? reply.Rows.Count : 0;
                }
                result.Status = true;
                result.ReturnValue = count > 0;
                result.Tag = count;
                result.TextMessage = string.Format("{0} downloaded: {1}.", what, count);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        private void ReplaceRows(DataTable reply, string tableName, string keyColumn)
        {
            foreach (string key in reply.Rows.Cast<DataRow>().Select(row => row[keyColumn].ToString()).Distinct())
            {
                IDbCommand delete = DBFactory.GetCommand(string.Format("DELETE FROM {0} WHERE {1} = @Key", tableName, keyColumn));
                DBFactory.AddParameter(delete, "@Key", DbType.String, key);
                DBFactory.ExecuteNonQuery(delete);
            }
            // The reply's values are text: each is stored as the type of its column in the database table.
            DataTable stored = DBFactory.ExecuteTable(string.Format("SELECT * FROM {0} WHERE 1 = 0", tableName));
            DataColumn[] columns = reply.Columns.Cast<DataColumn>().Where(c => stored.Columns.Contains(c.ColumnName)).ToArray();
            foreach (DataRow row in reply.Rows)
            {
                IDbCommand insert = DBFactory.GetCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName,
                    string.Join(", ", columns.Select(c => "[" + c.ColumnName + "]")), string.Join(", ", columns.Select((c, i) => "@p" + i))));
                for (int i = 0; i < columns.Length; i++)
                {
                    Type type = stored.Columns[columns[i].ColumnName].DataType;
                    object value = row.IsNull(columns[i]) || row[columns[i]].ToString().Length == 0 ? DBNull.Value
                        : Convert.ChangeType(row[columns[i]], type, CultureInfo.InvariantCulture);
                    DBFactory.AddParameter(insert, "@p" + i, type == typeof(bool) ? DbType.Boolean : type == typeof(DateTime) ? DbType.DateTime
                        : type == typeof(string) ? DbType.String : DbType.Double, value);
                }
                DBFactory.ExecuteNonQuery(insert);
            }
        }

        private DataTable IdQuery(string sql, string[] ids, string tableName)
        {
            IDbCommand command = DBFactory.GetCommand(sql);
            for (int i = 0; i < ids.Length; i++)
                DBFactory.AddParameter(command, "@Id" + i, DbType.String, ids[i]);
            DataTable table = DBFactory.ExecuteTable(command);
            table.TableName = tableName;
            return table;
        }

        private void MarkUploaded(string sql, string id)
        {
            IDbCommand command = DBFactory.GetCommand(sql);
            DBFactory.AddParameter(command, "@Id", DbType.String, id);
            DBFactory.ExecuteNonQuery(command);
        }

        private static string[] Split(string ids)
        {
            return (ids ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()).Where(id => id.Length > 0).ToArray();
        }
        #endregion
    }
}
