/*
 * Queries work orders with two computed columns, and removes one work order with its crew. Each
 * query fills the condition slot of CON_SELECT and binds its values as string parameters @p0, @p1
 * in order. Romove works directly on CREWMEMBERS and WorkOrder.
 */
namespace TORRERIO.Timecard.Data.TableClasses
{
    using System.Data;
    using ZenveTo.BaseClasses;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    /// <summary>
    /// Work orders of a user, with the time of their crew's last clock action (MAXTIMESTAMP) and whether they are no
    /// longer active and so need to be deleted from the device (NEEDSTOBEDELETED).
    /// </summary>
    public class Workorders : BFTableRows<Workorder, WorkOrderDataTable, WorkOrderRow>
    {
        /// <summary>
        /// MAXTIMESTAMP is the latest TimeSheet time over all crew rows of the work order, joined
        /// through TimeSheet.ParentId, and is null when none of them has a timesheet;
        /// NEEDSTOBEDELETED is 1 only when Active is 0, because a null Active counts as active.
        /// </summary>
        private const string CON_SELECT = @"Select WorkOrder.*,
                    (Select Max(TimeSheet.TimeStamp) From CREWMEMBERS Join TimeSheet On TimeSheet.ParentId = CREWMEMBERS.ClientId
                      Where CREWMEMBERS.WorkOrderClientId = WorkOrder.ClientId) As MAXTIMESTAMP,
                    Case When IsNull(WorkOrder.Active, 1) = 1 Then 0 Else 1 End As NEEDSTOBEDELETED
                From WorkOrder Where {0} Order By WorkOrder.LossName, WorkOrder.WorkOrderName";

        public Workorders() { }

        private Workorders(string condition, GenericDataFactory dbFactory, params string[] values) : base(dbFactory)
        {
            var dbc = DBFactory.GetCommand(string.Format(CON_SELECT, condition));
            for (int i = 0; i < values.Length; i++)
                DBFactory.AddParameter(dbc, "@p" + i, DbType.String, values[i]);
            FillTable(dbc);
        }

        public static Workorders Get(string userId, string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            // Returns only the user's work orders of one franchise and primary account, sorted by
            // loss name and then work order name.
            return new Workorders("UserId = @p0 And FranId = @p1 And PrimaryAccount = @p2", dbFactory, userId, franId, primaryAccount);
        }

        public static Workorders Get(string userId, string lossName, string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return new Workorders("UserId = @p0 And LossName = @p1 And FranId = @p2 And PrimaryAccount = @p3", dbFactory, userId, lossName, franId, primaryAccount);
        }

        public static Workorders GetWorkordersNeedsToBeDeleted(GenericDataFactory dbFactory)
        {
            // Uses the same rule as NEEDSTOBEDELETED: only rows with Active = 0, never those with
            // a null Active.
            return new Workorders("IsNull(Active, 1) = 0", dbFactory);
        }

        public static Workorders GetWorkordersNeedsToBeDeleted(string lossName, string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return new Workorders("IsNull(Active, 1) = 0 And LossName = @p0 And FranId = @p1 And PrimaryAccount = @p2", dbFactory, lossName, franId, primaryAccount);
        }

        /// <summary>
        /// Deletes the work order and its crew, first clocking out its members who are clocked in when asked to.
        /// Returns the number of work orders deleted.
        /// </summary>
        public static int Romove(string workorderClientId, bool clockOutAllMembers, GenericDataFactory dbFactory)
        {
            // Members are clocked out while their crew rows still exist, since each clock-out
            // works from its crew row.
            if (clockOutAllMembers)
            {
                foreach (CrewMember crewMember in CrewMembers.Get(workorderClientId, dbFactory))
                    if (crewMember.IsClockedIn)
                        crewMember.ClockOut();
            }

            // Crew rows are deleted before the work order; timesheet rows are left in place.
            var dbc = dbFactory.GetCommand("Delete From CREWMEMBERS Where WorkOrderClientId = @ClientId");
            dbFactory.AddParameter(dbc, "@ClientId", DbType.String, workorderClientId);
            dbFactory.ExecuteNonQuery(dbc);

            dbc = dbFactory.GetCommand("Delete From WorkOrder Where ClientId = @ClientId");
            dbFactory.AddParameter(dbc, "@ClientId", DbType.String, workorderClientId);
            // Returns the number of WorkOrder rows deleted: 1, or 0 when no work order has that
            // ClientId.
            return dbFactory.ExecuteNonQuery(dbc);
        }
    }
}
