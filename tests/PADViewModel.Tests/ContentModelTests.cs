/*
 * Tests ContentModel on a new database per test. Boxes and items added through it are stored and
 * read back by a fresh model, and a box barcode already in use is refused with a message.
 * Equipment rows of the loss appear through AssetModel and not among ContentModel's saved items.
 */
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The contents of a loss through the content screen's model, on a fresh stand-in database.
    /// </summary>
    public class ContentModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void BoxesAndItemsAreAddedToTheLoss()
        {
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
            ContentModel model = new ContentModel(new Loss("L-1", _db), new DataManager(_db));
            string message = null;
            model.Invoker = (text, sensitivity) => message = text;

            model.NewBoxName = "Kitchen 1";
            model.NewBoxBarcode = "BX01";
            model.AddBoxCommand.Execute(null);
            // The item goes into Kitchen 1, the box added just before, as the parent id checked
            // after the reload shows.
            model.AddItem("Toaster", true);
            // A barcode already in use is refused, and the items stay in the box they were packed into.
            Assert.False(model.AddBox("Kitchen 2", "BX01", string.Empty));
            Assert.Contains("BX01", message);

            // A new model over the same database proves the box and the item were saved. Only one
            // box exists because the second was refused.
            ContentModel reloaded = new ContentModel(new Loss("L-1", _db), new DataManager(_db));
            Assert.Equal("Kitchen 1", reloaded.Boxes.Single().ContentHolderName);
            ContentHolderDetailsItem item = reloaded.SavedItems.Single();
            Assert.Equal("Toaster", item.ContentHolderDetailsName);
            Assert.Equal(reloaded.Boxes.Single().ContentHolderId, item.ContentHolderDetailsParentId);
        }

        [Fact]
        public void TheLossContentsAndTheFranchisesEquipmentAtItAreListedApart()
        {
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
            _db.ExecuteNonQuery("INSERT INTO CONTENT_HOLDER_DETAILS (GUID_TX, ITEM_NM, BARCODE, REF_TYPE, REF_ID, ACTIVE) VALUES ('E-1', 'Air mover 1', 'AM001', 'LOSS', 'L-1', 1)");
            DataManager data = new DataManager(_db);
            ContentModel contents = new ContentModel(new Loss("L-1", _db), data);
            contents.AddItem("Table lamp", false);

            Assert.Equal("Table lamp", contents.SavedItems.Single().ContentHolderDetailsName);
            // AM001 was inserted straight into CONTENT_HOLDER_DETAILS with REF_TYPE LOSS.
            // AssetModel lists it, while ContentModel's SavedItems hold only the lamp.
            Assert.Equal("AM001", new AssetModel(new Loss("L-1", _db), data, null).AssetListForCurrentLoss.Single().ContentHolderDetailsBarcode);
        }
    }
}
