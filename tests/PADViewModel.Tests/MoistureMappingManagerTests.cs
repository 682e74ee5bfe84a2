/*
 * Builds a moisture map for loss L-2, with LossId set directly on the manager, and shows Bath area
 * B1. The area's point q1 has a PEMC of 10 and two readings that rise from 20 to 25 a day apart.
 * The check is the exception type that the map's control reports for that point.
 */
using System.Drawing;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.RuleEngine;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The moisture map of the map screens on a fresh stand-in database: its points are coloured by the readings of
    /// the screen's loss, whether or not the loss explorer has a current loss.
    /// </summary>
    public class MoistureMappingManagerTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void APointWhoseReadingsRiseIsShownAsNotDecreasingInTheScreensLoss()
        {
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-2', '1001', 'PA01', 'Jones leak')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-2-L', 'L-2', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('B1', 'L-2-L', 'Bath', 1)",
                "INSERT INTO FloorObject (UniqueId, ParentId, [Type], Active) VALUES ('B1-F', 'B1', 'MoistureArea', 1)",
                "INSERT INTO MoistureMappingPoints (UniqueId, ParentId, Point_Tx, ContentName, PEMC, Active) VALUES ('q1', 'B1-F', '1', 'Tile', 10, 1)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], ACTIVE) VALUES ('r1', 'q1', 20, 10, '2026-12-01 09:00:00', 1)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], ACTIVE) VALUES ('r2', 'q1', 25, 10, '2026-12-02 09:00:00', 1)" })
                _db.ExecuteNonQuery(sql);
            // LossId is set on the map itself; no current loss is chosen anywhere else.
            MoistureMappingManager map = new MoistureMappingManager(new DataManager(_db), Color.White, Color.Silver, Color.LightBlue) { LossId = "L-2" };

            // Shows the area built from B1's row, whose moisture area B1-F holds point q1.
            map.ShowMoistureMapping(new Area("B1", _db));

            // A rise from 20 to 25 is expected to give MainExceptionMatched.
            Assert.Equal(MoistureMappingExceptionType.MainExceptionMatched, map.MoistureMapControl.MoistureMappingObj.GetExceptionType("q1"));
        }
    }
}
