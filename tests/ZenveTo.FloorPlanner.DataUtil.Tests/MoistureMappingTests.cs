/*
 * Tests moisture-mapping points against a database built fresh for each test. The constructor
 * seeds one loss, level and room, a user whose configured default material is Drywall, and a
 * Drywall reading of 12.5 % for that user's account, then saves the room as an IrregularShape
 * floor object. Each test hangs MoistureArea objects off the room and makes points through
 * MoistureMappingPoints, whose numbering is expected to run across the whole room. Deactivating an
 * area shows which lookups skip inactive areas and which still find their points as orphans.
 */
using System;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.FloorPlanner.DataUtil.Tests
{
    /// <summary>Moisture-mapping points of a room (a DRY_AREA drawn as a shape) on a level of a loss.</summary>
    public class MoistureMappingTests
    {
        /// <summary>
        /// These ids repeat the GUIDs written literally into the constructor's SQL, so the rows and
        /// the lookups agree only while both are changed together.
        /// </summary>
        private const string Loss = "loss-1", Level = "level-1", Room = "room-1";
        /// <summary>
        /// xUnit builds the class once per test, so every test gets its own database and sees no
        /// rows from another.
        /// </summary>
        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        public MoistureMappingTests()
        {
            _factory.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX) VALUES ('loss-1')");
            _factory.ExecuteNonQuery("INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('level-1', 'loss-1', 1)");
            _factory.ExecuteNonQuery("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('room-1', 'level-1', 1)");
            _factory.ExecuteNonQuery("INSERT INTO USERS (USER_ID, PRI_ACCT_CD, FRANID) VALUES (7, 'ACC', 'F1')");
            // The USER_ID value here is the USERS row's PRI_ACCT_CD, FRANID and USER_ID joined by
            // underscores plus DEFMAT. Its CONFIG_VALUE names the DRY_MOISTURE_CONTENT row below,
            // and the first test's Drywall, 12.5 and % come through this chain.
            _factory.ExecuteNonQuery("INSERT INTO UserConfigurations (USER_ID, TYPE, CONFIG_VALUE) VALUES ('ACC_F1_7_DEFMAT', 'DMAT', 'Drywall')");
            _factory.ExecuteNonQuery("INSERT INTO DRY_MOISTURE_CONTENT (MAT_NM, EMC_VAL_DC, MAT_UNIT, PRI_ACCT_CD, FRANID, ACTIVE) VALUES ('Drywall', 12.5, '%', 'ACC', 'F1', 1)");
            // The room is the parent of every MoistureArea or partition the tests add, on the same
            // level.
            Add(Room, "IrregularShape", Level);
        }

        /// <summary>
        /// parentId lets a test build room, area chains or room, partition, area chains; every row
        /// goes on the one level.
        /// </summary>
        private FloorObjectDataRow Add(string id, string type, string parentId)
        {
            var row = new FloorObjectDataRow(id, _factory) { Type = type, FloorId = Level, ParentId = parentId };
            row.Save();
            return row;
        }

        private MoistureMappingPoint AddPoint(string areaId)
        {
            // Builds a list for the area only to take its next new point, then saves that point so
            // later lists see it.
            MoistureMappingPoint point = new MoistureMappingPoints(areaId, "MoistureMapping", 100, _factory).NewMoisturePoint;
            point.Save();
            return point;
        }

        [Fact]
        public void NewPointsAreNumberedAcrossTheRoomAndGetTheUsersDefaultMaterial()
        {
            Add("floor", "MoistureArea", Room);
            Add("wall", "MoistureArea", Room);
            // Points go to two areas of one room in the order floor, wall, floor. The floor's
            // second point is therefore numbered 3, not 2, and NextPoint becomes 4.
            AddPoint("floor");
            AddPoint("wall");
            AddPoint("floor");

            // The list holds only the floor's two points, yet its numbering also counts the wall's
            // point.
            var points = new MoistureMappingPoints("floor", "MoistureMapping", 100, _factory);
            Assert.Equal(2, points.Count);
            Assert.Equal("3", points[1].PointText);
            Assert.Equal(4, points.NextPoint);
            // Name, value and unit come from the Drywall row of DRY_MOISTURE_CONTENT picked by the
            // user's default.
            Assert.Equal("Drywall", points[0].ContentName);
            Assert.Equal(12.5, points[0].PEMC);
            Assert.Equal("%", points[0].MaterialUnit);
        }

        [Fact]
        public void UnsavedNewPointsGetTheirOwnNumbers()
        {
            Add("floor", "MoistureArea", Room);
            var points = new MoistureMappingPoints("floor", "MoistureMapping", 100, _factory);

            // Two reads of NewMoisturePoint with no save between them are expected to give 1 and
            // then 2, so the list advances its own counter on each read.
            Assert.Equal(new[] { "1", "2" }, new[] { points.NewMoisturePoint.PointText, points.NewMoisturePoint.PointText });
        }

        [Fact]
        public void DefaultMaterialOfALossTakesTheReadingOfActiveMoistureAreasOnly()
        {
            // The area hangs under a PartitionWall, so a lookup by loss is expected to reach it
            // through partition, room and level.
            Add("partition", "PartitionWall", Room);
            FloorObjectDataRow area = Add("partition-area", "MoistureArea", "partition");
            MoistureMappingPoint measured = AddPoint("partition-area");
            measured.PEMC = 20;
            measured.Save();
            // With its only area inactive, the saved reading of 20 is ignored and ContentId stays
            // 0.
            area.Deactivate();

            var point = new MoistureMappingPoint("new-point", _factory);
            point.GetDefaultMaterial(Loss);
            Assert.Equal(0L, point.ContentId);

            // After reactivating and saving, the same lookup returns Drywall with the measured 20
            // rather than the catalogue's 12.5.
            area.Active = true;
            area.Save();
            point.GetDefaultMaterial(Loss);
            Assert.Equal("Drywall", point.ContentName);
            Assert.Equal(20.0, point.PEMC);
        }

        [Fact]
        public void OrphanPointsAndReadingsAreFoundByRoom()
        {
            FloorObjectDataRow removed = Add("old-area", "MoistureArea", Room);
            AddPoint("old-area");
            // Deactivating an area after its point was saved leaves that point an orphan, and
            // GetOrphanPoints finds it by the room id.
            removed.Deactivate();
            Add("area", "MoistureArea", Room);
            MoistureMappingPoint point = AddPoint("area");

            Assert.Equal("old-area", MoistureMappingPoints.GetOrphanPoints(Room, _factory)[0].ParentId);
            // No MOISTUREREADING row exists yet. The insert below ties a reading to the active
            // area's point through its UniqueId, which turns the result true.
            Assert.False(MoistureMappingPoints.HasMoistureReadings(Room, _factory));
            _factory.ExecuteNonQuery("INSERT INTO MOISTUREREADING (ParentId, ACTIVE) VALUES ('" + point.UniqueId + "', 1)");
            Assert.True(MoistureMappingPoints.HasMoistureReadings(Room, _factory));
        }
    }
}
