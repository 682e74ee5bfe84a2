/*
 * Maps one row of the work order table and holds the ways rows reach it. A row can be looked up by
 * ClientId, by a five-column key, or as the default row whose WorkOrderId is -999. Rows come from
 * three sources: a server table of work orders with their crew members, emergency work orders, and
 * non-job work orders built from a WorkorderType. Each source funnels into the long Add overload,
 * which loads an existing row, overwrites its fields and saves it. Save assigns a GUID ClientId to
 * new rows and passes new device-created rows, other than the default one, to ServiceData. Display
 * strings such as FullName, Loss_Job and ToString are built from the row's columns.
 */
namespace TORRERIO.Timecard.Data.TableClasses         
{
    using System;
    using System.Data;
    using System.Linq;
    using ZenveTo.BaseClasses;
    using ZenveTo.Common.Utils;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    public class Workorder : BFTableRow<WorkOrderRow, WorkOrderDataTable>
    {
        #region DefaultWorkorder

        /// <summary>
        /// Filler for every descriptive field a source does not supply; Loss_Job tests for it when
        /// choosing its text.
        /// </summary>
        public const string CON_NOT_AVAILABLE = "N/A";
        /// <summary>
        /// WorkOrderId of the default work order. The public constructor's query uses the same
        /// literal, and Save never passes a row with this id to ServiceData.
        /// </summary>
        public const long CON_DEF_WO_ID = -999;
        public const string CON_DEF_WO_NAME = "DEFAULT";
        public const string CON_DEF_WO_SERVNM = "UPDEFAULTLOSSJOB";
        public const string CON_FLYWO = "FLYWO";
        public const string CON_TC_ACTS = "TCACTS";

        #endregion DefaultWorkorder

        #region Override Methods

        public override void initialize()
        {
            // ClientId is the key column used for loads and saves.
            this.AddKey("ClientId");

            this.TableName = this.Table.TableName;
            this.MaintainTransactionLog = false;
            this.IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Workorder() { }

        /// <summary>
        /// Loads the default work order row, the one with WorkOrderId -999, for the given loss
        /// name, FranId and PrimaryAccount, then writes those three values into the row.
        /// WorkorderId itself is not assigned here.
        /// </summary>
        public Workorder(string lossname, string primaryAccount, string franId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            string commandText = "select * from WorkOrder where LossName = @LossName AND FranId = @FranId And PrimaryAccount = @PrimaryAccount And WorkOrderId = -999";

            IDbCommand dbc = base.DBFactory.GetCommand(commandText);

            IDbDataParameter para = DBFactory.CreateDataParameter("@LossName", DbType.String);
            para.Value = lossname;
            dbc.Parameters.Add(para);

            para = DBFactory.CreateDataParameter("@FranId", DbType.String);
            para.Value = franId;
            dbc.Parameters.Add(para);

            para = DBFactory.CreateDataParameter("@PrimaryAccount", DbType.String);
            para.Value = primaryAccount;
            dbc.Parameters.Add(para);

            SetRow(dbc);

            LossName = lossname;
            PrimaryAccount = primaryAccount;
            FranId = franId;
        }

        /// <summary>
        /// Loads the row whose ClientId matches. Add calls this first, so an empty clientId makes
        /// the lookup run with an empty key.
        /// </summary>
        private Workorder(string clientId, GenericDataFactory dbFactory) : base(dbFactory)
        { 
            var sql = string.Format(@"Select {0}.* From {0} 
                                               Where {0}.ClientId = @ClientId", TableName);

            IDbCommand dbc = base.DBFactory.GetCommand(sql);

            IDbDataParameter para = DBFactory.CreateDataParameter("@ClientId", DbType.String);
            para.Value = clientId;
            dbc.Parameters.Add(para);

            SetRow(dbc);
            ClientId = clientId;
        }

        /// <summary>
        /// Loads by the five columns that identify a work order received from the server:
        /// WorkOrderId, FranId, PrimaryAccount, the device flag and the non-job flag. All five are
        /// then written into the row.
        /// </summary>
        private Workorder(long workorderId, string franId, string primaryAccount, bool createdInDevice, bool isNonJob, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var sql = string.Format(@"Select {0}.* From {0} 
                                               Where {0}.WorkOrderId = @WorkOrderId
                                                     And {0}.FranId = @FranId
                                                     And {0}.PrimaryAccount = @PrimaryAccount
                                                     And {0}.WorkOrderInDevice = @WorkOrderInDevice
                                                     And {0}.NonJobType = @NonJobType", TableName);

            IDbCommand dbc =  base.DBFactory.GetCommand(sql);

            IDbDataParameter para = DBFactory.CreateDataParameter("@WorkOrderId", DbType.Int64);
            para.Value = workorderId;
            dbc.Parameters.Add(para);

            para = DBFactory.CreateDataParameter("@FranId", DbType.String);
            para.Value = franId;
            dbc.Parameters.Add(para);

            para = DBFactory.CreateDataParameter("@PrimaryAccount", DbType.String);
            para.Value = primaryAccount;
            dbc.Parameters.Add(para);

            para = DBFactory.CreateDataParameter("@WorkOrderInDevice", DbType.Boolean);
            para.Value = createdInDevice;
            dbc.Parameters.Add(para);

            para = DBFactory.CreateDataParameter("@NonJobType", DbType.Boolean);
            para.Value = isNonJob;
            dbc.Parameters.Add(para);

            SetRow(dbc);

            WorkorderId = workorderId;
            FranId = franId;
            PrimaryAccount = primaryAccount;
            IsCreatedInDevice = createdInDevice;
            IsNonJobType = isNonJob;
        }

        #endregion Override Methods

        #region Custom Properties

        /// <summary>
        /// Key column; Save fills it with a GUID on new rows when it is empty.
        /// </summary>
        public string ClientId
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "ClientId", String.Empty);
            }
            set
            {
                Row.ClientId = value;
            }
        }

        /// <summary>
        /// Reads as 0 when the column holds no value.
        /// </summary>
        public long WorkorderId
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<Int64>(Row, "WorkOrderId", 0);
            }
            set
            {
                Row.WorkOrderId = value;
            }
        }

        public string FranId
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "FranId", String.Empty);
            }
            set
            {
                Row.FranId = value;
            }
        }

        public string PrimaryAccount
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "PrimaryAccount", String.Empty);
            }
            set
            {
                Row.PrimaryAccount = value;
            }
        }

        public string LossName
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "LossName", String.Empty);
            }
            set
            {
                Row.LossName = value;
            }
        }

        public string JobName
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "JobName", String.Empty);
            }
            set
            {
                Row.JobName = value;
            }
        }

        /// <summary>
        /// Returns "Others" unless both JobName and ContactName differ from CON_NOT_AVAILABLE. For
        /// JobName "J7" and ContactName "C2" it returns "Job - J7-(C2)". Any exception is logged
        /// and "Others" is returned.
        /// </summary>
        public string Loss_Job
        {
            get
            {
                var lossjob = "Others";
                try
                {
                    if (!JobName.Equals(CON_NOT_AVAILABLE) && !ContactName.Equals(CON_NOT_AVAILABLE))
                        lossjob = string.Format("Job - {0}-({1})", this.JobName, this.ContactName);
                }
                catch (Exception exc)
                {
                    exc.LogThis();
                }

                return lossjob;
            }
        }

        public string WorkOrderName
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "WorkOrderName", String.Empty);
            }
            set
            {
                Row.WorkOrderName = value;
            }
        }

        public string TradeCategoryName
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "TradeCategoryName", String.Empty);
            }
            set
            {
                Row.TradeCategoryName = value;
            }
        }

        public string ContactName
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "ContactName", String.Empty);
            }
            set
            {
                Row.ContactName = value;
            }
        }

        public string Address
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "Address", String.Empty);
            }
            set
            {
                Row.Address = value;
            }
        }

        public string City
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "City", String.Empty);
            }
            set
            {
                Row.City = value;
            }
        }

        public string State
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "State", String.Empty);
            }
            set
            {
                Row.State = value;
            }
        }

        public string ZipCode
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "ZipCode", String.Empty);
            }
            set
            {
                Row.ZipCode = value;
            }
        }

        public string Phone
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "Phone", String.Empty);
            }
            set
            {
                Row.Phone = value;
            }
        }

        public string UserId
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "UserId", string.Empty);
            }
            set
            {
                Row.UserId = value;
            }
        }

        /// <summary>
        /// Stored in the WorkOrderInDevice column.
        /// </summary>
        public bool IsCreatedInDevice
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<Boolean>(Row, "WorkOrderInDevice", false);
            }
            set
            {
                Row.WorkOrderInDevice = value;
            }
        }

        public bool IsNonJobType
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<Boolean>(Row, "NonJobType", false);
            }
            set
            {
                Row.NonJobType = value;
            }
        }

        /// <summary>
        /// Defaults to true when the column holds no value, unlike the other flags.
        /// </summary>
        public bool Active
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<Boolean>(Row, "Active", true);
            }
            set
            {
                Row.Active = value;
            }
        }

        /// <summary>
        /// Stored in the WorkOrdeNote column.
        /// </summary>
        public string Note
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "WorkOrdeNote", string.Empty);
            }
            set
            {
                Row.WorkOrdeNote = value;
            }
        }

        /// <summary>
        /// Builds one of three layouts, checked in this order, each ending with FranId in brackets
        /// on a new line. A non-job row gives "W1\n[F1][Non Job]", a device-created row gives
        /// "W1-C1\n[F1]", and any other row gives "L1-J1-W1\n[F1]". Rows made by AddNonJobWorkOrder
        /// are also device-created, but the non-job check comes first.
        /// </summary>
        public string FullName
        {
            get
            {
                if (IsNonJobType)
                    return string.Format("{0}{2}[{1}][Non Job]", WorkOrderName, FranId, Environment.NewLine);
                else if (IsCreatedInDevice)
                    return string.Format("{0}-{1}{3}[{2}]", WorkOrderName, ContactName, FranId, Environment.NewLine);
                else
                    return string.Format("{0}-{1}-{2}{4}[{3}]", LossName, JobName, WorkOrderName, FranId, Environment.NewLine);
            }
        }

        /// <summary>
        /// MAXTIMESTAMP is read with DateTime.MaxValue as the default. A missing value and a stored
        /// DateTime.MaxValue both give an empty string, and any other value is formatted with
        /// Formats.DateTime.
        /// </summary>
        public string MaxTimestamp
        {
            get
            {
                var maxTimestamp = DataUtil.GetDataRowColumnValue<DateTime>(Row, "MAXTIMESTAMP", DateTime.MaxValue);

                if (DateTime.MaxValue.Equals(maxTimestamp))
                    return string.Empty;
                else
                return maxTimestamp.ToString(Formats.DateTime);
            }
        }

        /// <summary>
        /// Read-only view of the NEEDSTOBEDELETED column, false when absent.
        /// </summary>
        public bool NeedsDeletion
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<Boolean>(Row, "NEEDSTOBEDELETED", false);
            }
        }

        #endregion Custom Properties

        #region Override Methods

        public override void Save()
        {
            // NewRow is captured before base.Save, so the ServiceData check after the save uses
            // the state the row had before it was saved.
            bool isNew = NewRow;
            if (isNew && String.IsNullOrEmpty(ClientId))
                ClientId = Guid.NewGuid().ToString();

            base.Save();

            //If this is a new workorder created in device, add it to the server as well
            if (isNew && IsCreatedInDevice && !WorkorderId.Equals(CON_DEF_WO_ID))
                ServiceData.Add(this, this.DBFactory);
        }

        #endregion Override Methods

        #region Custom Methods

        /// <summary>
        /// Factory over the private ClientId constructor.
        /// </summary>
        public static Workorder Get(string clientId, GenericDataFactory dbFactory)
        {
            var wo = new Workorder(clientId, dbFactory);

            return wo;
        }

        /// <summary>
        /// Factory over the private five-column constructor.
        /// </summary>
        public static Workorder Get(long workorderId, string franId, string primaryAccount, bool createdInDevice, bool isNonJob, GenericDataFactory dbFactory)
        {
            var wo = new Workorder(workorderId, franId, primaryAccount, createdInDevice, isNonJob, dbFactory);

            return wo;
        }

        /// <summary>
        /// Maps the WorkorderType's Id to ClientId and its ServerId to WorkOrderId, and records
        /// CurrentTimecardUser.UserId as UserId.
        /// </summary>
        public static Workorder AddNonJobWorkOrder(WorkorderType workorderType, GenericDataFactory dbFactory)
        {
            return AddNonJobWorkOrder(workorderType.Id, workorderType.ServerId, workorderType.FranId, workorderType.PrimaryAccount, workorderType.Name, workorderType.Note, workorderType.Active,CurrentTimecardUser.UserId, dbFactory);
        }


        /// <summary>
        /// Fills every descriptive field with CON_NOT_AVAILABLE and marks the row as both non-job
        /// and created in device. Because createdInDevice is true, Add looks the row up only by
        /// clientId.
        /// </summary>
        private static Workorder AddNonJobWorkOrder(string clientId, long workorderId, string franId, string primaryAccount, string workorderName, string note, bool active, string userId, GenericDataFactory dbFactory)
        {
            bool isNonJob = true;
            var createdInDevice = true;
            string lossName = CON_NOT_AVAILABLE;
            string jobName = CON_NOT_AVAILABLE;
            string tradeCategoryName = CON_NOT_AVAILABLE;
            var address = CON_NOT_AVAILABLE;
            var city = CON_NOT_AVAILABLE;
            var state = CON_NOT_AVAILABLE;
            var phone = CON_NOT_AVAILABLE;
            var zipCode = CON_NOT_AVAILABLE;
            var contactName = CON_NOT_AVAILABLE;


            return Add(clientId, workorderId, franId, primaryAccount, isNonJob, lossName, jobName, workorderName,
              tradeCategoryName, note, contactName, phone, address, city, state, zipCode, createdInDevice, active, userId, dbFactory);
        }


        /// <summary>
        /// Builds a device-created, active job work order with an empty clientId. Add's ClientId
        /// lookup therefore runs with an empty key, and Save assigns a GUID if the row is new.
        /// </summary>
        public static Workorder AddEmergencyWorkOrder(long workorderId, string franId, string primaryAccount, string workorderName, string firstName, string lastName, string phone, string note, string userId, GenericDataFactory dbFactory)
        {
            // Joins the names and trims the result. First name "A" with an empty last name gives
            // "A"; two empty names give " ", which trims to "" and becomes CON_NOT_AVAILABLE.
            var contactName = String.Format("{0} {1}", firstName, lastName).Trim();
            contactName = String.IsNullOrEmpty(contactName) ? CON_NOT_AVAILABLE : contactName;
            // The phone is trimmed, and a blank phone becomes CON_NOT_AVAILABLE.
            phone = String.IsNullOrEmpty(phone.Trim()) ? CON_NOT_AVAILABLE : phone.Trim();
            var isNonJob = false;
            var createdInDevice = true;
            var active = true;

            string clientId = string.Empty;
            string lossName = CON_NOT_AVAILABLE;
            string jobName = CON_NOT_AVAILABLE;
            string tradeCategoryName = CON_NOT_AVAILABLE;
            var address = CON_NOT_AVAILABLE;
            var city = CON_NOT_AVAILABLE;
            var state = CON_NOT_AVAILABLE;
            var zipCode = CON_NOT_AVAILABLE;

            return Add(clientId, workorderId, franId, primaryAccount, isNonJob, lossName, jobName, workorderName,
                tradeCategoryName, note, contactName, phone, address, city, state, zipCode, createdInDevice, active, userId, dbFactory);
        }

        #endregion Custom Methods

        #region Static Methods

        /// <summary>
        /// Loads work orders sent as a table with short column names, and their crew members from a
        /// second table linked by wid. Each row runs in its own try block, so a row that throws is
        /// logged and the loop goes on with the rest. The return value collects, in brackets, the
        /// messages from CrewMember.Add and from any exceptions, for example "[m1] [m2]". It is
        /// empty when nothing was reported or when workorders is null.
        /// </summary>
        public static string Add(System.Data.DataTable workorders, System.Data.DataTable members, GenericDataFactory dbFactory)
        {
            var info = string.Empty;
            if (workorders != null)
            {
                // Read once and saved as UserId on every row.
                var updatedBy = CurrentTimecardUser.UserId;
                foreach (DataRow workOrder in workorders.Rows)
                {
                    try
                    {
                        var workorderId = DataUtil.GetDataRowColumnValue<long>(workOrder, "wid", 0);
                        string lossName = DataUtil.GetDataRowColumnValue<string>(workOrder, "lnm", CON_NOT_AVAILABLE).Trim();
                        string jobName = DataUtil.GetDataRowColumnValue<string>(workOrder, "jnm", CON_NOT_AVAILABLE).Trim();
                        string workorderName = DataUtil.GetDataRowColumnValue<string>(workOrder, "wnm", CON_NOT_AVAILABLE).Trim();
                        string tradeCategoryName = DataUtil.GetDataRowColumnValue<string>(workOrder, "tcnm", CON_NOT_AVAILABLE).Trim();
                        // FranId, PrimaryAccount and state are upper-cased as well as trimmed
                        // before they are stored and used in the lookup.
                        string franId = DataUtil.GetDataRowColumnValue<string>(workOrder, "fid", CON_NOT_AVAILABLE).Trim().ToUpper();
                        string primaryAccount = DataUtil.GetDataRowColumnValue<string>(workOrder, "pac", CON_NOT_AVAILABLE).Trim().ToUpper();
                        string contactName = DataUtil.GetDataRowColumnValue<string>(workOrder, "cnm", CON_NOT_AVAILABLE).Trim();
                        string address = DataUtil.GetDataRowColumnValue<string>(workOrder, "addr", CON_NOT_AVAILABLE).Trim();
                        string city = DataUtil.GetDataRowColumnValue<string>(workOrder, "city", CON_NOT_AVAILABLE).Trim();
                        string state = DataUtil.GetDataRowColumnValue<string>(workOrder, "state", CON_NOT_AVAILABLE).Trim().ToUpper();
                        string phone = DataUtil.GetDataRowColumnValue<string>(workOrder, "pn", CON_NOT_AVAILABLE).Trim();
                        string zip = DataUtil.GetDataRowColumnValue<string>(workOrder, "zip", CON_NOT_AVAILABLE).Trim();
                        var drivingNotes = DataUtil.GetDataRowColumnValue<string>(workOrder, "drvnts", string.Empty).Trim();
                        // Driving notes are bracketed and appended to the work order notes. For
                        // example, wnts "N1" with drvnts "D1" gives "N1 [D1]"; with no driving
                        // notes, "N1 " trims to "N1".
                        if (!string.IsNullOrEmpty(drivingNotes))
                            drivingNotes = string.Format(" [{0}]", drivingNotes);

                        string note = string.Format("{0} {1}", DataUtil.GetDataRowColumnValue<string>(workOrder, "wnts", CON_NOT_AVAILABLE).Trim(), drivingNotes).Trim();
                        // Server work orders are job work orders not created in device and have an
                        // empty clientId. Add therefore finds any earlier copy through the
                        // five-column key instead of by ClientId.
                        bool isNonJob = false;
                        bool cretedInDevice = false;
                        bool active = true;
                        string clientId = string.Empty;

                        var obj = Add(clientId, workorderId, franId, primaryAccount, isNonJob, lossName, jobName, workorderName,
                            tradeCategoryName, note, contactName, phone, address, city, state, zip, cretedInDevice, active, updatedBy, dbFactory);

                        //Add team memebers to this workorder
                        DataView dv = new DataView(members, "wid='" + workorderId.ToString() + "'", "", DataViewRowState.CurrentRows);
                        // Crew members whose wid equals this work order's id are filtered with a
                        // DataView and linked to the saved row by its ClientId. Save has already
                        // assigned that key if the row was new.
                        var membersAdded = CrewMember.Add(dv.ToTable(), obj.ClientId, dbFactory);
                        if (!string.IsNullOrEmpty(membersAdded))
                            info = string.Format("{0} [{1}]", info, membersAdded).Trim();

                    }
                    catch (Exception exc)
                    {
                        // The error is logged through dbFactory and its message is appended to the
                        // result in brackets.
                        Log.LogError(exc, dbFactory);
                        info = string.Format("{0} [{1}]", info, exc.Message).Trim();
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Looks the row up by clientId first. When the row is not device-created and IsExists is
        /// false, it looks again by WorkOrderId, FranId, PrimaryAccount and the two flags. Every
        /// field is then overwritten from the arguments, except ClientId, which is replaced only
        /// when a non-empty one is given, so a row that was found keeps its key.
        /// </summary>
        public static Workorder Add(string clientId, long workorderId, string franId, string primaryAccount, bool isNonJob, string lossName, string jobName, string workorderName,
            string tradeCategoryName, string note, string contactName, string phone, string address, string city, string state, string zipCode, bool cretedInDevice, bool active, string userId, GenericDataFactory dbFactory)
        {
            var wo = Workorder.Get(clientId, dbFactory);
            if (!cretedInDevice && !wo.IsExists)
                wo = Workorder.Get(workorderId, franId, primaryAccount, cretedInDevice, isNonJob, dbFactory);

            if (!string.IsNullOrEmpty(clientId))
                wo.ClientId = clientId;
            wo.WorkorderId = workorderId;
            wo.FranId = franId;
            wo.PrimaryAccount = primaryAccount;
            wo.IsNonJobType = isNonJob;
            wo.LossName = lossName;
            wo.JobName = jobName;
            wo.WorkOrderName = workorderName;
            wo.TradeCategoryName = tradeCategoryName;
            wo.Note = note;
            wo.ContactName = contactName;
            wo.Phone = phone;
            wo.Address = address;
            wo.City = city;
            wo.State = state;
            wo.ZipCode = zipCode;
            wo.IsCreatedInDevice = cretedInDevice;
            wo.Active = active;
            wo.UserId = userId;

            // Save gives a new row its GUID key and, for a new device-created row that is not the
            // default, passes it to ServiceData.
            wo.Save();

            return wo;
        }

        /// <summary>
        /// Dispatched workorders have pre-defined workorderids. So, find those workorder ids and send back. this is used to filter today's workorder that
        /// and not to show them in all results.
        /// </summary>
        /// <param name="dispatchedWorkorders"></param>
        /// <returns></returns>
        public static string GetDispatchedWorkorderIds(DataTable dispatchedWorkorders)
        {
            //create a list of workorder ids and send it back
            var ids = string.Empty;

            // A null table gives an empty string.
            if (dispatchedWorkorders != null)
            {
                foreach (DataRow dr in dispatchedWorkorders.Rows)
                {
                    try
                    {
                        string woId = DataUtil.GetDataRowColumnValue<string>(dr, "dpid", String.Empty).Trim();
                        // Joins the trimmed dpid values with commas and puts no comma before the
                        // first, so "12" and "15" give "12,15". A row that throws is logged and
                        // left out.
                        ids += String.Empty.Equals(ids) ? woId : string.Format(",{0}", woId);

                    }
                    catch (Exception exc)
                    {
                        exc.LogThis();
                    }

                }
            }

            return ids;
        }


        #endregion Static Methods

        /// <summary>
        /// The dash is passed as argument {2}. WorkOrderName "W1" with TradeCategoryName "T1" gives
        /// "WO - W1-[T1]", and non-job rows get "[Non Job]" appended.
        /// </summary>
        public override string ToString()
        {
            if (IsNonJobType)
                return string.Format("WO - {0}{2}[{1}][Non Job]", WorkOrderName, TradeCategoryName, "-");
            else
                return string.Format("WO - {0}{2}[{1}]", WorkOrderName, TradeCategoryName, "-");
        }

    }
}
