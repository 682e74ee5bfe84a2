/*
 * Tests moisture readings, materials, meters and the alerts built on them, through DataManager's
 * MoistureMappingUtil, MitigationDataUtil and ExceptionUtils, over a database from
 * StandInDatabase.Create. The constructor inserts by raw SQL everything a reading needs and reads
 * the trips' ids back from the database. That means the loss, its level, a room, the room's
 * moisture strip and two drywall points, plus two materials of different franchises and two trips.
 * SaveReading stores readings the way the map screen does, and each test reads them back through
 * the util methods or MoistureReadings queries. MoistureServiceTests adds the download of
 * materials from the MasterServiceStandIn fixture.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.RuleEngine;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Moisture readings and materials through DataManager.MoistureMappingUtil, on a fresh stand-in database with one
    /// loss (L1, franchise F1) on two trips, one room (A1) whose wall strip holds the points p1 and p2 (drywall, EMC 10).
    /// </summary>
    public class MoistureMappingTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;
        /// <summary>
        /// Trip ids given by the database and read back in the constructor; the first trip is taken
        /// to have the lower id.
        /// </summary>
        private readonly long _trip1, _trip2;

        public MoistureMappingTests()
        {
            _data = new DataManager(_db);
            // Franchise F1 and account ACC match the arguments the util calls below pass.
            Execute("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD) VALUES ('L1', 'F1', 'ACC')");
            Execute("INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L1-L', 'L1', 1)");
            Execute("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, CLS_ID_NB, ACTIVE) VALUES ('A1', 'L1-L', 'Kitchen', 1, 1)");
            Execute("INSERT INTO FloorObject (UniqueId, ParentId, [Type], Active) VALUES ('A1-W', 'A1', 'MoistureArea', 1)");
            // Drywall belongs to F1 with EMC 10 and Oak to F2 with EMC 12, so filtering by
            // franchise can be seen.
            Execute("INSERT INTO DRY_MOISTURE_CONTENT (MAT_NM, EMC_VAL_DC, MAT_UNIT, PRI_ACCT_CD, FRANID, ACTIVE) VALUES ('Drywall', 10, 'Pts', 'ACC', 'F1', 1)");
            Execute("INSERT INTO DRY_MOISTURE_CONTENT (MAT_NM, EMC_VAL_DC, MAT_UNIT, PRI_ACCT_CD, FRANID, ACTIVE) VALUES ('Oak', 12, '%', 'ACC', 'F2', 1)");
            // Both points have ContentId 1 and PEMC 10, so any query by material 1 in L1 reaches
            // both.
            foreach (string point in new[] { "p1", "p2" })
                Execute("INSERT INTO MoistureMappingPoints (UniqueId, ParentId, Point_Tx, ContentId, ContentName, PEMC, Active) VALUES ('" + point + "', 'A1-W', '1', 1, 'Drywall', 10, 1)");
            // Two trips of the loss, on days 1 and 2.
            Execute("INSERT INTO DRY_TRIP (LOSS_GUID_TX, TRIP_DAY, TRIP_NB, MIN_DT, ACTIVE) VALUES ('L1', 1, 1, '2026-12-01 08:00:00', 1)");
            Execute("INSERT INTO DRY_TRIP (LOSS_GUID_TX, TRIP_DAY, TRIP_NB, MIN_DT, ACTIVE) VALUES ('L1', 2, 1, '2026-12-02 08:00:00', 1)");
            // MIN and MAX over the two rows: the lower id is the first trip, the higher the
            // second.
            _trip1 = Convert.ToInt64(_db.ExecuteScalar("SELECT MIN(TRIP_ID_NB) FROM DRY_TRIP"));
            _trip2 = Convert.ToInt64(_db.ExecuteScalar("SELECT MAX(TRIP_ID_NB) FROM DRY_TRIP"));
        }

        private void Execute(string sql)
        {
            _db.ExecuteNonQuery(sql);
        }

        /// <summary>As the map screen saves a reading of a point in a trip.</summary>
        private MoistureReading SaveReading(string point, long trip, double reading, double emc, double height = 0, string meterId = "")
        {
            // An empty id makes a new reading; Save gives it an Id, which later tests use to read
            // it back.
            MoistureReading mr = new MoistureReading(string.Empty, _db);
            mr.ParentId = point;
            mr.Reading = reading;
            mr.EMC = emc;
            mr.Height = height;
            // The height followed by two apostrophes: a height of 24 gives 24''.
            mr.HeightText = height + "''";
            mr.MeterID = meterId;
            // The day follows the trip, day 1 for the first trip and day 2 otherwise, so time
            // order matches trip order.
            mr.TimeStamp = new DateTime(2026, 12, trip == _trip1 ? 1 : 2, 9, 0, 0).ToString();
            mr.Active = true;
            // TRIPID on the row ties the reading to its trip, which the trip queries below use.
            mr.Row.TRIPID = trip;
            mr.Save();
            return mr;
        }

        [Fact]
        public void ReadingsEnteredOverTripsAreListedLatestFirstWithTheirGoal()
        {
            MoistureMappingUtil util = _data.MoistureMappingUtil;
            // Before any reading: no previous readings, and a last height of 0.
            Assert.False(util.IsPrevReadingsPresent("p1"));
            Assert.Equal(0, util.GetLastHeightValue("p1"));

            SaveReading("p1", _trip1, 30, 10, 12);
            MoistureReading second = SaveReading("p1", _trip2, 18, 10, 24);
            // Saving the loaded reading again updates it instead of adding one, as the count of 2
            // below shows.
            second.Reading = 16;
            second.Save();

            // Latest trip first: the edited 16, then 30.
            MoistureReading[] readings = util.GetMoistureReadingPoints("p1", "F1", "").ToArray();
            Assert.Equal(new[] { 16d, 30d }, readings.Select(r => r.Reading));
            Assert.Equal(_trip2, readings[0].Row.TRIPID);
            Assert.Equal(10, readings[0].GoalEmc);
            // ToGo is the reading minus the goal EMC: 16 - 10 = 6.
            Assert.Equal(6, readings[0].ToGo);
            Assert.Equal("24''", readings[0].HeightText);
            Assert.True(util.IsPrevReadingsPresent("p1"));
            // The last height comes from the latest reading, 24, not the first one, 12.
            Assert.Equal(24, util.GetLastHeightValue("p1"));
            Assert.Equal(2, new MoistureReadings("p1", _db).Count);
            Assert.Empty(util.GetMoistureReadingPoints("p2", "F1", ""));
        }

        [Fact]
        public void RemovedReadingsAndTripsAreKeptApart()
        {
            MoistureReading removed = SaveReading("p1", _trip1, 30, 10);
            SaveReading("p1", _trip2, 20, 10);
            SaveReading("p2", _trip2, 25, 10);
            // A reading is removed by clearing Active and saving; the row stays in the table.
            removed.Active = false;
            removed.Save();

            // The one-argument MoistureReadings reads active readings only; the overload with
            // false also reads removed ones.
            Assert.Single(new MoistureReadings("p1", _db));
            Assert.Equal(2, new MoistureReadings(false, "p1", _db).Count);
            Assert.False(new MoistureReading(removed.Id, _db).Active);
            // A trip's readings at the loss's points, as deleting a trip takes them.
            Assert.Equal(new[] { "p1", "p2" }, new MoistureReadings(_db, "L1", _trip2.ToString()).Select(r => r.ParentId).OrderBy(p => p));
            // The first trip's only reading was removed, so the trip yields none.
            Assert.Empty(new MoistureReadings(_db, "L1", _trip1.ToString()));
        }

        [Fact]
        public void ACopiedReadingIsANewReadingOfTheOtherPoint()
        {
            MoistureReading source = SaveReading("p1", _trip1, 30, 10, 12, "M1");

            // As the screens copy a reading: the same values under a cleared id and another point.
            MoistureReading copy = new MoistureReading(source.Id, _db);
            // Clearing Id and IsExists makes Save insert a new row with a fresh id instead of
            // updating the source; the loaded values, meter and timestamp included, carry over.
            copy.Id = "";
            copy.ParentId = "p2";
            copy.IsExists = false;
            copy.Save();

            Assert.NotEqual(source.Id, copy.Id);
            MoistureReading stored = new MoistureReading(copy.Id, _db);
            Assert.True(stored.IsExists);
            Assert.Equal("p2", stored.ParentId);
            Assert.Equal(30, stored.Reading);
            Assert.Equal("M1", stored.MeterID);
            Assert.Equal(source.TimeStamp, stored.TimeStamp);
            // The source point still has only its own reading.
            Assert.Single(new MoistureReadings("p1", _db));
        }

        [Fact]
        public void ANewReadingStartsFromTheLatestEMCOfItsMaterialInTheLoss()
        {
            MoistureMappingUtil util = _data.MoistureMappingUtil;
            // Null, not zero, while no reading of that material exists in the loss.
            Assert.Null(util.GetLatestEMCValue("L1", 1));

            SaveReading("p1", _trip1, 30, 11);
            SaveReading("p2", _trip2, 30, 13);

            // The latest reading in time wins across both points of material 1: 13 from the second
            // trip beats 11 from the first.
            Assert.Equal(13, util.GetLatestEMCValue("L1", 1));
            // Material 2 and loss L2 have no readings, so both give null.
            Assert.Null(util.GetLatestEMCValue("L1", 2));
            Assert.Null(util.GetLatestEMCValue("L2", 1));
        }

        [Fact]
        public void ThePointsEMCIsHandedOnToItsReadingsButNotToThoseOfAMeter()
        {
            MoistureReading plain = SaveReading("p1", _trip1, 30, 10);
            MoistureReading metered = SaveReading("p1", _trip2, 20, 9, 0, "M1");
            // The point's PEMC is changed directly in the table, then handed on to its readings by
            // the cascade.
            Execute("UPDATE MoistureMappingPoints SET PEMC = 14 WHERE UniqueId = 'p1'");

            // With false, readings that have a MeterID keep their own EMC; the call with true
            // below overwrites those as well.
            _data.MoistureMappingUtil.SetMoistureEMCCascade("L1", false);
            Assert.Equal(14, new MoistureReading(plain.Id, _db).EMC);
            Assert.Equal(9, new MoistureReading(metered.Id, _db).EMC);

            _data.MoistureMappingUtil.SetMoistureEMCCascade("L1", true);
            Assert.Equal(14, new MoistureReading(metered.Id, _db).EMC);
        }

        [Fact]
        public void TheMaterialsOfTheFranchiseAreReadUntilCleared()
        {
            MoistureMappingUtil util = _data.MoistureMappingUtil;
            // Filtered by franchise and account, so only F1's Drywall is returned; the distinct
            // projection folds repeated rows over the listed columns into one.
            MoistureContents contents = util.GetContents("F1", "", "ACC");
            DataTable table = contents.Table.DefaultView.ToTable(true, "CONTENT_ID_NB", "MAT_NM", "EMC_VAL_DC", "MAT_UNIT");
            Assert.Single(table.Rows);
            Assert.Equal("Drywall", table.Rows[0]["MAT_NM"]);
            Assert.Equal(10d, table.Rows[0]["EMC_VAL_DC"]);

            // The util caches the contents: a second call, even for another franchise, returns the
            // same object until Contents is set to null.
            Assert.Same(contents, util.GetContents("F2", "", "ACC"));
            util.Contents = null;
            // After clearing, the call reads again and finds F2's Oak.
            Assert.Equal("Oak", util.GetContents("F2", "", "ACC").Single().Row.MAT_NM);
        }

        [Fact]
        public void AMeterIsReadWithItsRange()
        {
            Execute("INSERT INTO DRY_MOISTURE_METER (METER_ID_TX, METER_NM, LOW_RANGE, HIGH_RANGE, FRANID, ACTIVE) VALUES ('M1', 'Pin meter', 6, 40, 'F1', 1)");

            MoistureMeter meter = new MoistureMeter("M1", _db);
            Assert.Equal("Pin meter", meter.MeterName);
            Assert.Equal(6, meter.LowRange);
            Assert.Equal(40, meter.HighRange);
            // An empty id gives an empty MeterID, not null.
            Assert.Equal(string.Empty, new MoistureMeter(string.Empty, _db).MeterID);
        }

        [Fact]
        public void AnAreaWithoutReadingsIsListedUntilItHasOneAndTheListIsReadAgain()
        {
            MitigationDataUtil alerts = _data.MitigationDataUtil;
            // A1 has no reading yet, so it is listed under the AreaId column.
            Assert.Equal("A1", alerts.PupulateNoReadingsAreas("L1").Rows.Cast<DataRow>().Single()["AreaId"]);

            SaveReading("p1", _trip1, 30, 10);
            // The list is cached, so it still has one row after the reading is saved, until
            // NoReadingsAreas is cleared.
            Assert.Single(alerts.PupulateNoReadingsAreas("L1").Rows);
            alerts.NoReadingsAreas = null;
            Assert.Empty(alerts.PupulateNoReadingsAreas("L1").Rows);
        }

        [Fact]
        public void SavedReadingsGiveThePointsTheirExceptionType()
        {
            // p1 dries (30, then 8 under its EMC), p2's second reading rises; a third point has no reading.
            Execute("INSERT INTO MoistureMappingPoints (UniqueId, ParentId, Point_Tx, ContentId, PEMC, Active) VALUES ('p3', 'A1-W', '3', 1, 10, 1)");
            SaveReading("p1", _trip1, 30, 10);
            SaveReading("p1", _trip2, 8, 10);
            SaveReading("p2", _trip1, 20, 10);
            SaveReading("p2", _trip2, 25, 10);

            MitigationExceptionUtil exceptions = _data.ExceptionUtils;
            // p1 ends at 8, below the goal of 10, so its goals are met; p2 rises from 20 to 25, so
            // it is not decreasing; p3 has no reading, so its reading is missing.
            Assert.Equal(MoistureMappingExceptionType.MetMoistureGoals, exceptions.GetMMExceptionType_Point("p1", "L1"));
            Assert.Equal(MoistureMappingExceptionType.MoistureReadingNotDecreasing, exceptions.GetMMExceptionType_Point("p2", "L1"));
            Assert.Equal(MoistureMappingExceptionType.MoistureMappingPointReadingMissing, exceptions.GetMMExceptionType_Point("p3", "L1"));
        }

        [Fact]
        public void ANewPointStartsWithTheMeterLastSavedForItsMaterialAndTheMaterialsGoalReachesEveryPoint()
        {
            // No point has a PMETERID yet, so there is no default meter.
            Assert.Equal(0, _data.MoistureMappingUtil.GetDefaultMeterDSForNewPoint("L1", 1).Rows.Count);
            Execute("UPDATE MoistureMappingPoints SET PMETERID = 'M1', STANDARD_EMC = 14, UPDATE_DT = '2026-12-01 09:00:00' WHERE UniqueId = 'p1'");
            Execute("UPDATE MoistureMappingPoints SET PMETERID = 'M2', STANDARD_EMC = 16, UPDATE_DT = '2026-12-02 09:00:00' WHERE UniqueId = 'p2'");

            // Of the loss's points of material 1, the one with the latest UPDATE_DT wins: p2, with
            // M2 and 16.
            DataTable meter = _data.MoistureMappingUtil.GetDefaultMeterDSForNewPoint("L1", 1);
            Assert.Equal("M2", meter.Rows.Cast<DataRow>().Single()["PMETERID"]);
            Assert.Equal(16d, Convert.ToDouble(meter.Rows[0]["STANDARD_EMC"]));
            // Another loss gives no row.
            Assert.Equal(0, _data.MoistureMappingUtil.GetDefaultMeterDSForNewPoint("L2", 1).Rows.Count);

            // Sets PEMC to 11 on every point of material 1 in L1, so both p1 and p2 change.
            _data.MoistureMappingUtil.SetEMCValueForMaterialInLoss("L1", 1, 11);
            Assert.Equal(2, Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM MoistureMappingPoints WHERE PEMC = 11")));
            // The goal stays 10, the Drywall material's EMC, unchanged by the PEMC and
            // STANDARD_EMC values written above.
            Assert.Equal(10d, _data.MoistureMappingUtil.GetGoalEMC("L1", 1));
        }
    }

    /// <summary>
    /// The materials of the moisture map downloaded from the stand-in master service.
    /// </summary>
    public class MoistureServiceTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public MoistureServiceTests(MasterServiceStandIn server)
        {
            _data = new DataManager(_db);
            // The service address comes only from this config value, pointed at the fixture's
            // host.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
        }

        [Fact]
        public void TheFranchisesMaterialsAreDownloadedInPlaceOfTheStoredOnes()
        {
            // An older stored material of the same franchise and account, which the download is
            // expected to replace.
            _db.ExecuteNonQuery("INSERT INTO DRY_MOISTURE_CONTENT (MAT_NM, EMC_VAL_DC, PRI_ACCT_CD, FRANID, ACTIVE) VALUES ('Old', 9, 'PA01', '1001', 1)");

            ReturnMessage<bool> result = _data.DownLoadDataUtil.DownloadDryMoistureContent("1001");

            Assert.True(result.Status, result.TextMessage);
            MoistureContents contents = _data.MoistureMappingUtil.GetContents("1001", string.Empty, "PA01");
            // Old is gone: only the downloaded materials remain, in this order and with the
            // content ids the service gave them.
            Assert.Equal(new[] { "Drywall", "Wood subfloor" }, contents.Select(c => c.Row.MAT_NM));
            Assert.Equal(new[] { 501L, 502L }, contents.Select(c => c.Row.CONTENT_ID_NB));
        }
    }
}
