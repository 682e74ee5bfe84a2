/*
 * Exercises edits made through the planner's editable-property wrappers and the data utilities,
 * each test on its own FloorSite with a fresh database and manager. The property tests change
 * widths, lengths and a pricing class through the wrappers, then read the stored rows back with
 * ShapeRow and StairRow. This shows either that the change reached the database or that a value
 * that does not fit was not kept. The equipment test follows a scanned dehumidifier through
 * creation, save, relabelling and pull-out. The moisture tests draw MoistureAreas on a room,
 * number points, and rebuild the areas after the room moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using Xunit;

namespace ZenveTo.FloorPlanner.ObjectClasses.Tests
{
    /// <summary>Edits through the property views, the equipment life cycle and moisture points.</summary>
    public class EditingTests : IDisposable
    {
        /// <summary>
        /// A new site for each test, since xUnit constructs the class per test; Dispose releases
        /// its manager.
        /// </summary>
        private readonly FloorSite _site = new FloorSite();

        public void Dispose()
        {
            // PADResources holds the date override on the type itself, so it is switched off here
            // to keep the stamped time from reaching later tests.
            PADResources.IsDateTimeModified = false;
            _site.Dispose();
        }

        [Fact]
        public void WidthsAreEditedInThePropertyViewAndATooWideDoorRolledBack()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            // The door is stored only as a row. Create below reloads the floor so the door is
            // attached to its wall.
            _site.AddDoor(room, 0, 2f, 3f, false);
            Stairway stair = _site.Add(new Stairway(400, 100, 4f, 10f, "Stairs", 100), _site.Manager.Stairways);
            _site.Manager.Create(FloorSite.Floor);
            // Rebinds room to the reloaded shape, because the edits below must act on the objects
            // the manager now holds.
            room = _site.Manager.IrregularShapes.Single();
            Door door = _site.Manager.Doors.Single();
            float doorWidth = door.CurrentWall.Width.TotalInches;

            // Setting Feet resizes the wall at once: 14 feet becomes 168 inches, and the shape row
            // stores 14 as Width.
            new WallEditableProperties(room.TopWall).Width.Feet = 14;
            // A 40-foot door cannot fit a 12-foot wall. The edit is expected to be rolled back,
            // leaving the wall width read before.
            new DoorEditableProperties(door).AreaWidth.Feet = 40;
            StairEditableProperties stairProperties = new StairEditableProperties(_site.Manager.Stairways.Single());
            // StariLength is the wrapper's own spelling; 12 feet is stored as the stair row's
            // Length. The negative inch width set next is expected to be refused, so the width
            // stays 4 feet.
            stairProperties.StariLength.Feet = 12;
            stairProperties.StariWidth.Inch = -60;

            Assert.Equal(14 * 12, room.TopWall.Width.TotalInches);
            // Compared to one decimal place because the stored value is a float.
            Assert.Equal(14f, new ShapeRow(room.UniqueId, _site.Factory).Width, 1);
            Assert.Equal(doorWidth, door.CurrentWall.Width.TotalInches);
            Assert.Equal(12f, new StairRow(stair.UniqueId, _site.Factory).Length, 1);
            Assert.Equal(4f, _site.Manager.Stairways.Single().Dimensions.Width.Dimension, 1);
        }

        [Fact]
        public void PropertyViewShowsDescriptionsAndOffersTheListedSubTypes()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            Other heater = new Other("Heater", 150, 150, "O", 100);
            // The EQUIP_NM value of each row becomes a sub-type that the TypeName converter later
            // offers.
            heater.SetProperties(new[] { Row("Electric heater"), Row("Gas heater") });
            room.AddEquipment(heater);
            PropertyDescriptorCollection shape = TypeDescriptor.GetProperties(new ShapeEditableProperties(room));
            PropertyDescriptorCollection other = TypeDescriptor.GetProperties(new OtherEditableProperties(heater));
            OtherEditableProperties otherProperties = new OtherEditableProperties(heater);

            // The converter turns the display text [Class-2] into the Classes value, and
            // ConvertToString turns it back, so the text round-trips.
            shape["PricilngClass"].SetValue(new ShapeEditableProperties(room), shape["PricilngClass"].Converter.ConvertFrom("[Class-2]"));
            TypeConverter subTypes = other["TypeName"].Converter;

            Assert.Equal(Classes.Class2_Floor_and_Walls, room.PricilngClass);
            Assert.Equal("[Class-2]", shape["PricilngClass"].Converter.ConvertToString(room.PricilngClass));
            Assert.Equal(new[] { "Electric heater", "Gas heater" },
                subTypes.GetStandardValues(new Context(otherProperties)).Cast<string>());
            // An Inch of 14, more than a foot holds, is expected to make ConvertFrom throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => TypeDescriptor.GetProperties(room.CeilingHeight)["Inch"].Converter.ConvertFrom("14"));
        }

        /// <summary>
        /// Each row sits in its own one-column table holding a single EQUIP_NM value.
        /// </summary>
        private static DataRow Row(string name)
        {
            DataTable table = new DataTable();
            table.Columns.Add("EQUIP_NM");
            return table.Rows.Add(name);
        }

        /// <summary>
        /// The converter reaches the edited wrapper through Instance. The other members return
        /// null, do nothing, or allow the change.
        /// </summary>
        private class Context : ITypeDescriptorContext
        {
            public Context(object instance) { Instance = instance; }
            public IContainer Container { get { return null; } }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public object GetService(Type serviceType) { return null; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
        }

        [Fact]
        public void EquipmentIsPulledInStampedAndPulledOut()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            DateTime chosen = new DateTime(2026, 3, 4, 15, 30, 0);
            // With the override switched on, the equipment's start stamp is expected to be this
            // chosen time instead of the clock.
            PADResources.DefaultDateTime = chosen;
            PADResources.IsDateTimeModified = true;
            DataTable master = new DataTable();
            // The columns mirror a scanned equipment record. Every value, ACTIVE included, goes in
            // as a string.
            foreach (string column in new[] { "GUID_TX", "ENTITY_CATEGORY_CODE", "ENTITY_PARENT_CODE", "BARCODE", "NOTE", "ENTITY_CATEGORY_NAME", "LGR_NM", "ACTIVE" })
                master.Columns.Add(column);
            DataRow scanned = master.Rows.Add("eq-1", "DEHU", "", "DH-7", "Dehu 7", "LGR", "", "True");
            List<FloorObject> updated = new List<FloorObject>();
            // Collects each object the manager announces through AssetUpdate. Over the steps below
            // the test expects two notices, both for the dehumidifier.
            _site.Manager.AssetUpdate += (s, e) => updated.Add(e.AddedObject);

            Equipment dehu = _site.Manager.DataUtil.CreateEquipment("DEHUMIDIFIER", scanned);
            room.AddEquipment(dehu);
            _site.Manager.AddEquipment(dehu);
            _site.Manager.SaveObject(room, false);
            // The barcode change made in memory before Pullout is expected in the stored row by
            // the time it is read.
            dehu.Barcode = "DH-8";
            dehu.Pullout();
            FloorPlannerDataUtil.UpdateEquipmentLabel(dehu.UniqueId, "Bedroom dehu", _site.Factory);
            FloorPlannerDataUtil.UpdateEquipmentStoppedTimestamp(dehu.UniqueId, "later", true, _site.Factory);
            // An unknown id is accepted without error and creates no row, as the last assertion
            // shows.
            FloorPlannerDataUtil.UpdateEquipmentStoppedTimestamp("no-such-equipment", "later", true, _site.Factory);

            EquipmentRow row = new EquipmentRow(dehu.UniqueId, _site.Factory);
            Assert.Equal(chosen, Convert.ToDateTime(row.StartedAt));
            Assert.Equal(new FloorObject[] { dehu, dehu }, updated);
            Assert.Equal("DH-8", row.Barcode);
            Assert.Equal("Bedroom dehu", row.Label);
            Assert.True(dehu.Stopped);
            Assert.Equal(dehu.StoppedAt, row.StoppedAt);
            // After pull-out the row is inactive, while Stopped and StoppedAt agree between memory
            // and the row.
            Assert.False(row.Active);
            Assert.False(new EquipmentRow("no-such-equipment", _site.Factory).IsExists);
        }

        [Fact]
        public void MoisturePointsAreAddedRenumberedAndFollowTheirRoom()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            // The area is traced over the room's corners and closed, then tied to the room and
            // saved before any point is added.
            MoistureArea floor = new MoistureArea(0, 100) { ParentControl = _site.Host, DbFactory = _site.Factory, DBFactory = _site.Factory };
            foreach (Wall wall in room.Walls)
                floor.AddPoint(wall.Start.DrawingPoint);
            floor.Complete(false);
            floor.ParentId = room.UniqueId;
            floor.FloorId = FloorSite.Floor;
            new FloorPlannerDataUtil { DBFactory = _site.Factory }.SaveFloorObject(floor, true);

            // The points are numbered 1, 2 and 3. Removing the second renumbers the rest, so the
            // third becomes 2.
            MoistureMappingPoint first = floor.AddMoisturePoint(new Point(130, 130));
            MoistureMappingPoint second = floor.AddMoisturePoint(new Point(160, 130));
            MoistureMappingPoint third = floor.AddMoisturePoint(new Point(190, 130));
            floor.RemoveMoisturePoint(second);
            // Moving the room 50 px right and rebuilding keeps the area's UniqueId but shifts its
            // left edge from 100 to 150; both remaining points stay stored.
            room.Drag(new PointF(50, 0), true);
            _site.Manager.RecreateMoistureArea(room);

            Assert.Equal(1, first.PointValue);
            Assert.Equal(2, third.PointValue);
            MoistureArea recreated = _site.Manager.MoistureMappingManager.MoistureAreas.Single();
            Assert.Equal(floor.UniqueId, recreated.UniqueId);
            Assert.Equal(150f, recreated.Points.Min(p => p.X));
            Assert.Equal(2, new MoistureMappingPoints(floor.UniqueId, "0", 100, _site.Factory).Count);
        }
            [Fact]
        public void MoistureAreasAreMadeOnceForAStoredRoom()
        {
            IrregularShape room = _site.AddRoom(100, 100, 12f, 10f, "Kitchen");
            // This manager works on the database alone, with no drawn floor.
            var manager = new ZenveTo.MoistureMapping.Utils.MoistureMappingManager { DBFactory = _site.Factory };

            // Stores one area for each index from -1 to 4, six in all, for the room.
            manager.CreateMoistureAreas(FloorSite.Floor, room.UniqueId);

            List<MoistureAreaRow> rows = new MoistureAreaTable(FloorSite.Floor, room.UniqueId, _site.Factory).ToList();
            Assert.Equal(new[] { -1, 0, 1, 2, 3, 4 }, rows.Select(r => r.AreaIndex).OrderBy(i => i));
            // The index-0 area is rebuilt into a MoistureArea whose wall count and first corner
            // match the room's.
            MoistureArea floor = new FloorPlannerDataUtil { DBFactory = _site.Factory }.CreateMoistureArea(rows.Single(r => r.AreaIndex == 0), 100);
            Assert.Equal(room.Walls.Count, floor.Walls.Count);
            Assert.Equal(room.Walls[0].Start.X, floor.Walls[0].Start.X, 1);

            // A second call for the same room adds nothing, and so does a room id with no stored
            // room, so the count stays 6.
            manager.CreateMoistureAreas(FloorSite.Floor, room.UniqueId);
            manager.CreateMoistureAreas(FloorSite.Floor, "no-such-room");
            Assert.Equal(6, new MoistureAreaTable(FloorSite.Floor, room.UniqueId, _site.Factory).Count);
        }
    }
}
