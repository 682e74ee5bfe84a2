/*
 * Backs a WPF control that manages action items for the currently selected loss. When the control
 * loads, it builds an ActionItemModel from that loss and the shared data utility, binds the model
 * to the pupActionItems popup, and creates rule-driven action items. The button handlers then add
 * items, change the status of checked items, delete them or download them, and each path passes
 * the affected ids to DownLoadDataUtil for upload. The notes popup edits Comment records attached
 * to the current action item. Most handlers dereference ActionModel and _currentloss, so they
 * depend on UserControl_Loaded having run first.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenveTo.DataLayer;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using ActionItem = PredictADry.BizLogic.ActionItem;
using Comment = PredictADry.BizLogic.Comment;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucActionItems.xaml
    /// </summary>
    public partial class ucActionItems : UserControl, ILoss, IUpdateStatus
    {
        #region constructor
        public ucActionItems()
        {
            InitializeComponent();
            // The shared style dictionary is merged only when Utils returns one; otherwise the
            // control keeps just its own XAML resources.
            var resourceDictionary = Utils.GetStyleResource();
            if (resourceDictionary != null)
                Resources.MergedDictionaries.Add(resourceDictionary);
        }
        #endregion

        public System.Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }

        #region Member Variables

        private bool _downloadSource = false;
        /// <summary>
        /// Set in UserControl_Loaded from the globally selected loss. Its GlobalId is the project
        /// id for generated items, note comments and downloads, and it is null before the control
        /// loads.
        /// </summary>
        public PredictADry.BizLogic.Loss _currentloss;
        private PADViewModel.ActionItemModel _actionModel;
        #endregion
        #region Properties

        public PredictADry.BizLogic.Loss Loss { get; set; }

        private bool DownloadSource
        {
            get
            {
                return _downloadSource;
            }
            set { _downloadSource = value; }
        }
        #endregion

        #region Events

        private event InvokeMessageDelegate _invokeMessage;
        /// <summary>
        /// The custom accessors forward subscriptions to the private backing event, which
        /// OnInvokeMessage raises.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage
        {

            add
            {
                _invokeMessage += value;
            }
            remove
            {
                _invokeMessage -= value;
            }
        }

        #region invoke messages to the parent window for display

        /// <summary>
        /// With no subscriber, the message is silently dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Produces "Exception : &lt;message&gt;, Target: &lt;method&gt;", where TargetSite can be
        /// null and then gives "Unknown".
        /// </summary>
        protected void OnInvokeMessage(Exception ex, MessageSensitivity sensitivity)
        {
            string targetName = "Unknown";
            if (ex.TargetSite != null)
                targetName = ex.TargetSite.Name;
            string exceptionMessage = string.Format("Exception : {0}, Target: {1}", ex.Message, targetName);
            OnInvokeMessage(exceptionMessage, sensitivity);
        }
        #endregion
        #endregion
        #region Actions
        public Action UpdateWorkflowStatus { get; set; }
        /// <summary>
        /// Lets the parent window refresh its workflow state after an action item is added and
        /// uploaded.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
        #endregion
        #region Delegates
        public PAD.Loss.ucLossExplorer LossModule { get; set; }
        #endregion

        #region LoadContentmethod
        public Action<string> LoadContentMethod { get; set; }
        private void OnLoadContentMethod(string contentName)
        {
            if (LoadContentMethod != null)
            {
                LoadContentMethod(contentName);
            }
        }
        #endregion
        #region Action Item

        /// <summary>
        /// The model is replaced on load and again after a download. The setter raises no change
        /// notification, so every replacement is followed by setting pupActionItems.DataContext
        /// explicitly.
        /// </summary>
        public PADViewModel.ActionItemModel ActionModel
        {
            get { return _actionModel; }
            set { _actionModel = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _currentloss = PAD.DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss;
                // A new model is built on each load, and the parent's UpdateWorkflowStatus
                // callback is passed to it so the model can signal the same callback.
                PADViewModel.ActionItemModel actionModel = new PADViewModel.ActionItemModel
                    (_currentloss, PAD.DataAccessors.PADDataManager.DataUtil);
                actionModel.UpdateWorkflowStatus = this.UpdateWorkflowStatus;
                ActionModel = actionModel;
                // Non-global mode scopes note ProjectIds, uploads and downloads to the current
                // loss instead of the GLOBAL scope.
                ActionModel.IsGlobalAction = false;
                this.pupActionItems.DataContext = ActionModel;
                if (GenerateAutoActionItem(actionModel))
                {

                }
                // The first option is checked only after ActionModel is assigned, because
                // radFlow1_Checked writes to ActionModel.CurrentOption.
                radFlow1.IsChecked = true;
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex, MessageSensitivity.NotSensitive);
            }
        }

        /// <summary>
        /// Reads the ACTITEM rule rows for the loss and skips any whose TEXT_MESSAGE was already
        /// generated for this user. For each other row it runs QUERY_TX with the loss id
        /// substituted, and when that query reports a value it saves a private device action item
        /// assigned to everyone. It then records status "C" for the new item. It returns true if at
        /// least one item was created. Any exception returns false, but items saved before the
        /// failure remain saved. For example, with three rows (one already generated, one with an
        /// empty query, one whose query returns true), one item is created and the method returns
        /// true.
        /// </summary>
        public bool GenerateAutoActionItem(PADViewModel.ActionItemModel actionmodel)
        {
            try
            {
                System.Data.DataTable dtActionItem = PADDataManager.DataUtil.RuleManagementUtils.GetRuleStatusTableByTextCode(_currentloss.GlobalId, "ACTITEM");
                bool hascreated = false;
                foreach (System.Data.DataRow drActionItem in dtActionItem.Rows)
                {
                    //Check whether the action item is created already
                    bool isGenerated = PADDataManager.DataUtil.ActionUtils.GetAutoAIStatus(UserData.Username, _currentloss.GlobalId, drActionItem["TEXT_MESSAGE"].ToString());
                    // Deduplication is keyed on user, loss id and message text, so two rules with
                    // the same TEXT_MESSAGE count as one.
                    if (isGenerated == false)
                    {
                        //Generate the action item
                        string actionItemQueryText = drActionItem["QUERY_TX"].ToString();
                        if (!string.IsNullOrEmpty(actionItemQueryText))
                        {
                            // Every "{0}" in the rule's query text is replaced with the loss
                            // GlobalId before the query runs.
                            actionItemQueryText = actionItemQueryText.Replace("{0}", _currentloss.GlobalId);
                            bool hasRetVal = PADDataManager.DataUtil.CommonDataUtils.GetQueryValue(actionItemQueryText);
                            if (hasRetVal)
                            {

                                ActionItem ai = new ActionItem(string.Empty, PADDataManager.DataUtil.DBFactory);
                                ai.Row.ACT_NM = drActionItem["TEXT_MESSAGE"].ToString();
                                ai.Row.ACT_DESC = drActionItem["TEXT_CODE"].ToString();
                                ai.Row.ACTIVE = true;
                                ai.Row.PROJECT_ID = _currentloss.GlobalId;
                                ai.Row.CREATED_BY = PredictADry.GlobalShare.UserData.Username;
                                ai.Row.IS_DEVICE = true;
                                ai.Row.IS_PRIVATE = true;
                                ai.Row.CREATION_DT = DateTime.Now;
                                ai.Row.CREATION_USER_ID = PredictADry.GlobalShare.UserData.UserId.ToString();
                                ai.Row.PRI_ACCT_CD = PredictADry.GlobalShare.UserData.PrimaryAccount;

                                //Assign everyone
                                ai.Row.ASSIGN_ID = "-99";
                                ai.Row.ASSIGN_NM = "Everyone";
                                ai.Save();
                                actionmodel.SaveActionItemStatus(ai.Row.GUID_TX, "C", DateTime.UtcNow);
                                hascreated = true;
                            }
                        }
                    }
                }
                return hascreated;
            }
            catch { return false; }
        }


        private void lstOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void imgAINotes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked image's Tag carries the action id, matched by exact string comparison.
            // If nothing matches, the popup still opens and the list keeps whatever ItemsSource it
            // had before.
            string actionId = (sender as Image).Tag.ToString();
            ActionModel.CurrentActionItem = ActionModel.ActionItemList.FirstOrDefault(ai => ai.ActionID.Equals(actionId));
            if (ActionModel.CurrentActionItem != null)
            {
                lvActionItemNotes.ItemsSource = ActionModel.CurrentActionItem.NoteList;
            }
            pupActionItemNotes.IsOpen = true;
        }

        private void btnAINoteNew_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection makes the next save create a new comment, because
            // btnAINoteSave_Click passes an empty id when nothing is selected.
            txtAINote.Text = string.Empty;
            lvActionItemNotes.SelectedIndex = -1;
        }

        /// <summary>
        /// The selected comment's id is reused, so the save overwrites that note; with no
        /// selection, an empty id is passed for a new comment. This requires CurrentActionItem to
        /// be set, which only happens through imgAINotes_MouseDown finding a match.
        /// </summary>
        private void btnAINoteSave_Click(object sender, RoutedEventArgs e)
        {
            Comment selectedComment = lvActionItemNotes.SelectedItem as Comment;
            string commentId = "";
            if (selectedComment != null)
            {
                commentId = selectedComment.Id;
            }
            Comment tempComment = new Comment(commentId, PAD.DataAccessors.PADDataManager.DataUtil.DBFactory);
            tempComment.CommentText = txtAINote.Text.Trim();
            tempComment.ParentId = ActionModel.CurrentActionItem.ActionID;
            if (ActionModel.IsGlobalAction)
            {
                // Global actions store notes under the project id "GLOBAL" instead of a loss id.
                tempComment.ProjectId = "GLOBAL";
            }
            else
            {
                tempComment.ProjectId = _currentloss.GlobalId;
            }
            tempComment.ParentType = "ACTIONITEM";
            tempComment.Save();
            // NoteList is cleared and then read back into ItemsSource, so the list is rebound from
            // whatever the property returns after the save.
            ActionModel.CurrentActionItem.NoteList = null;
            lvActionItemNotes.ItemsSource = ActionModel.CurrentActionItem.NoteList;
            txtAINote.Text = string.Empty;
        }

        private void lvActionItemNotes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Comment selectedComment = lvActionItemNotes.SelectedItem as Comment;
            if (selectedComment != null)
            {
                txtAINote.Text = selectedComment.CommentText;
            }
        }

        private void btnAINoteDelete_Click(object sender, RoutedEventArgs e)
        {
            Comment selectedComment = lvActionItemNotes.SelectedItem as Comment;
            string strId = "";
            if (selectedComment != null)
            {
                strId = selectedComment.Id;
            }
            // A Comment is built from the selected note's id, or an empty id when none is
            // selected, and Remove is called on it. The text and parent fields are filled in as
            // they are for a save.
            Comment tempComment = new Comment(strId, PAD.DataAccessors.PADDataManager.DataUtil.DBFactory);
            tempComment.CommentText = txtAINote.Text.Trim();
            tempComment.ParentId = ActionModel.CurrentActionItem.ActionID;
            tempComment.ParentType = "ACTIONITEM";
            tempComment.Remove();
            ActionModel.CurrentActionItem.NoteList = null;
            lvActionItemNotes.ItemsSource = ActionModel.CurrentActionItem.NoteList;
            txtAINote.Text = string.Empty;
        }

        private void btnAINoteClose_Click(object sender, RoutedEventArgs e)
        {
            pupActionItemNotes.IsOpen = false;
            txtAINote.Text = string.Empty;
        }

        /// <summary>
        /// Names that are empty or only whitespace are rejected. The due date then takes one of
        /// four cases: date and time, time only, date only, or neither.
        /// </summary>
        private void btnActionAdd_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtActionName.Text.Trim()))
            {
                WPFWindow.wndMessageBox.Instance.ShowMessage("Please enter a valid action item name.");
                return;
            }

            DateTime? dueDT = null;
            if (duedate.SelectedDate.HasValue && duetime.SelectedDateTime.HasValue)
            {

                DateTime date = duedate.SelectedDate.Value;
                DateTime time = duetime.SelectedDateTime.Value;
                // The date part comes from the date picker and the clock part from the time
                // picker. Both are formatted with the invariant culture and parsed back as local
                // time, so seconds are dropped. For example, a 2:30:45 PM pick becomes "MM/dd/yyyy
                // 02:30 PM" and is then converted to UTC.
                String dtStr = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " " + time.ToString("hh:mm tt", CultureInfo.InvariantCulture); // The local Time
                dueDT = Convert.ToDateTime(dtStr, CultureInfo.InvariantCulture);
                if (dueDT.HasValue)
                    dueDT = dueDT.Value.ToUniversalTime();
            }

            if (!duedate.SelectedDate.HasValue && duetime.SelectedDateTime.HasValue)
            {
                // With only a time chosen, today's local date is used.
                DateTime date = DateTime.Now;
                DateTime time = duetime.SelectedDateTime.Value;
                String dtStr = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " " + time.ToString("hh:mm tt", CultureInfo.InvariantCulture); // The local Time
                dueDT = Convert.ToDateTime(dtStr, CultureInfo.InvariantCulture);
                if (dueDT.HasValue)
                    dueDT = dueDT.Value.ToUniversalTime();
            }

            if (duedate.SelectedDate.HasValue && !duetime.SelectedDateTime.HasValue)
            {
                DateTime date = duedate.SelectedDate.Value;
                // With only a date chosen, the time of day is taken from the date value itself.
                String dtStr = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + " " + date.ToString("hh:mm tt", CultureInfo.InvariantCulture); // The local Time
                dueDT = Convert.ToDateTime(dtStr, CultureInfo.InvariantCulture);
                if (dueDT.HasValue)
                    dueDT = dueDT.Value.ToUniversalTime();
            }

            // SaveActionItem leaves the new item's id in TempActionItemID. The id is read and then
            // cleared so a later add cannot upload it again. The workflow callback fires only when
            // the upload reports success.
            ActionModel.SaveActionItem(rbActionPrivate.IsChecked.Value, txtActionName.Text, dueDT);
            string strAIs = ActionModel.TempActionItemID;
            ActionModel.TempActionItemID = string.Empty;
            txtActionName.Text = string.Empty;
            ReturnMessage<bool> retVal = PAD.DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(strAIs, ActionModel.IsGlobalAction);
            if (retVal.Status)
            {
                OnUpdateWorkflowStatus();
            }
        }

        /// <summary>
        /// Builds a comma-separated list of checked action ids, always empty in global mode. For
        /// example, checked A1 and A3 give ",A1,A3", which becomes "A1,A3" once the leading comma
        /// is removed. With nothing checked, Remove on the empty string throws, the exception is
        /// swallowed, and "" is returned.
        /// </summary>
        private string GetCheckedActionIds(bool isglobalaction)
        {
            if (isglobalaction)
                return string.Empty;

            string actionIds = "";
            foreach (var item in ActionModel.ActionItemList)
            {
                if (item.IsChecked)
                {
                    actionIds = actionIds + "," + item.ActionID;
                }
            }
            try
            {
                actionIds = actionIds.Remove(0, 1);
            }
            catch
            {

            }
            return actionIds;
        }

        private void btnActionAck_Click(object sender, RoutedEventArgs e)
        {
            string actionIds = GetCheckedActionIds(ActionModel.IsGlobalAction);
            if (string.IsNullOrEmpty(actionIds))
            {
                OnInvokeMessage("No items are selected.", MessageSensitivity.NotSensitive);
                return;
            }

            // The status is saved before the upload and the checks are cleared after it, because
            // SaveActionItemsStatus and GetCheckedActionIds both depend on the items' checked
            // state. Done ("D") and Ignore ("I") follow the same order.
            ActionModel.SaveActionItemsStatus("A");
            PAD.DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(actionIds, ActionModel.IsGlobalAction);
            ActionModel.ClearCheckStatus();
        }

        private void btnActionDone_Click(object sender, RoutedEventArgs e)
        {
            string actionIds = GetCheckedActionIds(ActionModel.IsGlobalAction);
            if (string.IsNullOrEmpty(actionIds))
            {
                OnInvokeMessage("No items are selected.", MessageSensitivity.NotSensitive);
                return;
            }

            ActionModel.SaveActionItemsStatus("D");
            PAD.DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(actionIds, ActionModel.IsGlobalAction);
            ActionModel.ClearCheckStatus();
        }

        private void btnActionIgnore_Click(object sender, RoutedEventArgs e)
        {
            string actionIds = GetCheckedActionIds(ActionModel.IsGlobalAction);
            if (string.IsNullOrEmpty(actionIds))
            {
                OnInvokeMessage("No items are selected.", MessageSensitivity.NotSensitive);
                return;
            }

            ActionModel.SaveActionItemsStatus("I");
            PAD.DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(actionIds, ActionModel.IsGlobalAction);
            ActionModel.ClearCheckStatus();
            try
            {
                // Raising a change for ActionItemListView asks the bound view to refresh after
                // items are ignored; any exception from that is discarded.
                ActionModel.OnPropertyChanged("ActionItemListView");
            }
            catch
            { }
        }

        private void btnActionDelete_Click(object sender, RoutedEventArgs e)
        {
            string actionIds = GetCheckedActionIds(ActionModel.IsGlobalAction);
            if (!string.IsNullOrEmpty(actionIds))
            {
                // The checked ids are uploaded first, and then the items are deleted from the
                // model. In global mode the id list is empty, so this always shows the prompt
                // instead.
                PAD.DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(actionIds, ActionModel.IsGlobalAction);
                ActionModel.DeleteActionItems();
            }
            else
                WPFWindow.wndMessageBox.Instance.ShowMessage("Please select the action items to delete.");
        }

        private void btnActionItemClose_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region Action Item

        private void btnDownloadAI_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lossIds = string.Empty;
                // An empty lossIds is passed in global mode; otherwise only the current loss's
                // items are requested.
                if (!ActionModel.IsGlobalAction)
                    lossIds = _currentloss.GlobalId;
                // The progress bar is shown before the download call and collapsed on both the
                // success path and the exception path.
                cpb.Visibility = Visibility.Visible;
                ReturnMessage<bool> retVal = PAD.DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.DownloadActionItems(lossIds);
                if (retVal.Status)
                {
                    // The global flag is kept across the model rebuild so the refreshed view stays
                    // in the same scope.
                    bool isGlobalAction = ActionModel.IsGlobalAction;
                    PADViewModel.ActionItemModel actionModel = new PADViewModel.ActionItemModel
                        (_currentloss, PAD.DataAccessors.PADDataManager.DataUtil);
                    ActionModel = actionModel;
                    ActionModel.IsGlobalAction = isGlobalAction;
                    this.pupActionItems.DataContext = ActionModel;
                    ActionModel.IsIgnoredExcluded = false;
                    // retVal.Tag carries the count of downloaded items for the message.
                    OnInvokeMessage(string.Format("{0} action items downloaded from server.", retVal.Tag.ToString()), MessageSensitivity.NotSensitive);
                }
                cpb.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                cpb.Visibility = Visibility.Collapsed;
                OnInvokeMessage(ex, MessageSensitivity.NotSensitive);
            }
        }

        private void radFlow1_Checked(object sender, RoutedEventArgs e)
        {
            // The option is taken from the radio button's Content text, so that text is what the
            // model receives.
            ActionModel.CurrentOption = (sender as RadioButton).Content.ToString();
        }

        #endregion
    }
}
