using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// The levels and rooms (areas) of a loss, with the class and category of their water damage, on a fresh stand-in
    /// database.
    /// </summary>
    public class FloorPlanTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public FloorPlanTests()
        {
            _data = new DataManager(_db);
        }

        /// <summary>
        /// Writes a level row with the given id under a loss, for tests that need a named level
        /// before adding rooms.
        /// </summary>
        private Level SaveLevel(string id, string lossId, string name)
        {
            Level level = new Level(id, _db);
            level.Row.PARENT_ID_TX = lossId;
            level.Row.LEVEL_NM = name;
            level.Save();
            return level;
        }

        [Fact]
        public void LevelsAreAddedRenamedAndRemoved()
        {
            LevelUtils levels = _data.LossExplorer.LevelUtils;
            // AddLevel returns the new level's id in ReturnValue.
            ReturnMessage<string> main = levels.AddLevel("loss-1", "Main Level", "");
            ReturnMessage<string> basement = levels.AddLevel("loss-1", "Basement", "stairs at the back");
            Assert.True(main.Status && basement.Status);
            // Names are compared after trimming and regardless of case within a loss, so "main
            // level " is refused, while the same name under another loss is allowed.
            Assert.False(levels.AddLevel("loss-1", "main level ", "").Status);
            Assert.True(levels.AddLevel("loss-2", "Main Level", "").Status);
            // Levels of a loss come back by name, so Basement precedes Main Level.
            Assert.Equal(new[] { basement.ReturnValue, main.ReturnValue }, levels.GetLevels("loss-1").Select(l => l.Id));
            // LevelUtils keeps one Levels collection, and a second read through LossExplorer
            // returns the same object.
            Assert.Same(levels.Levels, _data.LossExplorer.LevelUtils.Levels);

            // Renaming to a name another level of the loss has is refused.
            Assert.False(levels.SaveLevel(basement.ReturnValue, "Main Level", "").Status);
            Assert.True(levels.SaveLevel(basement.ReturnValue, "Upper Level", "new stairs").Status);
            Level upper = new Level(basement.ReturnValue, _db);
            Assert.Equal("Upper Level", upper.Row.LEVEL_NM);
            Assert.Equal("new stairs", upper.Row.LEVEL_DESC);
            // The check ignores case and skips the level whose id is given, so a level does not
            // clash with its own name.
            Assert.True(levels.IsLevelNameExists("loss-1", "UPPER LEVEL", main.ReturnValue));
            Assert.False(levels.IsLevelNameExists("loss-1", "Upper Level", basement.ReturnValue));

            // The sketch's XAML and image bytes are stored on the level row.
            levels.SaveSketch(main.ReturnValue, "strokes", "<InkCanvas />", new byte[] { 1, 2, 3 });
            Level sketched = new Level(main.ReturnValue, _db);
            Assert.Equal("<InkCanvas />", sketched.Row.SKETCH_XAML);
            Assert.Equal(new byte[] { 1, 2, 3 }, sketched.Row.SKETCH_IMAGE);

            // A room under the basement, to show that removing a level also removes its rooms.
            new Area("room-1", _db) { ParentId = basement.ReturnValue, AreaName = "Den" }.Save();
            levels.RemoveLevel(basement.ReturnValue);
            Assert.Equal(new[] { main.ReturnValue }, levels.GetLevels("loss-1").Select(l => l.Id));
            // After removal the level is gone from the list, its rooms are gone too, and its old
            // name can be used again.
            Assert.Equal(0, _data.LossExplorer.AreaUtils.GetAreas(basement.ReturnValue).Count);
            Assert.True(levels.AddLevel("loss-1", "Upper Level", "").Status);
        }

        [Fact]
        public void AreasKeepTheirClassAndCategory()
        {
            SaveLevel("L1", "loss-1", "Main Level");
            // ClassId and CategoryId set on the Area come back from GetArea, along with the
            // level's name.
            Area kitchen = new Area("room-1", _db) { ParentId = "L1", AreaName = "Kitchen", ClassId = 2, CategoryId = 3 };
            kitchen.Row.FLOOR_WET_ONLY = true;
            kitchen.Save();
            Area hall = new Area("room-2", _db) { ParentId = "L1", AreaName = "Hall" };
            hall.Save();
            // room-3 sits under a level outside loss-1, so the loss queries below leave it out.
            new Area("room-3", _db) { ParentId = "L9", AreaName = "Elsewhere" }.Save();

            Area stored = _data.LossExplorer.AreaUtils.GetArea("room-1");
            Assert.True(stored.IsExists);
            Assert.Equal(2, stored.ClassId);
            Assert.Equal(3, stored.CategoryId);
            Assert.Equal("Main Level", stored.LevelName);
            // Rooms of a level come back by name, so Hall comes before Kitchen.
            Assert.Equal(new[] { "room-2", "room-1" }, _data.LossExplorer.AreaUtils.GetAreas("L1").Select(a => a.AreaId));

            // Rooms are joined to the loss through their level, so two rooms are found for loss-1.
            DataTable areas = _data.AreaUtil.GetAreasForClassCategory("loss-1");
            Assert.Equal(2, areas.Rows.Count);
            DataRow row = _data.AreaUtil.GetAreaForClassCategory("loss-1", "room-1").Rows.Cast<DataRow>().Single();
            Assert.Equal("Kitchen", row["AREA_NM"]);
            Assert.Equal("Main Level", row["LEVEL_NM"]);
            Assert.True(System.Convert.ToBoolean(row["FLOOR_WET_ONLY"]));
            // Asking for the room under another loss finds nothing.
            Assert.Equal(0, _data.AreaUtil.GetAreaForClassCategory("loss-2", "room-1").Rows.Count);
        }

        [Fact]
        public void AreaKnowsItsDrawnRoomAndMoistureAreas()
        {
            Area room = new Area("room-1", _db) { ParentId = "L1", AreaName = "Kitchen" };
            room.Save();
            Assert.False(room.HasMoistureAreas);
            // With no drawn room row, the height is 0.
            Assert.Equal(0f, room.Height);

            // The drawn room is a FloorObject whose UniqueId is the room id, and its Height of 8
            // becomes the room's height.
            _db.ExecuteNonQuery("INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type], Height) VALUES ('room-1', 'L1', 'L1', 'IrregularShape', 8)");
            _db.ExecuteNonQuery("INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type], Active) VALUES ('ma-1', 'room-1', 'L1', 'MoistureArea', 0)");
            // An inactive moisture area does not count.
            Assert.False(room.HasMoistureAreas);
            // This moisture area row, with no Active value given, does count.
            _db.ExecuteNonQuery("INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type]) VALUES ('ma-2', 'room-1', 'L1', 'MoistureArea')");
            Assert.True(room.HasMoistureAreas);
            Assert.Equal(8f, room.Height);
        }
            [Fact]
        public void OtherEquipmentIsOfferedByKindForTheFranchiseAndAccount()
        {
            string sql = "INSERT INTO OTHER_EQUIPMENT (FRANID, PRI_ACCT_CD, EQUIP_TYPE_NM, EQUIP_NM, ACTIVE) VALUES ('F1', 'A1', '{0}', '{1}', {2})";
            _db.ExecuteNonQuery(string.Format(sql, "Heater", "Heater 5kW", 1));
            _db.ExecuteNonQuery(string.Format(sql, "Heater", "Heater 10kW", 1));
            _db.ExecuteNonQuery(string.Format(sql, "Fan", "Old fan", 0));
            // This row belongs to another franchise, so the F1 queries leave it out.
            _db.ExecuteNonQuery("INSERT INTO OTHER_EQUIPMENT (FRANID, PRI_ACCT_CD, EQUIP_TYPE_NM, EQUIP_NM) VALUES ('F2', 'A1', 'Pump', 'Pump')");

            DataTable others = _data.CommonDataUtils.GetOtherTypes("F1", "A1");
            // The inactive old fan is left out, and the names sort as text, so "Heater 10kW"
            // precedes "Heater 5kW".
            Assert.Equal(new[] { "Heater 10kW", "Heater 5kW" }, others.Rows.Cast<DataRow>().Select(r => r["EQUIP_NM"].ToString()));
            Assert.Equal("Heater", others.Rows[0]["EQUIP_TYPE_NM"]);
            // Each type is listed once, even with two heaters.
            Assert.Equal(new[] { "Heater" }, _data.CommonDataUtils.GetOtherEquipmentTypes("F1", "A1"));
        }
            /// <summary>
            /// Places an equipment object in a room on level L1 with its EquipmentType property,
            /// and adds a StoppedAt property only when one is given; an empty string is stored as
            /// an empty value.
            /// </summary>
            private void PlaceEquipment(string id, string roomId, string type, string stoppedAt)
        {
            _db.ExecuteNonQuery(string.Format("INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type]) VALUES ('{0}', '{1}', 'L1', 'Equipment')", id, roomId));
            _db.ExecuteNonQuery(string.Format("INSERT INTO FloorObjectProperties (ParentId, PropertyName, PropertyValue) VALUES ('{0}', 'EquipmentType', '{1}')", id, type));
            if (stoppedAt != null)
                _db.ExecuteNonQuery(string.Format("INSERT INTO FloorObjectProperties (ParentId, PropertyName, PropertyValue) VALUES ('{0}', 'StoppedAt', '{1}')", id, stoppedAt));
        }

        [Fact]
        public void AirMoversPlacedInARoomAreCountedAgainstItsRange()
        {
            AreaUtils areas = _data.LossExplorer.AreaUtils;
            PlaceEquipment("am-1", "room-1", "AIRMOVER", null);
            PlaceEquipment("am-2", "room-1", "AIRMOVER", "");
            PlaceEquipment("am-3", "room-1", "AIRMOVER", "12/18/2026 10:00");
            PlaceEquipment("dh-1", "room-1", "DEHUMIDIFIER", null);
            PlaceEquipment("am-4", "room-2", "AIRMOVER", null);
            // Only air movers in room-1 without a stop time count, so am-1 and am-2 do. am-3 has
            // stopped, dh-1 is not an air mover, and am-4 is in room-2.
            Assert.Equal(2, areas.GetAirMoverCount("room-1"));

            // One air mover per 10 to 16 feet of affected wall, rounded up, unless the loss has its own.
            Assert.Equal(new KeyValuePair<int, int>(3, 4), areas.GetAirMoverRange("loss-1", 33));
            // For 33 feet, ceiling(33/16) = 3 and ceiling(33/10) = 4 give the range; zero feet
            // needs no air movers.
            Assert.Equal(new KeyValuePair<int, int>(0, 0), areas.GetAirMoverRange("loss-1", 0));
            // A loss's own seed is stored under the loss id, with a code of AMSEED plus the air
            // mover type and two feet values.
            _data.CommonDataUtils.SaveConfig("loss-1", "AMSEEDaxial", "12,20");
            Assert.Equal(new KeyValuePair<string, string>("12", "20"), areas.GetAreaSeed("loss-1", "axial"));
            // With 12 and 20 feet, 33 gives ceiling(33/20) = 2 to ceiling(33/12) = 3, while loss-2
            // has no seed and keeps 3 to 4.
            Assert.Equal(new KeyValuePair<int, int>(2, 3), areas.GetAirMoverRange("loss-1", 33));
            Assert.Equal(new KeyValuePair<int, int>(3, 4), areas.GetAirMoverRange("loss-2", 33));
        }

        [Fact]
        public void ALevelOpensInTheClassicPlanWhenTheLossMayUseItAndByWhatItHolds()
        {
            SaveLevel("L1", "loss-1", "Main Level");
            SaveLevel("L2", "loss-1", "Upper Level");
            new Area("room-1", _db) { ParentId = "L2", AreaName = "Den" }.Save();
            PlaceEquipment("am-1", "room-1", "AIRMOVER", null);
            // An empty level gives 1 and a level with a room gives 0. GetAreaDetails gives 1 for a
            // level whose room holds equipment and 0 for a level with no rooms.
            Assert.Equal(1, _data.CommonDataUtils.GetLevelDetails("L1"));
            Assert.Equal(0, _data.CommonDataUtils.GetLevelDetails("L2"));
            Assert.Equal(1, _data.CommonDataUtils.GetAreaDetails("L2"));
            Assert.Equal(0, _data.CommonDataUtils.GetAreaDetails("L1"));

            // A LOSS row with SETTING 0 allows the classic plan.
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, SETTING) VALUES ('loss-1', 0)");
            _data.CommonDataUtils.CurrentlySelectedLoss = new Loss("loss-1", _db);
            Assert.True(_data.CommonDataUtils.GetFloorPlanClassicAvailability());
            // Setting 2 does not allow it and setting 3 does; the check reads the selected Loss
            // object, so changing Setting there is enough.
            _data.CommonDataUtils.CurrentlySelectedLoss.Setting = 2;
            Assert.False(_data.CommonDataUtils.GetFloorPlanClassicAvailability());
            _data.CommonDataUtils.CurrentlySelectedLoss.Setting = 3;
            Assert.True(_data.CommonDataUtils.GetFloorPlanClassicAvailability());
        }

        [Fact]
        public void TheRecommendationMethodIsTheOneTheLosssInsuranceCompanyPrescribes()
        {
            // The insurer prescribes a method that is not the simple one.
            _db.ExecuteNonQuery("INSERT INTO RECOMMENDATION_SLA (INSURANCE_NM, SIMPLE_FL) VALUES ('Acme', 0)");
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, INSURANCE_NM) VALUES ('loss-1', 'Acme')");
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, INSURANCE_NM) VALUES ('loss-2', 'Other')");
            // For loss-1 the result is false (not simple), and the flags record that a
            // prescription exists.
            Assert.False(_data.CommonDataUtils.GetSLARecommendation("loss-1"));
            Assert.True(_data.CommonDataUtils.IsSLARecommendationPresent && !_data.CommonDataUtils.IsSLARecommendationSimple);
            // An insurer with no prescription gives null and clears IsSLARecommendationPresent.
            Assert.Null(_data.CommonDataUtils.GetSLARecommendation("loss-2"));
            Assert.False(_data.CommonDataUtils.IsSLARecommendationPresent);
            // Once the insurer's method is simple, the result turns true.
            _db.ExecuteNonQuery("UPDATE RECOMMENDATION_SLA SET SIMPLE_FL = 1");
            Assert.True(_data.CommonDataUtils.GetSLARecommendation("loss-1"));
        }

        [Fact]
        public void EquipmentUsageCountsEachDayBegunFromStartToStopOrNow()
        {
            SaveLevel("L1", "loss-1", "Main Level");
            new Area("room-1", _db) { ParentId = "L1", AreaName = "Den" }.Save();
            // am-1 has stopped and gets a start below, dh-1 runs with a start, and am-2 never gets
            // a start.
            PlaceEquipment("am-1", "room-1", "AIRMOVER", "2026-12-04 10:00");
            PlaceEquipment("dh-1", "room-1", "DEHUMIDIFIER", null);
            PlaceEquipment("am-2", "room-1", "AIRMOVER", null);
            // Start times are saved as equipment properties, next to the StoppedAt written by
            // PlaceEquipment.
            _data.LossExplorer.AreaUtils.SaveEquipmentProperty("am-1", "StartedAt", "2026-12-01 09:00");
            _data.LossExplorer.AreaUtils.SaveEquipmentProperty("dh-1", "StartedAt", "2026-12-03 09:00");

            // am-1 ran 3 days and an hour, dh-1 runs since 2 days and 3 hours; am-2 never started.
            DataTable usage = _data.LossExplorer.AreaUtils.GetEquipmentUsage("loss-1", new System.DateTime(2026, 12, 5, 12, 0, 0));
            // Days are grouped by equipment type, and each begun day counts: 3 days and an hour
            // round up to 4, and 2 days and 3 hours round up to 3.
            Assert.Equal(new[] { "AIRMOVER:4", "DEHUMIDIFIER:3" }, usage.Rows.Cast<DataRow>().Select(r => r["EquipmentType"] + ":" + r["Days"]).OrderBy(t => t));
        }
    }
}
