using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PredictADry.BizLogic.Services;
using ZenveTo.ServiceUtils;

namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        #region Constants
        private const string CON_ID_TYPE_GLOBAL = "G";
        private static readonly string[] CON_LOSS_TABLES = { "LOSS", "CONTACT", "ADDRESS", "PHONE" };
        #endregion

        #region Downloads
        /// <summary>
        /// Downloads the losses of these ids from the server (GETLOSSES) and stores them with their contacts.
        /// </summary>
        /// <param name="franId">the franchise of the losses</param>
        /// <param name="lossIds">the ids of the losses</param>
        /// <param name="idType">G: the ids are global ids; else the server's loss numbers</param>
        /// <returns>the global ids stored, and the errors met storing them</returns>
        public ReturnMessage<string, List<Exception>> GetLosses(string franId, IEnumerable<string> lossIds, string idType)
        {
            ReturnMessage<string, List<Exception>> result = new ReturnMessage<string, List<Exception>> { ReturnValue2 = new List<Exception>() };
            try
            {
                DataTable ids = new DataTable("LOSS");
                string column = idType == CON_ID_TYPE_GLOBAL ? "GUID_TX" : "LOSS_ID_NB";
                ids.Columns.Add(column);
                foreach (string id in lossIds)
                    ids.Rows.Add(id);

                ServiceHandlerUtil service = NewServiceHandler("GETLOSSES");
                if (!string.IsNullOrEmpty(franId))
                    service.Header.FranId = franId;
                service.Body = new DataString(ids, XmlWriteMode.IgnoreSchema).ToString();
                result.Status = service.ProcessService();
                result.TextMessage = service.Message;
                if (result.Status)
                    result.ReturnValue = string.Join(",", ImportLossData(service.ReturnDataset, result.ReturnValue2));
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.Status = false;
                result.TextMessage = ex.Message;
                result.ReturnValue2.Add(ex);
            }
            return result;
        }

        /// <summary>
        /// The losses of the user's franchise on the server whose name, owner, address and phone contain those given
        /// (GETLOSS; an empty value matches all): their loss numbers (LOSS_ID_NB), names, owners, addresses and phones.
        /// </summary>
        public ReturnMessage<DataTable> SearchServerLosses(string lossName, string ownerName, string address, string phone)
        {
            return SearchServerLosses(null, null, lossName, ownerName, address, phone);
        }

        private ReturnMessage<DataTable> SearchServerLosses(string franId, string primaryAccount, string lossName, string ownerName, string address, string phone)
        {
            ReturnMessage<DataTable> result = new ReturnMessage<DataTable>();
            try
            {
                DataTable search = new DataTable("lossInfo");
                foreach (string column in new[] { "lnm", "onm", "add", "ph" })
                    search.Columns.Add(column);
                search.Rows.Add((lossName ?? string.Empty).Trim(), (ownerName ?? string.Empty).Trim(), (address ?? string.Empty).Trim(), (phone ?? string.Empty).Trim());

                ServiceHandlerUtil service = NewServiceHandler("GETLOSS");
                if (!string.IsNullOrEmpty(franId))
                    service.Header.FranId = franId;
                if (!string.IsNullOrEmpty(primaryAccount))
                    service.Header.PrimaryAccount = primaryAccount;
                service.Body = new DataString(search, XmlWriteMode.IgnoreSchema).ToString();
                result.Status = service.ProcessService();
                result.TextMessage = service.Message;
                result.ReturnValue = service.ReturnDataset.Tables.Contains("losses") ? service.ReturnDataset.Tables["losses"] : new DataTable("losses");
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.Status = false;
                result.TextMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Finds the loss of this name on the server (GETLOSS) and downloads it.
        /// </summary>
        /// <returns>the global id of the loss stored</returns>
        public ReturnMessage<string> GetLoss(string franId, string lossName, string primaryAccount)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            ReturnMessage<DataTable> search = SearchServerLosses(franId, primaryAccount, lossName, null, null, null);
            result.Status = search.Status;
            result.TextMessage = search.TextMessage;
            if (!result.Status)
                return result;

            DataRow found = search.ReturnValue.Rows.Cast<DataRow>()
                .OrderByDescending(row => string.Equals(row["LOSS_NM"].ToString().Trim(), lossName.Trim(), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (found == null)
            {
                result.Status = false;
                result.TextMessage = string.Format("The loss {0} is not on the server.", lossName);
                return result;
            }
            ReturnMessage<string, List<Exception>> download = GetLosses(franId, new[] { found["LOSS_ID_NB"].ToString() }, string.Empty);
            result.Status = download.Status && !string.IsNullOrEmpty(download.ReturnValue);
            result.TextMessage = download.TextMessage;
            result.ReturnValue = download.ReturnValue;
            return result;
        }

        /// <summary>
        /// Imports a mitigation file (the tables of a loss, as the server sends them, in DataSet XML): keeps a copy in the
        /// folder and stores its losses as a download does.
        /// </summary>
        /// <returns>the global id of the loss imported</returns>
        public ReturnMessage<string> SaveDownloadMitigationFile(string filePath, string folder)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                {
                    result.TextMessage = "No mitigation file was chosen.";
                    return result;
                }
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    string copy = Path.Combine(folder, Path.GetFileName(filePath));
                    if (!string.Equals(Path.GetFullPath(copy), Path.GetFullPath(filePath), StringComparison.OrdinalIgnoreCase))
                        File.Copy(filePath, copy, true);
                }
                DataSet data = new DataSet();
                data.ReadXml(filePath);
                List<Exception> errors = new List<Exception>();
                List<string> imported = ImportLossData(data, errors);
                result.Status = imported.Count > 0;
                result.ReturnValue = imported.FirstOrDefault();
                result.TextMessage = result.Status ? "The loss has been imported." : "The file holds no loss to import.";
                if (errors.Count > 0)
                    result.ExceptionMessage = errors[0].ToString();
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.Status = false;
                result.TextMessage = "The mitigation file could not be imported.";
                result.ExceptionMessage = ex.ToString();
            }
            return result;
        }

        /// <summary>
        /// Stores the losses of a server's reply with their contacts, addresses and phones, each in place of the stored one.
        /// A loss changed on this device is kept, with its parts, unless the user chose to overwrite local changes.
        /// </summary>
        /// <returns>the global ids of the losses stored</returns>
        internal List<string> ImportLossData(DataSet data, List<Exception> errors)
        {
            List<string> imported = new List<string>();
            HashSet<string> kept = new HashSet<string>();
            foreach (string table in CON_LOSS_TABLES.Where(t => data.Tables.Contains(t)))
            {
                DataTable local = Bridge.DBFactory.ExecuteTable("SELECT * FROM " + table + " WHERE 1 = 0");
                foreach (DataRow row in data.Tables[table].Rows)
                {
                    try
                    {
                        string id = row["GUID_TX"].ToString();
                        string parentId = row.Table.Columns.Contains("PARENT_ID_TX") ? row["PARENT_ID_TX"].ToString() : null;
                        if (table == "LOSS")
                        {
                            Loss stored = GetLoss(id);
                            if (stored.IsExists && stored.Dirty && !CommonDataUtils.OverwriteLocalChanges)
                            {
                                kept.Add(id);
                                continue;
                            }
                            imported.Add(id);
                        }
                        else if (parentId != null && kept.Contains(parentId))
                        {
                            kept.Add(id);
                            continue;
                        }
                        StoreRow(local, row);
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                        errors.Add(ex);
                    }
                }
            }
            if (imported.Count > 0)
                _losses = null;
            return imported;
        }

        /// <summary>
        /// Writes the server's row in place of the stored row of its global id, with the columns the table has.
        /// </summary>
        private void StoreRow(DataTable local, DataRow row)
        {
            List<DataColumn> columns = row.Table.Columns.Cast<DataColumn>().Where(c => local.Columns.Contains(c.ColumnName)).ToList();
            IDbCommand delete = Bridge.DBFactory.GetCommand("DELETE FROM " + local.TableName + " WHERE GUID_TX = @GlobalId");
            Bridge.DBFactory.AddParameter(delete, "@GlobalId", DbType.String, row["GUID_TX"].ToString());
            Bridge.DBFactory.ExecuteNonQuery(delete);

            IDbCommand insert = Bridge.DBFactory.GetCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", local.TableName,
                string.Join(", ", columns.Select(c => "[" + c.ColumnName + "]")), string.Join(", ", columns.Select((c, i) => "@p" + i))));
            for (int i = 0; i < columns.Count; i++)
            {
                Type type = local.Columns[columns[i].ColumnName].DataType;
                string text = row[columns[i]].ToString();
                object value = string.IsNullOrEmpty(text) ? (object)DBNull.Value
                    : type == typeof(bool) ? (object)(text == "1" || bool.TrueString.Equals(text, StringComparison.OrdinalIgnoreCase))
                    : Convert.ChangeType(text, type);
                Bridge.DBFactory.AddParameter(insert, "@p" + i, value is DBNull ? DbType.String : DbTypeOf(type), value);
            }
            Bridge.DBFactory.ExecuteNonQuery(insert);
        }

        private static DbType DbTypeOf(Type type)
        {
            if (type == typeof(bool)) return DbType.Boolean;
            if (type == typeof(int)) return DbType.Int32;
            if (type == typeof(long)) return DbType.Int64;
            if (type == typeof(double)) return DbType.Double;
            if (type == typeof(DateTime)) return DbType.DateTime;
            return DbType.String;
        }

        /// <summary>
        /// A client of the master service for one request, so that downloads may run side by side.
        /// </summary>
        internal ServiceHandlerUtil NewServiceHandler(string serviceName)
        {
            ServiceHandlerUtil service = new ServiceHandlerUtil(Bridge.MachineIdentification, Bridge.DBFactory);
            service.SetServiceHeader(serviceName);
            return service;
        }
        #endregion
    }
}
