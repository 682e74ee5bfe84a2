/*
 * Tests BackgroundServiceModel's timed work: the assigned-loss download for the user who signed in
 * last, the sending of requests queued in ServiceData, index maintenance and the rule-status
 * download. Each test gets a new database and shares MasterServiceStandIn through the class
 * fixture. The constructor points the ServiceUrl config at the fixture and gathers every message
 * sent through Invoker into _errors, so a test that expects no failure asserts that list is empty.
 * Helpers store a signed-in user, queue an offline request, count rows and poll until a condition
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using TORRERIO.Timecard.Data.TableClasses;
using Xunit;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using ZenveTo.Tests.Shared;


namespace PADViewModel.Tests
{
    /// <summary>
    /// The background services' timers and their work (009's tray program, 017's rule-status download), on a fresh
    /// stand-in database and the stand-in master service. The stand-in refuses every licence, so the tests begin
    /// behind the log-in: they store the signed-in user themselves.
    /// </summary>
    public class BackgroundServiceModelTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;
        private readonly BackgroundServiceModel _model;
        private readonly List<string> _errors = new List<string>();

        public BackgroundServiceModelTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            SetServiceUrl(server.Host.Url + "service.asmx");
            _model = new BackgroundServiceModel(_data);
            // Messages may arrive from timer threads, so each add takes a lock on the list. Each
            // entry is the sensitivity, ": " and the text, which the failure test matches with
            // StartsWith.
            _model.Invoker = (message, sensitivity) => { lock (_errors) _errors.Add(sensitivity + ": " + message); };
        }

        private void SetServiceUrl(string url)
        {
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", url);
        }

        /// <summary>
        /// What an accepted sign-in stores: the user's row, and that this user signed in last.
        /// </summary>
        private void SignIn(long userId, string userName)
        {
            User user = new User(userId, _db);
            user.Row.USER_NAME = userName;
            user.Row.USER_PWD = Encodings.EncodeToBase64("secret");
            user.Row.FRANID = "1001";
            user.Row.PRI_ACCT_CD = "PA01";
            user.Row.USER_ACTIVE_IN = true;
            user.Save();
            // LASTUSER holds the id as text. A later SignIn overwrites it, and the assigned-loss
            // test relies on that.
            _data.CommonDataUtils.SaveConfig("LASTUSER", "LU", userId.ToString());
        }

        private int Count(string table, string where = "1 = 1")
        {
            // where defaults to "1 = 1", so a call without it counts every row. Both arguments are
            // pasted into the SQL text as given.
            return Convert.ToInt32(_db.ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE {1}", table, where)));
        }

        /// <summary>
        /// A request that the program queued for the master service while offline (table ServiceData).
        /// </summary>
        private void QueueRequest(string serviceName, string body)
        {
            // The header carries the service name, user, franchise and the password in the form
            // EncryptPassword gives. Its ToString() is the text stored in the Header column.
            TopInfo header = new TopInfo(string.Empty) { ServiceName = serviceName, UserName = "abaker", FranId = "1001", Chabikathi = UserInfo.EncryptPassword("secret") };
            // IsProcessed starts at 0; the timer test waits for the sent request to show 1.
            IDbCommand command = _db.GetCommand("INSERT INTO ServiceData(ClientId, Header, Body, Footer, IsProcessed) VALUES(@Id, @Header, @Body, '', 0)");
            _db.AddParameter(command, "@Id", DbType.String, Guid.NewGuid().ToString());
            _db.AddParameter(command, "@Header", DbType.String, header.ToString());
            _db.AddParameter(command, "@Body", DbType.String, body);
            _db.ExecuteNonQuery(command);
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 50 ms for up to 20 seconds. It then checks once more, so a timeout fails
            // with the message.
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(50);
            Assert.True(condition(), "not reached in 20 seconds");
        }

        [Fact]
        public void TheTimersRunTheirWorkWithTheStoredPeriodsUntilStopped()
        {
            // Periods are stored in minutes; the assigned-loss and synchronisation timers run every 0.1 second here.
            _data.CommonDataUtils.SaveConfig("AssignedLoss", "FREQ", "0.002");
            _data.CommonDataUtils.SaveConfig("SynchDb", "FREQ", "0.002");
            _data.CommonDataUtils.SaveMaintenanceCallFreqency("45");
            SignIn(7, "abaker");
            QueueRequest("FLYWO", "<wo>queued offline</wo>");
            List<string> changed = new List<string>();
            _model.PropertyChanged += (sender, e) => { lock (changed) changed.Add(e.PropertyName); };
            // The maintenance period is 45 minutes in milliseconds, 45 * 60000 = 2,700,000. The
            // assigned-loss period of 0.002 minutes becomes 0.002 * 60000 = 120 ms, a double
            // compared to 6 decimal places.
            Assert.Equal(45 * 60000, _model.MaintainanceTimerPeriod);
            Assert.Equal(120, _model.AssignedLossTimerPeriod, 6);

            // IsTimerStartPossible and IsTimerStopPossible are always opposite here: only start
            // before StartTimers, only stop after it, and start again after StopTimers.
            Assert.True(_model.IsTimerStartPossible);
            _model.StartTimers();
            Assert.False(_model.IsTimerStartPossible);
            Assert.True(_model.IsTimerStopPossible);

            // The user's two assigned losses are stored, once, however often the timer runs.
            WaitFor(() => Count("LOSS") == 2 && Count("ServiceData", "IsProcessed = 1") == 1);
            // The extra half second lets the 120 ms timers run a few more times before they stop.
            Thread.Sleep(500);
            _model.StopTimers();
            // A run under way when the timers stopped ends; no other starts.
            Thread.Sleep(1000);
            Assert.Equal(new[] { "A-701", "A-702" }, _db.ExecuteTable("SELECT GUID_TX FROM LOSS ORDER BY GUID_TX").Rows.Cast<DataRow>().Select(row => row[0].ToString()));
            Assert.Equal("2 assigned loss(es) downloaded.", _model.CurrentMessages);
            Assert.NotEmpty(_model.RecentMessages);
            Assert.Contains("CurrentMessages", changed);
            Assert.Contains("queued offline", _server.LastReceived("FLYWO")["Body"].ToString());
            Assert.Empty(_errors);

            Assert.True(_model.IsTimerStartPossible);
            Assert.False(_model.IsTimerStopPossible);
            // The rows of the fixture's GETASSIGNEDLOSSES table count the requests it received.
            // The count taken now must not grow during the next half second.
            int requests = _server.LastReceived("GETASSIGNEDLOSSES").Table.Rows.Count;
            Thread.Sleep(500);
            Assert.Equal(requests, _server.LastReceived("GETASSIGNEDLOSSES").Table.Rows.Count);
        }

        [Fact]
        public void TheAssignedLossTimerWorksAsTheUserWhoSignedInLastAndAsksNothingBefore()
        {
            // Nobody has signed in on this machine; a user left in memory does not count.
            UserData.Username = "abaker";

            // With no LASTUSER row, the download stores no loss and sets no message.
            _model.DownloadAssignedLoss();
            Assert.Equal(0, Count("LOSS"));
            Assert.Null(_model.CurrentMessages);

            SignIn(7, "abaker");
            // cdunn signs in last, so the download runs as user 9 and sets UserData.Username to
            // cdunn. The only loss stored is A-703, not the two losses the timer test gets for
            // abaker.
            SignIn(9, "cdunn");
            _model.DownloadAssignedLoss();

            Assert.Equal("A-703", _db.ExecuteScalar("SELECT GUID_TX FROM LOSS"));
            Assert.Equal(1, Count("LOSS"));
            Assert.Equal("cdunn", UserData.Username);
            Assert.Empty(_errors);
        }

        [Fact]
        public void MaintenanceRebuildsTheIndexesOfTheDatabase()
        {
            // An index that no longer matches its table (the stand-in's SQLite index is made to name another column).
            _db.ExecuteNonQuery("INSERT INTO UserConfigurations (USER_ID, TYPE, CONFIG_VALUE) VALUES ('u', 'XX', 'x'), ('v', 'YY', 'y')");
            _db.ExecuteNonQuery("CREATE INDEX IX_UserConfigurations_TYPE ON UserConfigurations (TYPE)");
            _db.ExecuteNonQuery("PRAGMA writable_schema = ON; UPDATE sqlite_master SET sql = replace(sql, '(TYPE)', '(CONFIG_VALUE)') WHERE name = 'IX_UserConfigurations_TYPE'");
            // The integrity check throws while the index does not match its table. After
            // DoMaintenance the same command runs without error.
            Assert.ThrowsAny<Exception>(() => _db.ExecuteNonQuery("DBCC CHECKDB"));

            _model.DoMaintenance();

            _db.ExecuteNonQuery("DBCC CHECKDB");
            Assert.Empty(_errors);
        }

        [Fact]
        public void TheRuleStatusesOfTheFranchiseReplaceTheStoredOnes()
        {
            // The 2002 row must survive. The 1001 row R9 is absent from the server's answer and is
            // removed.
            _db.ExecuteNonQuery("INSERT INTO FRANCHISE_RULE_STATUS(FRANID, RULE_ID, RULE_TYPE, STATUS) VALUES('1001', 'R9', 'SLA', 'Active'), ('2002', 'R5', 'SLA', 'Active')");

            _model.DownloadRuleStatus("1001");

            Assert.Equal(new[] { "1001 R1 Active", "1001 R2 Inactive", "2002 R5 Active" },
                _db.ExecuteTable("SELECT FRANID, RULE_ID, STATUS FROM FRANCHISE_RULE_STATUS ORDER BY FRANID, RULE_ID").Rows.Cast<DataRow>()
                    .Select(row => string.Join(" ", row.ItemArray)));
            // The request body is the franchise id alone once trimmed.
            Assert.Equal("1001", _server.LastReceived("GETRULESTATUS")["Body"].ToString().Trim());
            Assert.Empty(_errors);
        }

        [Fact]
        public void WorkThatFailsGoesToTheUserAsAnErrorAndChangesNothing()
        {
            SignIn(7, "abaker");
            QueueRequest("FLYWO", "<wo/>");
            _db.ExecuteNonQuery("INSERT INTO FRANCHISE_RULE_STATUS(FRANID, RULE_ID, RULE_TYPE, STATUS) VALUES('1001', 'R9', 'SLA', 'Active')");
            // Nothing listens on a free port, so every call to the service fails.
            SetServiceUrl("http://127.0.0.1:" + MasterServiceStandIn.FreePort() + "/service.asmx");

            _model.DownloadAssignedLoss();
            _model.DownloadRuleStatus("1001");
            _model.SynchronizeDatabase();

            // There is one error message for each of the three calls, each with Error sensitivity.
            Assert.Equal(3, _errors.Count);
            Assert.All(_errors, error => Assert.StartsWith(MessageSensitivity.Error + ": ", error));
            Assert.Null(_model.CurrentMessages);
            Assert.Empty(_model.RecentMessages);
            Assert.Equal(0, Count("LOSS"));
            Assert.Equal(1, Count("FRANCHISE_RULE_STATUS"));
            Assert.Equal(1, Count("ServiceData", "IsProcessed = 0"));
        }
    }
}
