using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ActionItemDataTable = PredictADry.BizLogic.PredictADryDataModel.ACTION_ITEMDataTable;
using ActionItemRow = PredictADry.BizLogic.PredictADryDataModel.ACTION_ITEMRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// An action item (table ACTION_ITEM): a task on a loss (PROJECT_ID) for the user or everyone, with the statuses
    /// that the users give it in ACTION_ITEM_STATUS.
    /// </summary>
    public class ActionItem : BFTableRow<ActionItemRow, ActionItemDataTable>
    {
        private ObservableCollection<Comment> _noteList;

        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public ActionItem() { }

        /// <summary>
        /// The stored action item of this id; a new one with a new id when the id is empty or not stored.
        /// </summary>
        public ActionItem(string actionId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM ACTION_ITEM WHERE GUID_TX = @ActionId");
            DBFactory.AddParameter(command, "@ActionId", DbType.String, actionId ?? string.Empty);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = string.IsNullOrEmpty(actionId) ? Guid.NewGuid().ToString() : actionId;
                Row.IS_UPLOADED = false;
            }
        }

        public string ActionID
        {
            get { return Row.GUID_TX; }
        }

        /// <summary>
        /// Ticked in the list of the action-item screen, for the status buttons.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// The status that the current user gave the item (C created, A acknowledged, D done, I ignored).
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// The notes of the item (its COMMENTS of type ACTIONITEM), as the action-item screen shows them; set to null to
        /// read them again.
        /// </summary>
        public ObservableCollection<Comment> NoteList
        {
            get
            {
                if (_noteList == null)
                {
                    IDbCommand command = DBFactory.GetCommand("SELECT GUID_TX FROM COMMENTS WHERE PARENT_ID_TX = @ActionId AND PARENT_TYPE = @ActionItem ORDER BY TIMESTAMP_DT");
                    DBFactory.AddParameter(command, "@ActionId", DbType.String, ActionID);
                    DBFactory.AddParameter(command, "@ActionItem", DbType.String, "ACTIONITEM");
                    _noteList = new ObservableCollection<Comment>(DBFactory.ExecuteTable(command).Rows.Cast<DataRow>()
                        .Select(row => new Comment(row["GUID_TX"].ToString(), DBFactory)));
                }
                return _noteList;
            }
            set { _noteList = value; }
        }

        /// <summary>
        /// Saves the item; it is uploaded again with the next upload of its loss.
        /// </summary>
        public override void Save()
        {
            Row.IS_UPLOADED = false;
            base.Save();
        }
    }
}
