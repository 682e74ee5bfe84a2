using System;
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
            _site.Manager.SaveObject(kitchen, false);
            _site.AddDoor(kitchen, 0, 2f, 3f, false);
            _site.AddDoor(kitchen, 1, 3f, 4f, true);
            _site.Add(new Stairway(400, 100, 4f, 10f, "Stairs", 100), _site.Manager.Stairways);
            _site.Add(new BFLine(100, 400, 300, 450, 100) { ShowPointer = true }, _site.Manager.Lines);
            _site.Add(new BFText(500, 400, "North", 100) { ForeColor = Color.Blue }, _site.Manager.Texts);
            _site.Add(new ImageSource(600, 450, 100), _site.Manager.Images);

            FloorPlannerManager manager = _site.NewManager();
            manager.Create(FloorSite.Floor);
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
            Assert.True(FloorSite.Count(manager.Bitmap, Color.LightGreen) > 10000);
            Assert.True(FloorSite.Count(manager.Bitmap, Color.Blue) > 0);
            Assert.True(FloorSite.Count(manager.Bitmap, Color.RoyalBlue) > 0);
        }
    }
}
