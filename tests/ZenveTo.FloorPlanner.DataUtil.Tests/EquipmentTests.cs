/*
 * Adds equipment to one floor and room of a fresh database and reads it back through the
 * EquipmentTable queries: by room and type, by room and a named property with its value, by floor
 * and room, and the air-mover shortcut. Each query is filtered by the active flag passed in. The
 * stop test sets one item's stop time by hand and deactivates another through Deactivate, then
 * finds both among the inactive rows.
 */
using System;
using System.Linq;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.FloorPlanner.DataUtil.Tests
{
    public class EquipmentTests
    {
        private const string Floor = "level-1";
        private const string Room = "room-1";
        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        private EquipmentRow Add(string type, string name, string barcode)
        {
            // Each call takes a new Guid id. The label is the name plus " label", and the start
            // time is fixed so StartedAt can be compared.
            return EquipmentRow.AddEquipment(Guid.NewGuid().ToString(), Floor, Room, type, name, name + " label", barcode, "",
                new DateTime(2026, 3, 4, 15, 30, 0), null, null, _factory);
        }

        [Fact]
        public void EquipmentIsAddedAndFoundByTypeAndProperty()
        {
            Add("Desiccant", "Dehu 1", "B-1");
            Add("Air Mover", "Fan 1", "B-2");
            Add("Air Mover", "Fan 2", "B-3");

            // Asking for Dehumidifier returns the item added as Desiccant.
            EquipmentRow dehu = new EquipmentTable(Room, true, "Dehumidifier", _factory).Single();
            Assert.Equal("Dehu 1", dehu.Name);
            Assert.Equal("Dehu 1 label", dehu.Label);
            Assert.Equal(new DateTime(2026, 3, 4, 15, 30, 0).ToString(Formats.DateTime), dehu.StartedAt);
            Assert.Equal(new[] { "Fan 1", "Fan 2" }, EquipmentTable.GetAirMovers(Room, true, _factory).Select(e => e.Name));
            Assert.Equal("Fan 2", new EquipmentTable(Room, true, "Barcode", "B-3", _factory).Single().Name);
            Assert.Equal(3, new EquipmentTable(Floor, Room, _factory).Count);
        }

        [Fact]
        public void StoppingEquipmentStampsTheStopTimeOnce()
        {
            EquipmentRow fan = Add("Air Mover", "Fan 1", "B-2");
            Assert.Equal("", fan.StoppedAt);

            fan.StoppedAt = "01/02/2026 08:00:00 AM";
            fan.Active = false;
            fan.Save();
            Add("Air Mover", "Fan 2", "B-3").Deactivate();

            EquipmentRow stopped = new EquipmentTable(Room, false, "Barcode", "B-2", _factory).Single();
            Assert.False(stopped.Active);
            Assert.Equal("01/02/2026 08:00:00 AM", stopped.StoppedAt);
            // Deactivate stamps a stop time of its own, so the second fan's StoppedAt is no longer
            // empty.
            Assert.NotEqual("", new EquipmentTable(Room, false, "Barcode", "B-3", _factory).Single().StoppedAt);
            Assert.Empty(EquipmentTable.GetAirMovers(Room, true, _factory));
        }
    }
}
