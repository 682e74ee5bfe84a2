/*
 * Tests the quick entry model on fresh databases, each built with a delegate that returns the
 * current time for any loss. The first test adds a trip, enters a moisture reading in the grid,
 * saves a chamber log reading under the same trip id, reads both back, and clears the trip. The
 * second gives a point a meter and a standard EMC and checks that its new reading in the latest of
 * two trips takes them. It then checks that a later reading inserted into that trip becomes the
 * current item. DisplayAllMMPRData is called again after each change before the grid is read.
 */
using System;
using System.Drawing;
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The quick entry on a fresh stand-in database: a trip added, a moisture reading entered in it (in a box once left empty) and a log reading
    /// taken in it, read back by trip and removed with the trip's readings; a point's new reading takes the point's meter and standard EMC;
    /// the point chosen makes its latest cell of the latest trip the current reading.
    /// </summary>
    public class QEModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void ReadingsEnteredInANewTripAreSavedInItAndReadBack()
        {
            DataManager data = new DataManager(_db);
            UserData.Username = "jdoe";
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 1)",
                "INSERT INTO FloorObject (UniqueId, ParentId, [Type], Active) VALUES ('A1-W', 'A1', 'MoistureArea', 1)",
                "INSERT INTO MoistureMappingPoints (UniqueId, ParentId, Point_Tx, ContentName, PEMC, Active) VALUES ('p1', 'A1-W', '1', 'Drywall', 12, 1)",
                "INSERT INTO DRY_CHAMBER (GUID_TX, PARENT_ID_TX, CHAMBER_NM, ACTIVE) VALUES ('C1', 'L-1', 'Chamber 1', 1)",
                "INSERT INTO DRY_LOG (GUID_TX, LOSS_GUID_TX, CHAMBER_GUID_TX, LOG_TYPE, LOG_NM, ACTIVE) VALUES ('G1', 'L-1', 'C1', 'C', 'Chamber', 1)" })
                _db.ExecuteNonQuery(sql);
            // The last argument maps a loss id to a time; here every loss gets the current time.
            QEModel model = new QEModel(new Loss("L-1", _db), data, Color.White, Color.Silver, Color.LightBlue, lossId => DateTime.Now);

            DateTime time = new DateTime(2026, 12, 2, 9, 30, 0);
            // A trip saved at a given time gets a positive id, and a new trip at that same time is
            // refused.
            TripTable trip = model.AddTrip(time);
            Assert.True(trip.Id > 0);
            Assert.False(model.CheckTripTimeValidityForNewTrip(time));
            // Points the grid at the only trip before checking that it has no readings.
            model.CurrentMMTrip = model.AllTripList.Single();
            Assert.True(model.CheckIfTripIsEmpty());

            model.DisplayAllMMPRData();
            // With one point, one trip and no readings, the grid holds a single new-entry cell.
            MoistureReadingItem reading = model.AllMMPReadingDetails.Single().MTripList.Single().MRList.Single();
            Assert.True(reading.IsNewEntry);
            // The cell is marked inactive before its value is typed, and the value is still
            // expected to be saved.
            reading.Active = false;
            reading.ReadingValue = "25";
            Assert.True(model.SaveAllMMReadingData());

            // A log detail for chamber log G1 is saved with the trip's time and id, so it belongs
            // to the same trip.
            ILogDetail log = data.ChamberUtil.GetNewLogDetail(new Log("G1", _db));
            log.Temparature = 70;
            log.RelativeHumidity = 50;
            log.TimeStamp = time.ToString();
            log.TripId = trip.Id;
            log.Save();

            // Read back by loss and trip id, the reading keeps the value 25 and carries the trip's
            // time as its timestamp.
            MoistureReading saved = new MoistureReadings(_db, "L-1", trip.Id.ToString()).Single();
            Assert.Equal(25, saved.Reading);
            Assert.Equal(time, DateTime.Parse(saved.TimeStamp));
            Assert.Single(new LogDetails(_db, "L-1", trip.Id.ToString()));
            Assert.False(model.CheckIfTripIsEmpty());
            model.DisplayAllMMPRData();
            Assert.Equal("25", model.AllMMPReadingDetails.Single().MTripList.Single().MRList.Single().ReadingValue);

            // Clears the trip's readings, after which the trip counts as empty again.
            model.DeleteAllReadingsByTrip(trip.Id);
            Assert.True(model.CheckIfTripIsEmpty());
        }

        [Fact]
        public void ANewReadingOfAPointIsTakenWithThePointsMeterAndStandardEMC()
        {
            // Point p1 names meter M1, which ranges from 5 to 40, and a standard EMC of 15.
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 1)",
                "INSERT INTO FloorObject (UniqueId, ParentId, [Type], Active) VALUES ('A1-W', 'A1', 'MoistureArea', 1)",
                "INSERT INTO DRY_MOISTURE_METER (METER_ID_TX, METER_NM, LOW_RANGE, HIGH_RANGE, PRI_ACCT_CD, FRANID, ACTIVE) VALUES ('M1', 'Pin meter', 5, 40, 'PA01', '1001', 1)",
                "INSERT INTO MoistureMappingPoints (UniqueId, ParentId, Point_Tx, ContentName, PEMC, STANDARD_EMC, PMETERID, Active) VALUES ('p1', 'A1-W', '1', 'Drywall', 12, 15, 'M1', 1)" })
                _db.ExecuteNonQuery(sql);
            QEModel model = new QEModel(new Loss("L-1", _db), new DataManager(_db), Color.White, Color.Silver, Color.LightBlue, lossId => DateTime.Now);
            model.DisplayAllMMPRData();
            // Before any trip exists, choosing the point already gives a current item with its
            // meter.
            model.CurrentPointReading = model.AllMMPReadingDetails.Single();
            Assert.Equal("M1", model.CurrentMMReadingitem.Meter.MeterID);
            model.AddTrip(new DateTime(2026, 12, 1, 9, 30, 0));
            // The second, later trip is the one whose reading becomes current.
            TripTable trip = model.AddTrip(new DateTime(2026, 12, 2, 9, 30, 0));

            model.DisplayAllMMPRData();
            model.CurrentPointReading = model.AllMMPReadingDetails.Single();
            MoistureReadingItem reading = model.CurrentMMReadingitem;
            Assert.Equal(40, reading.Meter.HighRange);
            // StandardEMC is held as text, hence "15".
            Assert.Equal("15", reading.StandardEMC);
            reading.ReadingValue = "25";
            Assert.True(model.SaveAllMMReadingData());

            // The saved reading carries the point's meter id and belongs to the second trip.
            Assert.Equal("M1", new MoistureReadings(_db, "L-1", trip.Id.ToString()).Single().MeterID);
            // A reading inserted directly into that trip, later in the day than the trip's own
            // time, becomes the current item after redisplay: the latest cell of the latest trip.
            _db.ExecuteNonQuery("INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, [TimeStamp], TRIPID, ACTIVE) VALUES ('r2', 'p1', 18, '2026-12-02 11:30:00', " + trip.Id + ", 1)");
            model.DisplayAllMMPRData();
            model.CurrentPointReading = model.AllMMPReadingDetails.Single();
            Assert.Equal("r2", model.CurrentMMReadingitem.UniqueId);
        }
    }
}
