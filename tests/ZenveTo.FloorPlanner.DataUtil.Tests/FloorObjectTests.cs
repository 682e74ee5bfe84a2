/*
 * Saves floor objects of each kind into a fresh database per test and loads them back through
 * their tables or by id. Save sets the common fields and stores the row. The kind-specific
 * properties and the wall thicknesses are set only after that, and the loading assertions still
 * expect them back, so those setters store their values as they are set. Rooms are ShapeRows whose
 * walls are FloorObjectWall rows keyed by room id and wall index. Doors, windows, gaps and
 * partitions point at their room through their parent id.
 */
using System;
using System.Drawing;
using System.Linq;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.FloorPlanner.DataUtil.Tests
{
    /// <summary>Floor objects saved and loaded as the floor planner does: a row, then its properties and walls.</summary>
    public class FloorObjectTests
    {
        private const string Floor = "level-1";
        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        /// <summary>
        /// Every object gets the same position and size. ParentId is the floor for top-level
        /// objects and the room id for objects inside a room.
        /// </summary>
        private T Save<T>(T row, string type, string parentId, string name) where T : FloorObjectDataRow
        {
            row.Type = type;
            row.FloorId = Floor;
            row.ParentId = parentId;
            row.Name = name;
            row.Left = 1.5f;
            row.Top = 2f;
            row.Width = 10f;
            row.Length = 12f;
            row.Height = 8f;
            row.Save();
            return row;
        }

        private ShapeRow SaveRoom()
        {
            ShapeRow room = Save(new ShapeRow(Guid.NewGuid().ToString(), _factory), "IrregularShape", Floor, "Kitchen");
            room.AreaType = "Bathroom";
            room.BackColor = Color.Red;
            room.Closed = false;
            room.AffectedSquareFeet = 42.5f;
            // Two walls, index 0 and 1, each 10 long from its own start. Their thicknesses, 4 and
            // 5, are set after Save.
            for (int i = 0; i < 2; i++)
            {
                var wall = new FloorObjectWall(room.Id, i, _factory) { FloorId = Floor, X1 = i, Y1 = 0, X2 = i + 10, Y2 = 0, Width = 0.5f };
                wall.Save();
                wall.Thickness = 4 + i;
            }
            return room;
        }

        [Fact]
        public void RoomIsLoadedWithItsWallsAndProperties()
        {
            SaveRoom();

            ShapeRow room = new ShapeTable(Floor, _factory).Single();
            Assert.Equal("Kitchen", room.Name);
            Assert.Equal(1.5f, room.Left);
            Assert.Equal(FloorObjectType.IrregularShape, room.ObjectType);
            Assert.Equal("Bathroom", room.AreaType);
            Assert.Equal(Color.Red.ToArgb(), room.BackColor.ToArgb());
            Assert.False(room.Closed);
            Assert.Equal(42.5f, room.AffectedSquareFeet);
            // This is never set here, yet the loaded room reports 100.
            Assert.Equal(100f, room.AffectedSquareFeetPercent);
            Assert.Equal(new[] { 0, 1 }, room.Walls.Select(w => w.WallIndex));
            Assert.Equal(10f, room.Walls[0].X2);
            Assert.Equal(5, room.Walls[1].Thickness);
        }

        [Fact]
        public void DoorsWindowsMissingAndPartitionWallsLoadUnderTheirRoom()
        {
            ShapeRow room = SaveRoom();
            DoorRow door = Save(new DoorRow(Guid.NewGuid().ToString(), _factory), "Door", room.Id, "Door 1");
            door.Side = WallSide.Bottom;
            door.Style = DoorAndWindowTypes.French;
            door.DoorWidth = 3f;
            door.IsWindow = true;
            WindowRow window = Save(new WindowRow(Guid.NewGuid().ToString(), _factory), "Window", room.Id, "Window 1");
            window.WindowStyle = WindowType.Bay;
            MissingWallRow gap = Save(new MissingWallRow(Guid.NewGuid().ToString(), _factory), "RemoveWall", room.Id, "Gap");
            gap.MissingWallWidth = 2.5f;
            gap.ParentWallIndex = 1;
            PartitionWallRow partition = Save(new PartitionWallRow(Guid.NewGuid().ToString(), _factory), "PartitionWall", room.Id, "Partition");
            new FloorObjectWall(partition.Id, 0, _factory) { FloorId = Floor, X2 = 4 }.Save();

            // Built from an existing id, the row loads its doors and missing walls along with it.
            ShapeRow loaded = new ShapeRow(room.Id, _factory);
            DoorRow loadedDoor = loaded.Doors.Single();
            Assert.Equal(WallSide.Bottom, loadedDoor.Side);
            Assert.Equal(DoorAndWindowTypes.French, loadedDoor.Style);
            Assert.Equal(3f, loadedDoor.DoorWidth);
            Assert.True(loadedDoor.IsWindow);
            Assert.Equal(WindowType.Bay, new WindowTable(Floor, room.Id, _factory).Single().WindowStyle);
            MissingWallRow loadedGap = loaded.MissingWalls.Single();
            Assert.Equal(2.5f, loadedGap.MissingWallWidth);
            Assert.Equal(1, loadedGap.ParentWallIndex);
            // Side is never set on the gap, yet the test expects Left.
            Assert.Equal(WallSide.Left, loadedGap.Side);
            // The partition's wall is stored under the partition's id and loads with it.
            Assert.Equal(4f, new PartitionWallTable(Floor, room.Id, _factory).Single().Walls.Single().X2);
        }

        [Fact]
        public void StairTextLineAndImageKeepTheirSettings()
        {
            StairRow stair = Save(new StairRow(Guid.NewGuid().ToString(), _factory), "Stairway", Floor, "Stairs");
            stair.Steps = 14;
            stair.StairStyle = StairType.Down;
            stair.Thickness2 = 3;
            TextRow text = Save(new TextRow(Guid.NewGuid().ToString(), _factory), "Text", Floor, "Label");
            text.Font = new Font("Arial", 9, FontStyle.Italic);
            text.ForeColor = Color.Blue;
            LineRow line = Save(new LineRow(Guid.NewGuid().ToString(), _factory), "Line", Floor, "Line");
            line.Pointer = false;
            ImageRow image = Save(new ImageRow(Guid.NewGuid().ToString(), _factory), "Image", Floor, "Source");
            image.ImageIndex = 3;

            StairRow loadedStair = new StairTable(Floor, _factory).Single();
            Assert.Equal(14, loadedStair.Steps);
            Assert.Equal(StairType.Down, loadedStair.StairStyle);
            Assert.Equal(3, loadedStair.Thickness2);
            // Thickness0 is never set and is expected to load as 1.
            Assert.Equal(1, loadedStair.Thickness0);
            TextRow loadedText = new TextsTable(Floor, _factory).Single();
            Assert.Equal(9f, loadedText.Font.Size);
            Assert.Equal(FontStyle.Italic, loadedText.Font.Style);
            Assert.Equal(Color.Blue.ToArgb(), loadedText.ForeColor.ToArgb());
            // BorderColor is never set and is expected to load as black.
            Assert.Equal(Color.Black.ToArgb(), loadedText.BorderColor.ToArgb());
            Assert.False(new LineTable(Floor, _factory).Single().Pointer);
            Assert.Equal(3, new ImageTable(Floor, _factory).Single().ImageIndex);
        }

        [Fact]
        public void DeactivatedFloorObjectsNoLongerLoad()
        {
            SaveRoom();
            Save(new LineRow(Guid.NewGuid().ToString(), _factory), "Line", Floor, "Line");

            new FloorObjectTable<FloorObjectDataRow>(Floor, _factory).DeactivateAll();

            Assert.Empty(new FloorObjectTable<FloorObjectDataRow>(Floor, _factory));
            // DeactivateAll marks rows inactive rather than deleting them, so the room and the
            // line remain with Active = 0.
            Assert.Equal(2L, Convert.ToInt64(_factory.ExecuteScalar("Select Count(*) From FloorObject Where Active = 0")));
        }
    }
}
