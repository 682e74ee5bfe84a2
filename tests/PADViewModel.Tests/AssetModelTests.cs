/*
 * Runs the asset wizard through AssetModel against MasterServiceStandIn, which the test class
 * shares through IClassFixture. The test syncs the sources from the server, picks a truck and
 * scanned barcodes, moves them onto loss L-1, and sends the queued transfer.
 */
using System.Linq;
using PredictADry.AssetTracking.BizLogic;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The asset wizard's model on a fresh stand-in database and the stand-in master service.
    /// </summary>
    public class AssetModelTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public AssetModelTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            // The model finds the service through the ServiceUrl config row, so that row points at
            // the fixture's host.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            UserData.UserId = 42;
            UserData.Username = "jdoe";
            UserData.UserChabikathi = string.Empty;
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
        }

        [Fact]
        public void ScannedAssetsAreLoadedOntoALossAndSent()
        {
            AssetModel model = new AssetModel(new Loss("L-1", _db), _data, null);
            string message = null;
            // Invoker receives the model's messages for the user; the test keeps the last text to
            // check that XX999 was refused.
            model.Invoker = (text, sensitivity) => message = text;
            Assert.True(model.SyncSourceFromServer());

            // The source truck's assets are listed; a scanned barcode joins the picked ones once.
            Assert.True(model.SaveContainer("TRK1", "Source").Status);
            model.SourceType = AssetModel.AssetSourceType.Truck;
            Assert.Equal(new[] { "AM001", "DH001" }, model.GetCurrentSourceObserver().Select(a => a.ContentHolderDetailsBarcode));
            model.SaveSourceAssetToTempList("AM002");
            // The second scan of AM002 adds nothing. With the first asset of the other truck
            // added, and XX999 refused, the temp list holds 2.
            model.SaveSourceAssetToTempList("AM002");
            model.SaveAssetToList(model.AssetListForOtherTruck.First(), model.AssetTempSourceList);
            model.SaveSourceAssetToTempList("XX999");
            Assert.Contains("XX999", message);
            Assert.Equal(2, model.AssetTempSourceList.Count);

            model.TargetType = AssetModel.AssetTargetType.Loss;
            model.SetCurrentTargetLossItem("L-1");
            Assert.Equal("Smith flood", model.GetCurrentTargetLossOwnerName());
            model.SaveAll();
            Assert.Equal(new[] { "AM001", "AM002" }, model.AssetListForCurrentLoss.Select(a => a.ContentHolderDetailsBarcode).OrderBy(b => b));
            // Saving queues one item for each moved asset, 2 here, and the queue stays filled
            // until SendToServer empties it.
            Assert.Equal(2, model.CurrentQueueItems.Count);

            model.SendToServer();
            Assert.Empty(model.CurrentQueueItems);
            // The transfer's body names the loss id in an rid element.
            Assert.Contains("<rid>L-1</rid>", _server.LastReceived("ASSETTRANSFER")["Body"].ToString());
            // A truck barcode that is unknown is refused.
            Assert.False(model.SaveContainer("NOPE", "Target").Status);
        }
    }
}
