/*
 * Wraps one CREWMEMBERS row, which ties a rolodex member to a work order, and drives clocking
 * through Timesheet. Rows are found either by ClientId or by member id, member type and work order
 * ClientId. The static Add methods use the second lookup, so a member added twice to the same work
 * order reuses his row. Clock actions pass this row and its DBFactory to Timesheet, and
 * IsClockedIn reads Status to choose between them. The ClientId, given a GUID on first save, is
 * the key that timesheet rows point back to.
 */
namespace TORRERIO.Timecard.Data.TableClasses
{
    using System;
    using System.Data;
    using ZenveTo.BaseClasses;
    using ZenveTo.Common.Utils;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    /// <summary>
    /// A member on the crew of a work order (CREWMEMBERS), with his clock state: A when clocked in, B when clocked out.
    /// </summary>
    public class CrewMember : BFTableRow<CREWMEMBERSRow, CREWMEMBERSDataTable>
    {
        #region Override Methods

        /// <summary>
        /// Keys rows on ClientId and keeps no transaction log and no creation or update user
        /// columns for this table.
        /// </summary>
        public override void initialize()
        {
            this.AddKey("ClientId");

            this.TableName = this.Table.TableName;
            this.MaintainTransactionLog = false;
            this.IsMaintainUpdateAndCreationUserInfo = false;
        }

        public CrewMember() { }

        /// <summary>
        /// Loads by ClientId, then writes the id back onto Row, so the row carries it after SetRow
        /// whatever the query found.
        /// </summary>
        private CrewMember(string clientId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var dbc = DBFactory.GetCommand(string.Format("Select {0}.* From {0} Where {0}.ClientId = @ClientId", TableName));
            DBFactory.AddParameter(dbc, "@ClientId", DbType.String, clientId);
            SetRow(dbc);
            ClientId = clientId;
        }

        /// <summary>
        /// Looks the member up within one work order; the three values are written back onto Row
        /// after SetRow, so a row saved afterwards carries them.
        /// </summary>
        private CrewMember(long memberId, string memberType, string workorderClientId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var dbc = DBFactory.GetCommand(string.Format(@"Select {0}.* From {0} Where {0}.MemberId = @MemberId
                                                     And {0}.MemberType = @MemberType And {0}.WorkOrderClientId = @WorkOrderClientId", TableName));
            DBFactory.AddParameter(dbc, "@MemberId", DbType.Int64, memberId);
            DBFactory.AddParameter(dbc, "@MemberType", DbType.String, memberType);
            DBFactory.AddParameter(dbc, "@WorkOrderClientId", DbType.String, workorderClientId);
            SetRow(dbc);
            MemberId = memberId;
            MemberType = memberType;
            WorkorderClientId = workorderClientId;
        }

        #endregion Override Methods

        #region Custom Properties

        public string ClientId
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "ClientId", String.Empty); }
            set { Row.ClientId = value; }
        }

        /// <summary>
        /// The key that this member's timesheet rows carry as their ParentId: his ClientId.
        /// </summary>
        public string ParentId
        {
            get { return ClientId; }
        }

        public string WorkorderClientId
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "WorkOrderClientId", String.Empty); }
            set { Row.WorkOrderClientId = value; }
        }

        public long WorkorderId
        {
            get { return DataUtil.GetDataRowColumnValue<Int64>(Row, "WorkOrderId", 0); }
            set { Row.WorkOrderId = value; }
        }

        public long MemberId
        {
            get { return DataUtil.GetDataRowColumnValue<Int64>(Row, "MemberId", 0); }
            set { Row.MemberId = value; }
        }

        public string MemberType
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "MemberType", String.Empty); }
            set { Row.MemberType = value; }
        }

        public string MemberName
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "MemberName", String.Empty); }
            set { Row.MemberName = value; }
        }

        public string Status
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "Status", String.Empty); }
            set { Row.Status = value; }
        }

        public DateTime Timestamp
        {
            get { return DataUtil.GetDataRowColumnValue<DateTime>(Row, "TimeStamp", DateTime.MinValue); }
            set { Row.TimeStamp = value; }
        }

        public bool IsClockedIn
        {
            // Only an exact match of Status with the clock-in value counts, so an empty Status on
            // a row never clocked reads as clocked out and AddTimesheetEntry clocks such a member
            // in.
            get { return Timesheet.CON_CLOCK_IN.Equals(Status); }
        }

        #endregion Custom Properties

        #region Custom Methods

        public override void Save()
        {
            // A new row with no ClientId gets a GUID before it is first stored; a row read from
            // the table, or given a ClientId by the lookup constructor, keeps its own.
            if (NewRow && String.IsNullOrEmpty(ClientId))
                ClientId = Guid.NewGuid().ToString();

            base.Save();
        }

        public Timesheet ClockIn()
        {
            return Timesheet.ClockIn(this, DBFactory);
        }

        public Timesheet ClockOut()
        {
            return Timesheet.ClockOut(this, DBFactory);
        }

        /// <summary>
        /// Clocks the member out when he is clocked in, else in.
        /// </summary>
        public Timesheet AddTimesheetEntry()
        {
            return IsClockedIn ? ClockOut() : ClockIn();
        }

        public Timesheet Switch()
        {
            return AddTimesheetEntry();
        }

        #endregion Custom Methods

        #region Static Methods

        public static CrewMember Get(string clientId, GenericDataFactory dbFactory)
        {
            return new CrewMember(clientId, dbFactory);
        }

        public static CrewMember Get(long memberId, string memberType, string workorderClientId, GenericDataFactory dbFactory)
        {
            return new CrewMember(memberId, memberType, workorderClientId, dbFactory);
        }

        /// <summary>
        /// Puts the member on the crew of the work order (stored), or returns him when he is on it already.
        /// </summary>
        private static CrewMember Add(long memberId, string memberType, string memberName, long workorderId, string workorderClientId, GenericDataFactory dbFactory)
        {
            // Reuses this member's crew row on this work order when there is one; the name and
            // server work order id are refreshed and saved either way.
            var crewMember = Get(memberId, memberType, workorderClientId, dbFactory);
            crewMember.MemberName = memberName;
            crewMember.WorkorderId = workorderId;
            crewMember.Save();
            return crewMember;
        }

        public static CrewMember Add(Workorder workorder, Rolodex rolodex, GenericDataFactory dbFactory)
        {
            // Member identity comes from the rolodex entry, and the server id and ClientId come
            // from the work order.
            return Add(rolodex.MemberId, rolodex.MemberType, rolodex.MemberName, workorder.WorkorderId, workorder.ClientId, dbFactory);
        }

        /// <summary>
        /// Puts the members the server sent with a work order (columns wid, id, tp, nm) on its crew.
        /// Returns the errors met, empty when none.
        /// </summary>
        public static string Add(DataTable members, string workorderClientId, GenericDataFactory dbFactory)
        {
            var info = string.Empty;
            // Each row is tried on its own, so a bad row is logged and skipped without stopping
            // the rest.
            foreach (DataRow member in members.Rows)
            {
                try
                {
                    // The member type is trimmed and upper-cased, so " user " is stored as USER,
                    // the form MemberTypes values are compared in; a missing id or wid falls back
                    // to 0.
                    Add(DataUtil.GetDataRowColumnValue<long>(member, "id", 0),
                        DataUtil.GetDataRowColumnValue<string>(member, "tp", string.Empty).Trim().ToUpper(),
                        DataUtil.GetDataRowColumnValue<string>(member, "nm", string.Empty).Trim(),
                        DataUtil.GetDataRowColumnValue<long>(member, "wid", 0), workorderClientId, dbFactory);
                }
                catch (Exception exc)
                {
                    Log.LogError(exc, dbFactory);
                    // Errors are joined in brackets: after two failures with messages a and b,
                    // info is "[a] [b]", and Trim drops the leading space left by the first join.
                    info = string.Format("{0} [{1}]", info, exc.Message).Trim();
                }
            }
            return info;
        }

        public static Timesheet ClockIn(long memberId, string memberType, string memberName, long workorderId, string workorderClientId, GenericDataFactory dbFactory)
        {
            // Clocking in first adds or refreshes the crew row, so a member not yet on the crew is
            // put on it.
            return Add(memberId, memberType, memberName, workorderId, workorderClientId, dbFactory).ClockIn();
        }

        public static Timesheet ClockOut(long memberId, string memberType, string memberName, long workorderId, string workorderClientId, GenericDataFactory dbFactory)
        {
            // Clocking out only looks the row up; it neither changes nor saves the name or work
            // order id.
            return Get(memberId, memberType, workorderClientId, dbFactory).ClockOut();
        }

        #endregion Static Methods
    }
}
