using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MasterService;
using TORRERIO.Timecard.Data;
using TORRERIO.Timecard.Data.TableClasses;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using ZenveTo.Tests.Shared;

namespace TORRERIO.Timecard.Data.Tests
{
    /// <summary>
    /// The timecard jobs through TimecardDataBridge, on a fresh stand-in database and the stand-in master service.
    /// The stand-in refuses every licence, so the tests begin behind the log-in: they set the signed-in user themselves.
    /// </summary>
    public class TimecardDataBridgeTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        /// <summary>
        /// Field initialisers run before the constructor body, so the database already exists when
        /// SetServiceUrl writes to it below.
        /// </summary>
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly TimecardDataBridge _bridge;

        public TimecardDataBridgeTests(MasterServiceStandIn server)
        {
            _server = server;
            // The URL is stored in the database rather than handed to the bridge. The server-down
            // tests replace it after the bridge is built and still see their calls fail, so the
            // bridge reads the URL when it calls the service.
            SetServiceUrl(server.Host.Url + "service.asmx");
            _bridge = new TimecardDataBridge(_db.ConnectionString);

            // The user is static, so Reset clears whatever an earlier test left behind before the
            // fields are set.
            CurrentTimecardUser.Reset();
            CurrentTimecardUser.Id = 42;
            CurrentTimecardUser.UserId = "jdoe";
            CurrentTimecardUser.Name = "Jane Doe";
            CurrentTimecardUser.FranId = "1001";
            CurrentTimecardUser.PrimaryAccount = "PA01";
            // The password is stored encrypted, yet the sync test expects the plain password in
            // the header the host recorded.
            CurrentTimecardUser.TimecardChabikathi = UserInfo.EncryptPassword("secret");
        }

        /// <summary>The service URL as the installer stores it (UserConfigurations, TYPE SU).</summary>
        private void SetServiceUrl(string url)
        {
            // Deleting first keeps a single SU row, so a second call in the same test replaces the
            // URL instead of adding to it.
            IDbCommand command = _db.GetCommand("Delete From UserConfigurations Where TYPE = 'SU'; Insert Into UserConfigurations(USER_ID, TYPE, CONFIG_VALUE) Values('ServiceUrl', 'SU', @Url)");
            _db.AddParameter(command, "@Url", DbType.String, url);
            _db.ExecuteNonQuery(command);
        }

        private int Count(string table, string where = "1 = 1")
        {
            // The table and the filter are pasted into the SQL text, and the default filter counts
            // every row.
            return Convert.ToInt32(_db.ExecuteScalar(string.Format("Select count(*) From {0} Where {1}", table, where)));
        }

        private Workorder AddWorkorder(long workorderId)
        {
            return _bridge.AddWorkorder(workorderId, "Smith flood", "Contents", "Pack out " + workorderId, "Contents", "Boxes", "John Smith", "555-0101", "12 Elm St", "Springfield", "IL", "62701");
        }

        [Fact]
        public void RefusedLoginReturnsTheServersMessageAndStoresNoUser()
        {
            // Authenticate returns the refusal as a message rather than throwing. The refusal must
            // leave no valid user, no UserInfo row and an empty licence.
            string message = _bridge.Authenticate("jdoe", "secret", "LIC-42");

            Assert.Contains("LIC-42", message);
            Assert.False(CurrentTimecardUser.IsValid);
            Assert.Equal(0, Count("UserInfo"));
            Assert.Equal(string.Empty, TimecardConfigurations.Licence(_db));
        }

        [Fact]
        public void DownloadsWorkorderTypesMembersAndDispatchedWorkordersOnceEach()
        {
            // An empty string from a download means success; on failure the error comes back as
            // the text instead.
            Assert.Equal(string.Empty, _bridge.DownloadWorkorderTypes());
            Assert.Equal(new[] { "Warehouse" }, _bridge.GetOtherWorkorderTypes().Select(t => t.Name));
            // The downloaded types are also stored as WorkOrder rows flagged NonJobType, two of
            // them here.
            Assert.Equal(2, Count("WorkOrder", "NonJobType = 1"));
            Assert.Equal(string.Empty, _bridge.DownloadRolodex());
            Assert.Equal(2, _bridge.GetRolodexes(MemberTypes.User).Count);

            Assert.Equal(string.Empty, _bridge.DownloadDispatchedWorkorders());
            Workorder dispatched = _bridge.GetWorkorder(5001, "1001");
            Assert.Equal("Smith flood", dispatched.LossName);
            Assert.Equal(2, _bridge.GetCrewmembers(dispatched.ClientId).Count);
            // After saving, the bridge reports the dispatched ids back to the server in one
            // comma-separated body.
            Assert.Equal("5001,5002", _server.LastReceived("NOTIFYDISPATCHED")["Body"]);

            // A second download updates the same rows: the work order keeps its key and its crew.
            Assert.Equal(string.Empty, _bridge.DownloadDispatchedWorkorders());
            Assert.Equal(dispatched.ClientId, _bridge.GetWorkorder(5001, "1001").ClientId);
            Assert.Equal(1, Count("WorkOrder", "WorkOrderId = 5001"));
            Assert.Equal(2, Count("CREWMEMBERS"));
        }

        [Fact]
        public void AddsWorkorderEmergencyWorkorderAndDefaultWorkorderAndSyncsTheOneMadeOnTheDevice()
        {
            AddWorkorder(7001);
            Assert.True(_bridge.GetWorkorder(7001, "1001").IsExists);

            var emergencyType = new WorkorderType { ServerId = 9, FranId = "1001", PrimaryAccount = "PA01", Name = "Emergency" };
            // The blank phone becomes N/A and the two name parts are joined with a space, as the
            // next assertion expects.
            Workorder emergency = _bridge.AddEmergencyWorkorder(emergencyType, "Ann", "Lee", " ", "Burst pipe");
            Assert.Equal(new[] { "Ann Lee", "N/A", "Emergency" }, new[] { emergency.ContactName, emergency.Phone, emergency.WorkOrderName });

            _bridge.AddDefaultWorkorder("Smith flood", "John Smith", "555-0101", "12 Elm St", "Springfield", "IL", "62701", "701", "<Loss/>", "1001", "PA01", "jdoe");
            Assert.Equal(1, _bridge.IsDefWOAvailable("Smith flood", "DEFAULT"));
            // The three are the regular, the emergency and the default work order.
            Assert.Equal(3, _bridge.Workorders.Count);

            // Only the work order made on the device is queued for the server.
            ServiceData queued = _bridge.UnProcessedServiceDatas.Single();
            // Of the three, only the emergency work order was made on the device, and its header
            // names the service it goes to.
            Assert.Equal(Workorder.CON_FLYWO, new TopInfo(queued.Header).ServiceName);
            Assert.Contains(emergency.ClientId, queued.Body);

            // The sync sends it, and it leaves the queue.
            Assert.Empty(_bridge.SyncWithTorrerioServer());
            Assert.Equal(0, _bridge.UnProcessedServiceDatas.Count);
            Assert.Contains(emergency.ClientId, _server.LastReceived(Workorder.CON_FLYWO)["Body"].ToString());
        }

        [Fact]
        public void ClockingInClocksOutOfOtherWorkordersAndQueuesEachAction()
        {
            Workorder first = AddWorkorder(7001), second = AddWorkorder(7002);
            // Clocking out of a work order that was never clocked into returns null and creates no
            // crew member row.
            Assert.Null(_bridge.ClockMeOut(first.ClientId));
            Assert.Equal(0, Count("CREWMEMBERS"));

            Assert.Equal(Timesheet.CON_CLOCK_IN, _bridge.ClockMeIn(first.ClientId).Action);
            // Clocking into the second work order closes the open clock-in on the first, which the
            // next assertion checks.
            Assert.Equal(Timesheet.CON_CLOCK_IN, _bridge.ClockMeIn(second.ClientId).Action);
            Assert.False(_bridge.GetCurrentCrewmember(first.ClientId).IsClockedIn);
            Assert.Equal(Timesheet.CON_CLOCK_OUT, _bridge.ClockMeOut(second.ClientId).Action);
            Assert.Null(_bridge.ClockMeOut(second.ClientId));

            // Four rows: in on the first, in on the second, the implied out on the first, and the
            // explicit out on the second. The repeated ClockMeOut adds none.
            Assert.Equal(4, Count("TimeSheet"));
            Assert.All(_bridge.Workorders, workorder => Assert.NotEqual(string.Empty, workorder.MaxTimestamp));
            Assert.Equal(2, Count("TimeSheet", "Type = 'B'"));
            ServiceDatas queue = _bridge.UnProcessedServiceDatas;
            // Each timesheet action is queued as its own item for the server.
            Assert.Equal(4, queue.Count);
            Assert.All(queue, data => Assert.Equal(Workorder.CON_TC_ACTS, new TopInfo(data.Header).ServiceName));
        }

        [Fact]
        public void SyncSendsTheQueueWithTheDefaultWorkordersServerIdAndMarksItProcessed()
        {
            _bridge.AddDefaultWorkorder("Smith flood", "John Smith", "555-0101", "12 Elm St", "Springfield", "IL", "62701", "701", "<Loss/>", "1001", "PA01", "jdoe");
            // The default work order is the only one, so it is first in the list.
            _bridge.ClockMeIn(_bridge.Workorders[0].ClientId);

            Assert.Empty(_bridge.SyncWithTorrerioServer());

            Assert.Equal(0, _bridge.UnProcessedServiceDatas.Count);
            DataRow received = _server.LastReceived(Workorder.CON_TC_ACTS);
            // The default work order is sent with -999 as its id.
            Assert.Contains("<wid>-999</wid>", received["Body"].ToString());
            TopInfo header = new TopInfo(received["Header"].ToString());
            Assert.Equal(new[] { "jdoe", "secret", "1001" }, new[] { header.UserName, header.Chabikathi, header.FranId });
            // Sent items stay in the table, marked processed, until ClearServiceDatas removes
            // them; it returns how many it removed, one here.
            Assert.Equal(1, _bridge.ClearServiceDatas());
        }

        [Fact]
        public void SyncWithTheServerDownKeepsTheQueue()
        {
            _bridge.ClockMeIn(AddWorkorder(7001).ClientId);
            // FreePort returns a port that nothing listens on, so the send cannot connect. The
            // clock-in above needed no server.
            SetServiceUrl("http://127.0.0.1:" + MasterServiceStandIn.FreePort() + "/service.asmx");

            // The failed send gives one error entry, and the item stays queued for a later sync.
            Assert.Single(_bridge.SyncWithTorrerioServer());
            Assert.Equal(1, _bridge.UnProcessedServiceDatas.Count);
        }

        [Fact]
        public void WorkorderTypesDownloadWithTheServerDownReturnsTheError()
        {
            SetServiceUrl("http://127.0.0.1:" + MasterServiceStandIn.FreePort() + "/service.asmx");

            // With nothing listening, the download returns the error text instead of an empty
            // string.
            Assert.NotEqual(string.Empty, _bridge.DownloadWorkorderTypes());
        }

        [Fact]
        public void SearchesLossesJobsAndJobWorkordersOnTheServer()
        {
            DataTable losses = _bridge.SearchLosses("smith", "", "", "");
            Assert.Equal("701", losses.Rows.Cast<DataRow>().Single()["LOSS_ID_NB"]);
            Assert.Equal(2, _bridge.GetJobs("701").Rows.Count);
            // The job's work orders come back one row per id, in this order.
            Assert.Equal(new[] { "5001", "5003" }, _bridge.GetJobWorkorders("7101").Rows.Cast<DataRow>().Select(r => r["WORKORDER_ID_NB"].ToString()));
        }

        [Fact]
        public void DeleteAllDataEmptiesTheTimecardTablesAndTheQueue()
        {
            // These results are not checked; the downloads only fill the tables that DeleteAllData
            // must empty.
            _bridge.DownloadWorkorderTypes();
            _bridge.DownloadRolodex();
            _bridge.DownloadDispatchedWorkorders();

            Assert.True(_bridge.DeleteAllData());

            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { "WorkOrder", "CREWMEMBERS", "ROLODEX", "WorkOrderTypes", "ServiceData" }.Select(t => Count(t)));
        }
    }
}
