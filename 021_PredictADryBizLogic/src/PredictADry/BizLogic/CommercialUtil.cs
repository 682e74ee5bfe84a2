using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using Model = PredictADry.BizLogic.PredictADryDataModel;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// What a user put on a loss on a day (table COMMERCIAL_SAVED_ITEM): the parent of its lines.
    /// </summary>
    public class CommercialSavedItem : BFTableRow<Model.COMMERCIAL_SAVED_ITEMRow, Model.COMMERCIAL_SAVED_ITEMDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public CommercialSavedItem() { }

        /// <summary>
        /// The saved item of this id.
        /// </summary>
        public CommercialSavedItem(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            SetRow(CommercialUtil.Command(dbFactory, "SELECT * FROM COMMERCIAL_SAVED_ITEM WHERE GUID_TX = @p0", globalId));
        }

        /// <summary>
        /// The active saved item of the loss, day and user; a new one when there is none.
        /// </summary>
        public CommercialSavedItem(string lossId, string date, string userId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = CommercialUtil.Command(dbFactory, "SELECT * FROM COMMERCIAL_SAVED_ITEM WHERE PROJECT_ID = @p0 AND USER_ID = @p1 AND ACTIVE = 1", lossId, userId);
            DateTime day = Convert.ToDateTime(date).Date;
            command.CommandText += " AND TIMESTAMP >= @p2 AND TIMESTAMP < @p3";
            dbFactory.AddParameter(command, "@p2", DbType.DateTime, day);
            dbFactory.AddParameter(command, "@p3", DbType.DateTime, day.AddDays(1));
            SetRow(command);
            if (NewRow)
                Row.GUID_TX = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// A line of a saved item (table COMMERCIAL_SAVED_ITEMS): an item and its quantity.
    /// </summary>
    public class CommercialSavedItems : BFTableRow<Model.COMMERCIAL_SAVED_ITEMSRow, Model.COMMERCIAL_SAVED_ITEMSDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public CommercialSavedItems() { }

        public CommercialSavedItems(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            SetRow(CommercialUtil.Command(dbFactory, "SELECT * FROM COMMERCIAL_SAVED_ITEMS WHERE GUID_TX = @p0", globalId));
        }

        /// <summary>
        /// The line of the item in the saved item; a new one when there is none.
        /// </summary>
        public CommercialSavedItems(string parentId, string itemId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            SetRow(CommercialUtil.Command(dbFactory, "SELECT * FROM COMMERCIAL_SAVED_ITEMS WHERE PARENT_ID = @p0 AND ITEM_ID = @p1", parentId, itemId));
            if (NewRow)
                Row.GUID_TX = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// The commercial items of a loss: the catalogue (COMMERCIAL_ITEM) with what was put on the loss per day.
    /// </summary>
    public class CommercialUtil
    {
        public CommercialUtil(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The active lines put on the loss, on a day or all ("All"): GUID_TX, DETAILID, PROJECT_ID, TIMESTAMP, ITEM_ID,
        /// ITEM_QTY and the item's NAME, DESCRIPTION, TYPE, SUBTYPE.
        /// </summary>
        public DataTable GetCommercialSavedItemList(string lossId, string date)
        {
            IDbCommand command = Command(Bridge.DBFactory, "SELECT S.GUID_TX, D.GUID_TX AS DETAILID, S.PROJECT_ID, S.TIMESTAMP, D.ITEM_ID, D.ITEM_QTY, "
                + "C.NAME, C.DESCRIPTION, C.TYPE, C.SUBTYPE FROM COMMERCIAL_SAVED_ITEM S INNER JOIN COMMERCIAL_SAVED_ITEMS D ON D.PARENT_ID = S.GUID_TX "
                + "INNER JOIN COMMERCIAL_ITEM C ON C.ID = D.ITEM_ID WHERE S.PROJECT_ID = @p0 AND S.ACTIVE = 1 AND D.ACTIVE = 1", lossId);
            DateTime day;
            if (DateTime.TryParse(date, out day))
            {
                command.CommandText += " AND S.TIMESTAMP >= @p1 AND S.TIMESTAMP < @p2";
                Bridge.DBFactory.AddParameter(command, "@p1", DbType.DateTime, day.Date);
                Bridge.DBFactory.AddParameter(command, "@p2", DbType.DateTime, day.Date.AddDays(1));
            }
            command.CommandText += " ORDER BY S.TIMESTAMP, C.NAME";
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The days on which something active was put on the loss (TIMESTAMP, the day as a date), newest first.
        /// </summary>
        public DataTable GetCommercialSavedItemListDates(string lossId)
        {
            DataTable dates = new DataTable();
            dates.Columns.Add("TIMESTAMP", typeof(string));
            DataTable saved = Bridge.DBFactory.ExecuteTable(Command(Bridge.DBFactory,
                "SELECT TIMESTAMP FROM COMMERCIAL_SAVED_ITEM WHERE PROJECT_ID = @p0 AND ACTIVE = 1 ORDER BY TIMESTAMP DESC", lossId));
            foreach (DataRow row in saved.Rows)
            {
                string day = Convert.ToDateTime(row["TIMESTAMP"]).ToShortDateString();
                if (dates.Select("TIMESTAMP = '" + day + "'").Length == 0)
                    dates.Rows.Add(day);
            }
            return dates;
        }

        /// <summary>
        /// The catalogue (ID, NAME, DESCRIPTION, TYPE, SUBTYPE) with the quantity the user put on the loss that day (ITEM_QTY).
        /// </summary>
        public DataTable GetCommercialItemList(string lossId, string date, string userId)
        {
            DataTable items = Bridge.DBFactory.ExecuteTable("SELECT ID, NAME, DESCRIPTION, TYPE, SUBTYPE FROM COMMERCIAL_ITEM ORDER BY TYPE, NAME");
            items.Columns.Add("ITEM_QTY", typeof(double));
            DateTime day;
            CommercialSavedItem saved = DateTime.TryParse(date, out day) ? new CommercialSavedItem(lossId, date, userId, Bridge.DBFactory) : null;
            foreach (DataRow item in items.Rows)
            {
                CommercialSavedItems line = saved != null && saved.IsExists ? new CommercialSavedItems(saved.Row.GUID_TX, item["ID"].ToString(), Bridge.DBFactory) : null;
                item["ITEM_QTY"] = line != null && line.IsExists && line.Row.ACTIVE ? line.Row.ITEM_QTY : 0d;
            }
            return items;
        }

        /// <summary>
        /// True while the saved item has an active line.
        /// </summary>
        public bool IsOtherChildDataPresent(string savedItemId)
        {
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(Command(Bridge.DBFactory,
                "SELECT COUNT(*) FROM COMMERCIAL_SAVED_ITEMS WHERE PARENT_ID = @p0 AND ACTIVE = 1", savedItemId))) > 0;
        }

        internal static IDbCommand Command(GenericDataFactory dbFactory, string sql, params string[] values)
        {
            IDbCommand command = dbFactory.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                dbFactory.AddParameter(command, "@p" + i, DbType.String, values[i] ?? string.Empty);
            return command;
        }
    }
}
