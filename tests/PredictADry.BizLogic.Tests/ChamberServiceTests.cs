/*
 * Tests how LossExplorer.SaveDates writes and clears a loss's dates, and how one date is uploaded
 * through DownLoadDataUtil to the MasterServiceStandIn fixture. Also covers the checks in
 * CommonDataUtils: the date rules that apply to a loss, the rule limit in hours, one comment per
 * rule and date code, and the earliest equipment start on the loss. The last test downloads a
 * franchise's dehumidifier models and checks that they replace the stored rows. The constructor
 * points ServiceUrl at the fixture and inserts loss L9 under franchise F1, which every test builds
 * on.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// The dates of a loss as the dates screen saves them and their upload to XactAnalysis, and the franchise's
    /// dehumidifier models, through the stand-in master service.
    /// </summary>
    public class ChamberServiceTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public ChamberServiceTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            // L9's franchise F1 decides which date rules GetDateSLAForLoss returns below.
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID) VALUES ('L9', 'F1')");
        }

        [Fact]
        public void DatesAreSavedClearedAndAnInsuredContactIsUploaded()
        {
            DateTime contacted = new DateTime(2026, 12, 1, 10, 30, 0);
            DateTime lossDate = new DateTime(2026, 11, 30, 22, 0, 0);
            // The dates screen gives 0001-01-01 as the dry-out date of a loss with no dry-out.
            _data.LossExplorer.SaveDates("L9", contacted, contacted.AddHours(2), null, lossDate, null, null, null, DateTime.MinValue, null);

            Loss loss = new Loss("L9", _db);
            // Dates passed as values are kept with their times; the nulls leave the inspection
            // date unset.
            Assert.Equal(contacted, loss.InsuredContactectedDate);
            Assert.Equal(contacted.AddHours(2), loss.FirstOnsiteDate);
            Assert.Null(loss.InspectionDate);
            // The DateTime.MinValue dry-out produced no dry-out date row, so the row is still new.
            Assert.True(new PadDate("L9", Loss.CON_DATE_DRYOUT, _db).NewRow);
            // Only the date part of the loss date is kept: 22:00 on 30 November reads back as
            // midnight that day.
            Assert.Equal(lossDate.Date, Convert.ToDateTime(loss.LossDate));

            // Passing null for a date that was set clears it. The first-onsite date moves to the
            // new time.
            _data.LossExplorer.SaveDates("L9", null, contacted.AddHours(3), null, lossDate, null, null, null, null, null);
            loss = new Loss("L9", _db);
            Assert.Null(loss.InsuredContactectedDate);
            Assert.Equal(contacted.AddHours(3), loss.FirstOnsiteDate);

            // The upload runs after the insured-contact date was cleared and still reports
            // success.
            ReturnMessage<bool> upload = _data.DownLoadDataUtil.UploadXADateData("L9", Loss.CON_DATE_INSURED_CONTACTED);
            Assert.True(upload.Status, upload.TextMessage);
            DataSet body = new DataSet();
            body.ReadXml(new System.IO.StringReader(_server.LastReceived("UPXADATE")["Body"].ToString()));
            Assert.Equal("L9", body.Tables["xadate"].Rows[0]["lid"]);
            // The body read into a DataSet has an xadate row whose lid is the loss id and whose cd
            // is the date's code, "ID".
            Assert.Equal("ID", body.Tables["xadate"].Rows[0]["cd"]);
        }

        [Fact]
        public void TheDateRulesOfTheLossesFranchiseAreCheckedAndANoteIsKeptForABrokenOne()
        {
            _db.ExecuteNonQuery(@"INSERT INTO DATE_SLA_RULE (RULE_TYPE_CD, TYPE1_CD, TYPE2_CD, VALUE_TX, MESSAGE_TX, NOTE_REQUIRED, FRANID, ACTIVE)
                VALUES ('SLA', 'LD', 'ID', '24', 'Contact the insured within a day.', 1, 'F1', 1)");
            // This rule belongs to franchise F2, and the next one is inactive, so neither applies
            // to L9.
            _db.ExecuteNonQuery("INSERT INTO DATE_SLA_RULE (RULE_TYPE_CD, DT_CD, VALUE_TX, FRANID, ACTIVE) VALUES ('BACKDATE', 'SD', '48', 'F2', 1)");
            _db.ExecuteNonQuery("INSERT INTO DATE_SLA_RULE (RULE_TYPE_CD, DT_CD, VALUE_TX, ACTIVE) VALUES ('BACKDATE', 'CC', '72', 0)");

            DataTable rules = _data.CommonDataUtils.GetDateSLAForLoss("L9");
            // Only the F1 SLA rule remains, with its columns returned under the names Type1,
            // NoteRequired and RuleId.
            Assert.Equal("LD", Assert.Single(rules.Rows.Cast<DataRow>())["Type1"]);
            Assert.True(Convert.ToBoolean(rules.Rows[0]["NoteRequired"]));

            DateTime lossDate = new DateTime(2026, 12, 1, 8, 0, 0);
            Assert.True(_data.CommonDataUtils.IsDateSLARuleValid(lossDate.ToString(), lossDate.AddHours(24).ToString(), "24"));
            // The limit includes its end: 08:00 to 08:00 the next day is 24 hours and passes,
            // while 09:00 is 25 hours and fails.
            Assert.False(_data.CommonDataUtils.IsDateSLARuleValid(lossDate.ToString(), lossDate.AddHours(25).ToString(), "24"));

            _data.CommonDataUtils.AddComment(rules.Rows[0]["RuleId"].ToString(), "ID", "L9", "The insured was away.");
            _data.CommonDataUtils.AddComment(rules.Rows[0]["RuleId"].ToString(), "ID", "L9", "The insured was abroad.");
            // A second comment for the same rule and date code replaces the first instead of
            // adding a row.
            Assert.Equal("The insured was abroad.", new Comment(rules.Rows[0]["RuleId"].ToString(), "ID", _db).CommentText);
            Assert.Equal(1, Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM COMMENTS WHERE PROJECT_ID_TX = 'L9'")));
        }

        [Fact]
        public void TheEarliestEquipmentStartOfTheLossBoundsItsDates()
        {
            // With no equipment on the loss the earliest start is null.
            Assert.Null(_data.CommonDataUtils.GetMinEquipmentDate("L9"));
            _db.ExecuteNonQuery("INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('V1', 'L9', 1)");
            _db.ExecuteNonQuery("INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type], Active) VALUES ('E1', 'A1', 'V1', 'Equipment', 1)");
            _db.ExecuteNonQuery("INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type], Active) VALUES ('E2', 'A1', 'V1', 'Equipment', 1)");
            // StartedAt is stored as text, written with DateTime.ToString, in a property row of
            // each equipment object on dry level V1 under L9.
            _db.ExecuteNonQuery("INSERT INTO FloorObjectProperties (ParentId, PropertyName, PropertyValue) VALUES ('E1', 'StartedAt', '" + new DateTime(2026, 12, 3, 9, 0, 0) + "')");
            _db.ExecuteNonQuery("INSERT INTO FloorObjectProperties (ParentId, PropertyName, PropertyValue) VALUES ('E2', 'StartedAt', '" + new DateTime(2026, 12, 2, 15, 0, 0) + "')");

            // Of the two starts, 3 December 09:00 and 2 December 15:00, the earlier is returned.
            Assert.Equal(new DateTime(2026, 12, 2, 15, 0, 0), _data.CommonDataUtils.GetMinEquipmentDate("L9"));
        }

        [Fact]
        public void TheFranchisesDehumidifierModelsAreDownloadedAndReplaceTheStoredOnes()
        {
            // An existing model 31 with another name and AHAM 100 must be replaced by what is
            // downloaded.
            _db.ExecuteNonQuery("INSERT INTO LGR_HUMIDITY (LGR_ID_NB, LGR_NM, AHAM_NB, FRANID, ACTIVE) VALUES (31, 'Old name', 100, '1001', 1)");

            ReturnMessage<bool> download = _data.DownLoadDataUtil.DownloadLGRHumidity("1001");

            Assert.True(download.Status, download.TextMessage);
            // Tag carries the number of models downloaded: two.
            Assert.Equal(2, download.Tag);
            LGRHumidities models = _data.ChamberUtil.GetActiveDehumidifiers("1001");
            Assert.Equal(new[] { "LGR 2800i", "LGR 7000XLi" }, models.Select(m => m.DehumidifierName).ToArray());
            // The first model now has AHAM 130, not the 100 inserted above.
            Assert.Equal(130, models[0].AHAM);
            // Franchise 2002 gets none of 1001's models.
            Assert.Equal(0, _data.ChamberUtil.GetActiveDehumidifiers("2002").Count);
        }
    }
}
