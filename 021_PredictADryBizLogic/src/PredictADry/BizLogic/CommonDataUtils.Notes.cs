using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The pick lists (table PICKLIST) that the notes screen offers: the note categories (27) and visibilities (75).
    /// </summary>
    public partial class CommonDataUtils
    {
        #region Pick lists
        /// <summary>
        /// The active items of a pick list, in their order: code (ListCode) and text (ListDesc).
        /// </summary>
        public static DataTable GetPickListItems(int pickListId)
        {
            try
            {
                GenericDataFactory dbFactory = DataManager.DbFactory;
                IDbCommand command = dbFactory.GetCommand("SELECT PLST_CD_TX AS ListCode, PLST_DS_TX AS ListDesc FROM PICKLIST " +
                    "WHERE PLST_ID_NB = @PickListId AND ISNULL(ACTIVE, 1) = 1 ORDER BY SORT_NB");
                dbFactory.AddParameter(command, "@PickListId", DbType.Int32, pickListId);
                return dbFactory.ExecuteTable(command);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new DataTable();
            }
        }
        #endregion
    }
}
