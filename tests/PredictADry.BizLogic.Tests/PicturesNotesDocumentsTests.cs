/*
 * Tests the pictures, notes, documents and module address of a loss. Each test gets a new database
 * wrapped by a DataManager whose ServiceUrl config points at the MasterServiceStandIn fixture,
 * which xUnit shares across the class. The picture test follows a file through its whole life:
 * saved under the current camera parent and tag, uploaded, made due again by an annotation,
 * deleted from disk, listed as absent, and fetched again from the addresses the service returns.
 * The fixture's LastReceived, keyed by operation name, lets the tests check what an upload
 * actually sent.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// The picture store, the notes of a loss, the document library and the report address, through DataManager on a
    /// fresh stand-in database and the stand-in master service.
    /// </summary>
    public class PicturesNotesDocumentsTests : IClassFixture<MasterServiceStandIn>
    {
        private const string LossId = "LOSS-20";
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;
        /// <summary>
        /// A GUID-named folder keeps the files of separate test instances apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pictures-" + Guid.NewGuid().ToString("N"));

        public PicturesNotesDocumentsTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            DataManager.Bridge = _data;
            // All service calls go to the fixture's host plus "service.asmx".
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
        }

        /// <summary>
        /// Encodes a 4 by 3 bitmap filled with one color as PNG. The width and pixel checks below
        /// depend on that size and fill.
        /// </summary>
        private static byte[] Png(Color color)
        {
            using (Bitmap bitmap = new Bitmap(4, 3))
            using (MemoryStream stream = new MemoryStream())
            {
                // The Graphics object is disposed before Save so the fill is in the bitmap when it
                // is encoded.
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public async Task PicturesAreImportedAnnotatedUploadedAndDownloadedAgain()
        {
            ImageUtils images = _data.ImageUtils;
            // SaveCameraImage reads these current-camera properties, so they must be set first.
            // The tag ends up in the row's TAG, and the parent id ends up in the upload header.
            images.CurrentCameraParentGuid = "AREA-1";
            images.CurrentCameraParentType = "AREA";
            images.CurrentCameraTag = "Before";
            // Clearing the list leaves exactly the two pictures saved here, in save order.
            images.CameraImages = null;
            string first = images.SaveCameraImage(LossId, "kitchen.png", Png(Color.Red), ImageUtils.CON_PICTURE, 1, _folder, false);
            string second = images.SaveCameraImage(LossId, "hall.png", Png(Color.Blue), ImageUtils.CON_PICTURE, 2, _folder, true);

            Assert.Equal(new[] { first, second }, images.CameraImages.Select(i => i.Row.GUID_TX));
            // The stored path is the given folder joined with the given file name.
            Assert.Equal(Path.Combine(_folder, "hall.png"), images.CameraImages[1].Row.FILE_PATH);
            Assert.Equal("Before", new CameraImage(first, _db).Row.TAG);
            Assert.Equal(4, images.byteArrayToImage(File.ReadAllBytes(new CameraImage(first, _db).Row.FILE_PATH)).Width);

            var upload = images.CameraImages.Where(i => i.IsSavedImage).ToList();
            ReturnMessage<bool> sent = await _data.DownLoadDataUtil.UploadCameraImages(LossId, upload, null);
            Assert.True(sent.Status, sent.TextMessage);
            Assert.True(new CameraImage(first, _db).IsUploaded);
            // The upload header carries the camera parent id.
            Assert.Contains("AREA-1", _server.LastReceived("UPLOADIMAGE")["Header"].ToString());

            // An annotation (as the ink canvas renders it over the file) and a note make the picture due again.
            images.SaveAnnotatedImage(first, Png(Color.Green));
            ImageUtils.UpdateImageNoteMetadata(second, "Water line at 20 in", 41.5, -87.6);
            // The annotation clears the picture's uploaded flag and sets EDIT_STATUS to
            // "ANNOTATE".
            Assert.False(new CameraImage(first, _db).IsUploaded);
            Assert.Equal("ANNOTATE", new CameraImage(first, _db).Row.EDIT_STATUS);
            Assert.Equal("Water line at 20 in", ImageUtils.GetImageNote(second));
            Assert.True((await _data.DownLoadDataUtil.UploadCameraImages(LossId, new[] { new CameraImage(first, _db) }, null)).Status);

            // The files are lost here: they are listed as absent, and fetched again from the addresses the service gives.
            Directory.Delete(_folder, true);
            // With an empty parent, every picture of the loss whose file is missing is listed,
            // comma-joined in save order. Both pictures here are under AREA-1, so the filtered
            // call passes the same ids.
            Assert.Equal(first + "," + second, images.GetAbsentImageIDs(string.Empty, LossId));
            Assert.True(_data.ServiceHandler.DownloadS3Images("AREA-1", "AREA", LossId, images.GetAbsentImageIDs("AREA-1", LossId)));
            // DownloadS3Images leaves its answer in ReturnDataset, one row per picture with URL,
            // ID and MEDIATYPE columns.
            DataTable addresses = _data.ServiceHandler.ReturnDataset.Tables[0];
            Assert.Equal(2, addresses.Rows.Count);
            using (HttpClient client = new HttpClient())
            {
                foreach (DataRow address in addresses.Rows)
                {
                    byte[] content = await client.GetByteArrayAsync(address["URL"].ToString());
                    Assert.True(images.SaveDownloadedImage(address["ID"].ToString(), content, Convert.ToInt32(address["MEDIATYPE"]), ".png", _folder));
                }
            }
            // Once both files are saved again, nothing is absent, so the result is the empty
            // string.
            Assert.Equal(string.Empty, images.GetAbsentImageIDs(string.Empty, LossId));
            using (Bitmap annotated = (Bitmap)images.byteArrayToImage(File.ReadAllBytes(new CameraImage(first, _db).Row.FILE_PATH)))
                Assert.Equal(Color.Green.ToArgb(), annotated.GetPixel(0, 0).ToArgb());
            Assert.True(new CameraImage(second, _db).IsUploaded);
        }

        [Fact]
        public void NotesAreAddedEditedDeletedAndUploaded()
        {
            DataTable categories = PadNotesUtils.GetLossInformation(27, LossId);
            Assert.Equal("GEN", categories.Rows[0]["PLST_CD_TX"]);
            Assert.Equal(new[] { "PB", "PR" }, CommonDataUtils.GetPickListItems(75).Rows.Cast<DataRow>().Select(r => r["ListCode"].ToString()));

            // An empty id creates a note, and passing an existing GUID_TX updates that note in
            // place.
            Assert.True(PadNotesUtils.SavePadInformation(string.Empty, LossId, "General", "Arrived on site", "GEN", "PB", false).Status);
            Assert.True(PadNotesUtils.SavePadInformation(string.Empty, LossId, "Drying", "Set 4 air movers", "DRY", "PR", true).Status);
            string noteId = PadNotesUtils.GetAllPadInformations(LossId, "GEN").Rows[0]["GUID_TX"].ToString();
            Assert.True(PadNotesUtils.SavePadInformation(noteId, LossId, "General", "Arrived on site at 9", "GEN", "PB", false).Status);

            DataTable general = PadNotesUtils.GetAllPadInformations(LossId, "GEN");
            Assert.Equal("Arrived on site at 9", general.Rows.Cast<DataRow>().Single()["DESC_TX"]);
            // "ALL" returns the notes of every category: the edited GEN note and the DRY note.
            Assert.Equal(2, PadNotesUtils.GetAllPadInformations(LossId, "ALL").Rows.Count);
            // The GEN counter is still 1 after the edit, showing the edit did not add a second
            // note.
            Assert.Equal(1, Convert.ToInt32(PadNotesUtils.GetLossInformation(27, LossId).Rows[0]["COUNTER"]));

            Assert.True(DownLoadDataUtil.UploadNotes(LossId).Status);
            string body = _server.LastReceived("UPLOADNOTES")["Body"].ToString();
            Assert.Contains("Arrived on site at 9", body);
            Assert.Contains("Set 4 air movers", body);

            // Only what changed since is sent again.
            PadNotesUtils.DeletePadInformation(noteId);
            // The deleted note no longer appears in its category.
            Assert.Equal(0, PadNotesUtils.GetAllPadInformations(LossId, "GEN").Rows.Count);
            Assert.True(PadNotesUtils.SavePadInformation(string.Empty, LossId, "Customer", "Owner called", "CUST", "PB", false).Status);
            Assert.True(DownLoadDataUtil.UploadNotes(LossId).Status);
            body = _server.LastReceived("UPLOADNOTES")["Body"].ToString();
            Assert.Contains("Owner called", body);
            // The DRY note was sent before and has not changed since, so the second upload leaves
            // it out.
            Assert.DoesNotContain("Set 4 air movers", body);
        }

        [Fact]
        public void DocumentsAreDownloadedListedAndOpened()
        {
            // Files are written under _folder and recorded in the table that GetDocuments reads.
            ReturnMessage<bool> result = _data.DownLoadDataUtil.DownloadDocuments(_folder);

            Assert.True(result.Status, result.TextMessage);
            DataRow document = _data.DownLoadDataUtil.GetDocuments().Rows.Cast<DataRow>().Single();
            Assert.Equal("Drying guide.pdf", document["DOCUMENT_NM"]);
            Assert.StartsWith("%PDF", File.ReadAllText(document["FILE_PATH"].ToString()));
        }

        [Fact]
        public void TheLossModulePageAddressComesFromTheService()
        {
            // On success, the address is left in the handler's Message rather than returned.
            Assert.True(_data.ServiceHandler.GetLossSpecificModuleURL(LossId, "Estimate"));
            Assert.Equal("https://portal.example/lossmodule.event?module=Estimate&loss=" + LossId, _data.DownLoadDataUtil.ServiceHandler.Message);

            // A module the service does not know yields false.
            Assert.False(_data.ServiceHandler.GetLossSpecificModuleURL(LossId, "NoSuchModule"));
        }
    }
}
