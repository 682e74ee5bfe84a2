/*
 * Drives WorkOrderModel against the MasterServiceStandIn fixture, shared by every test of the
 * class. Jobs are fetched by loss number, work orders are added to the selected job, and the
 * signed-in user clocks in and out of one of them. The constructor points the ServiceUrl setting
 * at the fixture's host, saves user 42 through UserManagement and inserts loss L-1 under the same
 * franchise and account. That way both the service calls and the local lookups find matching data.
 */
using System;
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PADViewModel.Tests
{
    /// <summary>
    /// The timecard screen's model on a fresh stand-in database and the stand-in master service, as the signed-in user.
    /// </summary>
    public class WorkOrderModelTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public WorkOrderModelTests(MasterServiceStandIn server)
        {
            _data = new DataManager(_db);
            // Every service call made through this DataManager goes to the fixture's service.asmx
            // on its own host.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            // As an accepted sign-in makes its user the current one.
            User user = new User(42, _db);
            user.Row.USER_NAME = "jdoe";
            user.Row.USER_PWD = Encodings.EncodeToBase64("secret");
            user.Row.FIRST_NAME = "Jane";
            user.Row.LAST_NAME = "Doe";
            user.Row.FRANID = "1001";
            user.Row.PRI_ACCT_CD = "PA01";
            // Saving the user here is what the model later reads as the signed-in member, "Jane
            // Doe" with id 42.
            _data.UserManagement.UpdateUserData(user);
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM, LOSS_ID_NB) VALUES ('L-1', '1001', 'PA01', 'Smith flood', 701)");
        }

        [Fact]
        public void WorkOrdersOfAJobAreAddedAndTheUserClocksInAndOut()
        {
            WorkOrderModel model = new WorkOrderModel(new Loss("L-1", _db), _data);
            Assert.Empty(model.WorkOrders);
            // As the screen's search button starts: the jobs of the current loss, by its number on the master service.
            model.AddJob(new ClaimItem(new Loss("L-1", _db)).LossId);
            // The job list still holds two entries after the second AddJob below, and these are
            // checked by name there.
            Assert.Equal(2, model.Jobs.Count);

            model.SearchLosses("Smith flood", string.Empty, string.Empty, string.Empty);
            model.SelectedLoss = model.Losses.Single();
            model.AddJob(model.SelectedLoss.LossId);
            Assert.Equal(new[] { "Water mitigation", "Contents" }, model.Jobs.Select(j => j.Value));
            model.Notes = "Basement";
            // Notes is set first because each new work order takes the model's current note, as
            // the next assertion checks on both.
            model.AddWorkorder(model.SelectedJob.Key);
            Assert.Equal(new[] { "Dry out", "Monitor" }, model.WorkOrders.Select(w => w.WorkOrderName).OrderBy(n => n));
            Assert.All(model.WorkOrders, w => Assert.Equal("Basement", w.Note));

            model.SelectedWorkorder = model.WorkOrders.First();
            // SelectedWorkorder is set just before, and ClockMeIn adds the signed-in user as a
            // clocked-in crew member.
            model.ClockMeIn();
            Assert.Equal("Jane Doe", model.ClockedInCrews.Single().MemberName);
            Assert.Empty(model.ClockedOutCrews);
            model.ClockOut(model.ClockedInCrews.Single());
            Assert.Empty(model.ClockedInCrews);
            Assert.Equal(42, model.ClockedOutCrews.Single().MemberId);
            // One clock-in and one clock-out leave two TimeSheet rows.
            Assert.Equal(2, Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM TimeSheet")));
        }
    }
}
