/*
 * Tests DryingChamberModel and EquipmentsModel on a new database per test. The constructor builds
 * it from QuickLinksModelTests.LossWithChamber plus a second room, Room floor objects for both
 * rooms and one dehumidifier type of franchise 1001. The tests check the drying environment's
 * factor lists, that a room picked on the floor plan selects its chamber or none, and that
 * dehumidifiers saved in rooms make one chamber log.
 */
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The drying chambers of a loss on a fresh stand-in database (the quick links' kitchen A1 in chamber C1, hall A2 in
    /// none): the drying environment's factors, the chamber of a room picked on the floor plan, and the dehumidifier logs
    /// that equipment placed in a chamber's room makes.
    /// </summary>
    public class DryingChamberModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public DryingChamberModelTests()
        {
            _data = new DataManager(_db);
            UserData.Username = "jdoe";
            // The single LGR_HUMIDITY row, id 7 named LGR 2800, is what LgrTypes.Single() picks in
            // the dehumidifier test.
            foreach (string sql in QuickLinksModelTests.LossWithChamber.Concat(new[] {
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A2', 'L-1-L', 'Hall', 1)",
                "INSERT INTO FloorObject (UniqueId, [Type], Active) VALUES ('A1', 'Room', 1)",
                "INSERT INTO FloorObject (UniqueId, [Type], Active) VALUES ('A2', 'Room', 1)",
                "INSERT INTO LGR_HUMIDITY (LGR_ID_NB, LGR_NM, AHAM_NB, FRANID, ACTIVE) VALUES (7, 'LGR 2800', 130, '1001', 1)" }))
                _db.ExecuteNonQuery(sql);
        }

        [Fact]
        public void TheDryingEnvironmentOffersEveryFactorAndAWeatherFactorForEachChoice()
        {
            DryingChamberModel model = new DryingChamberModel(new Loss("L-1", _db), _data);
            // HVAC offers exactly the factor ids 0 and 1.
            Assert.Equal(new[] { "0", "1" }, model.DFHVAC.Select(f => f.FactorItemId));
            Assert.True(model.DFBuildOutDensity.Count > 2);
            Assert.NotEmpty(model.DFBuildingConstruction);
            Assert.NotEmpty(model.DFWeather);
            // The lookup below tries every pair of weather and tightness ids. For example, weather
            // id 1 with tightness id 2 looks up factor id 1 + 2 * 3 = 7, and each pair must find
            // an active row.
            Assert.NotEmpty(model.DFBuildingTightness);
            // The screen saves the weather factor of weather and tightness (id WC + 3 * TBE), 1 when it finds none.
            foreach (DehuCalcFactorItem weather in model.DFWeather)
                foreach (DehuCalcFactorItem tightness in model.DFBuildingTightness)
                    Assert.NotNull(_db.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS WHERE DEHU_FACTOR='WEATHER' AND FACTOR_ITEM_ID=" +
                        (double.Parse(weather.FactorItemId) + double.Parse(tightness.FactorItemId) * 3) + " AND ACTIVE=1"));
        }

        [Fact]
        public void TheFloorPlansRoomSelectsItsChamber()
        {
            DryingChamberModel model = new DryingChamberModel(new Loss("L-1", _db), _data);
            // A1 lies in chamber C1, named Chamber 1. A2 lies in no chamber, so the current
            // chamber becomes null.
            model.SetCurrentChamber(new BFText(0, 0, "Room", 1) { UniqueId = "A1" });
            Assert.Equal("C1", model.CurrentDryingChamber.ChamberId);
            Assert.Equal("Chamber 1", model.ChamberName);
            model.SetCurrentChamber(new BFText(0, 0, "Room", 1) { UniqueId = "A2" });
            Assert.Null(model.CurrentDryingChamber);
        }

        [Fact]
        public void ADehumidifierPlacedInAChambersRoomGetsItsLog()
        {
            EquipmentsModel model = new EquipmentsModel(new Loss("L-1", _db), null, _data) { CurrentLoadedEquipmentType = "DEHUMIDIFIER" };
            model.CurrentLgrType = model.DCModel.LgrTypes.Single();
            model.CurrentArea = model.AvailableAreas.Single(a => a.AreaId == "A1");
            // Each save places one unit: the A1 unit in chamber C1's room, and the A2 unit in a
            // room outside any chamber.
            model.OnSaveEquipment();
            model.CurrentArea = model.AvailableAreas.Single(a => a.AreaId == "A2");
            model.OnSaveEquipment();

            // C1 has exactly one dehumidifier log, and its latest dehumidifier is the LGR 2800
            // type. Both units still count as equipment.
            Log log = _data.ChamberUtil.GetChamberDehus("C1", ChamberUtil.CON_LOG_DEHU).Cast<Log>().Single();
            Assert.Equal("LGR 2800", _data.ChamberUtil.GetLatestDehu(log.LogId).DehumidifierName);
            Assert.Equal(2, model.Equipments.Count(e => e.EquipmentType == "DEHUMIDIFIER"));
        }
    }
}
