namespace TORRERIO.Timecard.Data.TableClasses
{
    using System.Data;
    using ZenveTo.BaseClasses;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    /// <summary>
    /// Crew members: the crew of a work order, or one member's rows on every work order.
    /// </summary>
    public class CrewMembers : BFTableRows<CrewMember, CREWMEMBERSDataTable, CREWMEMBERSRow>
    {
        public CrewMembers() { }

        private CrewMembers(string condition, GenericDataFactory dbFactory, params object[] values) : base(dbFactory)
        {
            var dbc = DBFactory.GetCommand(string.Format("Select CREWMEMBERS.* From CREWMEMBERS Where {0} Order By TimeStamp, MemberName", condition));
            for (int i = 0; i < values.Length; i++)
                DBFactory.AddParameter(dbc, "@p" + i, values[i] is long ? DbType.Int64 : DbType.String, values[i]);
            FillTable(dbc);
        }

        public static CrewMembers Get(string workorderClientId, GenericDataFactory dbFactory)
        {
            return new CrewMembers("WorkOrderClientId = @p0", dbFactory, workorderClientId);
        }

        /// <summary>
        /// Clocks the member out of every work order he is clocked in on; returns those crew rows, oldest first.
        /// </summary>
        public static CrewMembers ClockOutFromAll(long memberId, string memberType, GenericDataFactory dbFactory)
        {
            var crewMembers = new CrewMembers("MemberId = @p0 And MemberType = @p1 And Status = @p2", dbFactory, memberId, memberType, Timesheet.CON_CLOCK_IN);
            foreach (CrewMember crewMember in crewMembers)
                crewMember.ClockOut();
            return crewMembers;
        }

        public static CrewMembers ClockOutFromAll(CrewMember crewMember, GenericDataFactory dbFactory)
        {
            return ClockOutFromAll(crewMember.MemberId, crewMember.MemberType, dbFactory);
        }
    }
}
