using System.Data;

namespace PredictADry.BizLogic
{
    public partial class LevelAreaLineItems
    {
        /// <summary>
        /// The worksheets of the franchise and primary account (WORKSHEET_ID, WORKSHEET_NM).
        /// </summary>
        public DataTable GetWorksheets(string franId, string primaryAccount)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT WORKSHEET_ID, WORKSHEET_NM FROM WORKSHEET_MASTER WHERE FRANID = @FranId AND PRI_ACCT_CD = @PrimaryAccount ORDER BY WORKSHEET_NM");
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            DBFactory.AddParameter(command, "@PrimaryAccount", DbType.String, primaryAccount ?? string.Empty);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The items of the worksheet (CAT_CD, ITEM_CD, ITEM_DESC, UNIT_CD).
        /// </summary>
        public DataTable GetWorksheetItems(long worksheetId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT WD.CAT_CD, WD.ITEM_CD, IM.ITEM_DESC, IM.UNIT_CD FROM WORKSHEET_DETAIL WD " +
                "LEFT JOIN ITEM_MASTER IM ON IM.CAT_CD = WD.CAT_CD AND IM.ITEM_CD = WD.ITEM_CD WHERE WD.WORKSHEET_ID = @WorksheetId ORDER BY WD.CAT_CD, WD.ITEM_CD");
            DBFactory.AddParameter(command, "@WorksheetId", DbType.Int64, worksheetId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The vendor's items whose category, code or description holds the text (CAT_CD, ITEM_CD, ITEM_DESC, UNIT_CD).
        /// </summary>
        public DataTable SearchItems(string text, string vendorCode)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT CAT_CD, ITEM_CD, ITEM_DESC, UNIT_CD FROM ITEM_MASTER WHERE IsNull(VENDOR_CODE, '') = @VendorCode " +
                "AND (CAT_CD LIKE @Text OR ITEM_CD LIKE @Text OR ITEM_DESC LIKE @Text) ORDER BY CAT_CD, ITEM_CD");
            DBFactory.AddParameter(command, "@VendorCode", DbType.String, vendorCode ?? string.Empty);
            DBFactory.AddParameter(command, "@Text", DbType.String, "%" + (text ?? string.Empty) + "%");
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The activities that the downloaded price lists price items for (ACTIVITY).
        /// </summary>
        public DataTable GetActivities()
        {
            return DBFactory.ExecuteTable("SELECT DISTINCT ACTIVITY FROM PRICE_LIST_ITEM WHERE IsNull(ACTIVITY, '') <> '' ORDER BY ACTIVITY");
        }
    }
}
