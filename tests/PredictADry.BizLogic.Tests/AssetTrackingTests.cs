/*
 * Syncs assets from the MasterServiceStandIn fixture into a new database and moves them between
 * holders through AssetTrackingUtil. Local moves wait as pending transfers until SendToServer
 * posts them, and the tests read that post back from the fixture. The constructor sets the service
 * URL and the static UserData fields before each test, and the asset calls use those fields.
 * Commercial items are saved per loss, day and user, and are then read back through
 * CommercialUtil's list queries.
 */
using System.Linq;
using PredictADry.AssetTracking.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Assets synchronised from the stand-in master service and moved between places, the moves sent to it.
    /// </summary>
    public class AssetTrackingTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public AssetTrackingTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            // UserData is static, so each constructor run sets the user again rather than relying
            // on an earlier test.
            UserData.UserId = 42;
            UserData.Username = "jdoe";
            UserData.UserChabikathi = string.Empty;
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
        }

        [Fact]
        public void AssetsAreSyncedMovedAndTheMovesSent()
        {
            AssetTrackingUtil assets = _data.AssetTrackingUtil;
            // SyncAssets reports how many assets came from the service: three here.
            Assert.Equal(3, assets.SyncAssets().ReturnValue);
            ContentHolder truck = assets.GetHolders(AssetTrackingUtil.CON_TRUCK).Single();
            // The truck, the only truck holder, carries AM001 and DH001 in that order.
            Assert.Equal(new[] { "AM001", "DH001" }, assets.GetAssets(AssetTrackingUtil.CON_TRUCK, truck.Row.GUID_TX).Select(a => a.Row.BARCODE));

            // Loaded from the truck onto a loss; an unknown barcode is named and nothing else moves.
            ReturnMessage<int> moved = assets.TransferAssets(new[] { "AM001", "XX999" }, AssetTrackingUtil.CON_LOSS, "L-1");
            Assert.False(moved.Status);
            // One barcode of the two was moved. Status is false because XX999 was unknown, and
            // that barcode is named in TextMessage.
            Assert.Equal(1, moved.ReturnValue);
            Assert.Contains("XX999", moved.TextMessage);
            Assert.Equal("AM001", assets.GetAssets(AssetTrackingUtil.CON_LOSS, "L-1").Single().Row.BARCODE);

            // A sync before the move is sent keeps the move; once sent, it no longer waits.
            assets.SyncAssets();
            // The sync did not put AM001 back where the service had it, because its move to the
            // loss was still pending.
            Assert.Equal(AssetTrackingUtil.CON_LOSS, assets.GetAsset("AM001").Row.REF_TYPE);
            // SendToServer returns the number of transfers sent, which then leaves none pending.
            Assert.Equal(1, assets.SendToServer().ReturnValue);
            Assert.Empty(assets.GetPendingTransfers());
            // The body of the last ASSETTRANSFER post is XML carrying the barcode as <bc> and the
            // target reference as <rid>.
            string sent = _server.LastReceived("ASSETTRANSFER")["Body"].ToString();
            Assert.Contains("<bc>AM001</bc>", sent);
            Assert.Contains("<rid>L-1</rid>", sent);
        }

        [Fact]
        public void ContentsBoxesOutliveASyncAndTheirItemsAreSent()
        {
            AssetTrackingUtil assets = _data.AssetTrackingUtil;
            // A contents box is made on loss L-1 with name and barcode, and the returned holder's
            // GUID_TX becomes its items' parent.
            ContentHolder box = assets.AddContentHolder("L-1", "Kitchen 1", "BX01", string.Empty).ReturnValue;
            assets.AddContentItem("L-1", box.Row.GUID_TX, "Toaster", true);
            assets.SyncAssets();
            Assert.Equal("Kitchen 1", assets.GetContentHolders("L-1").Single().Row.HOLDER_NM);
            // The sync keeps the locally made box and still leaves exactly one truck.
            Assert.Single(assets.GetHolders(AssetTrackingUtil.CON_TRUCK));

            Assert.Equal(1, assets.SendToServer().ReturnValue);
            string sent = _server.LastReceived("ASSETTRANSFER")["Body"].ToString();
            Assert.Contains("<nm>Toaster</nm>", sent);
            Assert.Contains("<pid>" + box.Row.GUID_TX + "</pid>", sent);
            // The item was added with true, sent as <dmg>True</dmg>, next to its name and its
            // box's id as <pid>.
            Assert.Contains("<dmg>True</dmg>", sent);
        }

        [Fact]
        public void CommercialItemsArePutOnALossPerDayAndTakenOff()
        {
            _data.AssetTrackingUtil.SyncAssets();
            CommercialUtil commercial = _data.CommercialUtil;
            const string day = "2026-05-04";
            // As the commercial model saves a quantity: the day's saved item of the user, then its line.
            CommercialSavedItem saved = new CommercialSavedItem("L-1", day, "42", _db);
            saved.Row.PROJECT_ID = "L-1";
            saved.Row.TIMESTAMP = System.DateTime.Parse(day);
            saved.Row.USER_ID = 42;
            saved.Row.ACTIVE = true;
            saved.Save();
            CommercialSavedItems line = new CommercialSavedItems(saved.Row.GUID_TX, "C-2", _db);
            line.Row.PARENT_ID = saved.Row.GUID_TX;
            line.Row.ITEM_ID = "C-2";
            line.Row.ITEM_QTY = 3;
            line.Row.ACTIVE = true;
            line.Save();

            // Looking the record up with a time later that day returns the same header, so only
            // the date part is matched.
            Assert.Equal(saved.Row.GUID_TX, new CommercialSavedItem("L-1", day + " 15:00", "42", _db).Row.GUID_TX);
            System.Data.DataTable items = commercial.GetCommercialItemList("L-1", day, "42");
            Assert.Equal(3, items.Rows.Count);
            // ITEM_QTY comes back as a double: 3 for C-2 on the saved day, and 0 for the same item
            // on a day with nothing saved.
            Assert.Equal(3d, items.Select("ID = 'C-2'")[0]["ITEM_QTY"]);
            Assert.Equal(0d, commercial.GetCommercialItemList("L-1", "2026-05-05", "42").Select("ID = 'C-2'")[0]["ITEM_QTY"]);
            Assert.Single(commercial.GetCommercialSavedItemListDates("L-1").Rows);
            Assert.Equal("Plastic sheeting", commercial.GetCommercialSavedItemList("L-1", day).Rows[0]["NAME"]);
            // "All" spans every day and returns the one saved line.
            Assert.Single(commercial.GetCommercialSavedItemList("L-1", "All").Rows);

            line.Row.ACTIVE = false;
            line.Save();
            // Once its only line is inactive, the header has no other active child, and the day's
            // saved list is empty.
            Assert.False(commercial.IsOtherChildDataPresent(saved.Row.GUID_TX));
            Assert.Empty(commercial.GetCommercialSavedItemList("L-1", day).Rows);
        }
    }
}
