/*
 * Code-behind for a WPF user control that lets the user pick or create a drying chamber for the
 * current loss, and confirm or undo its dry-out. On Loaded it builds a DryingChamberModel as the
 * DataContext and an AlertModel for the alert list, and binds the asset popup to a lazily created
 * AssetModel. It then selects the chamber of the current floor selection when there is one.
 * btnDryoutChamber_Click starts a confirmation after a yes/no prompt. It either finishes at once
 * or opens the pupAsset popup for an MM goals comment or an equipment transfer, and then waits for
 * btnDone_Click. Both paths end in SetConfirmDryOut, which applies the time chosen in the date and
 * time pickers and runs the model's ConfirmDryout command.
 */
using PAD.Mitigation;
using System;
using System.Collections.Generic;
using System.Linq;
using static PredictADry.BizLogic.PredictADryDataModel;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PAD.DataAccessors;
using PADViewModel;
using ZenveTo.Common.Utils;
using WPFWindow;
using ZenveTo.BaseClasses;
using PAD.Loss;
using System.Windows.Media.Animation;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucDryingChambers.xaml
    /// </summary>
    public partial class ucDryingChambers : System.Windows.Controls.UserControl, ILoss, IUpdateStatus
    {
        /// <summary>
        /// View model for the control. It stays null until the Loaded handler creates it, and some
        /// handlers check for null before using it.
        /// </summary>
        DryingChamberModel omodel = null;
        /// <summary>
        /// Holds the dry-out confirmation time. SetDryOutTimeStamp overwrites it on every confirm
        /// click before SetConfirmDryOut or MoveDCAssets reads it, so the construction-time value
        /// only remains if neither has run yet.
        /// </summary>
        private DateTime _confirmDryoutDate = System.DateTime.Now;
        /// <summary>
        /// Backs AssetTargetType. The default "VHCL" matches the TRUCK choice in
        /// rbAssetTruck_Checked, so equipment goes to a vehicle target until another radio button
        /// is checked.
        /// </summary>
        string _targetType = "VHCL";
        public ucDryingChambers()
        {
            InitializeComponent();
            // The shared style dictionary is merged only when Utils returns one. The model setup
            // is deferred to Loaded, where Loss and the floor selection are read.
            ResourceDictionary res = Utils.GetStyleResource();
            if (res != null) Resources.MergedDictionaries.Add(res);
            Loaded += ucDryingChambers_Loaded;
        }

        /// <summary>
        /// collection of all alert previews
        /// </summary>
        private AlertModel Alerts { get; set; }

        AssetModel _model;
        public AssetModel AssetModel
        {
            get
            {
                // The model is created on first access, using whatever Loss holds at that moment.
                // Later reads return the same instance unless the setter replaces it.
                if (_model == null)
                    {
                    _model = new AssetModel(Loss, PADDataManager.DataUtil, Dispatcher);
                    
                    // Messages raised by the asset model are routed through OnInvokeMessage, so
                    // they reach subscribers of this control's InvokeMessage event.
                    _model.Invoker = new AssetModel.MessageInvoker(OnInvokeMessage);
                }
                return _model;
            }
            set
            {
                _model = value;
            }
        } // === public AssetModel AssetModel ===

        

        private void ucDryingChambers_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Reports the basic licence option together with whether mitigation is installed. This
            // happens only if the host has assigned the callback.
            if(LicenceException != null) LicenceException(LicenceOptions.basic, Utils.IsMitigationInstalled);
            
            // A new chamber model is built on every Loaded, so chamber state from a previous load
            // of the control is not carried over.
            omodel = new DryingChamberModel(this.Loss, PADDataManager.DataUtil);
            this.DataContext = omodel;
            lstAlerts.Loss = this.Loss;
            omodel.MethodInvoker = OnInvokeMessage;

            // Alerts get their own model and DataContext, separate from the control-wide chamber
            // model set just above.
            Alerts = new AlertModel(this.Loss, PADDataManager.DataUtil);
            lstAlerts.DataContext = Alerts;
            
            pupAsset.DataContext = AssetModel;
            // Uses the chamber of the selected floor object only when both the selection and its
            // floor object are present, and keeps that selection for the host. In either null case
            // the model initializes its chamber on its own instead.
            if (WindowFactory.CurrentFloorSelection != null)
            {
                if (WindowFactory.CurrentFloorSelection.CurrentFloorObject != null)
                {
                    var currentFloorSel = WindowFactory.CurrentFloorSelection;
                    CurrentFloorSelectionEventArgs = currentFloorSel;
                    omodel.SetCurrentChamber(currentFloorSel.CurrentFloorObject);
                }
                else
                {
                    omodel.InitializeChamber();
                }
            }
            else
            {
                omodel.InitializeChamber();

            }
            // Starts in existing-chamber mode. IsDirty is cleared last, so the setup above is not
            // treated as unsaved edits when UserControl_Unloaded checks it.
            omodel.IsOldDryChamberSelected = true;
            omodel.IsDirty = false;
        }

        private void rbFromList_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void rbNewDc_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void rbNewDc_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void rbFromList_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// OK button of the new drying chamber is clicked
        /// the existing drying chamber list is shown again
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveDC_Click(object sender, RoutedEventArgs e)
        {
            // Puts the view back into list mode. It restores the same combo visibility, toggle
            // text and unchecked state as the unchecked branch of tbtnNewDC_Click.
            var dc = omodel;
            if (dc != null)
            {
                dc.IsOldDryChamberSelected = true;
                cmbDryChambers.Visibility = Visibility.Visible;
                tbtnNewDC.Content = "Add New DC";
                tbtnNewDC.IsChecked = false;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Asks the host to show the "FLOORPLANNER" content. LoadContentMethod has to be
            // assigned by the host before this button is used.
            LoadContentMethod("FLOORPLANNER");
        }

        public PredictADry.BizLogic.Loss Loss
        {
            get;
            set;
        }

        public event InvokeMessageDelegate InvokeMessage;
        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // Forwards a message and its sensitivity to subscribers. Nothing happens when no one
            // has subscribed.
            if (InvokeMessage != null) InvokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Action  for Licence restriction
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }
        /// <summary>
        /// property to get the cuurentselect Floor details 
        /// </summary>
        /// 
        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }
        /// <summary>
        /// event for loading the normal content 
        /// </summary>
        /// 
        public System.Action<string> LoadContentMethod { get; set; }
        public ucLossExplorer LossModule { get; set; }

        public Action UpdateWorkflowStatus
        {
            get; set;
        }

        public void OnUpdateWorkflowStatus()
        {
            // Invokes the host's workflow-status callback only when one has been assigned.
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DryingChamberModel viewModel = this.DataContext as DryingChamberModel;
            // When the chamber has unsaved edits, the user is asked whether to keep them. Yes
            // saves as a new chamber in new-chamber mode and as an edit otherwise. Any other
            // answer leaves the changes unsaved.
            if (viewModel.IsDirty)
            {

                var confirm = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                if (confirm.HasValue && confirm.Value)
                {
                    if (viewModel.IsNewDrychamberSelected)
                    {
                        viewModel.OnSaveNewDryingChamber();
                    }
                    else
                    {
                        viewModel.OnEditDryingChamber();
                    }
                }
            }

        }

        private void ucDescriptionBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the model's description in step with every edit made in the description box.
            omodel.ChamberDescription = tdescription.GetText();
        }

        private void cmbDryChambers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (omodel != null)
            {
                // After a different chamber is picked, its description is copied into the box. The
                // dry-out button and message are refreshed to that chamber's confirmed state.
                tdescription.SetText(omodel.ChamberDescription);
                if (omodel.CurrentDryingChamber != null)
                {
                    SetDryOutBtnText(omodel.CurrentDryingChamber.IsDryoutConfirmed);
                }
            }
        }

        private void tbtnNewDC_Click(object sender, RoutedEventArgs e)
        {

            var dc = omodel;
            // Checked switches to new-chamber entry: the list is hidden, the form is cleared and
            // the colour resets to the first entry. Unchecked returns to the list, clears the name
            // and selects the first chamber if the list is not empty.
            if (tbtnNewDC.IsChecked == true)
            {
                cmbDryChambers.Visibility = Visibility.Collapsed;
                if (dc != null)
                {
                    dc.IsNewDrychamberSelected = false;
                    dc.IsNewDrychamberSelected = true;
                    tbtnNewDC.Content = "Display Existing DC";
                    tdescription.ClearText();
                    cmbColor.SelectedIndex = 0;
                }
            }
            else
            {
                cmbDryChambers.Visibility = Visibility.Visible;
                if (dc != null)
                {
                    dc.IsOldDryChamberSelected = false;
                    dc.IsOldDryChamberSelected = true;
                    dc.ChamberName = string.Empty;
                    if (dc.DryChambers.Count > 0)
                    {
                        dc.CurrentDryingChamber = dc.DryChambers[0];
                    }
                    tbtnNewDC.Content = "Add New DC";
                }
            }
        }
        /// <summary>
        /// To set Confirm/Undo Text and visibility of DryOut Messsge
        /// </summary>
        /// <param name="isDryoutConfirmed"></param>
        private void SetDryOutBtnText(bool isDryoutConfirmed)
        {
            // Confirmed chambers show the dry-out message and timestamp border with an undo
            // caption. Unconfirmed ones hide both and offer the confirm caption.
            if (isDryoutConfirmed)
            {
                tbDryOutMsg.Visibility = Visibility.Visible;
                btnDryoutChamber.Content = "Undo DryOut";
                brdDryOutTS.Visibility = Visibility.Visible;
            }
            else
            {
                tbDryOutMsg.Visibility = Visibility.Collapsed;
                btnDryoutChamber.Content = "Confirm DryOut";
                brdDryOutTS.Visibility = Visibility.Collapsed;
            }
        }

        public DateTime ConfirmDryoutDate
        {
            get
            {
                return _confirmDryoutDate;
            }
            set
            {
                _confirmDryoutDate = value;
            }
        }

        public bool IsDataValidForSubmission
        {
            get
            {
                // A visible MM comment panel needs non-blank text. If the transfer panel is
                // visible and both barcode and equipment comment are blank, the result is true
                // only when no listed equipment has a barcode. For example, one listed item with a
                // barcode gives false, which keeps Done disabled.
                if (spMMComment.Visibility == Visibility.Visible)
                {
                    if (txtMMComment.Text.Trim().Length == 0)
                    {
                        return false;
                    }
                }
                if (spAssetTransfer.Visibility == Visibility.Visible)
                {
                    if (txtBarcode.Text.Trim().Length == 0 && txtEquipComment.Text.Trim().Length == 0)
                    {
                        return AssetModel.AssetTempSourceList.All(item => string.IsNullOrEmpty(item.ContentHolderDetailsBarcode));
                    }
                }
                return true;
            }
        }

        private void btnDryoutChamber_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // The state is read before the prompt so that the warning text matches the action:
                // undo for a confirmed chamber, confirm otherwise.
                bool isDryoutConfirmed = omodel.CurrentDryingChamber.IsDryoutConfirmed;
                string confirmMessage;
                if (isDryoutConfirmed)
                {
                    confirmMessage = PADResources.GetItem("rKeydrychamberunconfirmwarning");
                }
                else
                {
                    confirmMessage = PADResources.GetItem("rKeydrychamberconfirmwarning");
                }

                var confirm = wndMessageBox.Instance.ShowDialog(confirmMessage, WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (confirm.HasValue && confirm.Value)
                {
                    bool isAssetAvailable = Utils.IsAssetInstalled;
                    bool isAssetDataAvailable = true;
                    if (omodel != null && omodel.CurrentDryingChamber != null)
                    {
                        // The timestamp is taken from the pickers before branching, so an undo and
                        // a confirmation both use the time the user chose.
                        ConfirmDryoutDate = SetDryOutTimeStamp();

                        // A chamber that is already confirmed is undone at once, with no popup.
                        if (omodel.CurrentDryingChamber.IsDryoutConfirmed)
                        {
                            SetConfirmDryOut();

                        }
                        else
                        {
                            //Check MM Goals not met
                            if (IsMMGoalsNotMetCommentRequired(omodel))
                            {
                                // The popup opens for the MM comment, which btnDone_Click later
                                // saves.
                                pupAsset.IsOpen = true;
                                txtBarcode.Focus();
                                spMMComment.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                spMMComment.Visibility = Visibility.Collapsed;
                            }
                            // The transfer panel and equipment list are reset before they are
                            // refilled from the chamber's areas. An earlier attempt therefore
                            // leaves nothing behind.
                            spAssetTransfer.Visibility = Visibility.Collapsed;
                            AssetModel.AssetTempSourceList.Clear();
                            isAssetDataAvailable = SetEquipmentListForTransfer(isAssetAvailable, omodel);
                            if (isAssetDataAvailable)
                            {
                                // The transfer panel is shown only when a confirm date is chosen
                                // and there is equipment to move.
                                if (dpConfirmDryoutDate.SelectedDate.HasValue)
                                {
                                    if (AssetModel.AssetTempSourceList.Count > 0)
                                    {
                                        pupAsset.IsOpen = true;
                                        txtBarcode.Focus();
                                        spAssetTransfer.Visibility = Visibility.Visible;
                                        btnDone.IsEnabled = IsDataValidForSubmission;
                                        // The target section is hidden when no listed equipment
                                        // has a barcode, since then there is nothing to move to a
                                        // scanned target.
                                        if ((AssetModel.AssetTempSourceList.All(item => string.IsNullOrEmpty(item.ContentHolderDetailsBarcode))))
                                            spAssetTarget.Visibility = Visibility.Collapsed; 
                                        else
                                            spAssetTarget.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        spAssetTransfer.Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                            // The confirmation completes immediately only when neither panel needs
                            // input. Otherwise it waits for btnDone_Click, or is abandoned through
                            // btnClose_Click.
                            if (spMMComment.Visibility == Visibility.Collapsed && spAssetTransfer.Visibility == Visibility.Collapsed)
                                SetConfirmDryOut();
                        }
                    }
                }
                else
                {
                    // On No, the bound confirm flag is reset to the chamber's real state,
                    // reverting any toggle shown in the UI.
                    omodel.IsDryoutConfirm = omodel.CurrentDryingChamber.IsDryoutConfirmed;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the flow is logged and its message is shown in an error dialog.
                LogExtensions.LogThis(ex);
                wndMessageBox.Instance.ShowDialog(ex.Message, WPFWindow.WindowPopupBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To to confirm dryout in db
        /// </summary>
        private void SetConfirmDryOut()
        {
            // The confirm time is set before the command runs. The button text and flag are read
            // after the command, so they reflect the state it leaves.
            omodel.InitialConfirmDateTime = ConfirmDryoutDate;
            omodel.ConfirmDryout.Execute(null);
            SetDryOutBtnText(omodel.CurrentDryingChamber.IsDryoutConfirmed);
            omodel.IsDryoutConfirm = omodel.CurrentDryingChamber.IsDryoutConfirmed;
            pupAsset.IsOpen = false;
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Check Equipment has barcode with
                if (PAD.DataAccessors.Utils.IsAssetInstalled && spAssetTransfer.Visibility == Visibility.Visible)
                {
                    // Equipment moves only when asset support is installed, the transfer panel is
                    // visible, at least one item is checked, and a barcode or an equipment comment
                    // has been entered.
                    if (AssetModel.AssetTempSourceList.Any(item => item.IsChecked) && ((txtBarcode.Text.Trim().Length > 0) || ((txtEquipComment.Text.Trim().Length > 0))))
                    {
                        // The confirm time is passed as text in the current culture's default
                        // DateTime format.
                        AssetModel.MoveDCAssets(AssetTargetType, txtBarcode.Text.Trim(), ConfirmDryoutDate.ToString(), txtEquipComment.Text.Trim());
                    }
                }
                // Confirmation goes ahead when no listed item has a barcode, or when an equipment
                // comment explains why items were not moved. The comments are saved before
                // confirming. Otherwise the popup stays open.
                if (AssetModel.AssetTempSourceList.All(item => string.IsNullOrEmpty(item.ContentHolderDetailsBarcode)) || txtEquipComment.Text.Trim().Length > 0)
                {
                    SetMMGoalsNotMetComment(omodel);
                    SetAllEquipNotMovedComment(omodel);
                    SetConfirmDryOut();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                wndMessageBox.Instance.ShowDialog(ex.Message, WPFWindow.WindowPopupBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private bool SetEquipmentListForTransfer(bool isAssetAvailable, DryingChamberModel currentDCModel)
        {
            List<Area> areaColl = new List<Area>();
            // Equipment is looked up from every area of the chamber, but only while the chamber is
            // unconfirmed.
            if (!(currentDCModel.CurrentDryingChamber.IsDryoutConfirmed))
            {
                areaColl.AddRange(currentDCModel.CurrentDryingChamber.ChamberAreas.Select(e => e.Area));
                var eqpModel = new EquipmentsModel(this.Loss, this.Dispatcher, PADDataManager.DataUtil);
                var eqpList = eqpModel.GetEquipmentForAreas(areaColl, true);
                // The list is replaced and true returned only when asset support is installed and
                // equipment was found. In every other case the caller's cleared list stays empty
                // and false is returned.
                if (isAssetAvailable && eqpList.Count > 0)
                {
                    AssetModel.AssetTempSourceList = eqpList;
                    return true;
                }
            }
            return false;
        }

        private DateTime SetDryOutTimeStamp()
        {
            // Falls back to the current time when no date is picked. A picked date without a time
            // gives that day at midnight.
            DateTime confirmDateTime = DateTime.Now;
            try
            {
                if (dpConfirmDryoutDate.SelectedDate.HasValue)
                {
                    confirmDateTime = dpConfirmDryoutDate.SelectedDate.Value;
                    string date = System.DateTime.Now.ToString();
                    confirmDateTime = confirmDateTime.Date;

                    // The time picker contributes its clock part only. For example, a picked day
                    // plus 14:30:05.250 from the time picker gives that day at 14:30:05.250.
                    if (tpicConfirmDryoutTime.SelectedDateTime.HasValue)
                    {
                        DateTime expTimestamp = tpicConfirmDryoutTime.SelectedDateTime.Value;
                        confirmDateTime = confirmDateTime.AddHours(expTimestamp.Hour);
                        confirmDateTime = confirmDateTime.AddMinutes(expTimestamp.Minute);
                        confirmDateTime = confirmDateTime.AddSeconds(expTimestamp.Second);
                        confirmDateTime = confirmDateTime.AddMilliseconds(expTimestamp.Millisecond);
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and whatever value had been built so far is returned.
                LogExtensions.LogThis(ex);
            }
            return confirmDateTime;
        }

        private bool IsMMGoalsNotMetCommentRequired(DryingChamberModel currentDCModel)
        {
            // A comment is required when the loss reports a positive dry-out confirm status and
            // this chamber is not yet confirmed.
            int dryOutConfirmStatus = PADDataManager.DataUtil.ExportDataUtils.GetDryoutConfirmStatus(this.Loss.GlobalId, string.Empty, string.Empty);
            if (dryOutConfirmStatus > 0 && !currentDCModel.CurrentDryingChamber.IsDryoutConfirmed) { return true; }
            else { return false; }
        }

        private void SetMMGoalsNotMetComment(DryingChamberModel currentDCModel)
        {
            string strComment = string.Empty;
            strComment = txtMMComment.Text;
            // Blank text saves nothing. Otherwise the comment is stored against the chamber id and
            // the loss GlobalId with the "MMNotMetAlertDC" parent type.
            if (!string.IsNullOrEmpty(strComment))
            {
                Comment cmntBizLogic = new Comment(string.Empty, PADDataManager.DataUtil.DBFactory);
                cmntBizLogic.CommentText = strComment;
                cmntBizLogic.Row.ParentId = currentDCModel.CurrentDryingChamber.ChamberId;
                cmntBizLogic.Row.ProjectId = this.Loss.GlobalId;
                cmntBizLogic.Row.ParentType = "MMNotMetAlertDC";
                cmntBizLogic.Save();
            }
        }

        private void SetAllEquipNotMovedComment(DryingChamberModel currentDCModel)
        {
            string strComment = string.Empty;
            strComment = txtEquipComment.Text;
            // Like SetMMGoalsNotMetComment, but for the equipment comment, stored with the
            // "AllEquipNotMoved" parent type.
            if (!string.IsNullOrEmpty(strComment))
            {
                Comment cmntBizLogic = new Comment(string.Empty, PADDataManager.DataUtil.DBFactory);
                cmntBizLogic.CommentText = strComment;
                cmntBizLogic.Row.ParentId = currentDCModel.CurrentDryingChamber.ChamberId;
                cmntBizLogic.Row.ProjectId = this.Loss.GlobalId;
                cmntBizLogic.Row.ParentType = "AllEquipNotMoved";
                cmntBizLogic.Save();
            }
        }

        public string AssetTargetType
        {
            get
            {
                return _targetType;
            }
            set
            {
                _targetType = value;
            }
        }
        private void rbAssetTruck_Checked(object sender, RoutedEventArgs e)
        {
            // Clears the barcode when the popup is open, so a barcode from the previous target
            // type is not reused.
            if (pupAsset.IsOpen) txtBarcode.Text = string.Empty;
            System.Windows.Controls.RadioButton r = sender as RadioButton;
            // Maps the trimmed, upper-cased button caption to a target code: TRUCK gives VHCL,
            // LOSS gives LOS and INVENTORY gives WHS. Any other caption leaves the type unchanged.
            // LOSS also fills the box with the selected loss item's owner name.
            switch (r.Content.ToString().Trim().ToUpper())
            {
                case "TRUCK":
                    AssetTargetType = "VHCL";
                    break;
                case "LOSS":
                    AssetTargetType = "LOS";
                    txtBarcode.Text = AssetModel.SelectedLossItem.OwnerName;
                    break;
                case "INVENTORY":
                    AssetTargetType = "WHS";
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            bool? result = false;
            // With no equipment listed, the popup closes without asking. Otherwise the user has to
            // agree to cancel the confirmation. In both cases the bound flag is reset to the
            // chamber's real state.
            if (AssetModel.AssetTempSourceList.Count == 0)
            {
                pupAsset.IsOpen = false;
            }
            else
            {
                
                result = wndMessageBox.Instance.ShowDialog("Dry out cannot be confirmed if there is equipment that needs to be moved or a required comment is pending.  Are you sure that you want to close now and cancel the dry-out confirmation?", WPFWindow.WindowPopupBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation);
                if (result.HasValue && result.Value)
                {
                    pupAsset.IsOpen = false;
                }
            }
            omodel.IsDryoutConfirm = omodel.CurrentDryingChamber.IsDryoutConfirmed;
        }

        private void txtBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            var txt = sender as System.Windows.Controls.TextBox;
            // Pressing Return with non-blank text looks up the target for the current target type,
            // the same lookup as the OK button.
            if (e.Key == Key.Return && txt.Text.Trim().Length != 0)
                AssetModel.SetCurrentAssetTarget(AssetTargetType, txtBarcode.Text.Trim());
        }

        private void btnTargetOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtBarcode.Text.Trim().Length != 0)
                AssetModel.SetCurrentAssetTarget(AssetTargetType, txtBarcode.Text.Trim());
        }

        private void cmbTargetTruck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string barvalue = string.Empty;
            try
            {
                // Fills the barcode box from the item currently selected for the target type. Any
                // exception is logged, and the box is then set to an empty string.
                switch (AssetTargetType)
                {
                    case "VHCL":
                        barvalue = AssetModel.CurrentContentHolderItem.ContentHolderBarcode; break;
                    case "LOS":
                        barvalue = AssetModel.SelectedLossItem.OwnerName; break;
                    case "WHS":
                        barvalue = AssetModel.CurrentInventoryHolderItem.ContentHolderBarcode; break;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            txtBarcode.Text = barvalue;
        }

        private void txtMMComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The Done button is re-evaluated on every keystroke, because the comment can decide
            // whether submission is valid.
            btnDone.IsEnabled = IsDataValidForSubmission;
        }

        private void txtEquipComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The equipment comment can allow confirmation without moving barcoded items, so Done
            // is re-checked on each change.
            btnDone.IsEnabled = IsDataValidForSubmission;
        }
    }
}
