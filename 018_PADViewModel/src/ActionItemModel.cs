using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;

namespace PADViewModel
{
    /// <summary>
    /// The action items of the loss, or of every loss (IsGlobalAction), with the status the user gave each: the list
    /// of the action-item screen, filtered by its option (All, Device) and without the ignored ones when asked.
    /// </summary>
    public class ActionItemModel : ViewModelBase
    {
        #region Constants
        private const string CON_OPTION_DEVICE = "Device";
        private const string CON_STATUS_IGNORED = "I";
        #endregion

        #region Fields
        private bool _isGlobalAction;
        private bool _isIgnoredExcluded;
        private string _currentOption;
        private List<ActionItem> _actionItemList;
        private ICollectionView _actionItemListView;
        #endregion

        public ActionItemModel(Loss loss, DataManager dataManager) : base(loss, dataManager)
        {
            TempActionItemID = string.Empty;
        }

        #region Properties
        /// <summary>
        /// True for the action items of every loss rather than the current loss's.
        /// </summary>
        public bool IsGlobalAction
        {
            get { return _isGlobalAction; }
            set
            {
                _isGlobalAction = value;
                Reload();
            }
        }

        public bool IsIgnoredExcluded
        {
            get { return _isIgnoredExcluded; }
            set
            {
                _isIgnoredExcluded = value;
                RefreshView();
            }
        }

        /// <summary>
        /// All, or Device for the items made on this device only.
        /// </summary>
        public string CurrentOption
        {
            get { return _currentOption; }
            set
            {
                _currentOption = value;
                RefreshView();
            }
        }

        public ActionItem CurrentActionItem { get; set; }

        /// <summary>
        /// The id of the action item that SaveActionItem made last, for its upload.
        /// </summary>
        public string TempActionItemID { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        public List<ActionItem> ActionItemList
        {
            get
            {
                if (_actionItemList == null)
                {
                    DataTable rows = PADDataManager.ActionUtils.GetActionItems(IsGlobalAction || CurrentLoss == null ? string.Empty : CurrentLoss.GlobalId);
                    _actionItemList = rows.Rows.Cast<DataRow>().Select(row => new ActionItem(row["GUID_TX"].ToString(), PADDataManager.DBFactory)
                    {
                        Status = row["STATUS_CD"].ToString()
                    }).ToList();
                }
                return _actionItemList;
            }
        }

        public ICollectionView ActionItemListView
        {
            get
            {
                if (_actionItemListView == null)
                {
                    _actionItemListView = CollectionViewSource.GetDefaultView(ActionItemList);
                    _actionItemListView.Filter = item => Shows((ActionItem)item);
                }
                return _actionItemListView;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Makes an action item of the loss (none for the global list) for everyone or, when private, the user.
        /// </summary>
        public void SaveActionItem(bool isPrivate, string name, DateTime? dueDateUtc)
        {
            ActionItem item = new ActionItem(string.Empty, PADDataManager.DBFactory);
            item.Row.ACT_NM = name;
            item.Row.ACTIVE = true;
            item.Row.PROJECT_ID = IsGlobalAction || CurrentLoss == null ? string.Empty : CurrentLoss.GlobalId;
            item.Row.CREATED_BY = UserData.Username;
            item.Row.IS_DEVICE = true;
            item.Row.IS_PRIVATE = isPrivate;
            item.Row.CREATION_DT = DateTime.Now;
            item.Row.CREATION_USER_ID = UserData.UserId.ToString();
            item.Row.PRI_ACCT_CD = UserData.PrimaryAccount;
            item.Row.ASSIGN_ID = "-99";
            item.Row.ASSIGN_NM = "Everyone";
            if (dueDateUtc.HasValue)
                item.Row.DUE_DT = dueDateUtc.Value;
            item.Save();
            SaveActionItemStatus(item.ActionID, "C", DateTime.UtcNow);
            TempActionItemID = item.ActionID;
            Reload();
        }

        public void SaveActionItemStatus(string actionId, string status, DateTime statusDateUtc)
        {
            PADDataManager.ActionUtils.SaveActionItemStatus(actionId, status, statusDateUtc);
        }

        /// <summary>
        /// Gives the ticked action items the status.
        /// </summary>
        public void SaveActionItemsStatus(string status)
        {
            foreach (ActionItem item in ActionItemList.Where(item => item.IsChecked))
            {
                SaveActionItemStatus(item.ActionID, status, DateTime.UtcNow);
                item.Status = status;
            }
            RefreshView();
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        public void ClearCheckStatus()
        {
            foreach (ActionItem item in ActionItemList)
                item.IsChecked = false;
            RefreshView();
        }

        /// <summary>
        /// Deletes the ticked action items.
        /// </summary>
        public void DeleteActionItems()
        {
            foreach (ActionItem item in ActionItemList.Where(item => item.IsChecked))
                PADDataManager.ActionUtils.DeleteActionItem(item.ActionID);
            Reload();
        }

        private bool Shows(ActionItem item)
        {
            if (IsIgnoredExcluded && item.Status == CON_STATUS_IGNORED)
                return false;
            return CurrentOption != CON_OPTION_DEVICE || (!item.Row.IsNull("IS_DEVICE") && item.Row.IS_DEVICE);
        }

        private void Reload()
        {
            _actionItemList = null;
            _actionItemListView = null;
            OnPropertyChanged("ActionItemListView");
        }

        private void RefreshView()
        {
            if (_actionItemListView != null)
                _actionItemListView.Refresh();
            OnPropertyChanged("ActionItemListView");
        }
        #endregion
    }
}
