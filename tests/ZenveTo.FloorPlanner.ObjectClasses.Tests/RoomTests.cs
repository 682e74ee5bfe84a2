/*
 * Checks IrregularShape rooms on their own, without the planner's form. Draw turns flat x,y pairs
 * into wall points on a new room and leaves it open. Rectangle adds four corners clockwise on
 * screen and closes them. Outline reduces any floor object to its wall start points, so a whole
 * shape can be compared as one string. Tests that need handles, neighbours or a parent add their
 * rooms to a Surface first; it sets each room's ParentControl and keeps the rooms in one
 * FloorObjects list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.FloorPlanner.ObjectClasses.Tests
{
    /// <summary>
    /// Part 1 of 006: rooms (IrregularShape on FloorObject and Wall) drawn, saved, selected, edited,
    /// checked for overlap, joined into a drying chamber and auto-completed. Zoom 100: one pixel is one inch.
    /// </summary>
    public class RoomTests
    {
        /// <summary>The planner surface: it holds the objects and the five handles.</summary>
        private class Surface : UserControl, IParentControl
        {
            /// <summary>
            /// There is one Drag per handle. The move handle drags freely, and each resize handle
            /// is held to the single axis its edge moves along.
            /// </summary>
            private readonly Drag _drag = new Drag(DragType.Normal);
            private readonly Drag _left = new Drag(DragType.ResizeLeft) { DragDirection = Direction.Horizontal };
            private readonly Drag _top = new Drag(DragType.ResizeTop) { DragDirection = Direction.Vertical };
            private readonly Drag _right = new Drag(DragType.ResizeRight) { DragDirection = Direction.Horizontal };
            private readonly Drag _bottom = new Drag(DragType.ResizeBottom) { DragDirection = Direction.Vertical };

            public Surface()
            {
                Width = 800;
                Height = 600;
                Controls.AddRange(new Control[] { _drag, _left, _top, _right, _bottom });
            }

            public List<FloorObject> FloorObjects { get; } = new List<FloorObject>();
            public IDragControl DragControl { get { return _drag; } }
            public IDragControl ResizeLeft { get { return _left; } }
            public IDragControl ResizeTop { get { return _top; } }
            public IDragControl ResizeRight { get { return _right; } }
            public IDragControl ResizeBottom { get { return _bottom; } }
            /// <summary>
            /// Undo and save notifications are accepted and dropped, so moving and resizing record
            /// nothing.
            /// </summary>
            public void AddToUndoList(List<FloorObject> floorObjects, UnDoTypes undoType) { }
            public void OnSaved(FloorObject floorObject) { }

            /// <summary>
            /// ParentControl is set before the object joins the list. The same object is returned,
            /// so a test can write surface.Add(Rectangle(...)) and keep a typed reference.
            /// </summary>
            public T Add<T>(T floorObject) where T : FloorObject
            {
                floorObject.ParentControl = this;
                FloorObjects.Add(floorObject);
                return floorObject;
            }
        }

        /// <summary>
        /// Each two values make one point, so xy must have an even length; an odd count makes the
        /// last xy[i + 1] read past the end and throw IndexOutOfRangeException. The room is made at
        /// zoom 100 and stays open until CompleteShape is called.
        /// </summary>
        private static IrregularShape Draw(params float[] xy)
        {
            var room = new IrregularShape(100f);
            for (int i = 0; i < xy.Length; i += 2)
                room.AddWallPoint(new PointF(xy[i], xy[i + 1]));
            return room;
        }

        /// <summary>
        /// Corners go top-left, top-right, bottom-right, bottom-left. Asserting CompleteShape's
        /// result makes a room that fails to close stop the test here, not at a later assertion.
        /// </summary>
        private static IrregularShape Rectangle(float left, float top, float right, float bottom)
        {
            IrregularShape room = Draw(left, top, right, top, right, bottom, left, bottom);
            Assert.True(room.CompleteShape(true));
            return room;
        }

        /// <summary>
        /// A closed rectangle from (100,100) to (300,250) gives "100,100 300,100 300,250 100,250",
        /// because each wall starts at the corner where the previous one ended.
        /// </summary>
        private static string Outline(FloorObject floorObject)
        {
            return string.Join(" ", floorObject.Walls.Select(w => string.Format("{0},{1}", w.Start.X, w.Start.Y)));
        }

        [Fact]
        public void RoomDrawnWallByWallIsClosedWithItsSidesLengthsAndArea()
        {
            // drawn the other way round (anticlockwise on the screen): the sides still face the room
            IrregularShape room = Draw(100, 100, 100, 250, 300, 250, 300, 100);

            // The left side is drawn first, so the first wall comes out Left and the last one,
            // back along y 100, is Top.
            Assert.True(room.CompleteShape(true));

            Assert.True(room.Closed);
            Assert.Equal(new[] { WallSide.Left, WallSide.Bottom, WallSide.Right, WallSide.Top }, room.Walls.Select(w => w.Side).ToArray());
            // The left wall runs from y 100 to 250, which is 150 pixels or 150 inches, printed as
            // 12 feet 6 inches. The top wall's 200 pixels give 16'8''.
            Assert.Equal("12'6''", room.Walls[0].Width.ToString());
            Assert.Equal("16'8''", room.Walls[3].Width.ToString());
            // inside the 6" walls: 188" x 138"
            Assert.Equal(188f * 138f / 144f, room.Area.Dimension, 2);
            Assert.Same(room.Walls[3], room.TopWall);
        }

        [Fact]
        public void RoomIsSavedAndLoadedWithItsWalls()
        {
            GenericDataFactory factory = StandInDatabase.Create();
            IrregularShape room = Rectangle(100, 100, 300, 250);
            room.DBFactory = factory;
            room.FloorId = "level-1";
            room.Text = "Kitchen";
            // Only the second wall gets a non-default thickness, so the round trip shows that
            // widths are stored per wall.
            room.Walls[1].WallWidthInInches = 8;
            room.Save(true);
            // Saving twice must still leave four wall rows (counted at the end), so a repeat save
            // does not add a second set of walls.
            room.Save(true);

            // Loaded at zoom 200, every pixel coordinate doubles: (100,100) becomes (200,200) and
            // (300,250) becomes (600,500). The area still matches the original.
            IrregularShape loaded = new FloorPlannerDataUtil { DBFactory = factory }.CreateShape(room.UniqueId, 200f);

            Assert.Equal("Kitchen", loaded.Text);
            Assert.True(loaded.Closed);
            Assert.Equal("200,200 600,200 600,500 200,500", Outline(loaded));
            Assert.Equal(8, loaded.Walls[1].WallWidthInInches);
            Assert.Equal(room.Area.Dimension, loaded.Area.Dimension, 2);
            Assert.Equal(4L, Convert.ToInt64(factory.ExecuteScalar("Select Count(*) From FloorObjectWalls Where ParentId = '" + room.UniqueId + "'")));
        }

        [Fact]
        public void ClickSelectsTheRoomOrItsWallWithTheOffsetHelperAndMissesOutside()
        {
            IrregularShape room = Rectangle(100, 100, 300, 250);

            // (200,175) is the room's centre, so the room is selected as a whole with no wall.
            Assert.True(room.Select(new Point(200, 175), true));
            Assert.Null(room.SelectedWall);
            // (299,175) lies one pixel inside the right wall at x 300. That picks the wall and
            // adds a SquareBracket child labelled "Offset", which is not itself the selected
            // child.
            Assert.True(room.Select(new Point(299, 175), true));
            Assert.Same(room.RightWall, room.SelectedWall);
            Assert.Null(room.SelectedChildObject);
            Assert.Equal("Offset", room.ChildObjects.OfType<SquareBracket>().Single().MenuText);
            Assert.False(room.Select(new Point(500, 175), true));
        }

        [Fact]
        public void RoomIsMovedResizedAndAnInsideOutResizeIsUndone()
        {
            var surface = new Surface();
            IrregularShape room = surface.Add(Rectangle(100, 100, 300, 250));
            room.Selected = true;
            var move = (Drag)surface.DragControl;
            var right = (Drag)surface.ResizeRight;
            var left = (Drag)surface.ResizeLeft;

            // Each drag is measured from the points stored just before it, so StorePoints comes
            // first every time.
            move.StorePoints();
            move.DragPoints(new Point(-30, 10), true);
            // Moving by (-30,10) shifts every corner: 100 across becomes 70 and 100 down becomes
            // 110.
            Assert.Equal("70,110 270,110 270,260 70,260", Outline(room));

            right.StorePoints();
            // Only the right edge moves, from 270 + 20 to 290, so the width is 290 - 70 = 220
            // pixels.
            right.DragPoints(new Point(20, 0), true);
            Assert.Equal("70,110 290,110 290,260 70,260", Outline(room));
            Assert.Equal(220f, room.Dimensions.Width.Pixel);

            left.StorePoints();
            // Dragging the left edge 400 pixels right would put it at 470, past the right edge at
            // 290. The outline stays as it was, so a resize that turns the room inside out is
            // undone.
            left.DragPoints(new Point(400, 0), true);
            Assert.Equal("70,110 290,110 290,260 70,260", Outline(room));
        }

        [Fact]
        public void RotationAndMirroringKeepTheSidesFacingTheRoom()
        {
            IrregularShape room = Rectangle(100, 100, 300, 250);

            // A quarter turn about (200,175) takes corner (100,100), at offset (-100,-75), to
            // offset (75,-100), which is (275,75). The first wall now runs down the right side.
            room.RotateByPoint(90, new PointF(200, 175));
            Assert.Equal("275,75 275,275 125,275 125,75", Outline(room));
            Assert.Equal(new[] { WallSide.Right, WallSide.Bottom, WallSide.Left, WallSide.Top }, room.Walls.Select(w => w.Side).ToArray());

            // Reflecting about x 100 maps x to 200 - x, so 275 becomes -75 and 125 becomes 75.
            // ResetWallPoisitions then relabels the sides, and the area is unchanged by both
            // steps.
            room.ApplyReflection(new PointF(100, 0), Direction.YAxis);
            room.ResetWallPoisitions(Direction.YAxis);
            Assert.Equal("-75,75 -75,275 75,275 75,75", Outline(room));
            Assert.Equal(new[] { WallSide.Left, WallSide.Bottom, WallSide.Right, WallSide.Top }, room.Walls.Select(w => w.Side).ToArray());
            Assert.Equal(188f * 138f / 144f, room.Area.Dimension, 2);
        }

        [Fact]
        public void OverlappingRoomsAreFoundAndNeighboursAreNot()
        {
            IrregularShape room = Rectangle(100, 100, 300, 250);

            // The two rooms overlap in the region from (250,200) to (300,250).
            Assert.True(room.IsOverlaps(Rectangle(250, 200, 400, 300)));
            // A room that starts at x 300 only shares the kitchen's right wall line, and that does
            // not count as overlapping.
            Assert.False(room.IsOverlaps(Rectangle(300, 100, 450, 250)));
            Assert.False(room.IsOverlaps(Rectangle(500, 100, 600, 250)));
        }

        [Fact]
        public void DryingChamberIsBuiltAroundTwoAdjoiningRooms()
        {
            var surface = new Surface();
            IrregularShape kitchen = surface.Add(Rectangle(100, 100, 300, 250));
            // The hall is drawn 3 pixels clear of the kitchen's right wall, and AlignWalls is run
            // on the hall alone before the chamber is built.
            IrregularShape hall = surface.Add(Rectangle(303, 100, 450, 250));
            hall.AlignWalls(new List<FloorObject> { hall }, true);
            var chamberUtil = new DCUtils();
            chamberUtil.AddToSelectedObject(kitchen);
            chamberUtil.AddToSelectedObject(hall);

            DryingChamber chamber = chamberUtil.Complete();

            // One outline runs round both rooms and keeps the seam at x 300 as extra corners on
            // the top and bottom. Its walls are 1 inch thick, and ChamberAreas lists the rooms in
            // the order they were added.
            Assert.Equal("100,100 300,100 450,100 450,250 300,250 100,250", Outline(chamber));
            Assert.True(chamber.Closed);
            Assert.Equal(1, chamber.Walls[0].WallWidthInInches);
            Assert.Equal(new FloorObject[] { kitchen, hall }, chamber.ChamberAreas);
        }

        [Fact]
        public void OpenRoomIsAutoCompletedAroundTheCornerOfItsNeighbours()
        {
            var surface = new Surface();
            IrregularShape kitchen = surface.Add(Rectangle(100, 100, 300, 250));
            IrregularShape hall = surface.Add(Rectangle(300, 100, 450, 250));
            // from the kitchen's bottom wall round to the hall's right wall
            IrregularShape room = surface.Add(Draw(200, 250, 200, 350, 550, 350, 550, 150, 450, 150));
            var util = new AutoCompleteUtil(room, new List<IrregularShape> { kitchen, hall }, new List<Stairway>());

            // The open room starts on the kitchen's bottom wall at (200,250) and ends on the
            // hall's right wall at (450,150).
            Assert.True(util.CanAutoComplete);
            Assert.True(util.CreateAutoCompletePoints());
            // The computed points are added as further walls before closing. The only one needed
            // is the hall's bottom-right corner (450,250), after which CompleteShape joins back to
            // (200,250).
            foreach (BFPoint point in util.PointsList)
                room.AddWall(point.DrawingPoint);
            Assert.True(room.CompleteShape(true));

            Assert.Equal("200,250 200,350 550,350 550,150 450,150 450,250", Outline(room));
        }
    }
}
