using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The action items that the loss explorer lists: those of the current loss, or of every loss (the global list),
    /// with the status the user gave each (C created, A acknowledged, D done, I ignored).
    /// </summary>
    public class ActionModel : ViewModelBase
    {
        public ActionModel(Loss currentLoss, DataManager manager) : base(currentLoss, manager)
        {
            ActionItemList = new ObservableCollection<ActionItemData>();
        }

        #region Properties
        public ObservableCollection<ActionItemData> ActionItemList { get; private set; }

        /// <summary>
        /// True while the list holds the action items of every loss.
        /// </summary>
        public bool IsGlobalAction { get; set; }

        /// <summary>
        /// True when an action item is neither acknowledged, done nor ignored.
        /// </summary>
        public bool IsAnyPending
        {
            get { return ActionItemList.Any(item => item.Status == "C"); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the action items of the current loss, or of every loss while IsGlobalAction is set.
        /// </summary>
        public void Load()
        {
            ActionItemList.Clear();
            DataTable items = PADDataManager.ActionUtils.GetActionItems(IsGlobalAction || CurrentLoss == null ? string.Empty : CurrentLoss.GlobalId);
            foreach (DataRow row in items.Rows)
                ActionItemList.Add(new ActionItemData
                {
                    ActionID = row["GUID_TX"].ToString(),
                    LossId = row["PROJECT_ID"].ToString(),
                    ActionName = row["ACT_NM"].ToString(),
                    Status = row["STATUS_CD"].ToString()
                });
            OnPropertyChanged("ActionItemList");
            OnPropertyChanged("IsAnyPending");
        }

        /// <summary>
        /// Gives the checked action items this status and reads the list again.
        /// </summary>
        public void SaveActionItemsStatus(string status)
        {
            foreach (ActionItemData item in ActionItemList.Where(i => i.IsChecked).ToList())
                PADDataManager.ActionUtils.SaveActionItemStatus(item.ActionID, status, DateTime.UtcNow);
            Load();
        }

        /// <summary>
        /// Deletes the checked action items and reads the list again.
        /// </summary>
        public void DeleteCheckedItems()
        {
            foreach (ActionItemData item in ActionItemList.Where(i => i.IsChecked).ToList())
                PADDataManager.ActionUtils.DeleteActionItem(item.ActionID);
            Load();
        }

        public void ClearCheckStatus()
        {
            foreach (ActionItemData item in ActionItemList)
                item.IsChecked = false;
        }
        #endregion
    }

    /// <summary>
    /// An action item in the list, checked to change its status.
    /// </summary>
    public class ActionItemData : PropertyBase
    {
        private bool _isChecked;

        public string ActionID { get; set; }
        public string LossId { get; set; }
        public string ActionName { get; set; }
        public string Status { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
    }
}
