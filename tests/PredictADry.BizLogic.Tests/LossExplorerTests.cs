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
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public LossExplorerTests()
        {
            _data = new DataManager(_db);
        }

        private Loss NewLoss(string globalId, string name, string lossDate)
        {
            Loss loss = new Loss(globalId, _db);
            loss.Row.LOSS_NM = name;
            loss.Row.FRANID = "F1";
            loss.Row.CONTACT_NM = "Owner of " + name;
            loss.LossDate = lossDate;
            loss.Save();
            return loss;
        }

        [Fact]
        public void LossesAreCreatedEditedListedAndChosen()
        {
            NewLoss("L-1", "Smith basement", "2026-03-01");
            NewLoss("L-2", "Jones kitchen", "2026-04-01");

            Loss edited = _data.LossExplorer.GetLoss("L-1");
            Assert.True(edited.IsExists);
            edited.Row.CLAIM_NB = "CL-9";
            edited.IsMoldPresent = true;
            edited.Save();

            // Newest first; the edit is read back.
            Assert.Equal(new[] { "L-2", "L-1" }, _data.LossExplorer.Losses.Select(l => l.GlobalId));
            Loss read = new DataManager(_db).LossExplorer.GetLoss("L-1");
            Assert.Equal("CL-9", read.Claim);
            Assert.True(read.IsMoldPresent);
            Assert.Equal("Owner of Smith basement", read.OwnerName);
            Assert.Equal(new DateTime(2026, 3, 1).ToShortDateString(), read.LossDate);

            // Choosing a loss, also one stored after the list was read.
            Assert.Null(_data.LossExplorer.CurrentLoss);
            _data.LossExplorer.CurrentLossId = "L-1";
            Assert.Equal("Smith basement", _data.LossExplorer.CurrentLoss.LossName);
            NewLoss("L-3", "Brown attic", null);
            _data.LossExplorer.Losses.SetCurrentRow("L-3");
            Assert.Equal("L-3", _data.LossExplorer.CurrentLossId);
            _data.LossExplorer.CurrentLossId = "NONE";
            Assert.Null(_data.LossExplorer.CurrentLoss);
        }

        [Fact]
        public void ANewLossIsOfTheUsersFranchiseAndADeletedOneLeavesNothing()
        {
            PredictADry.GlobalShare.UserData.FranId = "F7";
            Loss loss = _data.LossExplorer.NewLoss();
            loss.Row.LOSS_NM = "New one";
            loss.Save();
            Contact owner = new Contact(loss.GlobalId, "Property Owner", _db);
            owner.Save();
            _data.LossExplorer.CurrentLossId = loss.GlobalId;

            Loss read = _data.LossExplorer.GetLoss(loss.GlobalId);
            Assert.Equal("F7", read.FranId);
            Assert.Equal(DateTime.Today.ToShortDateString(), read.LossDate);

            _data.LossExplorer.DeleteLoss(loss.GlobalId);
            Assert.Empty(_data.LossExplorer.Losses);
            Assert.Null(_data.LossExplorer.CurrentLoss);
            Assert.False(new Contact(owner.GlobalId, _db).IsExists);
        }

        [Fact]
        public void AMitigationFileIsImported()
        {
            DataSet file = new DataSet("Mitigation");
            DataTable loss = file.Tables.Add("LOSS");
            loss.Columns.Add("GUID_TX");
            loss.Columns.Add("LOSS_NM");
            loss.Columns.Add("VERSION_ID_NB");
            loss.Rows.Add("L-F", "From a file", "2");
            string path = System.IO.Path.GetTempFileName();
            file.WriteXml(path);

            ReturnMessage<string> result = _data.LossExplorer.SaveDownloadMitigationFile(path, null);

            Assert.True(result.Status, result.TextMessage);
            Assert.Equal("L-F", result.ReturnValue);
            Assert.Equal(2, _data.LossExplorer.GetLoss("L-F").VERSION_ID_NB);
            Assert.False(_data.LossExplorer.SaveDownloadMitigationFile(string.Empty, string.Empty).Status);
        }

        [Fact]
        public void EncryptedContactDetailsAreShownDecoded()
        {
            Loss loss = new Loss("L-E", _db);
            loss.Row.ISDATAENCRYPTED = true;
            loss.Row.CONTACT_NM = Encodings.EncodeToBase64("Ann Lee");
            loss.Row.ADDRESS_TX = Encodings.EncodeToBase64("1 Main St");
            loss.Row.ADDRESS_CITY_NM = Encodings.EncodeToBase64("Austin");
            loss.Row.ADDRESS_STATE_NM = Encodings.EncodeToBase64("TX");
            loss.Row.ADDRESS_ZIP_CD = Encodings.EncodeToBase64("73301");
            loss.Row.ADDRESS_COUNTRY_NM = "US";
            loss.Save();

            Loss read = _data.LossExplorer.GetLoss("L-E");
            Assert.Equal("Ann Lee", read.OwnerName);
            Assert.Equal("1 Main St, Austin, TX 73301, US", read.GetFullAddress());
        }
    }
}
