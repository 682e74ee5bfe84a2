/*
 * Tests the moisture map control on a room drawn through FloorPlannerTest. The test seeds loss L1,
 * links the level and the room to it and adds two trips. It then hosts MoistureMapControl in a
 * form, points its map at the same database and clicks points into areas. Execute writes seed rows
 * and readings, ClickInto turns an area index into a click at the area's centre, and ColourOf
 * renders the map and samples the pixel at a point. The form is disposed before the base fixture.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.FloorPlanner.UtilityControls.MoistureMapping;
using Xunit;

namespace ZenveTo.FloorPlanner.Tests
{
    /// <summary>
    /// The moisture map of a room drawn in the planner, for loss L1 on two trips: points are added to its floor,
    /// ceiling and a wall by clicks, coloured by the readings of the loss, and removed.
    /// </summary>
    public class MoistureMapTests : FloorPlannerTest
    {
        private readonly Form _mapForm = new Form { Size = new Size(1000, 700) };
        private readonly MoistureMapControl _panel = new MoistureMapControl { Dock = DockStyle.Fill };

        private MoistureMappingControl Map { get { return _panel.MoistureMappingObj; } }

        private void Execute(string sql, params object[] values)
        {
            IDbCommand command = DbFactory.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                DbFactory.AddParameter(command, "@p" + i, values[i] is double ? DbType.Double : DbType.String, values[i]);
            DbFactory.ExecuteNonQuery(command);
        }

        private MoistureMappingPoint ClickInto(int areaIndex, int dx = 0)
        {
            Map.ShowArea(areaIndex);
            PointF[] corners = Map.CurrentArea.Points.Select(p => p.DrawingPoint).ToArray();
            // Centre of the area's bounding box, shifted into control coordinates by MapOffset and
            // then by dx. For example, x from 100 to 300 with offset 20 and dx -30 gives 200 + 20
            // - 30 = 190.
            int x = (int)((corners.Min(p => p.X) + corners.Max(p => p.X)) / 2 + Map.MapOffset.X) + dx;
            int y = (int)((corners.Min(p => p.Y) + corners.Max(p => p.Y)) / 2 + Map.MapOffset.Y);
            Mouse(Map, "OnMouseClick", x, y, MouseButtons.Left);
            // Returns the point that the click made current.
            return Map.CurrentPoint;
        }

        /// <summary>Readings of the point on trip 1 and 2 (EMC 10).</summary>
        private void AddReadings(MoistureMappingPoint point, params double[] readings)
        {
            for (int i = 0; i < readings.Length; i++)
                Execute("INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], TRIPID, ACTIVE) VALUES (@p0, @p1, @p2, 10, @p3, " + (i + 1) + ", 1)",
                    Guid.NewGuid().ToString(), point.UniqueId, readings[i], string.Format("2026-12-0{0} 09:00:00", i + 1));
        }

        private Color ColourOf(MoistureMappingPoint point)
        {
            Map.SelectPoint(point);
            using (Bitmap bitmap = new Bitmap(Map.Width, Map.Height))
            {
                Map.DrawToBitmap(bitmap, new Rectangle(0, 0, Map.Width, Map.Height));
                PointF at = point.MoisturePoint;
                // Samples one pixel left of and two pixels below the point's position, in control
                // coordinates.
                return bitmap.GetPixel((int)(at.X + Map.MapOffset.X) - 1, (int)(at.Y + Map.MapOffset.Y) + 2);
            }
        }

        [Fact]
        public void PointsAreAddedToTheFloorCeilingAndAWallColouredByTheirReadingsAndRemoved()
        {
            IrregularShape room = AddRoom();
            Execute("INSERT INTO LOSS (GUID_TX, FRANID) VALUES ('L1', 'F1')");
            Execute("UPDATE DRY_LEVEL SET PARENT_ID_TX = 'L1' WHERE GUID_TX = @p0", LevelId);
            Execute("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES (@p0, @p1, 'Kitchen', 1)", room.UniqueId, LevelId);
            foreach (int day in new[] { 1, 2 })
                Execute("INSERT INTO DRY_TRIP (LOSS_GUID_TX, TRIP_DAY, TRIP_NB, ACTIVE) VALUES ('L1', " + day + ", 1, 1)");
            _mapForm.Controls.Add(_panel);
            _mapForm.Show();
            Map.DBFactory = DbFactory;
            Map.LossId = "L1";

            Map.ShowRoom(LevelId, room.UniqueId);
            // Shown twice, yet the counts below stay at walls plus two both in memory and in
            // FloorObject, so a second showing adds no areas.
            Map.ShowRoom(LevelId, room.UniqueId);
            Assert.Equal(room.Walls.Count + 2, Map.MoistureAreas.Count);
            Assert.Equal(room.Walls.Count + 2, Convert.ToInt32(DbFactory.ExecuteScalar("SELECT COUNT(*) FROM FloorObject WHERE [Type] = 'MoistureArea'")));

            // The first two clicks land 30 px left and right of area 0's centre.
            MoistureMappingPoint rising = ClickInto(0, -30);
            MoistureMappingPoint missing = ClickInto(0, 30);
            MoistureMappingPoint dry = ClickInto(-1);
            MoistureMappingPoint drying = ClickInto(1);
            // Point labels follow click order across all areas.
            Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { rising, missing, dry, drying }.Select(p => p.PointText));
            Assert.Equal(4, Convert.ToInt32(DbFactory.ExecuteScalar("SELECT COUNT(*) FROM MoistureMappingPoints")));

            AddReadings(rising, 20, 25);
            AddReadings(dry, 30, 8);
            AddReadings(drying, 30, 20);
            // Readings were written straight to the database, so exceptions are recomputed before
            // colours are read.
            Map.RefreshExceptions();
            // rising goes 20 to 25 (red) and missing has no readings (orange). dry falls 30 to 8,
            // below EMC 10 (dark green). drying falls 30 to 20 but stays above 10 (dark blue).
            Assert.Equal(Color.Red.ToArgb(), ColourOf(rising).ToArgb());
            Assert.Equal(Color.Orange.ToArgb(), ColourOf(missing).ToArgb());
            Assert.Equal(Color.DarkGreen.ToArgb(), ColourOf(dry).ToArgb());
            Assert.Equal(Color.DarkBlue.ToArgb(), ColourOf(drying).ToArgb());

            Map.SelectPoint(rising);
            Map.RemoveCurrentPoint();
            Map.ShowArea(0);
            // With rising removed, area 0 holds only missing, relabelled from 2 to 1; the new
            // label is also read back from the database.
            MoistureMappingPoint left = Map.CurrentArea.MoisturePoints.Single();
            Assert.Equal(missing.UniqueId, left.UniqueId);
            Assert.Equal("1", left.PointText);
            Assert.Equal("1", new MoistureMappingPoint(missing.UniqueId, DbFactory).PointText);
        }

        /// <summary>
        /// Hides the base Dispose with new, disposing the form before the base fixture.
        /// </summary>
        public new void Dispose()
        {
            _mapForm.Dispose();
            base.Dispose();
        }
    }
}
