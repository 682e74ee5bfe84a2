/*
 * Checks drying chambers built from two touching rooms, box selection with copy and drag, and undo
 * of a rotation and a reflection, each on its own FloorSite. Rooms are placed in pixels at zoom
 * 100, where a foot is 12 px. A 12-foot room from x 100 therefore ends at x 244, where the second
 * room is placed. Has treats points within 8 px as equal, because transformed corners come back as
 * floats that need not match exactly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using Xunit;

namespace ZenveTo.FloorPlanner.ObjectClasses.Tests
{
    /// <summary>Drying chambers, box selection and undo, on rooms the planner holds.</summary>
    public class GeometryTests : IDisposable
    {
        private readonly FloorSite _site = new FloorSite();

        public void Dispose()
        {
            _site.Dispose();
        }

        private static bool Has(IEnumerable<PointF> points, float x, float y)
        {
            // Within 8 px on both axes counts as the same point, absorbing float error from
            // rotating and reflecting back.
            return points.Any(p => Math.Abs(p.X - x) < 8 && Math.Abs(p.Y - y) < 8);
        }

        [Fact]
        public void DryingChamberKeepsCornersAFewPixelsApart()
        {
            IrregularShape kitchen = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            // Dining starts at x 244, exactly where the kitchen ends, but 4 px lower, so the
            // shared edge has a step.
            IrregularShape dining = _site.AddRoom(244, 104, 10f, 10f, "Dining");

            _site.Manager.DryingChamberUtils.AddToSelectedObject(kitchen);
            _site.Manager.DryingChamberUtils.AddToSelectedObject(dining);
            // Complete merges the selected rooms into one DryingChamber outline.
            DryingChamber chamber = _site.Manager.DryingChamberUtils.Complete();

            // The step of 4 px where the rooms meet stays: two corners at (244, 100) and (244, 104).
            Assert.Equal(8, chamber.Walls.Count);
        }

        [Fact]
        public void DryingChamberKeepsItsRoomsWhenTheToolStartsAgain()
        {
            IrregularShape kitchen = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            IrregularShape dining = _site.AddRoom(244, 100, 10f, 10f, "Dining");
            _site.Manager.DryingChamberUtils.AddToSelectedObject(kitchen);
            _site.Manager.DryingChamberUtils.AddToSelectedObject(dining);
            DryingChamber chamber = _site.Manager.DryingChamberUtils.Complete();

            // ResetAll clears the tool, yet the finished chamber still lists both rooms in the
            // order they were added.
            _site.Manager.DryingChamberUtils.ResetAll();

            Assert.Equal(new FloorObject[] { kitchen, dining }, chamber.ChamberAreas);
        }

        [Fact]
        public void BoxPicksTheObjectsWhollyInsideIt()
        {
            IrregularShape kitchen = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            _site.AddRoom(400, 100, 12f, 10f, "Dining");
            BFText text = _site.Add(new BFText(120, 300, "North", 100), _site.Manager.Texts);
            Dummy box = _site.Manager.DummyObject;

            box.Visible = true;
            // The box from (90, 90) to (300, 350) holds the kitchen, which spans 100 to 244 by 100
            // to 220, and the text. Dining, from x 400, lies outside.
            box.AddObjects(new Point(90, 90), new Point(300, 350));
            _site.Manager.Copy();

            Assert.Equal(new FloorObject[] { kitchen, text }, box.ChildObjects);
            Assert.True(box.Selected);
            Assert.Equal(2, FloorPlannerCommonUtil.CopiedObjects.Count);

            // A 50 px drag moves the kitchen's left edge to 150 and stores Left in feet: 150 / 12
            // = 12.5.
            box.SelectAllAndDrag(new Point(50, 0));
            Assert.Equal(150f, kitchen.MinimumPoint.X);
            Assert.Equal(150f / 12f, new ShapeRow(kitchen.UniqueId, _site.Factory).Left, 2);
        }

        [Fact]
        public void RotationAndReflectionAreUndone()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            PointF[] before = room.PointArray;
            PointF centre = room.CreateCenterPoint();
            List<UndoItem> undone = new List<UndoItem>();
            // The handler does the actual undo: a non-zero Theta marks a rotation, otherwise the
            // item is a reflection.
            _site.Host.Undo.AfterUndo += (s, item) =>
            {
                undone.Add(item);
                if (item.Theta != 0) _site.Manager.UndoRotation(item);
                else _site.Manager.UndoReflection(item);
            };

            // Each item is pushed before its transform. Undo pops the reflection first, then the
            // rotation, restoring the corners in reverse order.
            _site.Host.Undo.Push(new UndoItem(100, UnDoTypes.Edit, new List<FloorObject> { room }) { TransformationPoint = centre, Theta = 30 });
            room.RotateByPoint(30, centre);
            _site.Host.Undo.Push(new UndoItem(100, UnDoTypes.Edit, new List<FloorObject> { room }) { TransformationPoint = centre, Direction = Direction.Horizontal });
            room.ApplyReflection(centre, Direction.Horizontal);
            _site.Host.Undo.Undo();
            _site.Host.Undo.Undo();

            Assert.Equal(2, undone.Count);
            // Both items were popped, so the undo list is empty.
            Assert.Equal(0, _site.Host.Undo.Count);
            for (int i = 0; i < before.Length; i++)
                Assert.True(Has(new[] { room.PointArray[i] }, before[i].X, before[i].Y), "corner " + i);
            // Undoing both transforms leaves the room not Dirty.
            Assert.False(room.Dirty);
        }
    }
}
