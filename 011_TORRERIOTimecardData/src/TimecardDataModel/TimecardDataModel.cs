/*
 * The typed tables of the timecard data layer, in the form a typed DataSet gives them: per table a DataTable
 * class (XDataTable) whose columns are those of the database table in Database_Script.sql, and a DataRow class
 * (XRow) with a typed property per column. lossInfo is the search request sent to the master service (GETLOSS).
 * The namespace has the data set's name because the table classes import it (using TimecardDataModel;).
 */
using System;
using System.Data;

namespace TimecardDataModel
{
    /// <summary>
    /// A typed table: its name, its columns (pairs of name and type) and rows of the row class.
    /// </summary>
    public abstract class ModelTable<TRow> : DataTable where TRow : DataRow
    {
        /// <summary>
        /// Reads the arguments as alternating name and type pairs. For example, ("A",
        /// typeof(string), "B", typeof(long)) gives column A as string and column B as long. The
        /// array needs an even length, with a string at each even index and a Type after it;
        /// otherwise the index or the casts throw.
        /// </summary>
        protected ModelTable(string tableName, params object[] columns) : base(tableName)
        {
            // Steps by two so that i always points at a name and i + 1 at its type. Columns are
            // added in the order given.
            for (int i = 0; i < columns.Length; i += 2)
                Columns.Add((string)columns[i], (Type)columns[i + 1]);
        }

        /// <summary>
        /// DataTable uses this type when it makes arrays of its rows. Returning TRow means the
        /// arrays it hands out, such as those from Select, can be cast to the typed row class.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(TRow);
        }
    }

    /// <summary>
    /// The WorkOrderTypes table, with nine columns. Its row class reads them back by the same
    /// names.
    /// </summary>
    public class WorkOrderTypesDataTable : ModelTable<WorkOrderTypesRow>
    {
        /// <summary>
        /// The names given here are the strings the row properties index with. Renaming a column
        /// here without renaming it in WorkOrderTypesRow makes that property throw when used.
        /// </summary>
        public WorkOrderTypesDataTable() : base("WorkOrderTypes", "ClientId", typeof(string), "WorkOrderTypeId", typeof(long), "FranId", typeof(string), "PrimaryAccount", typeof(string), "ParentId", typeof(string), "WorkOrderTypeName", typeof(string), "WorkOrderTypeNote", typeof(string), "Type", typeof(string), "Active", typeof(bool)) { }

        /// <summary>
        /// DataTable calls this whenever it creates a row, through NewRow or while loading data.
        /// That is why every row in this table is a WorkOrderTypesRow and can be cast to it.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new WorkOrderTypesRow(builder);
        }
    }

    /// <summary>
    /// Each property reads its column through the row indexer and casts the object it gets. A
    /// column holding DBNull throws InvalidCastException in the getter. This happens on a new row
    /// before it is set, or with a database null. Check IsNull before reading such a column.
    /// </summary>
    public class WorkOrderTypesRow : DataRow
    {
        /// <summary>
        /// Internal, so rows are only made by the table's NewRowFromBuilder and never constructed
        /// directly with their own columns.
        /// </summary>
        internal WorkOrderTypesRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        /// <summary>
        /// The column is typed long, so the setter stores a long. The getter's unboxing cast needs
        /// exactly that type in the column.
        /// </summary>
        public long WorkOrderTypeId { get { return (long)this["WorkOrderTypeId"]; } set { this["WorkOrderTypeId"] = value; } }
        public string FranId { get { return (string)this["FranId"]; } set { this["FranId"] = value; } }
        public string PrimaryAccount { get { return (string)this["PrimaryAccount"]; } set { this["PrimaryAccount"] = value; } }
        public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
        public string WorkOrderTypeName { get { return (string)this["WorkOrderTypeName"]; } set { this["WorkOrderTypeName"] = value; } }
        public string WorkOrderTypeNote { get { return (string)this["WorkOrderTypeNote"]; } set { this["WorkOrderTypeNote"] = value; } }
        public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
        /// <summary>
        /// A bool column: DBNull here throws on read like any other column, and is never read as
        /// false.
        /// </summary>
        public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
    }

    /// <summary>
    /// The WorkOrder table, with nineteen columns. These include three bool flags near the end and
    /// a note column whose name is spelled as given.
    /// </summary>
    public class WorkOrderDataTable : ModelTable<WorkOrderRow>
    {
        /// <summary>
        /// The last name, WorkOrdeNote, is the exact string the row property indexes. The column
        /// and the property must keep the same spelling.
        /// </summary>
        public WorkOrderDataTable() : base("WorkOrder", "ClientId", typeof(string), "WorkOrderId", typeof(long), "FranId", typeof(string), "PrimaryAccount", typeof(string), "LossName", typeof(string), "JobName", typeof(string), "WorkOrderName", typeof(string), "TradeCategoryName", typeof(string), "ContactName", typeof(string), "Address", typeof(string), "City", typeof(string), "State", typeof(string), "ZipCode", typeof(string), "Phone", typeof(string), "UserId", typeof(string), "WorkOrderInDevice", typeof(bool), "NonJobType", typeof(bool), "Active", typeof(bool), "WorkOrdeNote", typeof(string)) { }

        /// <summary>
        /// Makes DataTable produce WorkOrderRow for every new or loaded row of this table.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new WorkOrderRow(builder);
        }
    }

    /// <summary>
    /// Typed access to one work order row. Each getter casts the stored value, so unset or
    /// database-null columns throw on read.
    /// </summary>
    public class WorkOrderRow : DataRow
    {
        internal WorkOrderRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        /// <summary>
        /// WorkOrderId is the only long column of the table. Every other value column is a string
        /// or a bool.
        /// </summary>
        public long WorkOrderId { get { return (long)this["WorkOrderId"]; } set { this["WorkOrderId"] = value; } }
        public string FranId { get { return (string)this["FranId"]; } set { this["FranId"] = value; } }
        public string PrimaryAccount { get { return (string)this["PrimaryAccount"]; } set { this["PrimaryAccount"] = value; } }
        public string LossName { get { return (string)this["LossName"]; } set { this["LossName"] = value; } }
        public string JobName { get { return (string)this["JobName"]; } set { this["JobName"] = value; } }
        public string WorkOrderName { get { return (string)this["WorkOrderName"]; } set { this["WorkOrderName"] = value; } }
        public string TradeCategoryName { get { return (string)this["TradeCategoryName"]; } set { this["TradeCategoryName"] = value; } }
        public string ContactName { get { return (string)this["ContactName"]; } set { this["ContactName"] = value; } }
        public string Address { get { return (string)this["Address"]; } set { this["Address"] = value; } }
        public string City { get { return (string)this["City"]; } set { this["City"] = value; } }
        public string State { get { return (string)this["State"]; } set { this["State"] = value; } }
        public string ZipCode { get { return (string)this["ZipCode"]; } set { this["ZipCode"] = value; } }
        public string Phone { get { return (string)this["Phone"]; } set { this["Phone"] = value; } }
        public string UserId { get { return (string)this["UserId"]; } set { this["UserId"] = value; } }
        /// <summary>
        /// WorkOrderInDevice, NonJobType and Active are bool columns. Each must hold a value before
        /// its getter is used.
        /// </summary>
        public bool WorkOrderInDevice { get { return (bool)this["WorkOrderInDevice"]; } set { this["WorkOrderInDevice"] = value; } }
        public bool NonJobType { get { return (bool)this["NonJobType"]; } set { this["NonJobType"] = value; } }
        public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
        public string WorkOrdeNote { get { return (string)this["WorkOrdeNote"]; } set { this["WorkOrdeNote"] = value; } }
    }

    /// <summary>
    /// The TimeSheet table, with five columns, the last a DateTime.
    /// </summary>
    public class TimeSheetDataTable : ModelTable<TimeSheetRow>
    {
        public TimeSheetDataTable() : base("TimeSheet", "ClientId", typeof(string), "UpdatedBy", typeof(string), "Type", typeof(string), "ParentId", typeof(string), "TimeStamp", typeof(DateTime)) { }

        /// <summary>
        /// Ensures each row DataTable creates here is a TimeSheetRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TimeSheetRow(builder);
        }
    }

    public class TimeSheetRow : DataRow
    {
        internal TimeSheetRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public string UpdatedBy { get { return (string)this["UpdatedBy"]; } set { this["UpdatedBy"] = value; } }
        public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
        public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
        /// <summary>
        /// The getter unboxes a DateTime. A column left empty throws here rather than returning
        /// DateTime.MinValue.
        /// </summary>
        public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
    }

    /// <summary>
    /// The UserInfo table. Its column names are upper case with underscores, and the row properties
    /// carry the same names.
    /// </summary>
    public class UserInfoDataTable : ModelTable<UserInfoRow>
    {
        /// <summary>
        /// Nine columns, in this order: three ids, name and password strings, two account strings,
        /// two name parts and a bool.
        /// </summary>
        public UserInfoDataTable() : base("UserInfo", "CLIENTID", typeof(string), "USER_ID", typeof(long), "USER_NAME", typeof(string), "USER_PWD", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string), "FIRST_NAME", typeof(string), "LAST_NAME", typeof(string), "SUPERVISOR", typeof(bool)) { }

        /// <summary>
        /// Makes every row of this table a UserInfoRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new UserInfoRow(builder);
        }
    }

    /// <summary>
    /// Property names equal the column names exactly, as given in the table constructor.
    /// </summary>
    public class UserInfoRow : DataRow
    {
        internal UserInfoRow(DataRowBuilder builder) : base(builder) { }
        public string CLIENTID { get { return (string)this["CLIENTID"]; } set { this["CLIENTID"] = value; } }
        /// <summary>
        /// USER_ID is a long column; its getter fails on DBNull like the others.
        /// </summary>
        public long USER_ID { get { return (long)this["USER_ID"]; } set { this["USER_ID"] = value; } }
        public string USER_NAME { get { return (string)this["USER_NAME"]; } set { this["USER_NAME"] = value; } }
        public string USER_PWD { get { return (string)this["USER_PWD"]; } set { this["USER_PWD"] = value; } }
        public string FRANID { get { return (string)this["FRANID"]; } set { this["FRANID"] = value; } }
        public string PRI_ACCT_CD { get { return (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
        public string FIRST_NAME { get { return (string)this["FIRST_NAME"]; } set { this["FIRST_NAME"] = value; } }
        public string LAST_NAME { get { return (string)this["LAST_NAME"]; } set { this["LAST_NAME"] = value; } }
        public bool SUPERVISOR { get { return (bool)this["SUPERVISOR"]; } set { this["SUPERVISOR"] = value; } }
    }

    /// <summary>
    /// The CREWMEMBERS table, with eight columns. It has two long columns, WorkOrderId and
    /// MemberId, and a DateTime at the end.
    /// </summary>
    public class CREWMEMBERSDataTable : ModelTable<CREWMEMBERSRow>
    {
        public CREWMEMBERSDataTable() : base("CREWMEMBERS", "ClientId", typeof(string), "WorkOrderClientId", typeof(string), "WorkOrderId", typeof(long), "MemberId", typeof(long), "MemberType", typeof(string), "MemberName", typeof(string), "Status", typeof(string), "TimeStamp", typeof(DateTime)) { }

        /// <summary>
        /// Makes every row of this table a CREWMEMBERSRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new CREWMEMBERSRow(builder);
        }
    }

    /// <summary>
    /// Typed row for CREWMEMBERS. It carries both a ClientId and a WorkOrderClientId column, each
    /// read separately.
    /// </summary>
    public class CREWMEMBERSRow : DataRow
    {
        internal CREWMEMBERSRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public string WorkOrderClientId { get { return (string)this["WorkOrderClientId"]; } set { this["WorkOrderClientId"] = value; } }
        public long WorkOrderId { get { return (long)this["WorkOrderId"]; } set { this["WorkOrderId"] = value; } }
        public long MemberId { get { return (long)this["MemberId"]; } set { this["MemberId"] = value; } }
        public string MemberType { get { return (string)this["MemberType"]; } set { this["MemberType"] = value; } }
        public string MemberName { get { return (string)this["MemberName"]; } set { this["MemberName"] = value; } }
        public string Status { get { return (string)this["Status"]; } set { this["Status"] = value; } }
        public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
    }

    /// <summary>
    /// The ROLODEX table, with seven columns; MemberId is the only long.
    /// </summary>
    public class ROLODEXDataTable : ModelTable<ROLODEXRow>
    {
        public ROLODEXDataTable() : base("ROLODEX", "ClientId", typeof(string), "MemberId", typeof(long), "MemberType", typeof(string), "MemberName", typeof(string), "ParentId", typeof(string), "FranId", typeof(string), "PrimaryAccount", typeof(string)) { }

        /// <summary>
        /// Makes every row of this table a ROLODEXRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ROLODEXRow(builder);
        }
    }

    public class ROLODEXRow : DataRow
    {
        internal ROLODEXRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public long MemberId { get { return (long)this["MemberId"]; } set { this["MemberId"] = value; } }
        public string MemberType { get { return (string)this["MemberType"]; } set { this["MemberType"] = value; } }
        public string MemberName { get { return (string)this["MemberName"]; } set { this["MemberName"] = value; } }
        public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
        public string FranId { get { return (string)this["FranId"]; } set { this["FranId"] = value; } }
        public string PrimaryAccount { get { return (string)this["PrimaryAccount"]; } set { this["PrimaryAccount"] = value; } }
    }

    /// <summary>
    /// The ServiceData table: three text parts, a bool flag and a DateTime.
    /// </summary>
    public class ServiceDataDataTable : ModelTable<ServiceDataRow>
    {
        public ServiceDataDataTable() : base("ServiceData", "ClientId", typeof(string), "Header", typeof(string), "Body", typeof(string), "Footer", typeof(string), "IsProcessed", typeof(bool), "TimeStamp", typeof(DateTime)) { }

        /// <summary>
        /// Makes every row of this table a ServiceDataRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ServiceDataRow(builder);
        }
    }

    public class ServiceDataRow : DataRow
    {
        internal ServiceDataRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public string Header { get { return (string)this["Header"]; } set { this["Header"] = value; } }
        public string Body { get { return (string)this["Body"]; } set { this["Body"] = value; } }
        public string Footer { get { return (string)this["Footer"]; } set { this["Footer"] = value; } }
        /// <summary>
        /// IsProcessed is a bool column; reading it before it is set throws.
        /// </summary>
        public bool IsProcessed { get { return (bool)this["IsProcessed"]; } set { this["IsProcessed"] = value; } }
        public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
    }

    /// <summary>
    /// The ErrorLog table, with four columns: client id, two text columns and a DateTime.
    /// </summary>
    public class ErrorLogDataTable : ModelTable<ErrorLogRow>
    {
        public ErrorLogDataTable() : base("ErrorLog", "ClientId", typeof(string), "ErrorMessage", typeof(string), "ErrorDetails", typeof(string), "TimeStamp", typeof(DateTime)) { }

        /// <summary>
        /// Makes every row of this table an ErrorLogRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ErrorLogRow(builder);
        }
    }

    public class ErrorLogRow : DataRow
    {
        internal ErrorLogRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public string ErrorMessage { get { return (string)this["ErrorMessage"]; } set { this["ErrorMessage"] = value; } }
        public string ErrorDetails { get { return (string)this["ErrorDetails"]; } set { this["ErrorDetails"] = value; } }
        public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
    }

    /// <summary>
    /// The LogStatus table, with three columns.
    /// </summary>
    public class LogStatusDataTable : ModelTable<LogStatusRow>
    {
        public LogStatusDataTable() : base("LogStatus", "ClientId", typeof(string), "Status", typeof(string), "TimeStamp", typeof(DateTime)) { }

        /// <summary>
        /// Makes every row of this table a LogStatusRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new LogStatusRow(builder);
        }
    }

    public class LogStatusRow : DataRow
    {
        internal LogStatusRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public string Status { get { return (string)this["Status"]; } set { this["Status"] = value; } }
        public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
    }

    /// <summary>
    /// The ServerDate table, with only two columns: a client id and a DateTime.
    /// </summary>
    public class ServerDateDataTable : ModelTable<ServerDateRow>
    {
        public ServerDateDataTable() : base("ServerDate", "ClientId", typeof(string), "TimeStamp", typeof(DateTime)) { }

        /// <summary>
        /// Makes every row of this table a ServerDateRow.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ServerDateRow(builder);
        }
    }

    public class ServerDateRow : DataRow
    {
        internal ServerDateRow(DataRowBuilder builder) : base(builder) { }
        public string ClientId { get { return (string)this["ClientId"]; } set { this["ClientId"] = value; } }
        public DateTime TimeStamp { get { return (DateTime)this["TimeStamp"]; } set { this["TimeStamp"] = value; } }
    }

    /// <summary>
    /// The lossInfo table, with four string columns named as they stand. Unlike the other tables,
    /// it also offers typed helpers to create and add rows.
    /// </summary>
    public class lossInfoDataTable : ModelTable<lossInfoRow>
    {
        /// <summary>
        /// The short names lnm, onm, add and ph are the exact strings the lossInfoRow properties
        /// index.
        /// </summary>
        public lossInfoDataTable() : base("lossInfo", "lnm", typeof(string), "onm", typeof(string), "add", typeof(string), "ph", typeof(string)) { }

        /// <summary>
        /// Makes NewRow return a lossInfoRow, which the cast in NewlossInfoRow relies on.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new lossInfoRow(builder);
        }

        /// <summary>
        /// Returns a new detached row holding this table's columns, with DBNull in each column
        /// since no defaults are set. It is not in Rows until AddlossInfoRow is called, and its
        /// getters throw until each column is set.
        /// </summary>
        public lossInfoRow NewlossInfoRow()
        {
            // The cast holds because NewRowFromBuilder above always builds a lossInfoRow.
            return (lossInfoRow)NewRow();
        }

        /// <summary>
        /// Attaches a row made by NewlossInfoRow to this table. Rows.Add throws for a row already
        /// in this table or one that belongs to another table.
        /// </summary>
        public void AddlossInfoRow(lossInfoRow row)
        {
            Rows.Add(row);
        }
    }

    /// <summary>
    /// Typed access to the four lossInfo columns. Each getter casts to string and throws while its
    /// column still holds DBNull.
    /// </summary>
    public class lossInfoRow : DataRow
    {
        /// <summary>
        /// Internal, so a lossInfoRow is obtained only through NewlossInfoRow or NewRow on its
        /// table.
        /// </summary>
        internal lossInfoRow(DataRowBuilder builder) : base(builder) { }
        public string lnm { get { return (string)this["lnm"]; } set { this["lnm"] = value; } }
        public string onm { get { return (string)this["onm"]; } set { this["onm"] = value; } }
        public string add { get { return (string)this["add"]; } set { this["add"] = value; } }
        public string ph { get { return (string)this["ph"]; } set { this["ph"] = value; } }
    }
}
