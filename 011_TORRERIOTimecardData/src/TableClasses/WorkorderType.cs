/*
 * Wraps one row of the local WorkOrderTypes table, keyed by ClientId. Add(DataTable) turns each
 * server row into a ClientId built from account, franchise and server id, then upserts it through
 * Get and Save, so repeated downloads update the same records. Saving a type whose Type is the
 * non-job code also calls Workorder.AddNonJobWorkOrder for it.
 */
using ZenveTo.BaseClasses;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using System;
using System.Data;

namespace TORRERIO.Timecard.Data.TableClasses
{
    public class WorkorderType : BFTableRow<TimecardDataModel.WorkOrderTypesRow, TimecardDataModel.WorkOrderTypesDataTable>
    {
        /// <summary>
        /// Compared with Type after trimming and uppercasing, so " nj" also counts as non-job;
        /// WorkorderTypes uses the same code in its SQL filter.
        /// </summary>
        public const string CON_NON_JOB_CODE = "NJ";

        public override void initialize()
        {

            AddKey("ClientId");
            TableName = base.Table.TableName;
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public WorkorderType() : base()
        {
        }

        /// <summary>
        /// Loads the row with this ClientId and sets Id afterwards, so a row not found still
        /// carries the key it was asked for.
        /// </summary>
        private WorkorderType(string clientId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var qry = string.Format(@"Select {0}.* From {0} 
                                               Where {0}.ClientId = @ClientId", TableName);
            IDbCommand dCommand = DBFactory.GetCommand(qry);

            IDbDataParameter param = DBFactory.CreateDataParameter("@ClientId", DbType.String);
            param.Value = clientId;
            dCommand.Parameters.Add(param);

            SetRow(dCommand);
            this.Id = clientId;
        }

        public string Id
        {
            get { return Row.GetDataRowColumnValue("ClientId", string.Empty); }
            set { Row.ClientId = value; }
        }

        public long ServerId
        {
            get { return Row.GetDataRowColumnValue("WorkOrderTypeId", 0L); }
            set { Row.WorkOrderTypeId = value; }
        }

        public string FranId
        {
            get { return Row.GetDataRowColumnValue("FranId", string.Empty); }
            set { Row.FranId = value; }
        }

        public string PrimaryAccount
        {
            get { return Row.GetDataRowColumnValue("PrimaryAccount", string.Empty); }
            set { Row.PrimaryAccount = value; }
        }

        /// <summary>
        /// Maps to the ParentId column; Add stores the current user's name there.
        /// </summary>
        public string UserId
        {
            get { return Row.GetDataRowColumnValue("ParentId", string.Empty); }
            set { Row.ParentId = value; }
        }

        public string Name
        {
            get { return Row.GetDataRowColumnValue("WorkOrderTypeName", string.Empty); }
            set { Row.WorkOrderTypeName = value; }
        }

        public string Note
        {
            get { return Row.GetDataRowColumnValue("WorkOrderTypeNote", string.Empty); }
            set { Row.WorkOrderTypeNote = value; }
        }

        /// <summary>
        /// Read back trimmed and uppercased, while the setter stores the value exactly as given.
        /// </summary>
        public string Type
        {
            get { return Row.GetDataRowColumnValue("Type", string.Empty).Trim().ToUpper(); }
            set { Row.Type = value; }
        }

        /// <summary>
        /// A row with no Active value reads as active.
        /// </summary>
        public bool Active
        {
            get { return Row.GetDataRowColumnValue("Active", true); }
            set { Row.Active = value; }
        }

        public bool IsNonJob
        {
            get { return CON_NON_JOB_CODE.Equals(Type); }
        }

        /// <summary>
        /// The type row is saved before AddNonJobWorkOrder runs. That call repeats on every save of
        /// a non-job type, updates included.
        /// </summary>
        public override void Save()
        {
            if (NewRow && string.IsNullOrEmpty(Id)) Id = Guid.NewGuid().ToString();
            base.Save();
            if (IsNonJob) Workorder.AddNonJobWorkOrder(this, DBFactory);
        }

        public static WorkorderType Get(string clientId, GenericDataFactory dbFactory)
        {
            return new WorkorderType(clientId, dbFactory);
        }

        /// <summary>
        /// A null table gives an empty string. Each row is stored in its own try, so one bad row
        /// does not stop the rest; failures are logged and collected in brackets, so two failures
        /// give "[first] [second]". For ClientId, pac "ab1", fid "f9" and id 42 become
        /// "AB1-F9-WOTYPE-42". Type, franchise and account are stored trimmed and uppercased.
        /// </summary>
        public static string Add(DataTable woTypes, GenericDataFactory dbFactory)
        {
            string errorMsg = string.Empty;
            if (woTypes != null)
            {
                string userName = CurrentTimecardUser.UserId;
                foreach (DataRow wotypeRow in woTypes.Rows)
                {
                    try
                    {
                        long serverId = wotypeRow.GetDataRowColumnValue("id", 0L);
                        string type = wotypeRow.GetDataRowColumnValue("tp", string.Empty).Trim().ToUpper();
                        string name = wotypeRow.GetDataRowColumnValue("nm", string.Empty).Trim();
                        string note = wotypeRow.GetDataRowColumnValue("nts", string.Empty).Trim();
                        string franId = wotypeRow.GetDataRowColumnValue("fid", string.Empty).Trim().ToUpper();
                        string priAcc = wotypeRow.GetDataRowColumnValue("pac", string.Empty).Trim().ToUpper();
                        string strActive = wotypeRow.GetDataRowColumnValue("st", string.Empty);
                        bool isActive = Strings.IsTrue(strActive);
                        string clientId = string.Format("{0}-{1}-WOTYPE-{2}", priAcc, franId, serverId);
                        WorkorderType wotype = WorkorderType.Add(clientId, serverId, franId, priAcc, userName, name, note, type, isActive, dbFactory);
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex, dbFactory);
                        errorMsg = string.Format("{0} [{1}]", errorMsg, ex.Message).Trim();
                    }
                }
            }
            return errorMsg;
        }

        /// <summary>
        /// Upserts by clientId: Get returns the row for it, every field is overwritten, and Save
        /// applies the non-job handling.
        /// </summary>
        public static WorkorderType Add(string clientId, long serverId, string franId, string primaryAccount, string parentId, string name, string note, string type, bool active, GenericDataFactory dbFactory)
        {
            WorkorderType wotype = Get(clientId, dbFactory);
            wotype.ServerId = serverId;
            wotype.FranId = franId;
            wotype.PrimaryAccount = primaryAccount;
            wotype.UserId = parentId;
            wotype.Name = name;
            wotype.Note = note;
            wotype.Type = type;
            wotype.Active = active;
            wotype.Save();
            return wotype;
        }

        /// <summary>
        /// Name and franchise joined by a dash, for example "Travel-F9".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}", Name, FranId);
        }
    }
}
