/*
 * Drives a whole floor through FloorPlannerManager the way the planner does. Objects are saved
 * through FloorSite's manager, then a second manager from NewManager loads the floor with Create
 * and, where needed, draws it into its bitmap. Reading back through that fresh manager shows what
 * reached the database rather than what the first still holds in memory. Other tests use the first
 * manager directly for thumbnail fitting, hit testing, copy and paste, toolbox placement, removal
 * and reactivation, and overlap checks. Drawing is verified by counting pixels of a colour with
 * FloorSite.Count.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using Xunit;

namespace ZenveTo.FloorPlanner.ObjectClasses.Tests
{
    /// <summary>A floor saved, loaded and drawn through FloorPlannerManager, as the planner does.</summary>
    public class FloorPlanTests : IDisposable
    {
        private readonly FloorSite _site = new FloorSite();

        public void Dispose()
        {
            _site.Dispose();
        }

        [Fact]
        public void FloorIsLoadedWithEveryKindAndDrawn()
        {
            IrregularShape kitchen = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            kitchen.BackgroundColor = Color.LightGreen;
            kitchen.AddEquipment(new AirMover(AirMoverTypes.Axial, 150, 150, "A", 100) { Barcode = "AM-1" });
            // The air mover was added after the room was saved, so the room is saved again to
            // store it.
            _site.Manager.SaveObject(kitchen, false);
            // Doors go in only as rows: one door on the top wall and one window on the next. The
            // fresh manager's Create attaches them.
            _site.AddDoor(kitchen, 0, 2f, 3f, false);
            _site.AddDoor(kitchen, 1, 3f, 4f, true);
            _site.Add(new Stairway(400, 100, 4f, 10f, "Stairs", 100), _site.Manager.Stairways);
            _site.Add(new BFLine(100, 400, 300, 450, 100) { ShowPointer = true }, _site.Manager.Lines);
            _site.Add(new BFText(500, 400, "North", 100) { ForeColor = Color.Blue }, _site.Manager.Texts);
            _site.Add(new ImageSource(600, 450, 100), _site.Manager.Images);

            // This manager starts with nothing in memory, so everything asserted below came from
            // the database.
            FloorPlannerManager manager = _site.NewManager();
            manager.Create(FloorSite.Floor);
            // Draw fills the manager's 800 by 600 bitmap, which the pixel counts then inspect.
            manager.Draw();

            Assert.Equal("Kitchen", manager.IrregularShapes.Single().Text);
            Assert.Equal(4, manager.IrregularShapes.Single().Walls.Count);
            Assert.Equal(new[] { false, true }, manager.Doors.Select(d => d.IsWindow).OrderBy(w => w));
            Assert.Equal("AM-1", manager.Equipments.OfType<AirMover>().Single().Barcode);
            Assert.Equal(4f, manager.Stairways.Single().Dimensions.Width.Dimension, 1);
            Assert.Equal(new PointF(300, 450), manager.Lines.Single().Walls[0].End.DrawingPoint);
            Assert.True(manager.Lines.Single().ShowPointer);
            Assert.Equal("North", manager.Texts.Single().Text);
            Assert.Single(manager.Images);
            // A 12 by 10 foot room at zoom 100 covers 144 by 120 px, well over 10000 LightGreen
            // pixels. Blue and RoyalBlue only need to appear somewhere.
            Assert.True(FloorSite.Count(manager.Bitmap, Color.LightGreen) > 10000);
            Assert.True(FloorSite.Count(manager.Bitmap, Color.Blue) > 0);
            Assert.True(FloorSite.Count(manager.Bitmap, Color.RoyalBlue) > 0);
        }

        [Fact]
        public void ThumbnailOfOneRoomIsDrawnToFit()
        {
            // A 30 by 10 foot room, so its 30-foot side decides the fit.
            IrregularShape room = _site.AddRoom(300, 250, 30f, 10f, "Hall");

            // CreateShapeBitmap is expected to replace the bitmap with one of the requested size
            // and zoom the single room into it.
            Assert.True(_site.Manager.CreateShapeBitmap(room.UniqueId, 200, 150));

            Assert.Equal(new Size(200, 150), _site.Manager.Bitmap.Size);
            IrregularShape drawn = _site.Manager.IrregularShapes.Single();
            // Recomputes the bounds so the checks below use the fitted zoom.
            drawn.CalculateMinAndMaxPoints(false);
            // 30' (360 px) plus the margin of 20 fitted into the short side less 20: (150 - 20) / 380.
            Assert.Equal(130f / 380f * 100f, _site.Manager.ZoomFactor, 2);
            Assert.True(drawn.MaximumPoint.X <= 200 && drawn.MinimumPoint.X >= 0);
            // Fewer DarkGray pixels than the full 30000 shows the bitmap is not one flat DarkGray.
            Assert.True(FloorSite.Count(_site.Manager.Bitmap, Color.DarkGray) < 200 * 150);
        }

        [Fact]
        public void ClickSelectsTheLineBeforeTheRoomUnderIt()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            // The line crosses the room at y 150, so a click one pixel below it lies on both.
            BFLine line = _site.Add(new BFLine(120, 150, 200, 150, 100), _site.Manager.Lines);

            // SelectObject returns whether anything was hit and sets SelectedObject. The line wins
            // over the room beneath it, the room is hit away from the line, and empty floor clears
            // the selection.
            Assert.True(_site.Manager.SelectObject(new Point(160, 151)));
            Assert.Same(line, _site.Manager.SelectedObject);
            Assert.True(_site.Manager.SelectObject(new Point(160, 200)));
            Assert.Same(room, _site.Manager.SelectedObject);
            Assert.False(_site.Manager.SelectObject(new Point(700, 500)));
            Assert.Null(_site.Manager.SelectedObject);
        }

        [Fact]
        public void CopiedRoomFollowsThePointerAndIsSavedAsANewRoom()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            _site.Manager.SelectedObject = room;

            // Copy puts the selected room into FloorPlannerCommonUtil.CopiedObjects. In paste
            // mode, dragging puts the copy's top-left corner at the pointer, (400, 300), while the
            // original stays at (100, 100).
            _site.Manager.Copy();
            _site.Manager.IsInPasteMode = true;
            _site.Manager.DragCopiedObjects(new Point(400, 300));
            FloorObject copy = FloorPlannerCommonUtil.CopiedObjects.Single();
            // Saving the copy stores a second shape row on the floor, so the copy is a room of its
            // own.
            _site.Manager.SaveObject(copy, false);

            Assert.Equal(new PointF(400, 300), copy.MinimumPoint);
            Assert.Equal(new PointF(100, 100), room.MinimumPoint);
            Assert.Equal("Kitchen", copy.Text);
            Assert.Equal(2, new ShapeTable(FloorSite.Floor, _site.Factory).Count);
        }

        [Fact]
        public void ToolboxTemplatesArePlacedAtThePointer()
        {
            DataTable types = new DataTable();
            types.Columns.Add("EQUIP_TYPE_NM");
            types.Columns.Add("EQUIP_NM");
            types.Rows.Add("Hygrometer", "Thermo-hygrometer");
            types.Rows.Add("Heater", "Electric heater");
            // The table pairs EQUIP_TYPE_NM with EQUIP_NM. With Hygrometer selected, the new Other
            // takes that type and offers only Thermo-hygrometer.
            _site.Manager.OtherTypesTable = types;
            _site.Manager.SelectedText = "Hygrometer";

            _site.Manager.SetCurrentSelectedObject(FloorObjectType.Stairway, 0);
            // The stairway template is placed with its top-left corner at the pointer and is not
            // yet closed.
            _site.Manager.DragCurrentSelectedObject(new PointF(250, 120));
            Stairway stair = (Stairway)_site.Manager.CurrentSelectedObject;
            _site.Manager.SetCurrentSelectedObject(FloorObjectType.Equipment, 40);
            Other other = (Other)_site.Manager.CurrentSelectedObject;

            Assert.Equal(new PointF(250, 120), stair.MinimumPoint);
            Assert.False(stair.Closed);
            Assert.Equal("Hygrometer", other.OtherType);
            Assert.Equal(new[] { "Thermo-hygrometer" }, new OtherEditableProperties(other).Type);
        }

        [Fact]
        public void SaveAllStoresEveryChangeAndItReadsBack()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            room.AddEquipment(new RescueMat(150, 150, "R/M", 100) { SubType = "Large" });
            BFText text = _site.Add(new BFText(500, 400, "North", 100), _site.Manager.Texts);
            room.Text = "Dining";
            text.Text = "South";
            text.BorderColor = Color.Red;

            // One SaveAll is expected to store the room's new name, the text's new words and
            // border, and the mat's sub-type, none of which was saved by hand.
            _site.Manager.SaveAll();
            FloorPlannerManager loaded = _site.NewManager();
            loaded.Create(FloorSite.Floor);

            Assert.Equal("Dining", loaded.IrregularShapes.Single().Text);
            Assert.Equal("South", loaded.Texts.Single().Text);
            // Compared by ToArgb because a colour rebuilt from its stored value does not equal the
            // named Color.Red under Color.Equals.
            Assert.Equal(Color.Red.ToArgb(), loaded.Texts.Single().BorderColor.ToArgb());
            RescueMat mat = loaded.Equipments.OfType<RescueMat>().Single();
            Assert.Equal("Large", mat.SubType);
            // A positive stored width shows the mat's size was saved along with it.
            Assert.True(new EquipmentRow(mat.UniqueId, _site.Factory).Width > 0);
        }

        [Fact]
        public void SavingWithSetActiveKeepsOneCopyOfTheEquipment()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            Dehumidifier dehu = new Dehumidifier(150, 150, "D", 100);
            room.AddEquipment(dehu);
            _site.Manager.AddEquipment(dehu);
            // The equipment now sits in the room, the manager's equipment list and FloorObjects,
            // the three places where a duplicate could show.
            _site.Manager.FloorObjects.Add(dehu);

            // Saving twice with true must not add the equipment to any list a second time.
            _site.Manager.SaveObject(room, true);
            _site.Manager.SaveObject(room, true);

            Assert.Single(_site.Manager.Equipments);
            Assert.Single(room.ChildObjects.OfType<Equipment>());
        }

        [Fact]
        public void RemovedObjectsStayInactiveUntilReactivated()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            Stairway stair = _site.Add(new Stairway(400, 100, 4f, 10f, "Stairs", 100), _site.Manager.Stairways);

            // Removing with true is expected to leave the rows inactive: a fresh manager loads
            // neither object, and the room leaves the first manager's FloorObjects.
            _site.Manager.Remove(room, true);
            _site.Manager.Remove(stair, true);
            FloorPlannerManager loaded = _site.NewManager();
            loaded.Create(FloorSite.Floor);
            Assert.Empty(loaded.IrregularShapes);
            Assert.Empty(loaded.Stairways);
            Assert.DoesNotContain(room, _site.Manager.FloorObjects);

            // Reactivating the room alone brings it back on the next Create, while the stairway
            // stays out.
            loaded.ActivateFloorObject(room);
            loaded.Create(FloorSite.Floor);
            Assert.Equal("Kitchen", loaded.IrregularShapes.Single().Text);
            Assert.Empty(loaded.Stairways);
        }

        [Fact]
        public void OverlappingPlacementIsRejected()
        {
            _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            _site.Add(new Stairway(400, 100, 4f, 10f, "Stairs", 100), _site.Manager.Stairways);

            // At zoom 100 a foot is 12 px. One room overlaps the kitchen, and the 6-foot room from
            // x 380 reaches past the stairway's left edge at 400, so both are refused. The room
            // placed below the kitchen is accepted.
            Assert.False(_site.Manager.ValidateObject(new IrregularShape(150, 150, 12f, 10f, "Over", 100) { ParentControl = _site.Host }));
            Assert.False(_site.Manager.ValidateObject(new IrregularShape(380, 150, 6f, 6f, "On stairs", 100) { ParentControl = _site.Host }));
            Assert.True(_site.Manager.ValidateObject(new IrregularShape(100, 300, 12f, 10f, "Below", 100) { ParentControl = _site.Host }));
        }
    }
}
