/*
 * Drives the whole planner through its toolbar and its floor's mouse handlers at zoom 100. Each
 * result is then checked through Reloaded, which loads the level into a second planner, so every
 * assertion is about what was saved and not only about what is on screen.
 */
using System.Linq;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.ObjectClasses;
using Xunit;

namespace ZenveTo.FloorPlanner.Tests
{
    /// <summary>Drawing with the toolbar's tools; each object is found again after the level is reloaded.</summary>
    public class DrawingTests : FloorPlannerTest
    {
        [Fact]
        public void RoomIsDrawnWallByWallWithRubberBandAndClosed()
        {
            FloorObject told = null;
            // OnCreating hands over the object being added. It is kept so its UniqueId can be
            // compared with the stored room.
            Floor.OnCreating += (s, e) => told = e.AddedObject;
            Tool("tsbWalls").PerformClick();
            Mouse(Floor, "OnMouseDown", 100, 100, MouseButtons.Left);
            Mouse(Floor, "OnMouseMove", 300, 100, MouseButtons.Left);
            // While the button is held, the rubber band is painted into the floor's bitmap along y
            // 100, so that pixel differs from one 50 pixels above it.
            Assert.NotEqual(Floor.BM.GetPixel(200, 50), Floor.BM.GetPixel(200, 100));
            Mouse(Floor, "OnMouseUp", 300, 100, MouseButtons.Left);
            // Each click adds a corner. The second click on the walls tool ends drawing and closes
            // the room back to (100,100), giving four walls.
            Click(300, 100);
            Click(300, 250);
            Click(100, 250);
            Tool("tsbWalls").PerformClick();

            IrregularShape room = Reloaded<IrregularShape>().Single();
            Assert.True(room.Closed);
            Assert.Equal(4, room.Walls.Count);
            Assert.Equal(room.UniqueId, told.UniqueId);
        }

        [Fact]
        public void RectangularRoomIsPlacedWhereClicked()
        {
            AddRoom();

            IrregularShape room = Reloaded<IrregularShape>().Single();
            // AddRoom clicks at (100,100), so the room's left edge is stored at x 100.
            Assert.Equal(100, (int)room.MinimumPoint.X);
            Assert.Equal(4, room.Walls.Count);
        }

        [Fact]
        public void OverlappingRoomIsRejected()
        {
            AddRoom();
            // OK answers the message that rejects the second room, whose click at (150,150) falls
            // inside the first.
            AnswerAll(DialogResult.OK);
            Tool("tsbRoom").PerformClick();
            Click(150, 150);

            Assert.Single(Reloaded<IrregularShape>());
        }

        [Fact]
        public void StairIsPlaced()
        {
            Tool("tsbStairway").PerformClick();
            Click(400, 100);

            Assert.Single(Reloaded<Stairway>());
        }

        [Fact]
        public void DoorAndWindowAreSetIntoTheClickedWall()
        {
            AddRoom();
            Tool("tsbDoor").PerformClick();
            // (150,100) lies on the room's top wall and (100,180) on its left wall. Both are
            // stored as Door and told apart by IsWindow.
            Click(150, 100);
            Tool("tsbWindow").PerformClick();
            Click(100, 180);

            Door[] openings = Reloaded<Door>();
            Assert.Equal(2, openings.Length);
            Assert.Single(openings, d => d.IsWindow);
        }

        [Fact]
        public void WallOpeningAndPartitionWallAreAddedToTheRoom()
        {
            AddRoom();
            Tool("tsbRemoveWall").PerformClick();
            Click(150, 100);
            Tool("tsbPartitionWall").PerformClick();
            Click(150, 150);

            Assert.Single(Reloaded<RemoveWall>());
            Assert.Single(Reloaded<PartitionWall>());
        }

        [Fact]
        public void LineAndTextAreAdded()
        {
            Tool("tsbLine").PerformClick();
            Click(400, 400);
            Tool("tsbText").PerformClick();
            Click(400, 450);

            Assert.Single(Reloaded<BFLine>());
            Assert.Single(Reloaded<BFText>());
        }

        [Fact]
        public void WaterSourceMarksTheSelectedRoom()
        {
            AddRoom();
            // The click inside the room selects it before the room menu is used.
            Click(170, 170);
            RoomMenu("tstripWaterSource").PerformClick();

            Assert.Single(Reloaded<ImageSource>());
        }
    }
}
