/*
 * Manages the drying chambers of the current loss as a WPF control: listing, creating, editing,
 * adding areas, deleting, and confirming or reversing dry-out through an asset popup. On Loaded it
 * builds a fresh DryingChamberModel bound to MyGrid1, and it lazily builds an AssetModel bound to
 * the popup. Each button handler loads a Chamber by the clicked button's Tag and switches
 * Model.CurrentPanel. Dry-out runs in two steps: btnDryoutChamber_Click confirms at once or opens
 * the popup to ask for a comment or an equipment target, and btnDone_Click then saves comments,
 * moves assets and calls SetConfirmDryOut. Loss must be assigned before Loaded, because most
 * handlers and both models read it. On Unloaded, loss factor values are copied into chambers and
 * areas, and the loss's earlier dirty flag is handed back to ResetLossDirtyStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZenveTo.BaseClasses;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using PAD.DataAccessors;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.BizLogic;
using WPFWindow;
using System.Collections.ObjectModel;
using PAD.Loss;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucDCWiz.xaml
    /// </summary>
    public partial class ucDCWiz : UserControl, Mitigation.ILoss, IUpdateStatus, IUpdateAlert
    {
        /// <summary>
        /// Replaced by a new instance on every Loaded, so it is null until the control has loaded
        /// and any handler reaching it earlier throws.
        /// </summary>
        private DryingChamberModel Model { get; set; }
        /// <summary>
        /// Defaults to the construction time; SetDryOutTimeStamp overwrites it before each
        /// confirmation uses it.
        /// </summary>
        private DateTime _confirmDryoutDate = System.DateTime.Now;
        /// <summary>
        /// Holds the target code chosen by rbAssetTruck_Checked ("VHCL", "LOS" or "WHS"); it stays
        /// empty until a radio button is checked and is passed unchanged to AssetModel calls.
        /// </summary>
        private string _targetType = string.Empty;
        public ucDCWiz()
        {
            InitializeComponent();
            // The shared style dictionary is merged only when GetStyleResource returns one;
            // otherwise the control keeps only its own resources.
            ResourceDictionary rd = Utils.GetStyleResource();
            if (rd != null)
                this.Resources.MergedDictionaries.Add(rd);
        }
        #region Alerts

        private AlertModel Alerts { get; set; }
        #endregion
        private AssetModel _model;

        public AssetModel AssetModel
        {
            get
            {
                if (_model == null)
                {
                    // Built on first read with the current Loss and this control's Dispatcher, so
                    // Loss must be set before anything touches AssetModel, including the Loaded
                    // handler's popup binding.
                    _model = new AssetModel(Loss, PADDataManager.DataUtil, this.Dispatcher);
                    // Routes asset messages through OnInvokeMessage so they reach the same
                    // InvokeMessage subscribers as chamber messages; the setter below does not do
                    // this wiring for a replacement instance.
                    _model.Invoker = new AssetModel.MessageInvoker(OnInvokeMessage);
                }
                return _model;
            }
            set { _model = value; }
        }

        /// <summary>
        /// Sets up the drying chamber model when the control is loaded
        /// </summary>
        private void ucDryingChambers_Loaded(object sender, RoutedEventArgs e)
        {
            #region Licence EXcception
            if (LicenceException != null)
            {
                // Reports the license option together with whether mitigation is installed, before
                // the chamber model is built.
                LicenceException.Invoke(PredictADry.BizLogic.Services.LicenceOptions.PAD, Utils.IsMitigationInstalled);
            }
            #endregion
            // A new model per load discards any panel and selection state left from a previous
            // load.
            this.Model = new DryingChamberModel(this.Loss, PADDataManager.DataUtil);
            this.MyGrid1.DataContext = this.Model;
            // Copies the delegate currently held in UpdateWorkflowStatus, so assigning the
            // property after load does not reach the model.
            this.Model.UpdateWorkflowStatus = UpdateWorkflowStatus;
            Model.MethodInvoker = new Action<string, MessageSensitivity>(this.OnInvokeMessage);
            // Puts the model on its starting screen before the selection flags below are set.
            this.Model.SetInitialScreen();

            //Asset
            pupAsset.DataContext = AssetModel;

            // The floor selection is copied only when both the selection and its floor object
            // exist; otherwise CurrentFloorSelectionEventArgs keeps whatever it held.
            if (WindowFactory.CurrentFloorSelection != null)
            {
                if (WindowFactory.CurrentFloorSelection.CurrentFloorObject != null)
                {
                    CurrentFloorSelection selection = WindowFactory.CurrentFloorSelection;
                    CurrentFloorSelectionEventArgs = selection;
                }
            }
            #region Bug fix #44032

            // The flag is set, IsDirty is cleared so the model starts clean after loading, and the
            // flag is set again so it ends true whatever clearing IsDirty did to it.
            Model.IsOldDryChamberSelected = true;

            Model.IsDirty = false;
                     
            Model.IsOldDryChamberSelected = true;
                       
            #endregion

            // Ends the calendar's display range at the moment of loading, so later days are not
            // offered.
            dpConfirmDryoutDate.DisplayDateEnd = DateTime.Now;
            //Bug fix #46336 Show the time zone information
            if (!String.IsNullOrEmpty(Loss.TimeZone))
            {
                // The time zone label is filled only when the loss has a non-empty time zone;
                // otherwise the text keeps its default.
                tbTimeZone.Text = "Date timezone: " + Loss.TimeZone;
            }
            
            if (!this.Model.IsFloorPlanCreated)
            {   
                // With no floor plan there are no areas to put in a chamber, so the instruction
                // text is replaced with this prompt.
                tbInstruction.Text = "There are no areas present. Please create a floor plan first."; 
            }

        }

        /// <summary>
        /// CurrentLoss
        /// </summary>
        public PredictADry.BizLogic.Loss Loss{get; set;}

        /// <summary>
        /// User defined InvokeMessage event
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage;

        /// <summary>
        /// Fires the InvokeMessage event
        /// </summary>
        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // With no subscriber the message is dropped silently.
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        #region Licence
        /// <summary>
        /// Optional callback; Loaded skips it when null.
        /// </summary>
        public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }
        #endregion

        /// <summary>
        /// Filled from WindowFactory on load only when a floor object is selected.
        /// </summary>
        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        // Content load method 
        public Action<string> LoadContentMethod { get; set; }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        /// <summary>
        /// Updates the status Menu for 
        ///  plugin
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Invoke Delegate for Workflow status
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            // A null delegate makes this a no-op, so handlers call it without checking.
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private void ucDescriptionBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text goes to the selected chamber when there is one, and always to the model's
            // own copy, so it is kept even before a chamber is selected or saved.
            if(Model.CurrentDC != null)
                Model.CurrentDC.ChamberDescription = tdescription.GetText();
            this.Model.ChamberDescription = tdescription.GetText();
        }

        /// <summary>
        /// Dry out Date to be aligned with dry out confirmation screen
        /// </summary>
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
        /// <summary>
        /// Check for Valid data availability for Submitting
        /// </summary>
        public bool IsDataValidForSubmission
        {
            get
            {
                // False when a shown panel lacks its input: the goals comment panel is visible
                // with blank text, or the target panel is visible with both barcode and equipment
                // comment blank. Example: spAssetTarget visible, barcode "  " and comment "" both
                // trim to length 0, so this is false and Done stays disabled.
                return !((spMMComment.Visibility == Visibility.Visible && txtMMComment.Text.Trim().Length == 0) || (spAssetTarget.Visibility == Visibility.Visible && txtBarcode.Text.Trim().Length == 0 && txtEquipComment.Text.Trim().Length == 0));
            }
        }

        // procs the actual confirm dryout chamber
        private void SetConfirmDryOut()
        {
            // The confirmation time must be on the model before the command runs; the command is
            // executed with a null parameter.
            Model.InitialConfirmDateTime = ConfirmDryoutDate;
            this.Model.ConfirmDryout.Execute(null);
            // Read back from the chamber after the command, not assumed, because the same call is
            // also used for chambers that are already confirmed.
            Model.IsDryoutConfirm = Model.CurrentDC.IsDryoutConfirmed;
            this.pupAsset.IsOpen = false;
            // Marks the status dirty for the host, which reads IsStatusDirty through
            // IUpdateStatus.
            IsStatusDirty = true;
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //debug
                "Area Added to drying chamber".LogThis();
                // Recomputed from the pickers because the user may have changed date or time while
                // the popup was open.
                ConfirmDryoutDate = SetDryOutTimeStamp();

                // Assets are moved only when the asset module is installed and the transfer panel
                // is shown, and then only if a target barcode or comment was entered or the target
                // panel is hidden because no equipment has a barcode.
                if (Utils.IsAssetInstalled && spAssetTransfer.Visibility == System.Windows.Visibility.Visible)
                {
                    if ((txtBarcode.Text.Trim().Length != 0 || txtEquipComment.Text.Trim().Length != 0) || spAssetTarget.Visibility == System.Windows.Visibility.Collapsed)
                        AssetModel.MoveDCAssets(AssetTargetType, txtBarcode.Text.Trim(), ConfirmDryoutDate.ToString(), txtEquipComment.Text.Trim());
                }
                // Confirmation happens only when no listed equipment has a barcode or an equipment
                // comment was typed. Example: two items, one with a barcode, and an empty comment
                // give false, so the popup stays open and nothing is confirmed.
                if (AssetModel.AssetTempSourceList.All(item => string.IsNullOrEmpty(item.ContentHolderDetailsBarcode)) ||
                    (txtEquipComment.Text.Trim().Length > 0))
                {
                    this.SetMMGoalsNotMetComment(Model);
                    this.SetAllEquipNotMovedComment(Model);
                    this.SetConfirmDryOut();
                }
                // Refresh and status update run whether or not confirmation happened; any
                // exception above is only logged.
                this.Model.RefreshData();
                OnUpdateWorkflowStatus();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

        }

        /// <summary>
        /// Returns true only for an unconfirmed chamber when the asset module is installed and its
        /// areas hold at least one equipment item. In that case the list becomes
        /// AssetModel.AssetTempSourceList. Otherwise the list is left as ClearAssetPopup emptied
        /// it.
        /// </summary>
        private bool SetEquipmentListForTransfer(bool isAssetAvailable, DryingChamberModel currentDCModel)
        {
            List<Area> areaList = new List<Area>();
            if (!currentDCModel.CurrentDryingChamber.IsDryoutConfirmed)
            {
                // Gathers the Area of every chamber area so equipment is looked up across the
                // whole chamber in one call.
                areaList.AddRange(currentDCModel.CurrentDryingChamber.ChamberAreas.Select(e => e.Area));
                var emodel = new EquipmentsModel(Loss, Dispatcher, PADDataManager.DataUtil);
                ObservableCollection<ContentHolderDetailsItem> equips = emodel.GetEquipmentForAreas(areaList, true);
                if (isAssetAvailable && equips.Count > 0)
                {
                    AssetModel.AssetTempSourceList = equips;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Combines the date picker's day with the time picker's time of day. Example: day D and
        /// time 14:05:30.250 give D at 14:05:30.250. No date gives the current moment, a date
        /// without a time gives midnight, and on an exception the value reached so far is returned.
        /// </summary>
        private DateTime SetDryOutTimeStamp()
        {
            DateTime dtConfirmDryout = DateTime.Now;
            try
            {
                if (dpConfirmDryoutDate.SelectedDate.HasValue)
                {
                    dtConfirmDryout = dpConfirmDryoutDate.SelectedDate.Value;

                    // Drops any time part carried by the date picker so the additions below start
                    // from midnight.
                    dtConfirmDryout = dtConfirmDryout.Date;

                    if (tpicConfirmDryoutTime.SelectedDateTime.HasValue)
                    {
                        DateTime startTime = tpicConfirmDryoutTime.SelectedDateTime.Value;

                        dtConfirmDryout = dtConfirmDryout.AddHours(startTime.Hour);

                        dtConfirmDryout = dtConfirmDryout.AddMinutes(startTime.Minute);

                        dtConfirmDryout = dtConfirmDryout.AddSeconds(startTime.Second);

                        dtConfirmDryout = dtConfirmDryout.AddMilliseconds(startTime.Millisecond);
                    }
                }
            }
            catch (Exception e1)
            {
                e1.LogThis();
            }
            return dtConfirmDryout;
        }

        private bool IsMMGoalsNotMetCommentRequired(DryingChamberModel currentDCModel)
        {
            string dcId = string.Empty;
            try
            {
                // A failure reading the chamber id is ignored and leaves it empty; the status
                // lookup below still runs.
                dcId = currentDCModel.CurrentDC.ChamberId;
            }
            catch { }
            // The comment is required only when this lookup returns a positive value and the
            // chamber is not yet confirmed; zero or negative means no comment.
            int retVal = PADDataManager.DataUtil.ExportDataUtils.GetDryoutConfirmStatus(Loss.GlobalId, dcId, string.Empty);
            if (retVal > 0 && !currentDCModel.CurrentDryingChamber.IsDryoutConfirmed)
                return true;
            return false;
        }

        private void SetMMGoalsNotMetComment(DryingChamberModel currentDCModel)
        {
            string comment = string.Empty;
            comment = txtMMComment.Text;
            // An empty comment box saves nothing; otherwise a new Comment row is linked to the
            // chamber and the loss under this parent type.
            if (!string.IsNullOrEmpty(comment))
            {
                var comm = new Comment(string.Empty, PADDataManager.DataUtil.DBFactory);
                comm.CommentText = comment;
                comm.Row.ParentId = currentDCModel.CurrentDryingChamber.ChamberId;
                comm.Row.ProjectId = Loss.GlobalId;
                comm.Row.ParentType = "MMNotMetAlertDC";
                comm.Save();
            }
        }
        private void SetAllEquipNotMovedComment(DryingChamberModel currentDCModel)
        {
            string comment = string.Empty;
            comment = txtEquipComment.Text;
            // Same as the goals comment, but stored under the "AllEquipNotMoved" parent type.
            if (!string.IsNullOrEmpty(comment))
            {
                var comm = new Comment(string.Empty, PADDataManager.DataUtil.DBFactory);
                comm.CommentText = comment;
                comm.Row.ParentId = currentDCModel.CurrentDryingChamber.ChamberId;
                comm.Row.ProjectId = Loss.GlobalId;
                comm.Row.ParentType = "AllEquipNotMoved";
                comm.Save();
            }
        }

        /// <summary>
        /// Type of the Target
        /// </summary>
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
            try
            {
                // The barcode is cleared only while the popup is open, so a stale barcode is not
                // used with the newly chosen target type.
                if (pupAsset.IsOpen)
                    txtBarcode.Text = string.Empty;
                RadioButton button = sender as RadioButton;
                // Shared by the target radio buttons: the trimmed, upper-cased caption picks the
                // code, and any other caption leaves AssetTargetType as it was. If
                // SelectedLossItem is null, the "LOS" code is still set but the exception is
                // swallowed and the barcode stays cleared.
                switch (button.Content.ToString().Trim().ToUpper())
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
            catch { }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            "Area adding for drychamber cancelled".LogThis();
            // With nothing pending the popup closes directly. Otherwise only a Yes answer closes
            // it, and No or a dismissed dialog keeps it open.
            bool? bPopupRes = false;
            //***BUGFIX.33649 ***/
            if (AssetModel.AssetTempSourceList.Count == 0)
            {
                this.pupAsset.IsOpen = false;
            }
            else
            {
                bPopupRes = wndMessageBox.Instance.ShowDialog("Dry out cannot be confirmed if there is equipment that needs to be moved or a required comment is pending.  Are you sure that you want to close now and cancel the dry-out confirmation?", WindowPopupBoxButton.YesNo, MessageBoxImage.Warning, DialogStyle.Popup);
                if (bPopupRes.HasValue && bPopupRes.Value == true)
                {
                    this.pupAsset.IsOpen = false;
                }

            }
            //***BUGFIX.33649 ***/
            Model.IsDryoutConfirm = Model.CurrentDryingChamber.IsDryoutConfirmed;
        }

        private void txtBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Only Enter with non-blank text sets the target; other keys and blank input do
            // nothing.
            if (e.Key == Key.Return && txtBox.Text.Trim().Length != 0)
            {
                AssetModel.SetCurrentAssetTarget(AssetTargetType, txtBarcode.Text.Trim());
            }
        }



        private void btnTargetOK_Click(object sender, RoutedEventArgs e)
        {
            "Confirm dry out process cancellation".LogThis();
            // Does the same as Enter in the barcode box, for a click on OK.
            if (txtBarcode.Text.Trim().Length != 0)
            {
                AssetModel.SetCurrentAssetTarget(AssetTargetType, txtBarcode.Text.Trim());
            }
        }

        private void cmbTargetTruck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string scannedBarcode = string.Empty;
            try
            {
                // The barcode comes from the item matching the current target type. An unknown
                // type, or a null current item whose exception is swallowed, leaves it empty, so
                // the barcode box is cleared.
                switch (AssetTargetType)
                {
                    case "VHCL":
                        scannedBarcode = this.AssetModel.CurrentContentHolderItem.ContentHolderBarcode;
                        break;
                    case "LOS":
                        scannedBarcode = AssetModel.SelectedLossItem.OwnerName;
                        break;
                    case "WHS":
                        scannedBarcode = this.AssetModel.CurrentInventoryHolderItem.ContentHolderBarcode;
                        break;
                }
            }
            catch (Exception) { }
            txtBarcode.Text = scannedBarcode;
        }
        private void txtMMComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-evaluated on every keystroke so Done enables as soon as the required comment has
            // non-blank text.
            this.btnDone.IsEnabled = IsDataValidForSubmission;
        }

        private void txtEquipComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same re-evaluation for the equipment comment, which can stand in for a target
            // barcode.
            this.btnDone.IsEnabled = IsDataValidForSubmission;
        }

        #region "Manage Dry Chamber"

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                //debug
                "Dryingchamber Edit Done here".LogThis();
                ToggleButton btn = sender as ToggleButton;
                // The chamber id comes from the clicked toggle button's Tag.
                System.String chid = btn.Tag.ToString();
                if (string.IsNullOrEmpty(chid.Trim()))
                {
                    OnInvokeMessage("Please enter a valid drying chamber name.", Mitigation.MessageSensitivity.Error);
                }
                // The chamber is loaded fresh from the database by loss and chamber id, not taken
                // from the model's list.
                PredictADry.BizLogic.Chamber ch = new PredictADry.BizLogic.Chamber(Loss.GlobalId, chid, PADDataManager.DataUtil.DBFactory);
                    
                this.Model.CurrentDC = ch;
                //Code for Bug No. 23278
                if (Model.CurrentDC != null)
                    tdescription.SetText(Model.CurrentDC.ChamberDescription);
                // Marking the chamber as existing makes btnSaveDC_Click edit it instead of
                // creating a new one.
                this.Model.IsOldDCSelected = true;
                this.Model.CurrentPanel = DryingChamberModel.PanelType.DCAreasList;

                // The flag was just set true, so the caption here is "Done".
                btnSaveDC.Content = Model.IsOldDCSelected ? "Done" : "Next";
            }
            catch (Exception e1)
            {
                e1.LogThis();
            }
           


        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {

            
            //debug
            "Area added to dryingchamber here".LogThis();
            ToggleButton btn = sender as ToggleButton;
            System.String chid = btn.Tag.ToString();
            // The chamber is set on the model first, because the checks below read its available
            // areas and confirmation state.
            PredictADry.BizLogic.Chamber ch = new PredictADry.BizLogic.Chamber(Loss.GlobalId, chid, PADDataManager.DataUtil.DBFactory);
            this.Model.CurrentDC = ch;
            /****BUGFIX 33732***/
            if (Model.DCAvailableArea.Count == 0)
            {
                // A lack of available areas is checked first, then whether the chamber is already
                // confirmed; only when both pass does the available-areas panel open.
                wndMessageBox.Instance.ShowDialog(this, "There is no available area which can be added to this DC");

            }
            else if (Model.CurrentDC.IsDryoutConfirmed)
            {
                wndMessageBox.Instance.ShowDialog(this, "This DC is already dried out");

            }
            else
            {
                this.Model.IsOldDCSelected = true;
                this.Model.CurrentPanel = DryingChamberModel.PanelType.DCAvailableAreasList;
            }
            /***end:BUGFIX 33732***/
          



        }

        private void btnSaveDC_Click(object sender, RoutedEventArgs e)
        {

            // A blank or whitespace name is rejected before anything is saved.
            if (string.IsNullOrEmpty(txtChamberName.Text.Trim()))
            {
                wndMessageBox.Instance.ShowMessage("Please enter a drying chamber name.");

            }
            else if (Model.IsOldDCSelected)
            {
                // For an existing chamber, edits are saved and the details panel is shown.
                Model.OnEditDryingChamber();
                Model.CurrentPanel = DryingChamberModel.PanelType.DCDetails;
            }
            else
            {
                Model.OnSaveNewDryingChamber();
                // After a new chamber is saved it is flagged as existing, so the next Save edits
                // it instead of inserting it again, and the user moves on to choosing areas.
                Model.IsOldDCSelected = true;
                Model.CurrentPanel = DryingChamberModel.PanelType.DCAvailableAreasList;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Only changes the panel; nothing is saved here.
            Model.CurrentPanel = DryingChamberModel.PanelType.DCDetails;
        }

        private void btnAreaMoveClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing the move panel just unchecks its toggle.
            tbtnMove.IsChecked = false;

        }

        private void btnGoToDCDetails_Click(object sender, RoutedEventArgs e)
        {
            // Edits are saved before the details panel is shown.
            Model.OnEditDryingChamber();
            Model.CurrentPanel = DryingChamberModel.PanelType.DCDetails;
        }



        private void btnAddNewDC_Click(object sender, RoutedEventArgs e)
        {

            //debug
            "creating Drychamber start here".LogThis();
            // Clears the description left from the last chamber and flags the chamber as new, so
            // Save creates it and its button reads "Next".
            tdescription.SetText(string.Empty);
            Model.IsOldDCSelected = false;
            Model.CurrentPanel = DryingChamberModel.PanelType.DCAreasList;
            btnSaveDC.Content = Model.IsOldDCSelected ? "Done" : "Next";
        }

        private void btnDryoutChamber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //debug here
                "Confirm Dry out done here".LogThis();
                // Popup inputs and the equipment list are reset before the chamber is loaded, so
                // nothing from an earlier confirmation carries over.
                ClearAssetPopup();
                // Both pickers start at now; the date is therefore set when the later check of the
                // date picker runs.
                dpConfirmDryoutDate.SelectedDate = DateTime.Now;
                tpicConfirmDryoutTime.SelectedDateTime = DateTime.Now;

                ToggleButton btn = sender as ToggleButton;
                System.String chid = btn.Tag.ToString();
                PredictADry.BizLogic.Chamber ch = new PredictADry.BizLogic.Chamber(Loss.GlobalId, chid, PADDataManager.DataUtil.DBFactory);
                this.Model.CurrentDC = ch;
                // CurrentDC and CurrentDryingChamber get the same instance because the code below
                // and SetConfirmDryOut read both.
                this.Model.CurrentDryingChamber = ch;
                this.Model.IsOldDCSelected = true;

                // The warning text depends on the stored state: unconfirm wording for a confirmed
                // chamber, confirm wording otherwise.
                bool isConfirmed = this.Model.CurrentDryingChamber.IsDryoutConfirmed;
                string confirmMessage;
                if (isConfirmed)
                    confirmMessage = ZenveTo.Common.Utils.PADResources.GetItem("rKeydrychamberunconfirmwarning");
                else
                    confirmMessage = ZenveTo.Common.Utils.PADResources.GetItem("rKeydrychamberconfirmwarning");
                // Any answer other than OK goes to the else branch, which resets IsDryoutConfirm
                // from the chamber.
                bool? bPopupRes = wndMessageBox.Instance.ShowDialog(confirmMessage, WindowPopupBoxButton.OKCancel, MessageBoxImage.Question, DialogStyle.Popup);
                if (bPopupRes.HasValue && bPopupRes.Value == true)
                {
                    // The popup opens before it is known whether input is needed; if none is,
                    // SetConfirmDryOut closes it again in this same call.
                    pupAsset.IsOpen = true;
                    bool isAssetAvailable = Utils.IsAssetInstalled;
                    bool isAssetTransferListAvailable = true;
                    if (Model != null && Model.CurrentDryingChamber != null)
                    {
                        ConfirmDryoutDate = SetDryOutTimeStamp();
                        if (Model.CurrentDryingChamber.IsDryoutConfirmed)
                        {
                            // An already confirmed chamber goes straight to the command, with no
                            // comment or equipment checks.
                            SetConfirmDryOut();
                        }
                        else
                        {
                            if (IsMMGoalsNotMetCommentRequired(Model))
                            {
                                txtBarcode.Focus();
                                spMMComment.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                spMMComment.Visibility = System.Windows.Visibility.Collapsed;
                            }

                            // Also fills AssetTempSourceList when it returns true; when it returns
                            // false, the transfer panel keeps the collapsed state set by
                            // ClearAssetPopup.
                            isAssetTransferListAvailable = SetEquipmentListForTransfer(isAssetAvailable, Model);

                            if (isAssetTransferListAvailable)
                            {
                                if (dpConfirmDryoutDate.SelectedDate.HasValue)
                                {
                                    if (AssetModel.AssetTempSourceList.Count > 0)
                                    {
                                        txtBarcode.Focus();
                                        spAssetTransfer.Visibility = System.Windows.Visibility.Visible;
                                        // When no equipment item has a barcode, only the equipment
                                        // comment is asked for and the target panel is hidden.
                                        if (AssetModel.AssetTempSourceList.All(item => string.IsNullOrEmpty(item.ContentHolderDetailsBarcode)))
                                            spAssetTarget.Visibility = System.Windows.Visibility.Collapsed;
                                        else
                                            spAssetTarget.Visibility = System.Windows.Visibility.Visible;
                                        // Done starts disabled if a shown panel still needs input.
                                        this.btnDone.IsEnabled = IsDataValidForSubmission;
                                    }
                                    else
                                    {
                                        spAssetTransfer.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                }
                            }
                            // Confirms at once when neither panel needs input. Example: no goals
                            // comment required and no equipment in the chamber's areas leave both
                            // panels collapsed, so the chamber is confirmed and the popup closes.
                            if (spMMComment.Visibility == System.Windows.Visibility.Collapsed
                                && spAssetTransfer.Visibility == System.Windows.Visibility.Collapsed)
                                SetConfirmDryOut();
                        }
                    }
                }
                else
                    Model.IsDryoutConfirm = Model.CurrentDryingChamber.IsDryoutConfirmed;
                // Runs after every path, including Cancel, so the list and workflow status match
                // the chamber's stored state.
                this.Model.RefreshData();
                OnUpdateWorkflowStatus();
            }
            //Debug here
            catch (Exception e1)
            {
                e1.LogThis();
            }
         

        }

        private void ClearAssetPopup()
        {
            try
            {
                spAssetTransfer.Visibility = System.Windows.Visibility.Collapsed;
                // Empties the list that btnClose_Click and btnDone_Click inspect, so a stale list
                // cannot trigger the close warning or block confirmation.
                AssetModel.AssetTempSourceList.Clear();
                txtMMComment.Text = string.Empty;
                txtBarcode.Text = string.Empty;
                AssetModel.CurrentContentHolderItem = null;
                AssetModel.CurrentInventoryHolderItem = null;
                // Any exception is swallowed, so the reset can stop partway and leave later fields
                // uncleared.
                txtEquipComment.Text = string.Empty;
            }
            catch
            {
            }
        }

        private void btnDeleteDC_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                //debug here
                "Drying chamber delete done here".LogThis();
                ToggleButton btn = sender as ToggleButton;
                System.String chid = btn.Tag.ToString();
                PredictADry.BizLogic.Chamber ch = new PredictADry.BizLogic.Chamber(Loss.GlobalId, chid, PADDataManager.DataUtil.DBFactory);
                this.Model.CurrentDC = ch;
                // The chamber must be set as CurrentDC first, because OnDeleteDC takes its target
                // from the model.
                this.Model.OnDeleteDC();
                // Unchecks the button only when deletion did not throw.
                btn.IsChecked = false;
            }
            //debug

            catch (Exception e1)
            {
                e1.LogThis();
            }
            finally
            {
                // Runs in finally, so workflow status updates even when deletion fails.
                OnUpdateWorkflowStatus();
            }

        }


        #endregion

        // Checks the preconditions for moving rooms
        private void tbtnMove_Click(object sender, RoutedEventArgs e)
        {
            //BUG_FIX : 36931
            if (Model.DCOtherList.Count == 0)
            {
                // Without another chamber to receive the rooms, the toggle is unchecked and the
                // user is told why.
                tbtnMove.IsChecked = false;
                wndMessageBox.Instance.ShowDialog("A drying chamber is required in which to place the rooms.", WindowPopupBoxButton.OK, MessageBoxImage.Information, DialogStyle.Popup);
            }
            else if (!Model.AllChamberAreas.Any(item => item.IsChecked == true))
            {
                // With no room checked, the toggle is also unchecked; only when both checks pass
                // does it stay checked.
                tbtnMove.IsChecked = false;
                wndMessageBox.Instance.ShowDialog("Please select room(s) to move.", WindowPopupBoxButton.OK, MessageBoxImage.Information, DialogStyle.Popup);
            }

        }

        /// <summary>
        /// Cancel
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns the model to its starting screen without saving.
            this.Model.SetInitialScreen();
        }

        #region Status Update

        /// <summary>
        /// Is the User Status Dirty
        /// </summary>
        public bool IsStatusDirty { get; set; }

        /// <summary>
        /// Selected user type
        /// </summary>
        /// <value> the type of the updated UI</value>
        public UpdateType Type
        {
            // Always reports PadUI to the host.
            get { return UpdateType.PadUI; }
        }



        #endregion



        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void tbtnRemoveRooms_Click(object sender, RoutedEventArgs e)
        {
            // Only unchecks the toggle.
            tbtnRemoveRooms.IsChecked = false;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //Need to set the LOSS as Dirty property back to its value  --#45247
            //Since we are saving the value for EnableExteriorPoints from CalcFactorControl.
            bool isLossDirty = PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;
            //**BugId: 65417 - Detail Flag issue
            this.SetDetailedRecoFactors();
            //Bug fix #51007 Raised the Total Entry / Unaccounted volume popup error-
            //when the user is generated a Inventory/ Simple Claim report.
            PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(isLossDirty);
        }

        /// <summary>
        /// This will set the  detail flag value for the drychambers and areas.
        /// This is incase DC/Area was added later; whereas already existing DC/Area should have the flag valaue of the LOSS
        /// </summary>
        private void SetDetailedRecoFactors()
        {
            try
            {
                bool isDTLFlagSet = false;
                try
                {
                    // Read in its own try, so a failure counts as false and nothing is copied.
                    isDTLFlagSet = this.Loss.Row.DTL_DEHHU_CALC;
                }
                catch { }
                if (isDTLFlagSet)
                {
                    // Only the chambers in the model's list are updated; each gets the flag, the
                    // factors and the indexes from the loss row, and is saved.
                    foreach (var dc in Model.DCList)
                    {
                        dc.Row.DTL_DEHHU_CALC = isDTLFlagSet;
                        try
                        {
                            // The loss class factor is copied first but is replaced a few lines
                            // below by the chamber-specific value.
                            dc.Row.CLASS_FACTOR = Loss.Row.CLASS_FACTOR;
                        }
                        catch { }
                        dc.Row.BOD_FACTOR = Loss.Row.BOD_FACTOR;
                        dc.Row.BC_FACTOR = Loss.Row.BC_FACTOR;
                        dc.Row.HVAC_FACTOR = Loss.Row.HVAC_FACTOR;
                        dc.Row.WEATHER_FACTOR = Loss.Row.WEATHER_FACTOR;
                        dc.Row.TBE_FACTOR = Loss.Row.TBE_FACTOR;

                        dc.Row.BOD_INDEX = Loss.Row.BOD_INDEX;
                        dc.Row.BC_INDEX = Loss.Row.BC_INDEX;
                        dc.Row.HVAC_INDEX = Loss.Row.HVAC_INDEX;
                        dc.Row.WC_INDEX = Loss.Row.WC_INDEX;
                        dc.Row.TBE_INDEX = Loss.Row.TBE_INDEX;
                        // The final class factor comes from the chamber's highest class, via
                        // SetClassFactorValue.
                        dc.Row.CLASS_FACTOR = SetClassFactorValue(dc.ChamberId);

                        dc.Save();
                    }

                    foreach (var area in Model.AllChamberAreas)
                    {
                        // Each area is reloaded by id so the save acts on a fresh database row,
                        // not on the list item.
                        var a = new Area(area.AreaId, PADDataManager.DataUtil.DBFactory);
                        a.Row.DTL_DEHHU_CALC = isDTLFlagSet;
                        try
                        {
                            a.Row.CLASS_FACTOR = Loss.Row.CLASS_FACTOR;
                        }
                        catch { }
                        a.Row.BOD_FACTOR = Loss.Row.BOD_FACTOR;
                        a.Row.BC_FACTOR = Loss.Row.BC_FACTOR;
                        a.Row.HVAC_FACTOR = Loss.Row.HVAC_FACTOR;
                        a.Row.WEATHER_FACTOR = Loss.Row.WEATHER_FACTOR;
                        a.Row.TBE_FACTOR = Loss.Row.TBE_FACTOR;

                        a.Row.BOD_INDEX = Loss.Row.BOD_INDEX;
                        a.Row.BC_INDEX = Loss.Row.BC_INDEX;
                        a.Row.HVAC_INDEX = Loss.Row.HVAC_INDEX;
                        a.Row.WC_INDEX = Loss.Row.WC_INDEX;
                        a.Row.TBE_INDEX = Loss.Row.TBE_INDEX;
                        // Uses the area's chamber id, so areas in the same chamber get the same
                        // class factor as that chamber.
                        a.Row.CLASS_FACTOR = SetClassFactorValue(area.ChamberId);
                        a.Save();
                    }

                }
            }
            catch { }
        }
        private double SetClassFactorValue(string dcId)
        {
            try
            {
                int classId = PADDataManager.DataUtil.ChamberUtil.GetMaxClassId(dcId);
                object val = PADDataManager.DataUtil.DBFactory.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS " +
                    " WHERE DEHU_FACTOR='CLASS' AND FACTOR_ITEM_ID=" + classId.ToString() +" AND ACTIVE=1");
                return Convert.ToDouble(val);
            }
            catch
            {
                return 1.0;
            }
        }
    }
}
