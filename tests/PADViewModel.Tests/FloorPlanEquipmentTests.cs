/*
 * Drives the floor-plan host and the equipment screen's model against a freshly created database.
 * That database holds one loss, one level with its kitchen, one piece of other equipment and one
 * air mover with barcode AM-0001. The constructor seeds those rows and sets the service URL to the
 * class fixture's host. xUnit shares that fixture across the class's tests but builds a new class
 * instance, and so a new database and manager, for each test. Planner tests call Load on the
 * level, place, draw, paste, delete or undo objects, and read the outcome back through AreaUtils
 * or ChamberUtil. Model tests pick the current area first and then enter barcodes or refresh from
 * the server.
 */
using System;
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The floor-plan screen's host of the planner and the equipment screen's model on a fresh stand-in database (one
    /// loss, one level and a kitchen, the franchise's equipment) and the stand-in master service.
    /// </summary>
    public class FloorPlanEquipmentTests : IClassFixture<MasterServiceStandIn>, IDisposable
    {
        /// <summary>
        /// Created per class instance, so each test starts from a database filled only by the
        /// constructor's inserts and its own.
        /// </summary>
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;
        private readonly FloorPlanManager _manager;
        private readonly EquipmentsModel _model;

        public FloorPlanEquipmentTests(MasterServiceStandIn server)
        {
            _data = new DataManager(_db);
            // Points the ServiceUrl setting at the fixture host's service.asmx; the external
            // equipment test expects its list from there.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            // These UserData members are static, so their values stay set for every test that runs
            // afterwards.
            UserData.Username = "jdoe";
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
            // The FloorObject row reuses the kitchen's GUID A1 as its UniqueId, giving the kitchen
            // a shape on level L-1-L. The EQUIPMENT and EQUIPMENT_DETAIL rows join on E-1, which
            // gives barcode AM-0001 the AIRMOVER type.
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, AREA_AFFECTED_LN_FEET, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 20, 1)",
                "INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type], Active) VALUES ('A1', 'L-1-L', 'L-1-L', 'IrregularShape', 1)",
                "INSERT INTO OTHER_EQUIPMENT (FRANID, PRI_ACCT_CD, EQUIP_TYPE_NM, EQUIP_NM, ACTIVE) VALUES ('1001', 'PA01', 'Heater', 'Electric heater', 1)",
                "INSERT INTO EQUIPMENT (EQUIPMENT_ID, EQUIPMENT_NM, EQUIPMENT_TYPE, FRANID) VALUES ('E-1', 'Air mover 1', 'AIRMOVER', '1001')",
                "INSERT INTO EQUIPMENT_DETAIL (EQUIPMENT_ID, BARCODE_TX, FRANID) VALUES ('E-1', 'AM-0001', '1001')" })
                _db.ExecuteNonQuery(sql);
            // The manager and the model each get their own Loss object for the same GUID.
            _manager = new FloorPlanManager(new Loss("L-1", _db), _data, System.Drawing.Color.White, null);
            _model = new EquipmentsModel(new Loss("L-1", _db), null, _data);
        }

        private FloorControl Floor
        {
            get { return _manager.FloorPlannerControl.FloorObj; }
        }

        /// <summary>
        /// Puts the equipment in kitchen A1 and records it on the floor as created; the same object
        /// comes back so a caller can delete that placement later.
        /// </summary>
        private Equipment PlaceEquipment(Equipment equipment)
        {
            equipment.ParentId = "A1";
            Floor.Creating(equipment, true);
            return equipment;
        }

        [Fact]
        public void TheHostedPlannerOffersTheFranchisesOtherEquipment()
        {
            // OtherTypes comes from the OTHER_EQUIPMENT row seeded for franchise 1001, without any
            // Load.
            Assert.Equal(new[] { "Heater" }, _manager.FloorPlannerControl.OtherTypes);
            Assert.Equal("Electric heater", Floor.OtherTypesTable.Rows[0]["EQUIP_NM"]);
        }

        [Fact]
        public void AScannedBarcodeIsFoundInTheFranchisesEquipment()
        {
            _manager.Load("L-1-L");

            // A known barcode resolves to its EQUIPMENT row's type and leaves exactly that barcode
            // in AllScannedEquipmentList; an unknown barcode gives null.
            Equipment found = Floor.GetEquipment("AM-0001");
            Assert.Equal("AIRMOVER", found.EquipmentType);
            Assert.Equal("AM-0001", Floor.AllScannedEquipmentList.Single().Barcode);
            Assert.Null(Floor.GetEquipment("XX-9"));
        }

        [Fact]
        public void TheFirstAirMoverOfARoomCountsOne()
        {
            // Starts at -1 so the assertion fails if OnAddAirMover never fires.
            double actual = -1;
            _manager.OnAddAirMover = (min, max, count, active, open) => actual = count;
            _manager.Load("L-1-L");

            Equipment placed = PlaceEquipment(Floor.GetEquipment("AM-0001"));

            // One air mover in the kitchen gives a count of 1, and the usage row takes its name
            // from EQUIPMENT_NM.
            Assert.Equal(1, actual);
            Assert.Equal("Air mover 1", _data.LossExplorer.AreaUtils.GetEquipmentUsage("L-1", DateTime.Now).Rows[0]["Name"]);
            // After a deletion and a new placement at another selected time, the count stays 1
            // while usage gains a second row, so the deleted placement keeps its row.
            Floor.DeleteFloorObject(placed, true, true, false);
            _manager.CurrentSelectedDateTime = new DateTime(2026, 12, 17, 16, 30, 0);
            PlaceEquipment(Floor.GetEquipment("AM-0001"));
            Assert.Equal(1, actual);
            Assert.Equal(2, _data.LossExplorer.AreaUtils.GetEquipmentUsage("L-1", DateTime.Now).Rows.Count);
            // Two more placements with a deletion in between bring the usage rows to 4, one per
            // placement.
            placed = PlaceEquipment(Floor.AllScannedEquipmentList.Single());
            Floor.DeleteFloorObject(placed, true, true, false);
            PlaceEquipment(Floor.AllScannedEquipmentList.Single());
            Assert.Equal(4, _data.LossExplorer.AreaUtils.GetEquipmentUsage("L-1", DateTime.Now).Rows.Count);
        }

        [Fact]
        public void TheScanDialogOffersTheFranchisesEquipmentTypesAndSubTypes()
        {
            // A second franchise item adds the DEHUMIDIFIER type, which is listed after AIRMOVER.
            _db.ExecuteNonQuery("INSERT INTO EQUIPMENT (EQUIPMENT_ID, EQUIPMENT_NM, EQUIPMENT_TYPE, FRANID) VALUES ('E-2', 'Dehu 2', 'DEHUMIDIFIER', '1001')");
            _db.ExecuteNonQuery("INSERT INTO EQUIPMENT_DETAIL (EQUIPMENT_ID, BARCODE_TX, FRANID) VALUES ('E-2', 'DH-0002', '1001')");
            _manager.Load("L-1-L");

            Assert.Equal(new[] { "AIRMOVER", "DEHUMIDIFIER" }, Floor.AllEquipmentTypes);
            Assert.Contains("Axial", Floor.SelectedEquipSubTypes("AIRMOVER"));
            // An air mover's sub type is among its type's sub types, while the dehumidifier's
            // SubType is expected to equal its EQUIPMENT_NM.
            Assert.Contains(Floor.GetEquipment("AM-0001").SubType, Floor.SelectedEquipSubTypes("AIRMOVER"));
            Assert.Equal("Dehu 2", Floor.GetEquipment("DH-0002").SubType);
        }

        /// <summary>
        /// Draws a 12 by 10 Bedroom at (100, 100) at the floor's zoom, adds it, records its
        /// creation and pushes a CREATION undo entry that the undo test later takes back.
        /// </summary>
        private IrregularShape DrawRoom()
        {
            _manager.Load("L-1-L");
            IrregularShape room = new IrregularShape(100, 100, 12f, 10f, "Bedroom", Floor.ZoomFactor);
            Floor.AddIrregularShape(room, false);
            Floor.Creating(room, true);
            Floor.AddToUndoList(room, UnDoTypes.CREATION);
            return room;
        }

        /// <summary>
        /// SingleOrDefault gives null once the room's area is gone and throws if two areas share
        /// its id.
        /// </summary>
        private Area AreaOf(FloorObject room)
        {
            return _data.LossExplorer.AreaUtils.GetAreas("L-1-L").Cast<Area>().SingleOrDefault(a => a.AreaId == room.UniqueId);
        }

        [Fact]
        public void ARoomDrawnOnThePlanIsStoredAsAnAreaOfTheLevelUntilItIsDeleted()
        {
            IrregularShape room = DrawRoom();

            Area area = AreaOf(room);
            Assert.Equal("Bedroom", area.AreaName);
            // The linear feet match the perimeter: 2 × (12 + 10) = 44 here, and 2 × (14 + 10) = 48
            // after the top wall is widened.
            Assert.Equal(99, area.Row.AREA_SQ_FEET_DC, 1);
            Assert.Equal(44, area.Row.AREA_LN_FEET_DC, 1);
            // A drawn room starts with both class and category ids at 0.
            Assert.Equal(new object[] { 0, 0 }, new[] { area.Row["CLS_ID_NB"], area.Row["CAT_ID_NB"] });
            // Edits made through the property wrappers are expected to reach the stored area with
            // no explicit save.
            new ShapeEditableProperties(room).Name = "Kitchen";
            new WallEditableProperties(room.TopWall).Width.Feet = 14;
            area = AreaOf(room);
            Assert.Equal("Kitchen", area.AreaName);
            Assert.Equal(117, area.Row.AREA_SQ_FEET_DC, 1);
            Assert.Equal(48, area.Row.AREA_LN_FEET_DC, 1);
            // Deleting the shape removes its area, so AreaOf returns null.
            Floor.DeleteFloorObject(room, false, true, false);
            Assert.Null(AreaOf(room));
        }

        [Fact]
        public void APastedRoomIsStoredAsAnAreaOfTheLevel()
        {
            IrregularShape room = DrawRoom();

            // Copy, paste, a drag to (400, 100) and a final paste follow the user's steps; the
            // pasted shape, the one that is not the original, gets its own Bedroom area.
            _manager.FloorPlannerControl.OnCopyClicked(room);
            _manager.FloorPlannerControl.OnPasteClicked();
            Floor.FloorPlanManager.DragCopiedObjects(new System.Drawing.Point(400, 100));
            Floor.Paste();

            IrregularShape pasted = Floor.IrregularShapes.Single(r => r != room);
            Assert.Equal("Bedroom", AreaOf(pasted)?.AreaName);
        }

        [Fact]
        public void AnUndoneDeletionOfARoomBringsBackItsAreaAndAnUndoneDrawingRemovesIt()
        {
            IrregularShape room = DrawRoom();
            // The SPLIT entry is pushed before the wall is split, so the first Undo takes the
            // split back.
            Floor.AddToUndoList(room, UnDoTypes.SPLIT);
            room.SplitWall(room.TopWall);
            new ShapeEditableProperties(room).Name = "Den";
            Floor.UndoEngine.Undo();
            // The room is deleted with all three flags true; the Undo after it is expected to
            // restore the area.
            Floor.DeleteFloorObject(room, true, true, true);

            Floor.UndoEngine.Undo();
            Assert.NotNull(AreaOf(room));
            // After a reload the shape is looked up again by UniqueId; four walls and 99 square
            // feet show that the split stayed undone.
            _manager.Load("L-1-L");
            IrregularShape reloaded = Floor.IrregularShapes.Single(r => r.UniqueId == room.UniqueId);
            new ShapeEditableProperties(reloaded).Name = "Den";
            Assert.Equal(4, reloaded.Walls.Count);
            Assert.Equal(99, AreaOf(room).Row.AREA_SQ_FEET_DC, 1);
            // This Undo reaches the CREATION entry from DrawRoom, so the area goes.
            Floor.UndoEngine.Undo();
            Assert.Null(AreaOf(room));
        }

        [Fact]
        public void ADehumidifierPlacedInAChambersRoomGetsADehumidifierLog()
        {
            _db.ExecuteNonQuery("INSERT INTO DRY_CHAMBER (GUID_TX, PARENT_ID_TX, CHAMBER_NM, ACTIVE) VALUES ('C1', 'L-1', 'Chamber 1', 1)");
            // The link row is filled by SELECT so it carries the generated CHAMBER_ID_NB and
            // AREA_ID_NB of C1 and A1.
            _db.ExecuteNonQuery("INSERT INTO DRY_CHAMBER_AREA (CHAMBER_ID_NB, AREA_ID_NB) SELECT C.CHAMBER_ID_NB, A.AREA_ID_NB FROM DRY_CHAMBER C, DRY_AREA A WHERE C.GUID_TX = 'C1' AND A.GUID_TX = 'A1'");
            _manager.Load("L-1-L");

            PlaceEquipment(new Dehumidifier(10, 10, "D", 1f));

            // A Dehumidifier placed in A1, which belongs to C1, must add exactly one CON_LOG_DEHU
            // entry for the chamber.
            Assert.Equal(1, _data.ChamberUtil.GetChamberDehus("C1", ChamberUtil.CON_LOG_DEHU).Count);
        }

        [Fact]
        public void ThePullOutTimeChosenInThePopupIsStored()
        {
            _manager.Load("L-1-L");
            // Both dehumidifiers are placed and then deleted before any time is chosen.
            Equipment equipment = PlaceEquipment(new Equipment("DEHUMIDIFIER", 10, 10, "Dehu", 1f));
            Equipment scannedOutWithIt = PlaceEquipment(new Equipment("DEHUMIDIFIER", 20, 20, "Dehu", 1f));
            Floor.DeleteFloorObject(equipment, false, true, false);
            Floor.DeleteFloorObject(scannedOutWithIt, false, true, false);

            // Of the three times set, the second is the one expected as StoppedAt; the third comes
            // after DoOpenPulloutPopup is turned off and must not replace it.
            _manager.CurrentSelectedDateTime = new DateTime(2026, 12, 18, 9, 0, 0);
            _manager.CurrentSelectedDateTime = new DateTime(2026, 12, 17, 16, 30, 0);
            _manager.DoOpenPulloutPopup = false;
            _manager.CurrentSelectedDateTime = new DateTime(2026, 12, 18, 10, 0, 0);

            // The expected text comes from DateTime.ToString, so it uses the current culture's
            // format.
            Assert.Equal(new DateTime(2026, 12, 17, 16, 30, 0).ToString(), _data.LossExplorer.AreaUtils.GetEquipments("L-1", string.Empty)
                .Rows.Cast<System.Data.DataRow>().Single(r => r["UniqueId"].ToString() == equipment.UniqueId)["StoppedAt"]);
        }

        [Fact]
        public void AnEnteredBarcodePlacesThatEquipmentInTheCurrentRoom()
        {
            // AvailableAreas holds only the kitchen, so the entered equipment goes there.
            _model.CurrentArea = _model.AvailableAreas.Single();

            // Setting the barcode alone places the equipment; no separate add call follows.
            _model.AddedEquipBarcode = "AM-0001";

            EquipmentDataItem placed = _model.Equipments.Single();
            Assert.Equal("Kitchen", placed.AreaName);
            Assert.Equal("AIRMOVER", placed.EquipmentType);
            Assert.Equal("AM-0001", placed.BarCode);
        }

        [Fact]
        public void ABarcodeEnteredAfterAMoveKeepsNoneOfTheMovedLabelAndSubtype()
        {
            _model.CurrentArea = _model.AvailableAreas.Single();
            // The label and sub type are set before the barcode, and the placed item is expected
            // to carry neither.
            _model.AddLabel = "MOVED-LBL";
            _model.CurrentAddAirMoversType = "Axial";

            _model.AddedEquipBarcode = "AM-0001";

            EquipmentDataItem placed = _model.Equipments.Single();
            Assert.Equal(new[] { "", "" }, new[] { placed.Label, placed.CurrentAirmoverType });
        }

        [Fact]
        public void OutsideEquipmentLoadedFromItsBarcodeIsPlacedInTheCurrentRoom()
        {
            _model.CurrentArea = _model.AvailableAreas.Single();
            // The loaded item maps its own type Fan to AIRMOVER through TORRERIOEquipmentType.
            _model.CurrentLoadedExternalEquipment = new ExternalEquipmentItem { BarCodeText = "EXT-100", EquipmentType = "Fan", TORRERIOEquipmentType = "AIRMOVER" };

            // The entries are made while IsLoadingfromBarcode is true. Switching it back to false
            // is the last step, after which the item is expected in Equipments with the Axial sub
            // type.
            _model.IsLoadingfromBarcode = true;
            _model.CurrentLoadedEquipmentType = "AIRMOVER";
            _model.AddBarcode = "EXT-100";
            _model.CurrentAddAirMoversType = "Axial";
            _model.IsLoadingfromBarcode = false;

            EquipmentDataItem placed = _model.Equipments.Single();
            Assert.Equal(new[] { "Kitchen", "AIRMOVER", "Axial", "EXT-100" }, new[] { placed.AreaName, placed.EquipmentType, placed.CurrentAirmoverType, placed.BarCode });
        }

        [Fact]
        public void TheExternalEquipmentListIsRefreshedFromTheServer()
        {
            // Nothing is listed until the refresh asks the fixture's server.
            Assert.Empty(_model.ExternalEquipmentList);

            // The refresh reports success through Status and fills the list with one item whose
            // sub type comes back in upper case.
            Assert.True(_model.RefreshExternalEquipmentList().Status);

            ExternalEquipmentItem item = _model.ExternalEquipmentList.Single();
            Assert.Equal("EXT-100", item.BarCodeText);
            Assert.Equal("AIRMOVER", item.TORRERIOEquipmentType);
            Assert.Equal("AXIAL", item.TORRERIOEquipmentSubType);
        }

        /// <summary>
        /// Runs after each test, since xUnit disposes every test class instance.
        /// </summary>
        public void Dispose()
        {
            _manager.Dispose();
        }
    }
}
