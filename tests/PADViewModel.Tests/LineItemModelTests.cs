/*
 * Checks the line item model on a fresh database holding one loss, its level with a kitchen, and
 * one Water worksheet for franchise 1001. One test saves an item entered through the new item
 * fields and reads it back through a separate DataManager. The other reloads the worksheet list
 * after a second worksheet is inserted.
 */
using System.Data;
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The line items of a loss's rooms on a fresh stand-in database: an item entered through Add New, and the
    /// worksheets after a download. (The listed items go through WPF's ListCollectionView, which Mono lacks.)
    /// </summary>
    public class LineItemModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly LineItemModel _model;

        public LineItemModelTests()
        {
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 1)",
                "INSERT INTO WORKSHEET_MASTER (WORKSHEET_ID, WORKSHEET_NM, FRANID, PRI_ACCT_CD) VALUES (1, 'Water', '1001', 'PA01')" })
                _db.ExecuteNonQuery(sql);
            // The model gets its own DataManager over the same database.
            _model = new LineItemModel(new DataManager(_db), new Loss("L-1", _db), "V1");
        }

        [Fact]
        public void ANewItemIsSavedWithTheCodesAndActivityEntered()
        {
            // Areas[0] is kitchen A1, under which the item is then read back.
            _model.CurrentArea = _model.Areas[0];
            _model.NewSavedItem.CategoryItemCode = "WTR DRY";
            _model.NewSavedItem.Activity = "R";
            // The single CategoryItemCode "WTR DRY" is stored split at the space: WTR goes to
            // CAT_CD and DRY to ITEM_CD.
            _model.SaveNewLineItem();

            DataRow saved = new DataManager(_db).ItemUtils.GetLineItems("A1").Rows.Cast<DataRow>().Single();
            Assert.Equal("WTR", saved["CAT_CD"]);
            Assert.Equal("DRY", saved["ITEM_CD"]);
            Assert.Equal("R", saved["ACTIVITY"]);
        }

        [Fact]
        public void ADownloadedWorksheetAppearsInTheListShown()
        {
            // Keeps the list object shown before the reload.
            var shown = _model.WorkSheetMaster;
            _db.ExecuteNonQuery("INSERT INTO WORKSHEET_MASTER (WORKSHEET_ID, WORKSHEET_NM, FRANID, PRI_ACCT_CD) VALUES (2, 'Mold', '1001', 'PA01')");
            _model.ReloadWorksheetMaster();

            // The reload refills that same object rather than replacing it, and lists Mold before
            // Water although Mold was inserted later.
            Assert.Same(shown, _model.WorkSheetMaster);
            Assert.Equal(new[] { "Mold", "Water" }, shown.Select(worksheet => worksheet.Name));
        }
    }
}
