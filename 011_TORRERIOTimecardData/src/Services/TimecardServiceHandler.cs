/*
 * Talks to the remote timecard service for the signed-in user and keeps the local database in step
 * with it. Each request follows one pattern: SetHeaderInfo fills the shared Header with a service
 * code and the user's details, Body is set where needed, and Process sends the request. Status,
 * Message and ReturnDataset are then read back. Download methods pass the returned tables to the
 * table classes for storage, while the search methods hand them to the caller.
 * SyncWithTorrerioServer replays queued requests stored in the database and marks each one
 * processed once the server accepts it. SetHeaderInfo reads CurrentTimecardUser, which
 * Authenticate fills through UserInfo.Add, so other requests carry whatever user Authenticate last
 * stored.
 */
using ZenveTo.CommonUtils;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TORRERIO.Timecard.Data.TableClasses;

namespace TORRERIO.Timecard.Data.Services
{
    public class TimecardServiceHandler : ServiceHandler
    {
        /// <summary>
        /// Sent as Header.Source on every request whose header is built through SetHeaderInfo.
        /// </summary>
        private const string CON_SOURCE = "TABPC_TC";

        /// <summary>
        /// The service address and device id are read from configuration through the same factory
        /// that is kept for all later database work.
        /// </summary>
        public TimecardServiceHandler(GenericDataFactory dbFactory) : base(TimecardConfigurations.ServiceUrl(dbFactory), TimecardConfigurations.DeviceId(dbFactory))
        {
            DbFactory = dbFactory;
        }

        public GenericDataFactory DbFactory { get; set; }

        public void SetHeaderInfo(string serviceName)
        {
            SetHeaderInfo(Header, serviceName, DbFactory);
        }

        /// <summary>
        /// Copies the current user's identity and this device's settings into a header. The lock
        /// object is static, so it is shared by every handler and no two handlers fill headers at
        /// the same moment. The stored password goes through UserInfo.DecryptPassword because
        /// UserInfo.Add puts the encrypted form into CurrentTimecardUser. Any exception is logged
        /// and swallowed: fields set before the failure keep their new values and the rest keep
        /// their old ones.
        /// </summary>
        public static void SetHeaderInfo(TopInfo header, string serviceName, GenericDataFactory dbFactory)
        {
            try
            {
                lock (dummyObject)
                {
                    header.ServiceName = serviceName;
                    header.Source = CON_SOURCE;
                    header.UserName = CurrentTimecardUser.UserId;
                    header.Chabikathi = UserInfo.DecryptPassword(CurrentTimecardUser.TimecardChabikathi);
                    header.FranId = CurrentTimecardUser.FranId;
                    header.PrimaryAccount = CurrentTimecardUser.PrimaryAccount;
                    // The zone name depends on the moment of the call: the daylight name while
                    // daylight saving is in effect, otherwise the standard name.
                    header.Timezone = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName;
                    // The offset is sent in hours as text. Under a culture that uses a point as
                    // the decimal separator, a five-and-a-half-hour offset becomes "5.5" and minus
                    // five becomes "-5".
                    header.UtcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours.ToString();
                    header.Version = TimecardConfigurations.AssemblyVersion;
                    header.DatabaseVersion = TimecardConfigurations.DatabaseVersion(dbFactory);
                    header.LicenceNumber = TimecardConfigurations.Licence(dbFactory);
                    header.Language = TimecardConfigurations.Language(dbFactory);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Returns an empty string whenever Status is true, otherwise the server's Message.
        /// </summary>
        public string Authenticate(string userName, string password, string licenceNumber)
        {
            //Reset current timecard user.
            CurrentTimecardUser.Reset();

            // The header is filled from configuration first. The user fields are then overwritten
            // with the arguments, because the credentials being checked are the ones passed in,
            // not the current user's.
            SetHeaderInfo("ISVALWOUSR");
            Header.UserName = userName;
            Header.Chabikathi = password;
            Header.LicenceNumber = licenceNumber;
            ReturnData = Process();
            // The reply text is reshaped before Status and ReturnDataset are read. Newlines and
            // the DocumentElement wrapper are removed, and the GPSINFO block is moved out of
            // userinfo. For example, <userinfo><id>5</id><GPSINFO><x>1</x></GPSINFO></userinfo>
            // becomes <userinfo><id>5</id></userinfo><x>1</x>.
            ReturnData = ReturnData.ToString().Replace("\n", "");
            ReturnData = ReturnData.ToString().Replace("<DocumentElement>", "").Replace("</DocumentElement>", "");
            ReturnData = ReturnData.ToString().Replace("</userinfo>", "").Replace("</GPSINFO>", "").Replace("<GPSINFO>", "</userinfo>");
            var status = Status;
            if (status)
            {
                // Stores the user and fills CurrentTimecardUser; the licence is saved only if that
                // leaves a valid current user.
                UserInfo.Add(userName, password, ReturnDataset.Tables["userinfo"], DbFactory);
                if (CurrentTimecardUser.IsValid) TimecardConfigurations.AddLicenceNumber(licenceNumber, DbFactory);
                return string.Empty;
            }
            else return Message;
        }

        /// <summary>
        /// Returns the per-row errors collected by WorkorderType.Add (empty when every row was
        /// stored), or the server's Message on failure. A reply without a wotypes table passes
        /// null, which Add turns into an empty string.
        /// </summary>
        public string DownloadWorkorderTypes()
        {
            string result = string.Empty;
            SetHeaderInfo("GETWOTYPES");
            ReturnData = Process();
            if (Status)
            {
                DataSet ds = ReturnDataset;
                result = WorkorderType.Add(ds.Tables["wotypes"], DbFactory);
                ds.Dispose();
                return result;
            }
            else return Message;
        }

        /// <summary>
        /// Same pattern for the member list: the WOMembers rows go to Rolodex.Add and its result is
        /// returned.
        /// </summary>
        public string DownloadRolodex()
        {
            SetHeaderInfo("GETMEMBERS");
            ReturnData = Process();
            if (Status)
            {
                DataSet ds = ReturnDataset;
                var result = Rolodex.Add(ds.Tables["WOMembers"], DbFactory);
                ds.Dispose();
                return result;
            }
            else return Message;
        }

        /// <summary>
        /// Stores the dispatched workorders and their members, then tells the server which ones
        /// arrived. The notification is a second request that replaces Header and Body. If it
        /// fails, the failure is only logged and the stored result is still returned.
        /// </summary>
        public string DownloadDispatchedWorkorders()
        {
            SetHeaderInfo("GETWOS");
            ReturnData = Process();
            if (Status)
            {
                var result = Workorder.Add(ReturnDataset.Tables["woinfo"], ReturnDataset.Tables["meminfo"], DbFactory);
                try
                {
                    // The ids come from the dinfo table of the first reply; when there are none,
                    // no notification is sent.
                    string woIdsStr = Workorder.GetDispatchedWorkorderIds(ReturnDataset.Tables["dinfo"]);
                    if (!string.IsNullOrEmpty(woIdsStr))
                    {
                        SetHeaderInfo("NOTIFYDISPATCHED");
                        Body = woIdsStr;
                        Process();
                    }
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return result;
            }
            else return Message;
        }

        /// <summary>
        /// Replays each unprocessed queued request in turn and collects the messages of those the
        /// server rejected, so an empty list means all were accepted. An exception ends the loop
        /// and its message is added to the returned list.
        /// </summary>
        public List<string> SyncWithTorrerioServer()
        {
            List<string> ErrorMessages = new List<string>();
            try
            {
                ServiceDatas datas = ServiceDatas.GetUnProcessed(DbFactory);
                foreach (ServiceData serviceData in datas)
                {
                    var result = SyncWithTorrerioServer(serviceData);
                    if (!string.IsNullOrEmpty(result))
                    {
                        ErrorMessages.Add(result);
                    }
                }
                datas.Dispose();
                return ErrorMessages;
            }
            catch (Exception ex)
            {
                ErrorMessages.Add(ex.Message);
                return ErrorMessages;
            }
        }

        /// <summary>
        /// Resends one queued request using its stored header, body and footer rather than the
        /// current user's. A record that is already processed is skipped and gives an empty string.
        /// On failure the trimmed server Message is returned and the record stays unprocessed, so
        /// the next sync sends it again.
        /// </summary>
        public string SyncWithTorrerioServer(IServiceData serviceData)
        {
            if (!serviceData.IsProcessed)
            {
                Header = new TopInfo(serviceData.Header);
                // The stored password passes through UserInfo.DecryptPassword before sending, just
                // as SetHeaderInfo does for the current user.
                Header.Chabikathi = UserInfo.DecryptPassword(Header.Chabikathi);
                Body = GetServiceBody(serviceData.Body, Header.ServiceName);
                Footer = serviceData.Footer;
                if (ProcessService())
                {
                    switch (Header.ServiceName)
                    {
                        case "UPDEFAULTLOSSJOB":
                            // Only a reply with more than one table is used. Its WorkOrder table
                            // and the unzipped request body, read as loss XML, update the local
                            // workorder.
                            if (ReturnDataset.Tables.Count > 1)
                            {
                                DataTable woTable = ReturnDataset.Tables["WorkOrder"];
                                string lossXml = serviceData.Body.UnZip(true);
                                this.UpdateWorkOrder(woTable, lossXml);
                            }
                            break;
                    }
                    // The record is marked and saved only after a successful send, so a failed
                    // request stays in the queue.
                    serviceData.IsProcessed = true;
                    serviceData.Save();
                }
                else return Message.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Only TCACTS bodies are changed: the value of the first wid element is swapped through
        /// GetWorkorderId. A parse error, or a body with no wid element (First throws), is logged,
        /// and the body is then sent as stored.
        /// </summary>
        private object GetServiceBody(string body, string serviceName)
        {
            if (serviceName.Equals("TCACTS"))
            {
                try
                {
                    XElement xMessage = XElement.Parse(body);
                    XElement widTag = xMessage.Descendants("wid").First();
                    widTag.Value = GetWorkorderId(widTag.Value);
                    body = xMessage.ToString();
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
            return body;
        }

        /// <summary>
        /// Loads the local workorder by id. If its trade category is DEFAULT in any letter case,
        /// returns its WorkorderId, which UpdateWorkOrder sets from WORKORDER_ID_NB; otherwise
        /// returns the given id unchanged.
        /// </summary>
        private string GetWorkorderId(string woid)
        {
            Workorder wo = Workorder.Get(woid, DbFactory);
            if (wo.TradeCategoryName.ToUpper().Equals("DEFAULT")) return wo.WorkorderId.ToString();
            else return woid;
        }

        /// <summary>
        /// Sends the four criteria as a single lossInfo row of trimmed values, serialized without
        /// schema. Returns the losses table, or null when the reply has none; a failed Status
        /// throws with the server's Message. A null argument throws at Trim.
        /// </summary>
        public DataTable SearchLosses(string lossName, string ownerName, string address, string phoneNumber)
        {
            TimecardDataModel.lossInfoDataTable lossInfoTable = new TimecardDataModel.lossInfoDataTable();
            TimecardDataModel.lossInfoRow lossInfoRow = lossInfoTable.NewlossInfoRow();
            lossInfoRow.lnm = lossName.Trim();
            lossInfoRow.onm = ownerName.Trim();
            lossInfoRow.add = address.Trim();
            lossInfoRow.ph = phoneNumber.Trim();
            lossInfoTable.AddlossInfoRow(lossInfoRow);

            var body = new DataString(lossInfoTable, System.Data.XmlWriteMode.IgnoreSchema);
            Body = body.ToString();
            SetHeaderInfo("GETLOSS");
            ReturnData = Process();
            if (Status)
            {
                if (ReturnDataset.Tables.Contains("losses")) return ReturnDataset.Tables["losses"];
            }
            else throw new Exception(Message);
            return null;
        }

        /// <summary>
        /// Same contract as SearchLosses, with the loss id as the raw body: returns the Jobs table,
        /// null when it is absent, and throws on failure.
        /// </summary>
        public DataTable GetJobs(string lossId)
        {
            SetHeaderInfo("JOBS");
            Body = lossId;
            ReturnData = Process();
            if (Status)
            {
                if (ReturnDataset.Tables.Contains("Jobs")) return ReturnDataset.Tables["Jobs"];
            }
            else throw new Exception(Message);
            return null;
        }

        /// <summary>
        /// Same contract again, with the job id as the body and the WorkOrder table as the result.
        /// </summary>
        public DataTable GetJobWorkorders(string jobId)
        {
            SetHeaderInfo("JOBWOS");
            Body = jobId;
            ReturnData = Process();
            if (Status)
            {
                if (ReturnDataset.Tables.Contains("WorkOrder")) return ReturnDataset.Tables["WorkOrder"];
            }
            else throw new Exception(Message);
            return null;
        }

        /// <summary>
        /// Only the first row of woTable is used, and an empty table changes nothing. The loss XML
        /// must hold a Loss table whose first row has LOSS_NM, PRI_ACCT_CD and FRANID. A Workorder
        /// is built from those values plus the server row's id, name, job id and trade category,
        /// then saved.
        /// </summary>
        public void UpdateWorkOrder(DataTable woTable, string lossXml)
        {
            DataRow wo = null;
            if (woTable.Rows.Count > 0) wo = woTable.Rows[0];
            if (wo != null)
            {
                DataSet dsLoss = new DataSet();
                StringReader reader = new StringReader(lossXml);
                dsLoss.ReadXml(reader);
                DataTable lossTable = dsLoss.Tables["Loss"];
                string lossName = Convert.ToString(lossTable.Rows[0]["LOSS_NM"]);
                string primaryAccount = Convert.ToString(lossTable.Rows[0]["PRI_ACCT_CD"]);
                string franId = Convert.ToString(lossTable.Rows[0]["FRANID"]);
                Workorder workorder = new Workorder(lossName, primaryAccount, franId, DbFactory);
                workorder.WorkorderId = Convert.ToInt64(wo["WORKORDER_ID_NB"]);
                workorder.WorkOrderName = Convert.ToString(wo["WORKORDER_NM"]);
                workorder.JobName = Convert.ToString(wo["JOB_ID_NB"]);
                workorder.TradeCategoryName = Convert.ToString(wo["TRADECATEGORY_NM"]);
                workorder.Save();
            }
        }

        private static readonly object dummyObject = new object();
    }
}
