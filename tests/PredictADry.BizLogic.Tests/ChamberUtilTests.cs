/*
 * Tests ChamberUtil's drying chambers on the MoistureSite database. Rooms are added to and moved
 * between chambers, and dehumidifier logs are attached. Readings are computed into grains per
 * pound and grains depression across trips, and the rule engine flags an outlet reading that is
 * wetter than its chamber. Further tests cover the chart values, temperature conversion, refused
 * inputs, the weather and class factors, the loss's highest class and category, and dry-out
 * confirmation. The constructor adds loss L2 with areas B1, B2 and B3 (the classes GetMaxClassId
 * later reads as 2, 3 and 1) and an active LGR 2800 model for F1. The Read helper saves each
 * reading before computing its values.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;
using ZenveTo.RuleEngine.Tests;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Drying chambers, their dehumidifiers and psychrometric logs through ChamberUtil, on the rule engine's
    /// moisture site (loss L1, chamber C1 with rooms A2 and A3) and a second loss L2 made here.
    /// </summary>
    public class ChamberUtilTests
    {
        private readonly MoistureSite _site = new MoistureSite();
        private readonly DataManager _data;
        private readonly ChamberUtil _chambers;

        public ChamberUtilTests()
        {
            _data = new DataManager(_site.Db);
            _chambers = _data.ChamberUtil;
            _site.AddLoss("L2", "F1");
            _site.AddArea("L2", "B1", 2);
            _site.AddArea("L2", "B2", 3);
            _site.AddArea("L2", "B3", 1);
            _site.Insert("LGR_HUMIDITY", "LGR_ID_NB", 7L, "LGR_NM", "LGR 2800", "AHAM_NB", 130L, "FRANID", "F1", "ACTIVE", true);
        }

        private string NewChamber(string name)
        {
            // An empty id makes a new chamber on L2. ReturnValue is the new chamber's id, and
            // ExceptionMessage is shown if saving fails.
            ReturnMessage<string> saved = _chambers.SaveDryChamber(string.Empty, 5, "L2", name, "Lower floor", Color.FromArgb(10, 20, 30));
            Assert.True(saved.Status, saved.ExceptionMessage);
            return saved.ReturnValue;
        }

        private ILogDetail Read(ILog log, double temperature, double relativeHumidity, DateTime time, long trip = 0)
        {
            // The detail is created for the given log and saved before
            // SetPsychrometricReadingValues computes its values. A trip of 0 leaves the reading
            // outside any trip.
            ILogDetail detail = _chambers.GetNewLogDetail(log);
            detail.TripId = trip;
            detail.Temparature = temperature;
            detail.RelativeHumidity = relativeHumidity;
            detail.TimeStamp = time.ToString();
            detail.Save();
            // Grains per pound and depression are computed for the reading's own time against the
            // other readings of loss L2.
            ChamberUtil.SetPsychrometricReadingValues("L2", log, detail, detail.GetTimeStamp(), _site.Db);
            return detail;
        }

        [Fact]
        public void AChamberMadeFromRoomsGetsDehumidifiersAndReadingsWithComputedValuesAcrossTrips()
        {
            string chamberId = NewChamber("Basement");
            // All three of L2's areas are free before any is added to the chamber.
            Assert.Equal(3, _chambers.AvailableAreasforDC(chamberId, "L2").Rows.Count);
            Assert.True(_chambers.AddChamberArea(chamberId, "B1").Status);
            Assert.True(_chambers.AddChamberArea(chamberId, "B2").Status);

            Chamber chamber = _chambers.GetChambers("L2").Single();
            Assert.Equal("Basement", chamber.ChamberName);
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), chamber.DryingChamberColor.ToArgb());
            Assert.Equal(new[] { "B1", "B2" }, chamber.ChamberAreas.Select(a => a.AreaId).ToArray());
            Assert.Equal(new[] { "B3" }, _chambers.AvailableAreasforDC(chamberId, "L2").Rows.Cast<DataRow>().Select(r => r["GUID_TX"]).ToArray());
            // The chamber holds B1 (class 2) and B2 (class 3), so its highest class is 3.
            Assert.Equal(3, _chambers.GetMaxClassId(chamberId));

            LGRHumidity model = _chambers.GetActiveDehumidifiers("F1").Single();
            // The count 2 adds two dehumidifier logs of this model; only one of them is returned.
            ILog dehuLog = _chambers.AddDehu(chamberId, model, 2);
            Assert.Equal(2, _chambers.GetChamberDehus(chamberId, "D").Count);
            Assert.Equal("LGR 2800", _chambers.GetLatestDehu(dehuLog.LogId).DehumidifierName);
            ILog chamberLog = _chambers.GetChamberDehus(chamberId, "C").Single();
            // The chamber has three logs: the two dehumidifier logs and one chamber log ("C") made
            // with the chamber.
            Assert.Equal(3, _chambers.GetChamberLogs(chamberId).Count);
            ILog outside = _chambers.GetOutsideLogs("L2").Single(l => l.LogType == "O");

            // Trip 1: outside, chamber and dehumidifier outlet.
            DateTime day1 = new DateTime(2026, 12, 1, 9, 0, 0);
            int trip1 = _site.AddTrip("L2", 1);
            ILogDetail outside1 = Read(outside, 80, 60, day1, trip1);
            ILogDetail chamber1 = Read(chamberLog, 75, 55, day1.AddMinutes(5), trip1);
            ILogDetail dehu1 = Read(dehuLog, 95, 25, day1.AddMinutes(10), trip1);
            Assert.Equal(ChamberUtil.RHtoGR(80, 60), outside1.GrainsPerPound);
            // The chamber's depression is the outside reading's grains minus its own, rounded to
            // one decimal.
            Assert.Equal(Math.Round(outside1.GrainsPerPound - chamber1.GrainsPerPound, 1), chamber1.GrainsDepression);
            // The outlet's depression is measured against the chamber reading of the same trip.
            Assert.Equal(Math.Round(chamber1.GrainsPerPound - dehu1.GrainsPerPound, 1), dehu1.GrainsDepression);

            // Trip 2: the outlet is read before the chamber; the chamber's reading then moves its depression.
            DateTime day2 = day1.AddDays(1);
            int trip2 = _site.AddTrip("L2", 2);
            ILogDetail dehu2 = Read(dehuLog, 90, 20, day2, trip2);
            // With no trip-2 chamber reading yet, the outlet is measured against trip 1's chamber
            // reading.
            Assert.Equal(Math.Round(chamber1.GrainsPerPound - dehu2.GrainsPerPound, 1), dehu2.GrainsDepression);
            ILogDetail chamber2 = Read(chamberLog, 72, 40, day2, trip2);
            LogDetail stored = _chambers.GetLogDetail(dehuLog.LogId).First();
            Assert.Equal(dehu2.LogDetailId, stored.LogDetailId);
            // Reading the chamber in trip 2 recomputed the stored outlet reading against the new
            // chamber value.
            Assert.Equal(Math.Round(chamber2.GrainsPerPound - dehu2.GrainsPerPound, 1), stored.GrainsDepression);
            // GetLogDetail lists the newest reading first; trip 1's outlet reading kept its
            // depression.
            Assert.Equal(dehu1.GrainsDepression, _chambers.GetLogDetail(dehuLog.LogId).Last().GrainsDepression);
            // No outside reading was taken on day 2, so the latest one at or before that time,
            // from trip 1, is returned.
            Assert.Equal(outside1.GrainsPerPound, OutsideLogDetails.GetLatestOutsideGpp("L2", day2.ToString(), _site.Db));
            Assert.Single(_chambers.GetOutsideLogDetail(outside.LogId));

            // The rule engine reports the outlet that is not drier than the chamber in its trip.
            Assert.Equal(0, _data.ExceptionUtils.ValidatePsychrometricReading("L2", null, chamberId, "D").Rows.Count);
            ILog otherDehu = _chambers.GetChamberDehus(chamberId, "D").First(l => l.LogId != dehuLog.LogId);
            ILogDetail wet = Read(otherDehu, 72, 60, day2.AddMinutes(5), trip2);
            // At 72°F the outlet's 60% holds more grains than the chamber's 40%, so its depression
            // is negative.
            Assert.True(wet.GrainsDepression < 0);
            DataRow exception = _data.ExceptionUtils.ValidatePsychrometricReading("L2", null, chamberId, "D").Rows.Cast<DataRow>().Single();
            Assert.Equal(wet.LogDetailId, exception["RecordId"]);
            // Only the wet outlet reading is reported, by its detail id and the PSYDEHU type.
            Assert.Equal("PSYDEHU", exception["Valid_Type"]);
        }

        [Fact]
        public void GrainsPerPoundFollowTheChart()
        {
            Assert.InRange(ChamberUtil.RHtoGR(70, 50), 54.0, 55.0);
            Assert.InRange(ChamberUtil.RHtoGR(90, 50), 105.3, 106.3);
            Assert.InRange(ChamberUtil.RHtoGR(60, 100), 76.5, 78.0);
            // Zero relative humidity gives zero grains.
            Assert.Equal(0, ChamberUtil.RHtoGR(80, 0));
        }

        [Fact]
        public void ACelsiusReadingIsComputedInFahrenheit()
        {
            CommonDataUtils settings = _data.CommonDataUtils;
            // Until DefaultTemperature is set, GetConvertedTemp leaves the value unchanged.
            Assert.Equal(21.1, settings.GetConvertedTemp(21.1, false));
            settings.DefaultTemperature = "1";

            // 21.1 × 9/5 + 32 = 69.98, which is returned as 70. The reverse case gives (70 − 32) ×
            // 5/9 = 21.11, returned as 21.1.
            Assert.Equal(70, settings.GetConvertedTemp(21.1, false));
            Assert.Equal(21.1, settings.GetConvertedTemp(70, true));
        }

        [Fact]
        public void AReadingWithNothingToMeasureAgainstHasNoDepression()
        {
            string chamberId = NewChamber("Kitchen");
            ILog chamberLog = _chambers.GetChamberDehus(chamberId, "C").Single();
            ILog unaffected = _chambers.GetOutsideLogs("L2").Single(l => l.LogType == "U");
            DateTime time = new DateTime(2026, 12, 3, 9, 0, 0);

            // The chamber reading has no outside reading to compare with, so its depression is 0.
            Assert.Equal(0, Read(chamberLog, 75, 55, time).GrainsDepression);
            ILogDetail reading = Read(unaffected, 70, 50, time);
            Assert.Equal(0, reading.GrainsDepression);
            Assert.Equal(ChamberUtil.RHtoGR(70, 50), reading.GrainsPerPound);
            // The unaffected log's reading is saved with its grains, yet GetLogDetail does not
            // list it.
            Assert.Empty(_chambers.GetLogDetail(unaffected.LogId));
        }

        [Fact]
        public void ChambersRoomsAndDehumidifiersRefuseOrMoveAsTheyShould()
        {
            ReturnMessage<string> unnamed = _chambers.SaveDryChamber(string.Empty, 5, "L2", " ", string.Empty, Color.Red);
            // A name of only a space is refused and no chamber is saved.
            Assert.False(unnamed.Status);
            Assert.Equal(0, _chambers.GetChambers("L2").Count);

            string first = NewChamber("One");
            string second = NewChamber("Two");
            // Two chambers still leave L2 with two outside logs in all.
            Assert.Equal(2, _chambers.GetOutsideLogs("L2").Count);
            Assert.False(_chambers.AddChamberArea(first, "nowhere").Status);
            _chambers.AddChamberArea(first, "B1");
            _chambers.AddChamberArea(first, "B3");
            _chambers.AddChamberArea(second, "B1");
            // Adding B1 to the second chamber moved it out of the first, which keeps only B3.
            Assert.Equal(new[] { "B3" }, _chambers.GetChamberAreas(first).Select(a => a.AreaId).ToArray());
            Assert.Equal(2, _chambers.GetMaxClassId(second));
            // The areas are given as one comma-separated string. B2 was never in this chamber, and
            // the call still succeeds.
            Assert.True(_chambers.DeleteDryChamberAreas(second, "B1, B2").Status);
            Assert.Equal(0, _chambers.GetChamberAreas(second).Count);
            // With no rooms left, the highest class is 0.
            Assert.Equal(0, _chambers.GetMaxClassId(second));

            Log dehuLog = (Log)_chambers.AddDehu(first);
            // A dehumidifier log added without a model has no latest dehumidifier.
            Assert.Null(_chambers.GetLatestDehu(dehuLog.LogId));
            dehuLog.ActivateOrDeactivate();
            Log stored = _chambers.GetChamberDehus(first, "D").Single();
            Assert.True(stored.IsRemoved);
            // ActivateOrDeactivate marks the log as removed but keeps it active, so it is still
            // listed.
            Assert.True(stored.Active);

            SaveChamberRename(first);
            Assert.Equal("One again", _chambers.GetChamber(first).ChamberName);
            // Renaming an existing chamber does not add a second chamber log.
            Assert.Single(_chambers.GetChamberDehus(first, "C"));
        }

        private void SaveChamberRename(string chamberId)
        {
            Assert.True(_chambers.SaveDryChamber(chamberId, 5, "L2", "One again", string.Empty, Color.Blue).Status);
        }

        [Fact]
        public void TheDryingEnvironmentFactorsAreSavedForTheLossAndItsChamber()
        {
            string chamberId = NewChamber("Basement");
            _chambers.AddChamberArea(chamberId, "B1");
            _chambers.AddChamberArea(chamberId, "B2");

            // As the drying environment saves them: the weather factor by weather and tightness, the class factor by
            // the chamber's highest class.
            Loss loss = new Loss("L2", _site.Db);
            loss.Row.WC_INDEX = 2;
            loss.Row.TBE_INDEX = 1;
            // The weather factor's item id is WC_INDEX + TBE_INDEX × 3 = 2 + 1 × 3 = 5; the test
            // expects 1.4 for that row.
            loss.Row.WEATHER_FACTOR = Convert.ToDouble(_site.Db.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS WHERE DEHU_FACTOR='WEATHER'" +
                " AND FACTOR_ITEM_ID=" + (loss.Row.WC_INDEX + loss.Row.TBE_INDEX * 3).ToString() + " AND ACTIVE=1"));
            loss.Row.DTL_DEHHU_CALC = true;
            loss.Save();
            Chamber chamber = _chambers.GetChamber(chamberId);
            chamber.Row.WEATHER_FACTOR = loss.Row.WEATHER_FACTOR;
            // The class factor is looked up by the chamber's highest class, 3 here; the test
            // expects 1.2.
            chamber.Row.CLASS_FACTOR = Convert.ToDouble(_site.Db.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS " +
                " WHERE DEHU_FACTOR='CLASS' AND FACTOR_ITEM_ID=" + _chambers.GetMaxClassId(chamberId).ToString() + " AND ACTIVE=1"));
            chamber.Save();

            Assert.Equal(1.4, new Loss("L2", _site.Db).Row.WEATHER_FACTOR);
            Assert.True(new Loss("L2", _site.Db).Row.DTL_DEHHU_CALC);
            Assert.Equal(1.2, _chambers.GetChamber(chamberId).Row.CLASS_FACTOR);
            Assert.Equal(1.4, _chambers.GetChamber(chamberId).Row.WEATHER_FACTOR);
        }

        [Fact]
        public void ClassFactorsAndTheLossClassFollowTheRooms()
        {
            // Class 1's factor is made inactive, which gives the attic its 1d factor below.
            _site.Db.ExecuteNonQuery("UPDATE DEHU_CALC_FACTOR_DETAILS SET ACTIVE = 0 WHERE DEHU_FACTOR = 'CLASS' AND FACTOR_ITEM_ID = 1");
            string basement = NewChamber("Basement");
            _chambers.AddChamberArea(basement, "B1");
            _chambers.AddChamberArea(basement, "B2");
            string attic = NewChamber("Attic");
            _chambers.AddChamberArea(attic, "B3");

            // Basement's highest class is 3; class 1's factor is inactive, so the attic's is 1.
            _chambers.ResetClassFactors("L2");
            Assert.Equal(1.2, _chambers.GetChamber(basement).Row.CLASS_FACTOR);
            Assert.Equal(1d, _chambers.GetChamber(attic).Row.CLASS_FACTOR);

            // B2, the class-3 area and the only one with category 2, becomes inactive.
            // SetLossMaxClassCatValue then finds class 2 from B1 and no category.
            _site.Db.ExecuteNonQuery("UPDATE DRY_AREA SET CAT_ID_NB = 2, ACTIVE = 0 WHERE GUID_TX = 'B2'");
            _data.LossExplorer.SetLossMaxClassCatValue(new Loss("L2", _site.Db));
            Assert.Equal(2, new Loss("L2", _site.Db).Row.CLS_ID_NB);
            Assert.Equal(0, new Loss("L2", _site.Db).Row.CAT_ID_NB);
        }

        [Fact]
        public void DryOutIsConfirmedAndCountsTheMoistureGoalsNotMet()
        {
            // C1 holds A2 and A3, whose three points are still wet; A1's points are dry.
            Assert.Equal(3, _data.ExportDataUtils.GetDryoutConfirmStatus(MoistureSite.Loss, "C1", string.Empty));
            // Given an area instead of a chamber, the count covers that area's points only; A1's
            // are all dry.
            Assert.Equal(0, _data.ExportDataUtils.GetDryoutConfirmStatus(MoistureSite.Loss, string.Empty, "A1"));

            Chamber chamber = _chambers.GetChamber("C1");
            Assert.False(chamber.IsDryoutConfirmed);
            chamber.IsDryoutConfirmed = true;
            chamber.DryoutTimestamp = new DateTime(2026, 12, 2, 17, 0, 0).ToString();
            // Saving the confirmed chamber also marks loss L1 as dried out on the chamber's
            // timestamp, and leaves L2 unconfirmed.
            chamber.Save();

            Chamber stored = _chambers.GetChambers(MoistureSite.Loss).Single();
            Assert.True(stored.IsDryoutConfirmed);
            Assert.Equal(new DateTime(2026, 12, 2, 17, 0, 0), DateTime.Parse(stored.DryoutTimestamp));
            Loss loss = new Loss(MoistureSite.Loss, _site.Db);
            Assert.True(loss.IsDryoutConfirmed);
            Assert.Equal(new DateTime(2026, 12, 2, 17, 0, 0), loss.DryOutDate);
            Assert.False(new Loss("L2", _site.Db).IsDryoutConfirmed);
        }
    }
}
