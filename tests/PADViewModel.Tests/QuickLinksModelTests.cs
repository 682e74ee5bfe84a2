/*
 * Tests the quick links model on one loss whose kitchen and moisture point sit in chamber C1 with
 * log G1. The model is built with a delegate that gives every loss the same fixed time at 08:00.
 * Each test gets a fresh database and model from the constructor. Saving goes through
 * SavePsychrometricLogs or SaveItem, and the results are read back through ChamberUtil,
 * MoistureReadings, or the model's own lists and dirty flags.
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
    /// The quick links of a loss on a fresh stand-in database: a psychrometric reading and moisture readings entered,
    /// saved and read back, and an outside reading in Celsius.
    /// </summary>
    public class QuickLinksModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;
        private readonly QuickLinksModel _model;

        /// <summary>
        /// Loss L-1 with its level, kitchen A1 (a moisture point on its wall) in chamber C1, and the chamber's log G1.
        /// </summary>
        internal static readonly string[] LossWithChamber = {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 1)",
                "INSERT INTO FloorObject (UniqueId, ParentId, [Type], Active) VALUES ('A1-W', 'A1', 'MoistureArea', 1)",
                "INSERT INTO MoistureMappingPoints (UniqueId, ParentId, Point_Tx, ContentName, PEMC, Active) VALUES ('p1', 'A1-W', '1', 'Drywall', 12, 1)",
                "INSERT INTO DRY_CHAMBER (GUID_TX, PARENT_ID_TX, CHAMBER_NM, ACTIVE) VALUES ('C1', 'L-1', 'Chamber 1', 1)",
                "INSERT INTO DRY_CHAMBER_AREA (CHAMBER_ID_NB, AREA_ID_NB) SELECT C.CHAMBER_ID_NB, A.AREA_ID_NB FROM DRY_CHAMBER C, DRY_AREA A WHERE C.GUID_TX = 'C1' AND A.GUID_TX = 'A1'",
                "INSERT INTO DRY_LOG (GUID_TX, LOSS_GUID_TX, CHAMBER_GUID_TX, LOG_TYPE, LOG_NM, ACTIVE) VALUES ('G1', 'L-1', 'C1', 'C', 'Chamber', 1)" };

        public QuickLinksModelTests()
        {
            _data = new DataManager(_db);
            UserData.Username = "jdoe";
            // The statements run in order; the link row relies on C1 and A1 already existing.
            foreach (string sql in LossWithChamber)
                _db.ExecuteNonQuery(sql);
            // The delegate's 08:00 time of day is what the moisture test expects in a saved
            // timestamp.
            _model = new QuickLinksModel(new Loss("L-1", _db), _data, Color.White, Color.Silver, Color.LightBlue, lossId => new DateTime(2026, 12, 1, 8, 0, 0));
        }

        [Fact]
        public void APsychrometricReadingIsSavedWithItsGrainsForTheChambersLog()
        {
            // The chamber's log is the only psychrometric item and is selected at once, with a
            // clean detail.
            PsychrometricDataItem log = _model.PsychrometricLogItem.Single();
            Assert.Equal("Chamber 1", log.ChamberName);
            Assert.Same(log, _model.SelectedLogItem);
            Assert.False(_model.SelectedLogDetail.IsDirty);

            _model.SelectedLogDetail.Temperature = 70;
            _model.SelectedLogDetail.RelativeHumidity = 50;
            _model.SavePsychrometricLogs.Execute(null);

            LogDetail saved = _data.ChamberUtil.GetLogDetail("G1").Single();
            Assert.Equal(70, saved.Temparature);
            // Grains per pound are checked against ChamberUtil.RHtoGR for the same 70 degrees and
            // 50 percent, to three places.
            Assert.Equal(ChamberUtil.RHtoGR(70, 50), saved.GrainsPerPound, 3);
            // After the save the model is dirty, the detail is clean again and the loss in the
            // explorer is marked Dirty.
            Assert.True(_model.IsPsychrometricDirty);
            Assert.False(_model.SelectedLogDetail.IsDirty);
            Assert.True(_data.LossExplorer.GetLoss("L-1").Dirty);
        }

        [Fact]
        public void ACelsiusOutsideReadingIsStoredInFahrenheitAtItsPickedTimeAndListed()
        {
            _db.ExecuteNonQuery("INSERT INTO DRY_LOG (GUID_TX, LOSS_GUID_TX, CHAMBER_GUID_TX, LOG_TYPE, LOG_NM, ACTIVE) VALUES ('G0', 'L-1', 'C1', 'O', 'Outside', 1)");
            // The test expects the setting "1" to treat entered temperatures as Celsius.
            _data.CommonDataUtils.DefaultTemperature = "1";
            // Picks outside log G0, which has no readings yet.
            _model.SetOutsideLog();
            Assert.Empty(_model.OutsideReadings);

            _model.SelectedLogDetail.Temperature = 29.4;
            _model.SelectedLogDetail.RelativeHumidity = 60;
            // TimeStamp supplies the time of day and TimeStampDate the day; the saved reading
            // combines the two.
            _model.SelectedLogDetail.TimeStamp = new DateTime(2026, 12, 1, 17, 45, 0);
            _model.SelectedLogDetail.TimeStampDate = new DateTime(2026, 11, 30);
            _model.SavePsychrometricLogs.Execute(null);

            OutsideLogDetail saved = Assert.Single(_model.OutsideReadings);
            // 29.4 °C is expected as 29.4 × 9 / 5 + 32 = 84.92 °F, and the grains match RHtoGR at
            // that Fahrenheit value.
            Assert.Equal(84.9, saved.Temparature, 1);
            Assert.Equal(ChamberUtil.RHtoGR(84.9, 60), saved.GrainsPerPound, 1);
            Assert.Equal(new DateTime(2026, 11, 30, 17, 45, 0), saved.GetTimeStamp());
        }

        [Fact]
        public void MoistureReadingsEnteredForPointsAreSavedAtTheChosenTime()
        {
            QuickLinkPointReading point = _model.Areas.Single().Points.Single();
            Assert.Equal("Drywall", point.MaterialName);
            // CheckAll stays off until a point has a reading.
            Assert.False(_model.CheckAll);

            point.Reading = 25;
            Assert.True(_model.CheckAll);
            // Only the day is chosen here.
            _model.SelectedDate = new DateTime(2026, 11, 30);
            _model.SaveItem();

            MoistureReading saved = new MoistureReadings("p1", _db).Single();
            Assert.Equal(25, saved.Reading);
            Assert.Equal(12, saved.EMC);
            // The timestamp joins the chosen day with the 08:00 time of day from the constructor's
            // delegate, and the point's PEMC of 12 becomes the reading's EMC.
            Assert.Equal(new DateTime(2026, 11, 30, 8, 0, 0), DateTime.Parse(saved.TimeStamp));
            // Saving clears CheckAll and marks the moisture data dirty.
            Assert.False(_model.CheckAll);
            Assert.True(_model.IsMoistureDirty);
        }

        [Fact]
        public void TheFloorPlansRoomChoosesItsChambersLog()
        {
            // A2 belongs to no chamber, so no chamber id is set; A1 is linked to C1 through
            // DRY_CHAMBER_AREA.
            _model.SetCurrentChamber(new ZenveTo.FloorPlanner.ObjectClasses.BFText(0, 0, "Room", 1) { UniqueId = "A2" });
            Assert.Null(_model.InvokerChamberId);
            _model.SetCurrentChamber(new ZenveTo.FloorPlanner.ObjectClasses.BFText(0, 0, "Room", 1) { UniqueId = "A1" });
            Assert.Equal("C1", _model.InvokerChamberId);
        }
    }
}
