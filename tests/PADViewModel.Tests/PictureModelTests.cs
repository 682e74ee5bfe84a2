/*
 * Saves downloaded bytes through the picture model while an area node is current, then checks the
 * stored image row and the tag count. The folder is a new directory name under the temp path, made
 * unique by a new GUID.
 */
using System;
using System.IO;
using System.Linq;
using PADViewModel.Pictures;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The picture screen's model on a fresh stand-in database: a picture fetched from the cloud store is counted in
    /// the place that is shown.
    /// </summary>
    public class PictureModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void APictureDownloadedFromTheCloudStoreIsShownInTheCurrentPlace()
        {
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            PictureModel model = new PictureModel(new Loss("L-1", _db), new DataManager(_db), folder);
            // Area A1 is chosen as the current place, though no DRY_AREA row exists for it here.
            model.CurrentTreeItem = new PhotoTree { Identifier = "A1", ItemType = PictureModel.CON_AREA };

            // The save must report true; the CameraImage row read back by IMG-1 then matches the
            // model's loss and the current item's type.
            Assert.True(model.SaveDownloadedImageAndVideoFromServerS3("IMG-1", new byte[] { 1, 2, 3 }, "1", "MP4", folder));

            CameraImage image = new CameraImage("IMG-1", _db);
            Assert.Equal("L-1", image.Row.LOSS_GUID);
            Assert.Equal(PictureModel.CON_AREA, image.Row.PARENT_TYPE);
            // The first tag counts the one saved picture.
            Assert.Equal(1, model.Tags.First().Count);
        }
    }
}
