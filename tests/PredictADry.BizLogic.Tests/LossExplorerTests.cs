/*
 * Covers DataManager.LossExplorer and the Loss and Contact classes over a database from
 * StandInDatabase.Create that is built again for each test. Losses are written through Loss
 * objects, mostly by the NewLoss helper, or by raw SQL inserts into the drying tables. They are
 * read back through the explorer or through a second DataManager over the same database, so
 * nothing cached in _data can hide what was stored. The tests cover list order and the current
 * loss, the defaults of a new loss, deletion, importing a mitigation file, decoding of base64
 * contact fields, the chart queries and the changed mark.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// The losses on the device (the loss explorer's data): created, edited, listed and chosen, on a fresh stand-in database.
    /// </summary>
    public class LossExplorerTests
    {
        /// <summary>
        /// A separate database for each test instance, so losses from one test never appear in
        /// another's list.
        /// </summary>
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public LossExplorerTests()
        {
            _data = new DataManager(_db);
        }

        /// <summary>
        /// Saves a loss of franchise F1 whose owner name is Owner of plus the loss name, so
        /// OwnerName can be checked from the name alone; lossDate may be null where the date does
        /// not matter.
        /// </summary>
        private Loss NewLoss(string globalId, string name, string lossDate)
        {
            Loss loss = new Loss(globalId, _db);
            loss.Row.LOSS_NM = name;
            loss.Row.FRANID = "F1";
            loss.Row.CONTACT_NM = "Owner of " + name;
            // LossDate is a string; it is read back in the ToShortDateString form of the same day,
            // which depends on the current culture.
            loss.LossDate = lossDate;
            loss.Save();
            return loss;
        }

        [Fact]
        public void LossesAreCreatedEditedListedAndChosen()
        {
            NewLoss("L-1", "Smith basement", "2026-03-01");
            NewLoss("L-2", "Jones kitchen", "2026-04-01");

            // GetLoss reads by global id; IsExists is true because NewLoss saved the loss.
            Loss edited = _data.LossExplorer.GetLoss("L-1");
            Assert.True(edited.IsExists);
            edited.Row.CLAIM_NB = "CL-9";
            // IsMoldPresent is stored with Save and is expected to read back true through a
            // separate DataManager.
            edited.IsMoldPresent = true;
            edited.Save();

            // Newest first; the edit is read back.
            Assert.Equal(new[] { "L-2", "L-1" }, _data.LossExplorer.Losses.Select(l => l.GlobalId));
            // A fresh DataManager reads straight from the database, so the checks cannot pass on
            // objects cached by _data.
            Loss read = new DataManager(_db).LossExplorer.GetLoss("L-1");
            // Claim reads the CLAIM_NB column set above.
            Assert.Equal("CL-9", read.Claim);
            Assert.True(read.IsMoldPresent);
            Assert.Equal("Owner of Smith basement", read.OwnerName);
            Assert.Equal(new DateTime(2026, 3, 1).ToShortDateString(), read.LossDate);

            // Choosing a loss, also one stored after the list was read.
            Assert.Null(_data.LossExplorer.CurrentLoss);
            // CurrentLoss stays null until an id is set; setting CurrentLossId chooses that loss
            // from the list.
            _data.LossExplorer.CurrentLossId = "L-1";
            Assert.Equal("Smith basement", _data.LossExplorer.CurrentLoss.LossName);
            // L-3 is saved after Losses was read, and SetCurrentRow is still expected to find it
            // by global id and make it current.
            NewLoss("L-3", "Brown attic", null);
            _data.LossExplorer.Losses.SetCurrentRow("L-3");
            Assert.Equal("L-3", _data.LossExplorer.CurrentLossId);
            // An id that matches no loss makes CurrentLoss null instead of keeping the previous
            // loss.
            _data.LossExplorer.CurrentLossId = "NONE";
            Assert.Null(_data.LossExplorer.CurrentLoss);
        }

        [Fact]
        public void ANewLossIsOfTheUsersFranchiseAndADeletedOneLeavesNothing()
        {
            // NewLoss takes the franchise from the static UserData.FranId, so it is set here for
            // this test.
            PredictADry.GlobalShare.UserData.FranId = "F7";
            // A new loss gets a global id of its own and today's date as its loss date, as the
            // checks below show.
            Loss loss = _data.LossExplorer.NewLoss();
            loss.Row.LOSS_NM = "New one";
            loss.Save();
            // An owner contact is saved so the delete below has a child row to remove.
            Contact owner = new Contact(loss.GlobalId, "Property Owner", _db);
            owner.Save();
            // Made current so the test also shows that DeleteLoss clears CurrentLoss.
            _data.LossExplorer.CurrentLossId = loss.GlobalId;

            Loss read = _data.LossExplorer.GetLoss(loss.GlobalId);
            Assert.Equal("F7", read.FranId);
            Assert.Equal(DateTime.Today.ToShortDateString(), read.LossDate);

            // DeleteLoss removes the loss from the list, clears the current loss and deletes its
            // contact along with it.
            _data.LossExplorer.DeleteLoss(loss.GlobalId);
            Assert.Empty(_data.LossExplorer.Losses);
            Assert.Null(_data.LossExplorer.CurrentLoss);
            Assert.False(new Contact(owner.GlobalId, _db).IsExists);
        }

        [Fact]
        public void AMitigationFileIsImported()
        {
            // The smallest mitigation file: a DataSet with one LOSS row holding id, name and
            // version, written as XML to a temporary file.
            DataSet file = new DataSet("Mitigation");
            DataTable loss = file.Tables.Add("LOSS");
            loss.Columns.Add("GUID_TX");
            loss.Columns.Add("LOSS_NM");
            loss.Columns.Add("VERSION_ID_NB");
            loss.Rows.Add("L-F", "From a file", "2");
            string path = System.IO.Path.GetTempFileName();
            file.WriteXml(path);

            // The file's loss is stored and its global id returned; the second argument is left
            // null.
            ReturnMessage<string> result = _data.LossExplorer.SaveDownloadMitigationFile(path, null);

            Assert.True(result.Status, result.TextMessage);
            Assert.Equal("L-F", result.ReturnValue);
            // The version is written as text in the file and read back as the number 2.
            Assert.Equal(2, _data.LossExplorer.GetLoss("L-F").VERSION_ID_NB);
            // An empty path makes Status false instead of throwing.
            Assert.False(_data.LossExplorer.SaveDownloadMitigationFile(string.Empty, string.Empty).Status);
        }

        [Fact]
        public void EncryptedContactDetailsAreShownDecoded()
        {
            Loss loss = new Loss("L-E", _db);
            // With ISDATAENCRYPTED set, the name and address columns hold base64 text; the country
            // column stays plain here.
            loss.Row.ISDATAENCRYPTED = true;
            loss.Row.CONTACT_NM = Encodings.EncodeToBase64("Ann Lee");
            loss.Row.ADDRESS_TX = Encodings.EncodeToBase64("1 Main St");
            loss.Row.ADDRESS_CITY_NM = Encodings.EncodeToBase64("Austin");
            loss.Row.ADDRESS_STATE_NM = Encodings.EncodeToBase64("TX");
            loss.Row.ADDRESS_ZIP_CD = Encodings.EncodeToBase64("73301");
            loss.Row.ADDRESS_COUNTRY_NM = "US";
            loss.Save();

            Loss read = _data.LossExplorer.GetLoss("L-E");
            // OwnerName decodes CONTACT_NM because the flag is set.
            Assert.Equal("Ann Lee", read.OwnerName);
            // GetFullAddress decodes the parts and joins them as street, city, then state and zip
            // separated by a space, then country, with commas between the rest.
            Assert.Equal("1 Main St, Austin, TX 73301, US", read.GetFullAddress());
        }

        [Fact]
        public void TheSummaryChartsTheLosssMoistureReadingsAndChamberLogsOldestFirst()
        {
            // No date, since only the chart readings matter here.
            NewLoss("L-1", "Smith basement", null);
            // Builds two chains. One runs loss, level, area, moisture strip, points, readings; the
            // other runs loss, chamber, chamber log, log details. Point p2 and reading r3 are
            // inactive. r2 and D2 are inserted before r1 and D1 but dated later, so an
            // oldest-first result must come from sorting by time.
            foreach (string sql in new[] {
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 1)",
                "INSERT INTO FloorObject (UniqueId, ParentId, [Type], Active) VALUES ('A1-W', 'A1', 'MoistureArea', 1)",
                "INSERT INTO MoistureMappingPoints (UniqueId, ParentId, ContentName, Active) VALUES ('p1', 'A1-W', 'Drywall', 1)",
                "INSERT INTO MoistureMappingPoints (UniqueId, ParentId, ContentName, Active) VALUES ('p2', 'A1-W', 'Oak', 0)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], ACTIVE) VALUES ('r2', 'p1', 20, 10, '2026-12-02 08:00:00', 1)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], ACTIVE) VALUES ('r1', 'p1', 30, 10, '2026-12-01 08:00:00', 1)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], ACTIVE) VALUES ('r3', 'p1', 99, 10, '2026-12-03 08:00:00', 0)",
                "INSERT INTO MOISTUREREADING (UniqueId, ParentId, Reading, EMC, [TimeStamp], ACTIVE) VALUES ('r4', 'p2', 50, 12, '2026-12-01 08:00:00', 1)",
                "INSERT INTO DRY_CHAMBER (GUID_TX, PARENT_ID_TX, CHAMBER_NM, ACTIVE) VALUES ('C1', 'L-1', 'Chamber 1', 1)",
                "INSERT INTO DRY_LOG (GUID_TX, LOSS_GUID_TX, CHAMBER_GUID_TX, LOG_TYPE, LOG_NM, ACTIVE) VALUES ('G1', 'L-1', 'C1', 'C', 'Chamber', 1)",
                "INSERT INTO DRY_LOG_DETAIL (GUID_TX, PARENT_ID_TX, TEMP_DC, RH_DC, GPP_DC, GD_DC, [TIMESTAMP], ACTIVE) VALUES ('D2', 'G1', 70, 40, 44, 5, '2026-12-02 08:00:00', 1)",
                "INSERT INTO DRY_LOG_DETAIL (GUID_TX, PARENT_ID_TX, TEMP_DC, RH_DC, GPP_DC, GD_DC, [TIMESTAMP], ACTIVE) VALUES ('D1', 'G1', 75, 60, 80, 0, '2026-12-01 08:00:00', 1)" })
                _db.ExecuteNonQuery(sql);

            // Removed points and readings are left out.
            DataTable moisture = _data.LossExplorer.GetMoistureChartReadings("L-1");
            // Only r1 and then r2 remain: r3 is inactive, r4 hangs under the inactive point p2,
            // and time order puts 30 before 20.
            Assert.Equal(new[] { 30d, 20d }, moisture.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["Reading"])));
            // Each reading row carries the material name of its point.
            Assert.Equal("Drywall", moisture.Rows[0]["ContentName"]);
            DataTable logs = _data.LossExplorer.GetPsychrometricLogReadings("L-1");
            // Log details sorted by time: D1 with 80 GPP, then D2 with 44.
            Assert.Equal(new[] { 80d, 44d }, logs.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["GPP_DC"])));
            // Each log row carries the chamber name, joined through the log's CHAMBER_GUID_TX.
            Assert.Equal("Chamber 1", logs.Rows[0]["CHAMBER_NM"]);
            // A loss with no rows gives an empty table, not null.
            Assert.Equal(0, _data.LossExplorer.GetMoistureChartReadings("L-2").Rows.Count);
        }

        [Fact]
        public void TheScreensMarkTheCurrentLossAsChangedOnTheDevice()
        {
            NewLoss("L-1", "Smith basement", null);
            // With no current loss, ResetLossDirtyStatus(true) marks nothing, so the saved loss
            // stays unchanged.
            _data.CommonDataUtils.ResetLossDirtyStatus(true);
            Assert.False(_data.LossExplorer.GetLoss("L-1").Dirty);

            _data.LossExplorer.CurrentLossId = "L-1";
            // Once the loss is current, the same call marks it changed in the database, which a
            // fresh DataManager then reads.
            _data.CommonDataUtils.ResetLossDirtyStatus(true);
            Assert.True(new DataManager(_db).LossExplorer.GetLoss("L-1").Dirty);
        }
    }
}
