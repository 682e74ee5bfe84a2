using System;
using System.Data;
using System.Linq;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Line items, macro rules, pricing and action items of a loss with two rooms, on a fresh stand-in database and
    /// the stand-in master service.
    /// </summary>
    public class EstimateTests : IClassFixture<MasterServiceStandIn>
    {
        /// <summary>
        /// The loss id of the seeded LOSS row and its level; the constructor's inserts write it out
        /// literally, so both must change together.
        /// </summary>
        private const string LossId = "L-100";
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public EstimateTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            // UserData is static, so the current user, franchise and primary account are set for
            // every test before any call reads them.
            UserData.Username = "jdoe";
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
            // Seeded data: loss L-100 with level LV-1, rooms A-1 and A-2 under that level, and one
            // vendor with code V100.
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-100', '1001', 'PA01', 'Kitchen flood')");
            _db.ExecuteNonQuery("INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('LV-1', 'L-100', 1)");
            _db.ExecuteNonQuery("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A-1', 'LV-1', 'Kitchen', 1)");
            _db.ExecuteNonQuery("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A-2', 'LV-1', 'Hall', 1)");
            _db.ExecuteNonQuery("INSERT INTO VENDOR (VENDOR_CODE, INSURANCE_COMPANY) VALUES ('V100', 'Acme Insurance')");
        }

        [Fact]
        public void LineItemsAreAddedCopiedAndDeletedAndAMacroRuleIsApplied()
        {
            // The vendor code is looked up from the insurance company name seeded in the
            // constructor.
            string vendorCode = _data.PricingUtil.GetVendorCode("Acme Insurance");
            Assert.Equal("V100", vendorCode);
            // Downloading the vendor's rule detail supplies the category list and items used
            // below; without it there would be nothing to pick.
            Assert.True(_data.DownLoadDataUtil.DownloadRuleDetail(vendorCode).Status);
            DataRow category = _data.RuleManagementUtils.GetCategoryList(vendorCode).Rows.Cast<DataRow>().Single();
            // The one downloaded category is WTR, which has two items.
            Assert.Equal("WTR", category["CAT_CD"]);
            Assert.Equal(2, _data.ItemUtils.GetMacroCategories("WTR").Rows.Count);

            // A macro rule with two items of the category; an item is not added twice, and a name is not used twice.
            Assert.True(_data.RuleManagementUtils.SaveRuleName("", "Water basic", "Dry-out and air movers", vendorCode).Status);
            // A second rule with the same name for the vendor is refused.
            Assert.False(_data.RuleManagementUtils.SaveRuleName("", "Water basic", "", vendorCode).Status);
            // With no id given the rule was created new, and its generated GUID_TX is read back to
            // attach items to it.
            DataRow rule = _data.RuleManagementUtils.GetRuleNames(vendorCode, true).Table.Rows.Cast<DataRow>().Single();
            string ruleId = rule["GUID_TX"].ToString();
            Assert.True(_data.RuleManagementUtils.SaveRuleItem(ruleId, "WTR", "DRYOUT", "Drying per square foot", "", vendorCode, true).Status);
            Assert.True(_data.RuleManagementUtils.SaveRuleItem(ruleId, "WTR", "EQUIP", "Air mover per day", "", vendorCode, true).Status);
            // Adding the same item to the rule a second time is refused, so the rule keeps two
            // items.
            Assert.False(_data.RuleManagementUtils.SaveRuleItem(ruleId, "WTR", "EQUIP", "Air mover per day", "", vendorCode, true).Status);
            DataTable ruleItems = _data.RuleManagementUtils.GetRuleItemByParentId(ruleId);
            Assert.Equal(2, ruleItems.Rows.Count);

            // Applying the macro to the kitchen adds its items as line items, with the quantity of each calculation.
            string[] calculations = { "12*10", "2" };
            // Rule items and calculations are paired by position: DRYOUT with 12*10 and EQUIP with
            // 2.
            for (int i = 0; i < ruleItems.Rows.Count; i++)
                Assert.True(_data.ItemUtils.AddRuleItems("", "A-1", ruleItems.Rows[i]["CAT_CD"].ToString(), ruleItems.Rows[i]["ITEM_CD"].ToString(),
                    "R", "", calculations[i], vendorCode).Status);
            DataTable kitchen = _data.ItemUtils.GetLineItems("A-1");
            // Each calculation is evaluated into the quantity, so 12*10 becomes 120, and rows come
            // back in the order added.
            Assert.Equal(new[] { 120.0, 2.0 }, kitchen.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["QTY"])));
            Assert.Equal("Drying per square foot", kitchen.Rows[0]["ITEM_DESC"]);

            // Copying returns the number of line items copied into the hall.
            Assert.Equal(2, _data.ItemUtils.CopyLineItems("A-1", "A-2"));
            DataTable details = _data.ItemUtils.GetLevelDetails(LossId);
            // Level details give an item count per room: two for each.
            Assert.Equal(new[] { 2L, 2L }, details.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["ITEM_COUNT"])));

            // Deleting the hall's first line item leaves the kitchen's two, so the copies are
            // separate rows.
            _data.ItemUtils.DeleteLineItem(_data.ItemUtils.GetLineItems("A-2").Rows[0]["GUID_TX"].ToString());
            Assert.Equal(1, _data.ItemUtils.GetLineItems("A-2").Rows.Count);
            Assert.Equal(2, _data.ItemUtils.GetLineItems("A-1").Rows.Count);

            // Deleting one rule item removes only that item from the rule.
            _data.RuleManagementUtils.DeleteRuleItems(ruleItems.Rows[0]["GUID_TX"].ToString());
            Assert.Equal(1, _data.RuleManagementUtils.GetRuleItemByParentId(ruleId).Rows.Count);
        }

        [Fact]
        public void WorksheetsAndTheVendorsItemsAreDownloadedToPickLineItemsFrom()
        {
            // Worksheets are downloaded for the franchise and account, and the request body joins
            // the two with a comma.
            Assert.True(_data.DownLoadDataUtil.DownloadWorksheets("1001", "PA01").ReturnValue);
            Assert.True(_data.DownLoadDataUtil.DownloadRuleDetail("V100").Status);
            Assert.Equal("1001,PA01", _server.LastReceived("GETWORKSHEETS")["Body"]);
            // Stored worksheets are filtered by franchise, so another franchise finds none.
            DataRow worksheet = _data.ItemUtils.GetWorksheets("1001", "PA01").Rows.Cast<DataRow>().Single();
            Assert.Empty(_data.ItemUtils.GetWorksheets("2002", "PA01").Rows.Cast<DataRow>());
            // Worksheet items come back in stored order.
            DataTable items = _data.ItemUtils.GetWorksheetItems(Convert.ToInt64(worksheet["WORKSHEET_ID"]));
            Assert.Equal(new[] { "Drying per square foot", "Air mover per day" }, items.Rows.Cast<DataRow>().Select(r => r["ITEM_DESC"].ToString()));
            // The search matches "air mover" against the item description regardless of case, but
            // only within the given vendor's items.
            Assert.Equal("EQUIP", _data.ItemUtils.SearchItems("air mover", "V100").Rows.Cast<DataRow>().Single()["ITEM_CD"]);
            Assert.Empty(_data.ItemUtils.SearchItems("air mover", "V200").Rows.Cast<DataRow>());
        }

        [Fact]
        public void APriceListIsDownloadedAndTheEstimateIsPricedWithAdjustments()
        {
            // The price list is requested by zip code, which the request body carries as it is.
            Assert.True(_data.DownLoadDataUtil.DownloadPriceList("62701").ReturnValue);
            Assert.True(_data.DownLoadDataUtil.DownloadAdjustmentList().Status);
            Assert.Equal("62701", _server.LastReceived("GETPRICELIST")["Body"]);
            _data.ItemUtils.AddRuleItems("", "A-1", "WTR", "DRYOUT", "R", "", "12*10", "V100");
            _data.ItemUtils.AddRuleItems("", "A-2", "WTR", "EQUIP", "R", "", "2", "V100");
            // UNPRICED is still added as a line item, and its amount comes out 0 below.
            _data.ItemUtils.AddRuleItems("", "A-2", "WTR", "UNPRICED", "R", "", "3", "V100");

            // Without a price list the estimate has no prices.
            Assert.Equal(0, _data.PricingUtil.GetEstimateTotal(LossId));
            // Making list 11 the loss's default gives the estimate that list's name and prices.
            _data.PricingUtil.SaveDefaultPricelist(11, LossId);
            Assert.Equal("Springfield 2026", _data.PricingUtil.GetDefaultPricelistName(LossId));
            DataTable estimate = _data.PricingUtil.GetEstimate(LossId);
            // Amounts per line item: 120 units at 4.25 make 510 and 2 at 35 make 70, while
            // UNPRICED stays 0; the total is 580.
            Assert.Equal(new[] { 510.0, 70.0, 0.0 }, estimate.Rows.Cast<DataRow>().Select(r => (double)r["AMOUNT"]));
            Assert.Equal(580, _data.PricingUtil.GetEstimateTotal(LossId));

            // Overhead at its own rate, sales tax at another; deleting the loss's adjustments leaves the plain sum.
            _data.PricingUtil.LossAdjustmentUtil.SaveAdjustment(LossId, 1, null);
            _data.PricingUtil.LossAdjustmentUtil.SaveAdjustment(LossId, 2, 7.5);
            // 681.5 is 580 plus 10% overhead (58) plus 7.5% tax (43.5), both taken of 580 here.
            Assert.Equal(681.5, _data.PricingUtil.GetEstimateTotal(LossId));
            // Deleting all adjustments of the loss brings back the plain sum.
            Assert.True(_data.PricingUtil.LossAdjustmentUtil.DeleteAdjustment(LossId).Status);
            Assert.Equal(580, _data.PricingUtil.GetEstimateTotal(LossId));

            // A second download replaces the stored list rather than adding to it.
            Assert.True(_data.DownLoadDataUtil.DownloadPriceList("62701").Status);
            // Two rows remain after two downloads, so the stored list was replaced, not appended.
            Assert.Equal(2L, Convert.ToInt64(_db.ExecuteScalar("SELECT COUNT(*) FROM PRICE_LIST_ITEM")));
        }

        [Fact]
        public void TheRoomsArePricedByCategoryAndClassWithTheMinimumChargeAndTaxOnTheAdjustedTotal()
        {
            // Public and custom price lists and adjustments are downloaded before pricing by room.
            Assert.True(_data.DownLoadDataUtil.DownloadPriceList("62701").ReturnValue);
            Assert.True(_data.DownLoadDataUtil.DownloadCustomPriceList("1001").ReturnValue);
            Assert.True(_data.DownLoadDataUtil.DownloadAdjustmentList().Status);
            // Both lists are offered for the franchise and account, the custom one first.
            Assert.Equal(new[] { "Franchise 1001 custom", "Springfield 2026" },
                _data.PricingUtil.GetFranchisePriceLists("PA01", "1001").Select(list => list.Row.PRL_NM));
            // List 11 is tied to zip code 62701, and list 12 has no zip codes.
            Assert.Equal("62701", _data.PricingUtil.GetPriceListZipcodes(11).Table.Rows[0]["ZIP_CD"]);
            Assert.Equal(0, _data.PricingUtil.GetPriceListZipcodes(12).Table.Rows.Count);
            Assert.Equal(3, _data.PricingUtil.GetPriceList(11).Table.Rows.Count);

            // Category, class and square feet are set straight in the table, where pricing by room
            // reads them.
            _db.ExecuteNonQuery("UPDATE DRY_AREA SET CAT_ID_NB = 1, CLS_ID_NB = 2, AREA_SQ_FEET_DC = 200 WHERE GUID_TX = 'A-1'");
            _db.ExecuteNonQuery("UPDATE DRY_AREA SET CAT_ID_NB = 3, CLS_ID_NB = 2, AREA_SQ_FEET_DC = 80 WHERE GUID_TX = 'A-2'");
            _data.PricingUtil.SaveDefaultPricelist(11, LossId);
            // The affected square feet of each room drive the room totals.
            _data.PricingUtil.SaveAffectedArea("A-1", 120);
            _data.PricingUtil.SaveAffectedArea("A-2", 20);
            // 120 sq ft at 1.50; 20 sq ft at 2.75 is below the minimum charge of a room.
            Assert.Equal(new[] { 180.0, 150.0 }, _data.PricingUtil.GetEstimatedRooms(LossId).Rows.Cast<DataRow>().Select(r => (double)r["TOTAL"]));
            _data.PricingUtil.SaveAffectedArea("A-2", 0);
            // With no affected area the room total is 0, so the minimum charge does not apply.
            Assert.Equal(0.0, _data.PricingUtil.GetEstimatedRooms(LossId).Rows[1]["TOTAL"]);

            // Overhead (10%) raises the total; the tax (5%) is of the raised total, and there is none without a tax adjustment.
            LossAdjustmentUtil adjustments = _data.PricingUtil.LossAdjustmentUtil;
            adjustments.SaveAdjustment(LossId, 1, null);
            // Only overhead is saved, so there is no tax and the tax total is null.
            Assert.Null(adjustments.GetTaxTotal(LossId, 198));
            adjustments.SaveAdjustment(LossId, 2, null);
            // 180 plus 10% overhead gives 198.
            Assert.Equal(198, adjustments.GetGrandTotal(LossId, 180));
            // Tax of 5% on 198 is 9.9; the caller passes the raised total in.
            Assert.Equal(9.9, adjustments.GetTaxTotal(LossId, 198));
        }

        [Fact]
        public void ActionItemsAreCreatedFromTheRulesAcknowledgedAndUploaded()
        {
            // As ucActionItems.GenerateAutoActionItem does: each ACTITEM rule whose query holds for the loss.
            DataRow rule = _data.RuleManagementUtils.GetRuleStatusTableByTextCode(LossId, "ACTITEM").Rows.Cast<DataRow>().Single();
            // Before any item exists, the automatic action item for this rule is not marked done
            // for the user.
            Assert.False(_data.ActionUtils.GetAutoAIStatus(UserData.Username, LossId, rule["TEXT_MESSAGE"].ToString()));
            // The rule's query has {0} where the loss id goes.
            string query = rule["QUERY_TX"].ToString().Replace("{0}", LossId);
            // The query holds for the loss, which has no drying chamber yet.
            Assert.True(_data.CommonDataUtils.GetQueryValue(query));
            // An empty id makes a new action item; Save writes it, and ActionID is its id.
            ActionItem item = new ActionItem(string.Empty, _db);
            item.Row.ACT_NM = rule["TEXT_MESSAGE"].ToString();
            item.Row.ACT_DESC = rule["TEXT_CODE"].ToString();
            item.Row.ACTIVE = true;
            item.Row.PROJECT_ID = LossId;
            item.Row.CREATED_BY = UserData.Username;
            item.Row.IS_PRIVATE = true;
            item.Row.CREATION_DT = DateTime.Now;
            item.Save();
            // Status C for the new item makes GetAutoAIStatus true, so the rule would not create
            // the item again.
            _data.ActionUtils.SaveActionItemStatus(item.ActionID, "C", DateTime.UtcNow);
            Assert.True(_data.ActionUtils.GetAutoAIStatus(UserData.Username, LossId, rule["TEXT_MESSAGE"].ToString()));

            // With a drying chamber the rule no longer holds.
            _db.ExecuteNonQuery("INSERT INTO DRY_CHAMBER (GUID_TX, PARENT_ID_TX, ACTIVE) VALUES ('C-1', 'L-100', 1)");
            Assert.False(_data.CommonDataUtils.GetQueryValue(query));

            // A later status replaces C as the item's current STATUS_CD.
            _data.ActionUtils.SaveActionItemStatus(item.ActionID, "A", DateTime.UtcNow);
            Assert.Equal("A", _data.ActionUtils.GetActionItems(LossId).Rows.Cast<DataRow>().Single()["STATUS_CD"]);
            // Uploading this item sends its id and status in the body and leaves no status row
            // pending.
            Assert.True(_data.DownLoadDataUtil.UploadActionItemData(item.ActionID, false).Status);
            string body = _server.LastReceived("UPACTIONITEMS")["Body"].ToString();
            Assert.Contains(item.ActionID, body);
            Assert.Contains("<STATUS_CD>A</STATUS_CD>", body);
            Assert.Equal(0L, Convert.ToInt64(_db.ExecuteScalar("SELECT COUNT(*) FROM ACTION_ITEM_STATUS WHERE IS_UPLOADED = 0")));

            // The global upload sends only what is not uploaded yet; another user does not see the private item.
            Assert.True(_data.DownLoadDataUtil.UploadActionItemData(string.Empty, true).Status);
            // The body no longer carries the item, since its statuses were marked uploaded.
            Assert.DoesNotContain(item.ActionID, _server.LastReceived("UPACTIONITEMS")["Body"].ToString());
            UserData.Username = "other";
            // The item was saved with IS_PRIVATE for the first user, so it is hidden here.
            Assert.Equal(0, _data.ActionUtils.GetActionItems(LossId).Rows.Count);
        }

        [Fact]
        public void ActionItemsAreDownloadedAndAFailedUploadKeepsThemToSend()
        {
            // The download reports 1 in Tag, and the one stored item is read back below.
            Assert.Equal(1, _data.DownLoadDataUtil.DownloadActionItems(LossId).Tag);
            DataRow downloaded = _data.ActionUtils.GetActionItems(LossId).Rows.Cast<DataRow>().Single();
            Assert.Equal("Call the adjuster", downloaded["ACT_NM"]);
            // A downloaded item has no pending status, so the global upload leaves it out.
            Assert.True(_data.DownLoadDataUtil.UploadActionItemData(string.Empty, true).Status);
            Assert.DoesNotContain(downloaded["GUID_TX"].ToString(), _server.LastReceived("UPACTIONITEMS")["Body"].ToString());

            _data.ActionUtils.SaveActionItemStatus(downloaded["GUID_TX"].ToString(), "D", DateTime.UtcNow);
            // Pointing the service at a port from FreePort makes the next upload fail.
            _data.ServiceHandler.Url = "http://127.0.0.1:" + MasterServiceStandIn.FreePort() + "/service.asmx";
            Assert.False(_data.DownLoadDataUtil.UploadActionItemData(string.Empty, true).Status);
            // The failed upload leaves the D status pending, to be sent later.
            Assert.Equal(1L, Convert.ToInt64(_db.ExecuteScalar("SELECT COUNT(*) FROM ACTION_ITEM_STATUS WHERE IS_UPLOADED = 0")));

            // Deleting the item removes it from the loss's list.
            _data.ActionUtils.DeleteActionItem(downloaded["GUID_TX"].ToString());
            Assert.Equal(0, _data.ActionUtils.GetActionItems(LossId).Rows.Count);
        }

        [Fact]
        public void TrackingItemsOfARoomAreCheckedSavedAndDeleted()
        {
            LevelAreaLineItems items = _data.ItemUtils;
            // More demolished than affected, or nothing affected, is refused.
            Assert.False(items.SaveTrackingItem("", "A-1", "M-1", "Drywall", 10, 12).Status);
            Assert.False(items.SaveTrackingItem("", "A-1", "M-1", "Drywall", 0, 0).Status);
            // Saving with an empty id creates the item and returns its new id in ReturnValue.
            ReturnMessage<string> saved = items.SaveTrackingItem("", "A-1", "M-1", "Drywall", 40, 12.5);
            Assert.True(saved.Status);
            // Saving with that id updates the same row, so the room still has one tracking item,
            // now with 20 demolished.
            Assert.True(items.SaveTrackingItem(saved.ReturnValue, "A-1", "M-1", "Drywall", 40, 20).Status);
            DataRow row = items.GetTrackingItems("A-1").Rows.Cast<DataRow>().Single();
            Assert.Equal(20.0, Convert.ToDouble(row["DEMOLITION_VAL"]));
            // Tracking items are kept per room.
            Assert.Empty(items.GetTrackingItems("A-2").Rows.Cast<DataRow>());
            items.DeleteTrackingItem(saved.ReturnValue);
            Assert.Equal(0, items.GetTrackingItems("A-1").Rows.Count);
        }
    }
}
