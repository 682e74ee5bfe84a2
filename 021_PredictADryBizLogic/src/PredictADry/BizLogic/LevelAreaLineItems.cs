using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The line items of the rooms of a loss (LINE_ITEM), by level and room, and the category items they are
    /// picked from (ITEM_MASTER).
    /// </summary>
    public partial class LevelAreaLineItems
    {
        public LevelAreaLineItems(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        /// <summary>
        /// The rooms of the loss by level (LEVEL_ID, AREA_ID, AREA_NM) with the count of their line items (ITEM_COUNT).
        /// </summary>
        public DataTable GetLevelDetails(string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT DA.PARENT_ID_TX AS LEVEL_ID, DA.GUID_TX AS AREA_ID, DA.AREA_NM, " +
                "(SELECT COUNT(*) FROM LINE_ITEM LI WHERE LI.PARENT_ID_TX = DA.GUID_TX AND IsNull(LI.ACTIVE, 1) = 1) AS ITEM_COUNT " +
                "FROM DRY_LEVEL DL INNER JOIN DRY_AREA DA ON DA.PARENT_ID_TX = DL.GUID_TX AND IsNull(DA.ACTIVE, 1) = 1 " +
                "WHERE DL.PARENT_ID_TX = @LossId AND IsNull(DL.ACTIVE, 1) = 1 ORDER BY DA.AREA_ID_NB");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The items of the category (CAT_CD, ITEM_CD, ITEM_DESC, UNIT_CD), to pick for a macro rule.
        /// </summary>
        public DataTable GetMacroCategories(string categoryCode)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT CAT_CD, ITEM_CD, ITEM_DESC, UNIT_CD FROM ITEM_MASTER WHERE CAT_CD = @CategoryCode ORDER BY ITEM_CD");
            DBFactory.AddParameter(command, "@CategoryCode", DbType.String, categoryCode);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The active line items of the room, with their description and unit (ITEM_DESC, UNIT_CD).
        /// </summary>
        public DataTable GetLineItems(string areaId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT LI.*, IM.ITEM_DESC, IM.UNIT_CD FROM LINE_ITEM LI " +
                "LEFT JOIN ITEM_MASTER IM ON IM.CAT_CD = LI.CAT_CD AND IM.ITEM_CD = LI.ITEM_CD " +
                "WHERE LI.PARENT_ID_TX = @AreaId AND IsNull(LI.ACTIVE, 1) = 1 ORDER BY LI.CAT_CD, LI.ITEM_CD");
            DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Saves a line item of the room: a new one when the id is empty, else the stored one of the id. The quantity
        /// is the value of the calculation (e.g. 12*10), 0 when it has none. Returns the line item's id.
        /// </summary>
        public ReturnMessage<string> AddRuleItems(string lineItemId, string areaId, string categoryCode, string itemCode, string activity,
            string notes, string calculation, string vendorCode)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                LineItem item = new LineItem(lineItemId, DBFactory);
                item.Row.PARENT_ID_TX = areaId;
                item.Row.CAT_CD = categoryCode;
                item.Row.ITEM_CD = itemCode;
                item.Row.ACTIVITY = activity ?? string.Empty;
                item.Row.NOTES = notes ?? string.Empty;
                item.Row.CALC_TX = calculation ?? string.Empty;
                item.Row.QTY = GetQuantity(calculation);
                item.Row.VENDOR_CODE = vendorCode ?? string.Empty;
                item.Save();
                result.Status = true;
                result.ReturnValue = item.LineItemId;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// The value of a line item's calculation: a number or an arithmetic expression of numbers.
        /// </summary>
        public static double GetQuantity(string calculation)
        {
            if (string.IsNullOrWhiteSpace(calculation))
                return 0;
            try
            {
                return Convert.ToDouble(new DataTable().Compute(calculation, string.Empty));
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return 0;
            }
        }

        /// <summary>
        /// Copies the line items of a room to another; returns how many were copied.
        /// </summary>
        public int CopyLineItems(string fromAreaId, string toAreaId)
        {
            DataTable items = GetLineItems(fromAreaId);
            foreach (DataRow row in items.Rows)
                AddRuleItems(string.Empty, toAreaId, row["CAT_CD"].ToString(), row["ITEM_CD"].ToString(), row["ACTIVITY"].ToString(),
                    row["NOTES"].ToString(), row["CALC_TX"].ToString(), row["VENDOR_CODE"].ToString());
            return items.Rows.Count;
        }

        /// <summary>
        /// Deletes the line item of this id.
        /// </summary>
        public void DeleteLineItem(string lineItemId)
        {
            new LineItem(lineItemId, DBFactory).Remove();
        }
    }
}
