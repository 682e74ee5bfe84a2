/*
 * Builds the loss summary model over one loss with a level, a 120 square foot kitchen, one trip
 * holding one moisture reading, and one note. It then checks each panel's table and the list of
 * failing rules. The DataManager is stored in the static DataManager.Bridge before the model is
 * built.
 */
using System.Data;
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The loss summary's panels on a fresh stand-in database: the figures of the loss's rooms, trips and notes, and
    /// the rules that the loss fails.
    /// </summary>
    public class LossSummaryModelTests
    {
        [Fact]
        public void ThePanelsListTheLossesRoomsTripsNotesAndTheRulesItFails()
        {
            GenericDataFactory db = StandInDatabase.Create();
            // Bridge is static, so the value assigned here outlasts this test.
            DataManager data = DataManager.Bridge = new DataManager(db);
            // The reading is inserted by SELECT from DRY_TRIP, so its TRIPID is the trip's
            // generated TRIP_ID_NB.
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, LEVEL_NM, ACTIVE) VALUES ('L-1-L', 'L-1', 'Main', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, AREA_SQ_FEET_DC, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 120, 1)",
                "INSERT INTO DRY_TRIP (LOSS_GUID_TX, TRIP_DAY, TRIP_NB, ACTIVE) VALUES ('L-1', 1, 1, 1)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, TRIPID, ACTIVE) SELECT 'r1', 'p1', 20, TRIP_ID_NB, 1 FROM DRY_TRIP",
                "INSERT INTO COMMENTS (GUID_TX, PARENT_ID_TX, PARENT_TYPE, PROJECT_ID_TX, COMMENT_TX) VALUES ('n1', 'L-1', 'NOTES', 'L-1', 'Water off')" })
                db.ExecuteNonQuery(sql);
            LossSummaryModel model = new LossSummaryModel(new Loss("L-1", db), data, null);

            DataRow room = model.FloorPlans.Rows.Cast<DataRow>().Single();
            Assert.Equal("Kitchen", room["AREA_NM"]);
            Assert.Equal(120.0, System.Convert.ToDouble(room["AREA_SQ_FEET_DC"]));
            // The trip row counts the one reading inserted under its id.
            Assert.Equal(1, System.Convert.ToInt32(model.LossTrips.Rows.Cast<DataRow>().Single()["MOISTURE_READINGS"]));
            // The note's COMMENT_TX comes back in the DESC_TX column.
            Assert.Equal("Water off", model.Notes.Rows.Cast<DataRow>().Single()["DESC_TX"]);
            Assert.Empty(model.DryingChambers.Rows);
            // The loss has no drying chamber: the script's rule NOCHAMBER fails.
            Assert.Equal(new[] { "NOCHAMBER" }, model.RuleStatuses.Select(status => status.TextCode));
        }
    }
}
