using System;
using System.Data;
using System.Linq;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The pricing of a loss's estimate: the vendor of the insurance company, the price lists (downloaded), the
    /// loss's default price list, and the estimate of its line items with the loss's adjustments.
    /// </summary>
    public class LossPricing
    {
        private LossAdjustmentUtil _lossAdjustmentUtil;

        public LossPricing(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        /// <summary>
        /// The adjustments applied to the losses.
        /// </summary>
        public LossAdjustmentUtil LossAdjustmentUtil
        {
            get { return _lossAdjustmentUtil ?? (_lossAdjustmentUtil = new LossAdjustmentUtil(DBFactory)); }
        }

        /// <summary>
        /// The vendor code of the insurance company; empty when it has none.
        /// </summary>
        public string GetVendorCode(string insuranceCompany)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT VENDOR_CODE FROM VENDOR WHERE INSURANCE_COMPANY = @InsuranceCompany");
            DBFactory.AddParameter(command, "@InsuranceCompany", DbType.String, insuranceCompany ?? string.Empty);
            object vendorCode = DBFactory.ExecuteScalar(command);
            return vendorCode == null || vendorCode == DBNull.Value ? string.Empty : vendorCode.ToString();
        }

        #region Price lists
        /// <summary>
        /// Makes the price list the loss's default.
        /// </summary>
        public void SaveDefaultPricelist(long priceListId, string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("DELETE FROM LOSS_PRICE_LIST WHERE LOSS_ID = @LossId");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DBFactory.ExecuteNonQuery(command);
            command = DBFactory.GetCommand("INSERT INTO LOSS_PRICE_LIST (LOSS_ID, PRICE_LIST_ID) VALUES (@LossId, @PriceListId)");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DBFactory.AddParameter(command, "@PriceListId", DbType.Int64, priceListId);
            DBFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// The id of the loss's default price list; 0 when it has none.
        /// </summary>
        public long GetDefaultPricelistID(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT PRICE_LIST_ID FROM LOSS_PRICE_LIST WHERE LOSS_ID = @LossId");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            object id = DBFactory.ExecuteScalar(command);
            return id == null || id == DBNull.Value ? 0 : Convert.ToInt64(id);
        }

        public string GetDefaultPricelistName(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT P.PRICE_LIST_NM FROM PRICE_LIST P INNER JOIN LOSS_PRICE_LIST LP ON LP.PRICE_LIST_ID = P.PRICE_LIST_ID WHERE LP.LOSS_ID = @LossId");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            object name = DBFactory.ExecuteScalar(command);
            return name == null || name == DBNull.Value ? string.Empty : name.ToString();
        }

        /// <summary>
        /// The price lists that the franchise and primary account may choose for a loss.
        /// </summary>
        public FranchisePriceLists GetFranchisePriceLists(string primaryAccount, string franId)
        {
            return new FranchisePriceLists(primaryAccount, franId, DBFactory);
        }

        /// <summary>
        /// The category and class prices of the price list.
        /// </summary>
        public PriceLists GetPriceList(long priceListId)
        {
            return new PriceLists(priceListId, DBFactory);
        }

        public PriceListZipCodes GetPriceListZipcodes(long priceListId)
        {
            return new PriceListZipCodes(priceListId, DBFactory);
        }

        /// <summary>
        /// The item prices of the price list (CAT_CD, ITEM_CD, ACTIVITY, UNIT_PRICE), by category and item.
        /// </summary>
        public DataTable GetPriceListItems(long priceListId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT CAT_CD, ITEM_CD, ACTIVITY, UNIT_PRICE FROM PRICE_LIST_ITEM WHERE PRICE_LIST_ID = @PriceListId ORDER BY CAT_CD, ITEM_CD");
            DBFactory.AddParameter(command, "@PriceListId", DbType.Int64, priceListId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The water category (IICRC) whose prices are being looked at.
        /// </summary>
        public Categories Categories { get; set; }

        /// <summary>
        /// The drying class (IICRC) whose prices are being looked at.
        /// </summary>
        public Classes Classes { get; set; }
        #endregion

        #region Rooms
        /// <summary>
        /// The rooms of the loss priced by the category and class prices of its default price list: AREA_ID, AREA_NM,
        /// LEVEL_NM, CAT_ID, CLS_ID, AREA_SQ_FEET, AFFECTED_SQ_FEET, UNIT_PRICE (per affected square foot, 0 when the
        /// list has none) and TOTAL: the affected area times the price, at least the list's minimum charge (category 0)
        /// for a room that has an affected area.
        /// </summary>
        public DataTable GetEstimatedRooms(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT DA.GUID_TX AS AREA_ID, DA.AREA_NM, DL.LEVEL_NM, IsNull(DA.CAT_ID_NB, 0) AS CAT_ID, " +
                "IsNull(DA.CLS_ID_NB, 0) AS CLS_ID, IsNull(DA.AREA_SQ_FEET_DC, 0) AS AREA_SQ_FEET, IsNull(DA.AREA_AFFECTED_SQ_FEET, 0) AS AFFECTED_SQ_FEET, " +
                "IsNull((SELECT MAX(PC.UNIT_PRICE) FROM PRICE_LIST_CLASS PC INNER JOIN LOSS_PRICE_LIST LP ON LP.PRICE_LIST_ID = PC.PRICE_LIST_ID " +
                "WHERE LP.LOSS_ID = @LossId AND PC.CAT_ID = DA.CAT_ID_NB AND PC.CLS_ID = DA.CLS_ID_NB), 0) AS UNIT_PRICE, " +
                "IsNull((SELECT MAX(PC.UNIT_PRICE) FROM PRICE_LIST_CLASS PC INNER JOIN LOSS_PRICE_LIST LP ON LP.PRICE_LIST_ID = PC.PRICE_LIST_ID " +
                "WHERE LP.LOSS_ID = @LossId AND PC.CAT_ID = 0), 0) AS MINIMUM_CHARGE " +
                "FROM DRY_AREA DA INNER JOIN DRY_LEVEL DL ON DL.GUID_TX = DA.PARENT_ID_TX " +
                "WHERE DL.PARENT_ID_TX = @LossId AND IsNull(DA.ACTIVE, 1) = 1 AND IsNull(DL.ACTIVE, 1) = 1 ORDER BY DL.LEVEL_NM, DA.AREA_ID_NB");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DataTable rooms = DBFactory.ExecuteTable(command);
            rooms.Columns.Add("TOTAL", typeof(double));
            foreach (DataRow row in rooms.Rows)
            {
                double affected = Convert.ToDouble(row["AFFECTED_SQ_FEET"]);
                double total = affected * Convert.ToDouble(row["UNIT_PRICE"]);
                row["TOTAL"] = Math.Round(affected > 0 ? Math.Max(total, Convert.ToDouble(row["MINIMUM_CHARGE"])) : 0, 2);
            }
            return rooms;
        }

        /// <summary>
        /// Stores the affected area of the room, in square feet.
        /// </summary>
        public void SaveAffectedArea(string areaId, double affectedSquareFeet)
        {
            IDbCommand command = DBFactory.GetCommand("UPDATE DRY_AREA SET AREA_AFFECTED_SQ_FEET = @Affected WHERE GUID_TX = @AreaId");
            DBFactory.AddParameter(command, "@Affected", DbType.Double, affectedSquareFeet);
            DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
            DBFactory.ExecuteNonQuery(command);
        }
        #endregion

        #region Estimate
        /// <summary>
        /// The loss's line items priced by its default price list: room (AREA_NM), CAT_CD, ITEM_CD, ACTIVITY, QTY,
        /// UNIT_PRICE (0 when the list has no price for the item) and AMOUNT.
        /// </summary>
        public DataTable GetEstimate(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT DA.AREA_NM, LI.CAT_CD, LI.ITEM_CD, LI.ACTIVITY, IsNull(LI.QTY, 0) AS QTY, " +
                "IsNull((SELECT MAX(PI.UNIT_PRICE) FROM PRICE_LIST_ITEM PI INNER JOIN LOSS_PRICE_LIST LP ON LP.PRICE_LIST_ID = PI.PRICE_LIST_ID " +
                "WHERE LP.LOSS_ID = @LossId AND PI.CAT_CD = LI.CAT_CD AND PI.ITEM_CD = LI.ITEM_CD " +
                "AND (IsNull(PI.ACTIVITY, '') = '' OR PI.ACTIVITY = LI.ACTIVITY)), 0) AS UNIT_PRICE " +
                "FROM LINE_ITEM LI INNER JOIN DRY_AREA DA ON DA.GUID_TX = LI.PARENT_ID_TX " +
                "INNER JOIN DRY_LEVEL DL ON DL.GUID_TX = DA.PARENT_ID_TX " +
                "WHERE DL.PARENT_ID_TX = @LossId AND IsNull(LI.ACTIVE, 1) = 1 ORDER BY DA.AREA_ID_NB, LI.CAT_CD, LI.ITEM_CD");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DataTable estimate = DBFactory.ExecuteTable(command);
            estimate.Columns.Add("AMOUNT", typeof(double));
            foreach (DataRow row in estimate.Rows)
                row["AMOUNT"] = Math.Round(Convert.ToDouble(row["QTY"]) * Convert.ToDouble(row["UNIT_PRICE"]), 2);
            return estimate;
        }

        /// <summary>
        /// The total of the loss's estimate: the sum of its amounts, with each of the loss's adjustments (a rate in
        /// percent of that sum) added.
        /// </summary>
        public double GetEstimateTotal(string lossId)
        {
            double subtotal = GetEstimate(lossId).Rows.Cast<DataRow>().Sum(row => (double)row["AMOUNT"]);
            double rates = LossAdjustmentUtil.GetAdjustments(lossId).Rows.Cast<DataRow>().Sum(row => Convert.ToDouble(row["RATE"]));
            return Math.Round(subtotal * (1 + rates / 100), 2);
        }
        #endregion
    }

    /// <summary>
    /// The adjustments applied to a loss (LOSS_ADJUSTMENT), from those downloaded (ADJUSTMENT), each with its rate
    /// in percent.
    /// </summary>
    public class LossAdjustmentUtil
    {
        public LossAdjustmentUtil(GenericDataFactory dbFactory)
        {
            DBFactory = dbFactory;
        }

        public GenericDataFactory DBFactory { get; private set; }

        /// <summary>
        /// Applies the adjustment to the loss with its rate (the adjustment's own rate when none is given).
        /// </summary>
        public void SaveAdjustment(string lossId, long adjustmentId, double? rate)
        {
            IDbCommand command = DBFactory.GetCommand("INSERT INTO LOSS_ADJUSTMENT (LOSS_ID, ADJ_ID, RATE) " +
                "SELECT @LossId, ADJ_ID, IsNull(@Rate, RATE) FROM ADJUSTMENT WHERE ADJ_ID = @AdjustmentId");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DBFactory.AddParameter(command, "@Rate", DbType.Double, rate.HasValue ? (object)rate.Value : DBNull.Value);
            DBFactory.AddParameter(command, "@AdjustmentId", DbType.Int64, adjustmentId);
            DBFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// The loss's adjustments (ADJ_ID, ADJ_NM, ADJ_TYPE, RATE).
        /// </summary>
        public DataTable GetAdjustments(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT LA.ADJ_ID, A.ADJ_NM, A.ADJ_TYPE, LA.RATE FROM LOSS_ADJUSTMENT LA INNER JOIN ADJUSTMENT A ON A.ADJ_ID = LA.ADJ_ID WHERE LA.LOSS_ID = @LossId");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Every downloaded adjustment (ADJ_ID, ADJ_NM, ADJ_TYPE, RATE), by name.
        /// </summary>
        public DataTable GetAdjustmentList()
        {
            return DBFactory.ExecuteTable("SELECT ADJ_ID, ADJ_NM, ADJ_TYPE, RATE FROM ADJUSTMENT ORDER BY ADJ_NM");
        }

        /// <summary>
        /// The subtotal with the loss's adjustments that are no tax (ADJ_TYPE other than T), each adding its rate in
        /// percent of the subtotal.
        /// </summary>
        public double GetGrandTotal(string lossId, double subtotal)
        {
            double rates = GetAdjustments(lossId).Rows.Cast<DataRow>().Where(row => !IsTax(row)).Sum(row => Convert.ToDouble(row["RATE"]));
            return Math.Round(subtotal * (1 + rates / 100), 2);
        }

        /// <summary>
        /// The tax of the grand total: the loss's tax adjustments (ADJ_TYPE T), each its rate in percent of the grand
        /// total; null when the loss has none.
        /// </summary>
        public double? GetTaxTotal(string lossId, double grandTotal)
        {
            DataRow[] taxes = GetAdjustments(lossId).Rows.Cast<DataRow>().Where(IsTax).ToArray();
            if (taxes.Length == 0)
                return null;
            return Math.Round(grandTotal * taxes.Sum(row => Convert.ToDouble(row["RATE"])) / 100, 2);
        }

        public static bool IsTax(DataRow adjustment)
        {
            return "T".Equals(adjustment["ADJ_TYPE"] as string, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes every adjustment of the loss (before those chosen are saved again).
        /// </summary>
        public ReturnMessage<bool> DeleteAdjustment(string lossId)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                IDbCommand command = DBFactory.GetCommand("DELETE FROM LOSS_ADJUSTMENT WHERE LOSS_ID = @LossId");
                DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
                DBFactory.ExecuteNonQuery(command);
                result.Status = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }
    }
}
