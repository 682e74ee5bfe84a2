/*
 * Gives one entry point for local timecard data and for calls to the remote service. Local reads
 * and writes go through one GenericDataFactory, DbFactory, which is created on first use and kept
 * for the bridge's life. Each service call instead builds a new TimecardServiceHandler with its
 * own new factory. Many overloads take FranId, PrimaryAccount, UserId, Id or Name from
 * CurrentTimecardUser, so those statics must be filled before these methods are called. The
 * clock-in and clock-out overloads all narrow down to a member id, type, name and Workorder, and
 * they return null when the rolodex entry or the workorder is not found.
 */
using System.Collections.Generic;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using TORRERIO.Timecard.Data.Services;
using TORRERIO.Timecard.Data.TableClasses;
using System;
using System.Data;

namespace TORRERIO.Timecard.Data
{
    public class TimecardDataBridge
    {

        /// <summary>
        /// Stays null until DbFactory is first read; after that the same instance is reused.
        /// </summary>
        private GenericDataFactory _dbFactory;
        public TimecardDataBridge(string connectionString)
        {
            ConnectionString = connectionString;
        }
        /// <summary>
        /// Set once by the constructor. It is used for the shared DbFactory and again for every new
        /// service handler's factory.
        /// </summary>
        private string ConnectionString { get; set; }
        private static GenericDataFactory GetDataFactory(string connectionString)
        {
            return new GenericDataFactory(connectionString);
        }
        /// <summary>
        /// The first read builds the factory from ConnectionString, and every later read returns
        /// that same instance.
        /// </summary>
        public GenericDataFactory DbFactory
        {
            get
            {
                if (_dbFactory == null)
                    _dbFactory = GetDataFactory(ConnectionString);
                return _dbFactory;
            }
        }

        /// <summary>
        /// Every read returns a new handler built on a new factory, not on DbFactory, so service
        /// calls never share the bridge's factory instance.
        /// </summary>
        public TimecardServiceHandler NewServiceHandler
        {
            get { return new TimecardServiceHandler(GetDataFactory(ConnectionString)); }
        }

        public string Authenticate(string userName, string password, string licenceNumber)
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.Authenticate(userName, password, licenceNumber);
        }

        public string DownloadRolodex()
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.DownloadRolodex();
        }

        public string DownloadWorkorderTypes()
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.DownloadWorkorderTypes();
        }

        public string DownloadDispatchedWorkorders()
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.DownloadDispatchedWorkorders();
        }

        public Rolodexes RolodexUsers
        {
            get { return Rolodexes.GetUsers(DbFactory); }
        }

        /// <summary>
        /// Scopes the query to the current user's FranId and PrimaryAccount. After Reset both are
        /// empty strings.
        /// </summary>
        public Rolodexes GetRolodexes(MemberTypes memberType)
        {
            return GetRolodexes(CurrentTimecardUser.FranId, CurrentTimecardUser.PrimaryAccount, memberType);
        }
        public Rolodexes GetRolodexes(string franId, string primaryAccount, MemberTypes memberType)
        {
            return Rolodexes.Get(franId, primaryAccount, memberType, DbFactory);
        }

        public Rolodexes GetRolodexes(string parentId, MemberTypes memberType)
        {
            return Rolodexes.Get(parentId, memberType, DbFactory);
        }

        /// <summary>
        /// Queries again on every read, scoped by the current user's UserId, FranId and
        /// PrimaryAccount.
        /// </summary>
        public Workorders Workorders
        {
            get { return Timecard.Data.TableClasses.Workorders.Get(CurrentTimecardUser.UserId, CurrentTimecardUser.FranId, CurrentTimecardUser.PrimaryAccount, DbFactory); }
        }
        /// <summary>
        /// FranId and PrimaryAccount come from the caller, but the user id still comes from
        /// CurrentTimecardUser.
        /// </summary>
        public Workorders GetWorkOrdersByCurrentLoss(string lossName, string franid, string primaryaccount)
        {
            Workorders ewo = Timecard.Data.TableClasses.Workorders.Get(CurrentTimecardUser.UserId, lossName, franid, primaryaccount, DbFactory);
            return ewo;
        }

        public Workorders WorkordersNeedsToBeDeleted
        {
            get { return Timecard.Data.TableClasses.Workorders.GetWorkordersNeedsToBeDeleted(DbFactory); }
        }

        public Workorders GetWorkordersNeedsToBeDeleted(string lossName, string franId, string primaryAccount)
        {
            return Timecard.Data.TableClasses.Workorders.GetWorkordersNeedsToBeDeleted(lossName, franId, primaryAccount, DbFactory);
        }

        /// <summary>
        /// Returns the count given back by Workorders.Romove unchanged.
        /// </summary>
        public int RemoveWorkorder(string workorderId, bool clockOutAllMembers)
        {
            return Timecard.Data.TableClasses.Workorders.Romove(workorderId, clockOutAllMembers, DbFactory);
        }

        public WorkorderTypes GetOtherWorkorderTypes()
        {
            return WorkorderTypes.GetOtherWorkorderTypes(CurrentTimecardUser.FranId, CurrentTimecardUser.PrimaryAccount, DbFactory);
        }

        public Workorder AddEmergencyWorkorder(WorkorderType workorderType, string firstName, string lastName, string phone, string note)
        {
            // ServerId, FranId, PrimaryAccount and Name come from the chosen type, and the current
            // UserId is passed along with the contact details.
            return Workorder.AddEmergencyWorkOrder(workorderType.ServerId, workorderType.FranId, workorderType.PrimaryAccount, workorderType.Name, firstName, lastName, phone, note, CurrentTimecardUser.UserId, DbFactory);
        }

        /// <summary>
        /// The three AddWorkorder overloads chain together. This one fills FranId from the current
        /// user, the next one fills PrimaryAccount, and the last one fixes the record flags.
        /// </summary>
        public Workorder AddWorkorder(long workorderId, string lossName, string jobName, string workorderName, string tradeCategoryName, string note, string contactName, string phone, string address, string city, string state, string zipCode)
        {
            var franId = CurrentTimecardUser.FranId;
            return AddWorkorder(workorderId, lossName, jobName, workorderName, tradeCategoryName, note, contactName, phone, address, city, state, zipCode, franId);
        }

        public Workorder AddWorkorder(long workorderId, string lossName, string jobName, string workorderName, string tradeCategoryName, string note, string contactName, string phone, string address, string city, string state, string zipCode, string franId)
        {
            var primaryAccount = CurrentTimecardUser.PrimaryAccount;
            return AddWorkorder(workorderId, franId, primaryAccount, lossName, jobName, workorderName, tradeCategoryName, note, contactName, phone, address, city, state, zipCode);
        }

        /// <summary>
        /// New rows get an empty csRXid and are marked not deleted, not dirty and new, with the
        /// current UserId as modifier. AddDefaultWorkorder differs because it marks its row dirty.
        /// </summary>
        public Workorder AddWorkorder(long workorderId, string franId, string primaryAccount, string lossName, string jobName, string workorderName, string tradeCategoryName, string note, string contactName, string phone, string address, string city, string state, string zipCode)
        {
            const string csRXid = "";
            var modifiedBy = CurrentTimecardUser.UserId;
            const bool isDeleted = false;
            const bool isDirty = false;
            const bool isNew = true;
            return Workorder.Add(csRXid, workorderId, franId, primaryAccount, isDeleted, lossName, jobName, workorderName, tradeCategoryName, note, contactName, phone, address, city, state, zipCode, isDirty, isNew, modifiedBy, DbFactory);
        }

        public Workorder GetWorkorder(string clientId)
        {
            return Workorder.Get(clientId, DbFactory);
        }
        /// <summary>
        /// PrimaryAccount always comes from the current user here, and both trailing flags are
        /// passed as false.
        /// </summary>
        public Workorder GetWorkorder(long workorderId, string franId)
        {
            return Workorder.Get(workorderId, franId, CurrentTimecardUser.PrimaryAccount, false, false, DbFactory);
        }

        public CrewMembers GetCrewmembers(string workorderId)
        {
            return CrewMembers.Get(workorderId, DbFactory);
        }

        public CrewMember GetCrewmember(string clientId)
        {
            return CrewMember.Get(clientId, DbFactory);
        }
        /// <summary>
        /// MemberTypes.User.ToString().ToUpper() yields "USER", so this finds the current user's
        /// own crew entry on the given workorder by Id.
        /// </summary>
        public CrewMember GetCurrentCrewmember(string workorderId)
        {
            return CrewMember.Get(CurrentTimecardUser.Id, MemberTypes.User.ToString().ToUpper(), workorderId, DbFactory);
        }

        /// <summary>
        /// Loads the whole rolodex user list on every read just to test whether its count is zero.
        /// </summary>
        public bool HasRolodexUsers
        {
            get { return !RolodexUsers.Count.Equals(0); }
        }

        public int ClearServiceDatas()
        {
            return ServiceDatas.Clear(DbFactory);
        }

        public List<string> SyncWithTorrerioServer()
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.SyncWithTorrerioServer();
        }

        /// <summary>
        /// The list returned by the sync is discarded. If the sync throws, ClearServiceDatas is
        /// never reached.
        /// </summary>
        public void SyncAndClear()
        {
            SyncWithTorrerioServer();
            ClearServiceDatas();
        }

        public string SyncWithTorrerioServer(IServiceData serviceData)
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.SyncWithTorrerioServer(serviceData);
        }

        /// <summary>
        /// Starts the parameterless sync on a delegate through BeginInvoke, so callBack receives
        /// the IAsyncResult and obj as its state. If starting the call throws, the caller gets null
        /// instead of an exception.
        /// </summary>
        public IAsyncResult SyncWithTorrerioServer(AsyncCallback callBack, object obj)
        {
            try
            {
                // The declared Func<List<string>> type makes the method group bind to the
                // parameterless overload.
                Func<List<string>> asyncCall = SyncWithTorrerioServer;
                return asyncCall.BeginInvoke(callBack, obj);
            }
            catch
            {
                return null;
            }
        }

        public DataTable SearchLosses(string lossName, string ownerName, string address, string phoneNumber)
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.SearchLosses(lossName, ownerName, address, phoneNumber);
        }

        public DataTable GetJobs(string lossId)
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.GetJobs(lossId);
        }

        public DataTable GetJobWorkorders(string jobId)
        {
            var serviceHandler = NewServiceHandler;
            return serviceHandler.GetJobWorkorders(jobId);
        }
        public ServiceDatas UnProcessedServiceDatas
        {
            get { return ServiceDatas.GetUnProcessed(DbFactory); }
        }

        /// <summary>
        /// Empties the four local tables in order and then clears service data. A failure at any
        /// step returns false, and any tables already truncated stay empty.
        /// </summary>
        public bool DeleteAllData()
        {
            try
            {
                string q = "Truncate table WorkOrder";
                DbFactory.ExecuteNonQuery(q);
                q = "Truncate table CREWMEMBERS";
                DbFactory.ExecuteNonQuery(q);
                q = "Truncate table ROLODEX";
                DbFactory.ExecuteNonQuery(q);
                q = "Truncate table WorkOrderTypes";
                DbFactory.ExecuteNonQuery(q);
                ClearServiceDatas();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Clocks the member out of every crew, then calls Switch on the last crew entry returned,
        /// if there is one. For example, three entries give index 3, and crewMembers[2] is
        /// switched.
        /// </summary>
        public void Switch(long memberId, string memberType)
        {
            var crewMembers = CrewMembers.ClockOutFromAll(memberId, memberType, DbFactory);
            var index = crewMembers.Count;
            if (index > 0)
            {
                var crewMember = crewMembers[index - 1];
                crewMember.Switch();
            }
        }

        /// <summary>
        /// With clockIn true, the member is clocked in and the crew member is looked up through the
        /// timesheet's ParentId. With clockIn false, a crew entry is added without clocking in. The
        /// result is null when clocking in produces no timesheet.
        /// </summary>
        public CrewMember AssociateRolodexWithWorkorder(string workorderClientId, string rolodexMemberClientId, bool clockIn)
        {
            if (clockIn)
            {
                var timesheet = ClockIn(workorderClientId, rolodexMemberClientId);
                if (timesheet != null)
                    return CrewMember.Get(timesheet.ParentId, DbFactory);
            }
            else
                return CrewMember.Add(Workorder.Get(workorderClientId, DbFactory), Rolodex.Get(rolodexMemberClientId, DbFactory), DbFactory);
            return null;
        }


        public Timesheet ClockMeIn(string workorderClientId)
        {
            // Clocks in the current user under the "USER" member type, using Id and Name from
            // CurrentTimecardUser.
            return ClockIn(CurrentTimecardUser.Id,MemberTypes.User.ToString().ToUpper(), CurrentTimecardUser.Name,workorderClientId);
        }

        /// <summary>
        /// The CrewMember returned by Get is used directly, and ClockIn is called on it.
        /// </summary>
        public Timesheet ClockIn(string crewMemberClientId)
        {
            var crewMember = CrewMember.Get(crewMemberClientId, DbFactory);
            return crewMember.ClockIn();
        }
        /// <summary>
        /// Finds the rolodex entry by its client id and uses its stored id, type and name. Returns
        /// null when the entry does not exist.
        /// </summary>
        public Timesheet ClockIn(string workorderClientId, string rolodexMemberClientId)
        {
            var rolodex = Rolodex.Get(rolodexMemberClientId, DbFactory);
            if (rolodex.IsExists)
                return ClockIn(rolodex.MemberId, rolodex.MemberType, rolodex.MemberName, workorderClientId);
            return null;
        }
        /// <summary>
        /// Finds the rolodex entry by member id and type within the current user's PrimaryAccount.
        /// Returns null when it is not found.
        /// </summary>
        public Timesheet ClockIn(string workorderClientId, long memberId, string memberType)
        {
            var rolodex = Rolodex.Get(memberId, memberType, CurrentTimecardUser.PrimaryAccount, DbFactory);
            if (rolodex.IsExists)
                return ClockIn(rolodex.MemberId, rolodex.MemberType, rolodex.MemberName, workorderClientId);
            return null;
        }
        /// <summary>
        /// Loads the workorder by client id, and the overload below checks whether it exists.
        /// </summary>
        Timesheet ClockIn(long memberId, string memberType, string memberName, string workorderClientId)
        {
            return ClockIn(memberId, memberType, memberName, Workorder.Get(workorderClientId, DbFactory));
        }
        /// <summary>
        /// Passes both the workorder's WorkorderId and its ClientId to CrewMember.ClockIn. Returns
        /// null when the workorder does not exist.
        /// </summary>
        Timesheet ClockIn(long memberId, string memberType, string memberName, Workorder workorder)
        {
            if (workorder.IsExists)
                return CrewMember.ClockIn(memberId, memberType, memberName, workorder.WorkorderId, workorder.ClientId, DbFactory);
            return null;
        }

        /// <summary>
        /// Delegates to the crew member, which builds the new timesheet entry itself.
        /// </summary>
        public Timesheet AddTimesheetEntry(CrewMember crewMember)
        {
            return crewMember.AddTimesheetEntry();
        }

        /// <summary>
        /// Mirrors ClockMeIn, using the current user's Id and Name with the "USER" type.
        /// </summary>
        public Timesheet ClockMeOut(string workorderClientId)
        {
            return ClockOut(CurrentTimecardUser.Id, MemberTypes.User.ToString().ToUpper(), CurrentTimecardUser.Name, workorderClientId);
        }

        public Timesheet ClockOut(string crewMemberClientId)
        {
            var crewMember = CrewMember.Get(crewMemberClientId, DbFactory);
            return crewMember.ClockOut();
        }
        /// <summary>
        /// Same lookup as the matching ClockIn overload; returns null when the rolodex client id is
        /// not found.
        /// </summary>
        public Timesheet ClockOut(string workorderClientId, string rolodexMemberClientId)
        {
            var rolodex = Rolodex.Get(rolodexMemberClientId, DbFactory);
            if (rolodex.IsExists)
                return ClockOut(rolodex.MemberId, rolodex.MemberType, rolodex.MemberName, workorderClientId);
            return null;
        }
        /// <summary>
        /// Rolodex lookup is limited to the current user's PrimaryAccount, as in the matching
        /// ClockIn overload.
        /// </summary>
        public Timesheet ClockOut(string workorderClientId, long memberId, string memberType)
        {
            var rolodex = Rolodex.Get(memberId, memberType, CurrentTimecardUser.PrimaryAccount, DbFactory);
            if (rolodex.IsExists)
                return ClockOut(rolodex.MemberId, rolodex.MemberType, rolodex.MemberName, workorderClientId);
            return null;
        }
        Timesheet ClockOut(long memberId, string memberType, string memberName, string workorderClientId)
        {
            return ClockOut(memberId, memberType, memberName, Workorder.Get(workorderClientId, DbFactory));
        }
        /// <summary>
        /// Same existence check as the matching ClockIn overload, passing WorkorderId and ClientId
        /// to CrewMember.ClockOut.
        /// </summary>
        Timesheet ClockOut(long memberId, string memberType, string memberName, Workorder workorder)
        {
            if (workorder.IsExists)
                return CrewMember.ClockOut(memberId, memberType, memberName, workorder.WorkorderId, workorder.ClientId, DbFactory);
            return null;
        }

        /// <summary>
        /// Counts active workorders that match the loss name and trade category. A NULL in Active
        /// counts as active because of IsNull(Active, 1). Passing tradeCategory "DEFAULT" matches
        /// the rows written by AddDefaultWorkorder.
        /// </summary>
        public int IsDefWOAvailable(string lossname, string tradeCategory)
        {
            // Both values are inserted into quoted SQL literals, so they must go through
            // EscapeSqlLiteral first.
            var sql = string.Format("Select count(*) From WorkOrder Where LossName ='{0}' And TradeCategoryName= '{1}' And IsNull(Active, 1) = 1", EscapeSqlLiteral(lossname), EscapeSqlLiteral(tradeCategory));
            return Convert.ToInt32(DbFactory.ExecuteScalar(sql));
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside its quoted literal; for example,
        /// O'Neil becomes O''Neil. A null value becomes an empty string, so it matches an empty
        /// column value, not NULL.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Adds a placeholder workorder with id Workorder.CON_DEF_WO_ID. It uses "DEFAULT" as the
        /// workorder and trade category name, "N/A" as the job name and notes, and the owner as the
        /// contact. Unlike AddWorkorder, it marks the row dirty and takes franId, primaryAccount
        /// and userId from the caller, not from CurrentTimecardUser.
        /// </summary>
        public void AddDefaultWorkorder(string lossname, string ownerName, string phone, string address, string city, string state, string zipCode, string lossid, string lossXml, string franId, string primaryAccount, string userId)
        {
            string contactName = ownerName, notes = "N/A", crewChiefMemberId = "DEFAULT";
            long workorderId = Workorder.CON_DEF_WO_ID;
            var isDeleted = false;
            var isDirty = true;
            var isNew = true;
            const string csRxId = "";
            var lossName = lossname;
            var jobName = "N/A";
            var workorderName = crewChiefMemberId;
            var tradeCategoryName = crewChiefMemberId;
            Workorder.Add(csRxId, workorderId, franId, primaryAccount, isDeleted, lossName, jobName, workorderName,
                tradeCategoryName, notes, contactName, phone, address, city, state, zipCode, isDirty, isNew, userId,
                DbFactory);
        }
    }
}
