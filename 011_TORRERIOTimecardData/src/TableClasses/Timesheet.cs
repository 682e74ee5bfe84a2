/*
 * Records clock-in and clock-out events for crew members as rows of the time sheet table, one row
 * per event, each keyed by a generated client id. ClockIn and ClockOut first check the crew
 * member's current state and then share AddEntry. AddEntry flips the crew member's status, saves
 * the crew member, passes it to ServiceData and finally writes a time sheet row whose action and
 * timestamp are copied from the crew member. The private Add overloads narrow down to one that
 * loads a row, fills its fields and saves it.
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

    /// <summary>
    /// Collection counterpart of Timesheet over the same table and row types; it adds nothing to
    /// its base.
    /// </summary>
    public class Timesheets : BFTableRows<Timesheet, TimeSheetDataTable, TimeSheetRow>
    {
    }
    
    public class Timesheet : BFTableRow<TimeSheetRow, TimeSheetDataTable>
    {
        #region Statics
        /// <summary>
        /// These values are written to the crew member's Status and, through it, to the Type column
        /// of each time sheet row: CON_CLOCK_IN when a clock-in is recorded and CON_CLOCK_OUT when
        /// a clock-out is.
        /// </summary>
        public const string CON_CLOCK_IN = "A";
        public const string CON_CLOCK_OUT = "B";

        #endregion Statics

        #region Override Methods

        public override void initialize()
        {
            // ClientId is the key column; the Id property reads and writes it.
            this.AddKey("ClientId");

            this.TableName = this.Table.TableName;
            this.MaintainTransactionLog = false;
            this.IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Timesheet() { }

        /// <summary>
        /// Loads the row whose ClientId equals id through a parameterized query, then writes id
        /// into the row's ClientId. Add passes an empty id here and leaves it to Save to assign the
        /// real key.
        /// </summary>
        private Timesheet(string id, GenericDataFactory dbFactory) : base(dbFactory)
        {

            string sql = string.Format(@"Select {0}.* From {0} 
                                               Where {0}.ClientId = @ClientId", TableName);

            var dbc = base.DBFactory.GetCommand(sql);

            var para = DBFactory.CreateDataParameter("@ClientId", DbType.String);
            para.Value = id;
            dbc.Parameters.Add(para);

            SetRow(dbc);

            Id = id;
        }

        #endregion Override Methods

        #region Custom Properties

        public string Id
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

        public string UpdatedBy
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "UpdatedBy", String.Empty);
            }
            set
            {
                Row.UpdatedBy = value;
            }
        }

        /// <summary>
        /// Exposed as Action but stored in the Type column, which holds CON_CLOCK_IN or
        /// CON_CLOCK_OUT.
        /// </summary>
        public string Action
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "Type", String.Empty);
            }
            set
            {
                Row.Type = value;
            }
        }

        public string ParentId
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<String>(Row, "ParentId", String.Empty);
            }
            set
            {
                Row.ParentId = value;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return DataUtil.GetDataRowColumnValue<DateTime>(Row, "TimeStamp", DateTime.MinValue);
            }
            set
            {
                Row.TimeStamp = value;
            }
        }

        #endregion Custom Properties

        #region Override Methods

        /// <summary>
        /// A new row with no Id gets a fresh GUID as its key before it is saved; a row that already
        /// has an Id keeps it.
        /// </summary>
        public override void Save()
        {
            if (NewRow && String.IsNullOrEmpty(Id))
                Id = Guid.NewGuid().ToString();

            base.Save();
        }

        #endregion Override Methods

        #region Static Methods
        /// <summary>
        /// Builds a row through the private constructor with an empty id, fills it and saves it;
        /// the key comes from Save.
        /// </summary>
        private static Timesheet Add(string updatedBy, string parentId, string action, DateTime timestamp, GenericDataFactory dbFactory)
        {
            var obj = new Timesheet(string.Empty, dbFactory);

            obj.UpdatedBy = updatedBy;
            obj.ParentId = parentId;
            obj.Action = action;
            obj.TimeStamp = timestamp;
            
            obj.Save();

            return obj;

        }

        private static Timesheet Add(string parentId, string action, DateTime timestamp, GenericDataFactory dbFactory)
        {
            // Records CurrentTimecardUser.UserId as UpdatedBy.
            return Add(CurrentTimecardUser.UserId, parentId, action, timestamp, dbFactory);
        }

        private static Timesheet Add(CrewMember crewMember, GenericDataFactory dbFactory)
        {
            return Add(crewMember.ParentId, crewMember.Status, crewMember.Timestamp, dbFactory);
        }

        /// <summary>
        /// Toggles the crew member. A member who is clocked in gets CON_CLOCK_OUT; any other member
        /// is first clocked out of everything through CrewMembers.ClockOutFromAll and then gets
        /// CON_CLOCK_IN. Status and Timestamp must be set before the final Add, because the time
        /// sheet row copies both from the crew member. DateTime.Now is read once, so the crew
        /// member and the time sheet row carry the same time.
        /// </summary>
        private static Timesheet AddEntry(CrewMember crewMember, GenericDataFactory dbFactory)
        {
            var now = DateTime.Now;

            if (crewMember.IsClockedIn)
                crewMember.Status = CON_CLOCK_OUT;
            else
            {
                //clock out from everything before clocking into new work order
                CrewMembers.ClockOutFromAll(crewMember, dbFactory);

                crewMember.Status = CON_CLOCK_IN;
            }

            crewMember.Timestamp = now;
            crewMember.IsExists = true; //to ensure replacing not just adding an extra record
            crewMember.Save();

            //Add this to the server if needded so that we log this.
            ServiceData.Add(crewMember, dbFactory);

            //Now add this worker ot the timesheet.
            return Add(crewMember, dbFactory);

        }

        #endregion Static Methods

        #region Custom Methods

        public static Timesheet ClockIn(CrewMember crewMember, GenericDataFactory dbFactory)
        {
             // Returns null and writes nothing when the member is already clocked in.
             if (!crewMember.IsClockedIn)
                 return AddEntry(crewMember, dbFactory);

             return null;
        }
        

        public static Timesheet ClockOut(CrewMember crewMember, GenericDataFactory dbFactory)
        {
             // Returns null and writes nothing when the member is not clocked in.
             if (crewMember.IsClockedIn)
                 return AddEntry(crewMember, dbFactory);

             return null;
        }

        #endregion Custom Methods
    }
}
