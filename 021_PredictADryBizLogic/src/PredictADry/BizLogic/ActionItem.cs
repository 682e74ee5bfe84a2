using System;
using System.Collections.ObjectModel;
using System.Data;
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
        /// The notes of the item, as the action-item screen shows them.
        /// </summary>
        public ObservableCollection<Comment> NoteList { get; set; }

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
