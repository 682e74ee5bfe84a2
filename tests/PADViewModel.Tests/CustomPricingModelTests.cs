/*
 * Tests CustomPricingModel's views on a new database per test. The category and search views list
 * price-list items, picking an area lists its saved line items, and the total view prices them and
 * adds the adjustments. The second test picks a price list for a loss that has none and lists that
 * list's categories.
 */
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The estimate screen's steps on a fresh stand-in database: a loss with a room, a default price list, a saved line
    /// item and an adjustment.
    /// </summary>
    public class CustomPricingModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void EachStepListsItsItemsAndTheTotalStepPricesTheEstimate()
        {
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('L-1-L', 'L-1', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 1)",
                "INSERT INTO PRICE_LIST_ITEM (PRICE_LIST_ID, CAT_CD, ITEM_CD, ACTIVITY, UNIT_PRICE) VALUES (11, 'WTR', 'DRYOUT', 'R', 4.25)",
                "INSERT INTO PRICE_LIST_ITEM (PRICE_LIST_ID, CAT_CD, ITEM_CD, ACTIVITY, UNIT_PRICE) VALUES (11, 'WTR', 'EQUIP', 'R', 35)",
                "INSERT INTO PRICE_LIST_ITEM (PRICE_LIST_ID, CAT_CD, ITEM_CD, ACTIVITY, UNIT_PRICE) VALUES (11, 'CLN', 'MOLD', '', 10)",
                "INSERT INTO LOSS_PRICE_LIST (LOSS_ID, PRICE_LIST_ID) VALUES ('L-1', 11)",
                "INSERT INTO LINE_ITEM (GUID_TX, PARENT_ID_TX, CAT_CD, ITEM_CD, ACTIVITY, CALC_TX, QTY, ACTIVE) VALUES ('LI1', 'A1', 'WTR', 'DRYOUT', 'R', '12*10', 120, 1)",
                "INSERT INTO ADJUSTMENT (ADJ_ID, ADJ_NM, ADJ_TYPE, RATE) VALUES (1, 'Overhead', 'O', 10)",
                "INSERT INTO LOSS_ADJUSTMENT (LOSS_ID, ADJ_ID, RATE) VALUES ('L-1', 1, 10)" })
                _db.ExecuteNonQuery(sql);
            CustomPricingModel model = new CustomPricingModel(new Loss("L-1", _db), new DataManager(_db));

            // Only the WTR items of price list 11 are listed: DRYOUT and EQUIP, not MOLD.
            model.CurrentCategory = "WTR";
            Assert.Equal(new[] { "DRYOUT", "EQUIP" }, model.LineItems.Select(item => item.ItemCode));
            model.PageView = CustomPricingModel.etViewType.eSearch;
            // "mold" matches MOLD regardless of case. The item shows its category, code and a
            // price with two decimals.
            model.SearchText = "mold";
            Assert.Equal("CLN MOLD @ 10.00", model.LineItems.Single().ToString());

            model.CurrentArea = model.Areas.Single();
            // The saved line item keeps its calculation text 12*10 beside its quantity of 120.
            Assert.Equal("12*10", model.SavedItems.Single().LineItemCalculation);

            model.PageView = CustomPricingModel.etViewType.eTotal;
            // An estimate line is price times quantity: 4.25 x 120 = 510.00.
            Assert.Equal("Kitchen: WTR DRYOUT R @ 4.25 x 120 = 510.00", model.Estimate.Single().ToString());
            Assert.Equal(510, model.TotalPrice);
            // The grand total adds the loss's 10% overhead adjustment: 510 + 51 = 561.
            Assert.Equal(561, model.GrandTotal);
            Assert.Equal("Overhead (10%)", model.EstimatedAdjustment.Single().ToString());
        }

        [Fact]
        public void APickedPriceListBecomesTheLossDefaultAndItsCategoriesAreListed()
        {
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO PRICE_LIST (PRICE_LIST_ID, PRICE_LIST_NM, FRANID) VALUES (11, 'Franchise', '1001')",
                "INSERT INTO PRICE_LIST (PRICE_LIST_ID, PRICE_LIST_NM, FRANID) VALUES (12, 'Zip 30301', '1001')",
                "INSERT INTO PRICE_LIST_ITEM (PRICE_LIST_ID, CAT_CD, ITEM_CD, ACTIVITY, UNIT_PRICE) VALUES (12, 'WTR', 'EQUIP', 'R', 35)" })
                _db.ExecuteNonQuery(sql);
            CustomPricingModel model = new CustomPricingModel(new Loss("L-1", _db), new DataManager(_db));
            // No LOSS_PRICE_LIST row exists, so the loss has no price list and no categories until
            // one is picked.
            Assert.Null(model.CurrentPriceList);
            Assert.Empty(model.CustomCategories);

            // The last list offered is Zip 30301 (id 12). Its only item gives the single category
            // WTR.
            model.CurrentPriceList = model.CustomPriceLists.Last();
            Assert.Equal("Zip 30301", model.CurrentPriceList.Row.PRL_NM);
            Assert.Equal(new[] { "WTR" }, model.CustomCategories);
        }
    }
}
