/*
 * Checks MitigationExceptionUtil against the loss that MoistureSite seeds. Each test instance
 * builds its own MoistureSite, so every test starts from the same data. The tests ask the util for
 * exception types, missing and rising readings, goals met, psychrometric faults, warnings and rule
 * visibility. Column turns one result column into sorted strings, so assertions ignore row order.
 * Some tests add a second loss L2, before or after creating the util, to check that results stay
 * per loss and reflect data present at call time.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace ZenveTo.RuleEngine.Tests
{
    public class MitigationExceptionUtilTests
    {
        private readonly MoistureSite _site = new MoistureSite();
        private const string Loss = MoistureSite.Loss;

        private static string[] Column(DataTable table, string column)
        {
            // Sorted so the expected arrays can be written in order regardless of query order.
            return table.AsEnumerable().Select(r => r[column].ToString()).OrderBy(v => v).ToArray();
        }

        [Fact]
        public void ExceptionTypeOfEachArea()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // A0 has no points, and A1's points end at 8 and 9, under EMC 10. A2 has a rising
            // point and a point missing day 2, A3 only lacks day 2, A4 rises 20 to 22, and A5
            // falls 30 to 20.
            Assert.Equal(MoistureMappingExceptionType.None, util.GetMMExceptionType_Area("A0", Loss));
            Assert.Equal(MoistureMappingExceptionType.MetMoistureGoals, util.GetMMExceptionType_Area("A1", Loss));
            Assert.Equal(MoistureMappingExceptionType.BothMissingAndNotDecreasing, util.GetMMExceptionType_Area("A2", Loss));
            Assert.Equal(MoistureMappingExceptionType.MoistureMappingPointReadingMissing, util.GetMMExceptionType_Area("A3", Loss));
            Assert.Equal(MoistureMappingExceptionType.MoistureReadingNotDecreasing, util.GetMMExceptionType_Area("A4", Loss));
            Assert.Equal(MoistureMappingExceptionType.None, util.GetMMExceptionType_Area("A5", Loss));
        }

        [Fact]
        public void ExceptionTypeOfEachPoint()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // p8 meets its goal with 9 on day 1 despite having no day 2 reading. p6 has two day 1
            // readings, rising 20 to 25, and none on day 2.
            Assert.Equal(MoistureMappingExceptionType.MetMoistureGoals, util.GetMMExceptionType_Point("p8", Loss));
            Assert.Equal(MoistureMappingExceptionType.BothMissingAndNotDecreasing, util.GetMMExceptionType_Point("p6", Loss));
            Assert.Equal(MoistureMappingExceptionType.MoistureMappingPointReadingMissing, util.GetMMExceptionType_Point("p2b", Loss));
            Assert.Equal(MoistureMappingExceptionType.MoistureReadingNotDecreasing, util.GetMMExceptionType_Point("p4", Loss));
            Assert.Equal(MoistureMappingExceptionType.None, util.GetMMExceptionType_Point("p5", Loss));
        }

        [Fact]
        public void ReadingsNotDecreasing()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // The flagged record is the later of each rising pair: p2a's day 2 reading, p4's day 2
            // reading and p6's extra day 1 reading.
            Assert.Equal(new[] { "p2a-2", "p4-2", "p6-b" }, Column(util.GetNotDecreasingMMReadings(Loss, false), "RecordId"));
            Assert.Equal(new[] { "p4-2" }, Column(util.GetNotDecreasingMMReadings("p4"), "RecordId"));
            Assert.True(util.IsMMReadingIncreasing_Record(util.GetMMReadingExceptions(Loss, "p2a"), "p2a-2"));
            // Only areas whose latest readings are not decreasing: A2, A4 and A6.
            Assert.Equal(new[] { "A2", "A4", "A6" }, Column(util.GetNotDecreasingMMReadingsOnLatestRecords(Loss), "AreaId"));
        }

        [Fact]
        public void MissingAreasAndPoints()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // A1 is listed through p8 and A6 through p6, since neither point has a day 2 reading.
            Assert.Equal(new[] { "A1", "A2", "A3", "A6" }, Column(util.GetMissingMMAreas_Loss(Loss), "AreaId"));
            // C1 holds only A2 and A3, and both are missing readings.
            Assert.Equal(new[] { "A2", "A3" }, Column(util.GetMissingMMAreas_Chamber("C1"), "AreaId"));
            // p8 missed day 2 too, but its goal is met.
            Assert.Equal(new[] { "p2b", "p3", "p6" }, Column(util.GetMissingMMLoss(Loss), "PointId"));
            // Only A0, which has no points, has no readings at all.
            Assert.Equal(new[] { "A0" }, Column(util.NoMMReadings(Loss), "AreaId"));
            Assert.Equal(new[] { "1", "2" }, Column(util.GetTripData(Loss), "TripDay"));
        }

        [Fact]
        public void GoalsMetAndDryoutConfirmation()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // p1 ends at 8 and p8 reads 9, both below EMC 10. Filtering by C1 finds nothing, since
            // A2 and A3 have no such points.
            Assert.Equal(new[] { "p1", "p8" }, Column(util.GetMMGoalMetPoints(Loss, string.Empty, string.Empty), "UniqueId"));
            Assert.Empty(util.GetMMGoalMetPoints(Loss, "C1", string.Empty).Rows);
            // One row per point of L1: p1, p8, p2a, p2b, p3, p4, p5 and p6.
            Assert.Equal(8, util.GetDryoutConfirmStatus(Loss).Rows.Count);
            util.SetAreaDryoutConfirmStatus(Loss, "A1");
            // After A1 is confirmed, MoisturePoints holds A1's two points, p1 and p8.
            Assert.Equal(2, util.MoisturePoints.Rows.Count);
            Assert.Equal(1, util.GetEMCGoalsMetExceptions(Loss, "p1").Rows[0]["ISMOISTUREGOALMET"]);
        }

        [Fact]
        public void PerLossCacheKeepsEachLossApart()
        {
            _site.AddLoss("L2", "F1");
            _site.AddArea("L2", "B1", 1);
            _site.AddPoint("B1", "q1", 12, 30);
            MitigationExceptionUtil util = _site.NewUtil();
            // L1 is loaded first, so the L2 query below must not return L1's rows, and L1 must
            // still give its eight rows afterwards.
            util.GetDryoutConfirmStatus(Loss);
            Assert.Equal(new[] { "q1" }, Column(util.GetDryoutConfirmStatus("L2"), "UniqueId"));
            Assert.Equal(8, util.GetDryoutConfirmStatus(Loss).Rows.Count);
        }

        [Fact]
        public void PsychrometricValidationAndMissingLogs()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // Within chamber C1, LC1 (RH 120) is flagged PSYRH and LD2, the dehumidifier's day 2
            // reading, is flagged PSYDEHU; the outside log LO belongs to no chamber.
            DataTable exceptions = util.ValidatePsychrometricReading(Loss, null, "C1", null);
            Assert.Equal(new[] { "LC1:PSYRH", "LD2:PSYDEHU" }, exceptions.AsEnumerable().Select(r => r["RecordId"] + ":" + r["Valid_Type"]).OrderBy(v => v).ToArray());
            // Passing log type D narrows the result to the dehumidifier log.
            Assert.Equal(new[] { "LD2" }, Column(util.ValidatePsychrometricReading(Loss, null, "C1", "D"), "RecordId"));
            // LI is the only log without a reading.
            Assert.Equal(new[] { "LI" }, Column(util.GetPsychrometricLogExceptions_Loss(Loss), "LogId"));
        }

        [Fact]
        public void MaterialDryingAndContentsWarnings()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // Every point except p1 and p8, the two that met their goal.
            Assert.Equal(new[] { "p2a", "p2b", "p3", "p4", "p5", "p6" }, Column(util.GetMoistureMapWarning(Loss), "PointId"));
            // Every seeded point is Drywall, so the first content row is drywall.
            DataRow drywall = util.GetConTypeExceptions(Loss).Rows[0];
            Assert.Equal(75.0, System.Convert.ToDouble(drywall["DryingPercent"]));
            _site.AddLoss("L2", "F1");
            // L2 is added after the util is created and has no points and no logs yet.
            Assert.Equal(new[] { "MMNOPOINTS", "PSYNOLOG" }, Column(util.GetWASmartFormWarning("L2"), "VALID_TYPE"));
        }

        [Fact]
        public void Class3LowPointAlert()
        {
            MitigationExceptionUtil util = _site.NewUtil();
            // A3 is class 3 with p3 at 12 in. A5 is class 3 with p5 at 30 in and gives no row.
            Assert.Equal(1, util.GetClass3AreasWhoseMoisturePointHeightLessThan24Inches(Loss, "A3").Rows.Count);
            Assert.Equal(0, util.GetClass3AreasWhoseMoisturePointHeightLessThan24Inches(Loss, "A5").Rows.Count);
        }

        [Fact]
        public void RuleListAndVisibility()
        {
            _site.Insert("MX_RULE", "VALID_TYPE", "FRONLY", "ErrorMessage", "F2 rule", "FRANID", "F2", "ACTIVE", true);
            _site.AddLoss("L2", "F2");
            MitigationExceptionUtil util = _site.NewUtil();
            Assert.StartsWith("Class 3 area", util.DetermineVisibility(Loss, 1, "CLS3").Key);
            // L1 is under F1, so the F2-only rule is hidden and its key is the bare type code. For
            // L2 under F2, the key is the rule's message and the rule is visible.
            Assert.Equal(new KeyValuePair<string, bool>("FRONLY", false), util.DetermineVisibility(Loss, 1, "FRONLY"));
            Assert.Equal(new KeyValuePair<string, bool>("F2 rule", true), util.DetermineVisibility("L2", 1, "FRONLY"));
            Assert.False(util.DetermineVisibility(Loss, 1, "FRONLY").Value);
        }
    }
}
