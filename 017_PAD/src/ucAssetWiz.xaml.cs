/*
 * Drives a transfer wizard whose panels share one grid, with one visible at a time. Picking a task
 * calls ResetControls, which sets Model.TargetType and shows a target picker; choosing a concrete
 * target calls OpenTransferScreen, which shows the transfer panel bound to
 * Model.AssetTempSourceList. Items reach that list by barcode scan or from the search popup, where
 * ResetPopupSearchOptions sets Model.SourceType and each source handler binds lstSourceAsset to
 * the matching model list. The lazily built AssetModel holds all shared state, btnDone_Click saves
 * the checked items and sends them to the server, and a loss download runs on a background thread.
 */
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WPFWindow;

namespace PAD
{
    /// <summary>
    /// Interaction logic for ucAssetWiz.xaml
    /// </summary>
    public partial class ucAssetWiz : UserControl, ILoss
    {
        public ucAssetWiz()
        {
            InitializeComponent();
            // The merge matters because every this.Resources[...] lookup below, for item templates
            // such as MyAssetFromTruckTemplate and images such as img_assettruck, searches only
            // this dictionary and its merged dictionaries, not application resources; when no
            // shared style is returned those lookups yield null.
            var shareableStyle = DataAccessors.Utils.GetStyleResource();
            if (shareableStyle != null) this.Resources.MergedDictionaries.Add(shareableStyle);
        }

        /// <summary>
        /// Host-supplied callback, called once on Loaded with the Asset licence option and whether
        /// the asset module is installed; nothing happens when it is left null.
        /// </summary>
        public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }

        /// <summary>
        /// Handed to the AssetModel when Model is first read, and used as the franchise source in
        /// Button_Click_1; assigning a new Loss after the model exists does not reach it, because
        /// the model keeps the reference it was built with.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        public event InvokeMessageDelegate InvokeMessage;

        /// <summary>
        /// Single exit for status text: the control's own messages and, through the Invoker set
        /// when Model is built, the model's messages both pass here, and with no subscriber they
        /// are dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (null != InvokeMessage) InvokeMessage(message, sensitivity);
        }

        private PADViewModel.AssetModel _model;

        /// <summary>
        /// Built on first access, so the first reader, normally Window_Loaded, fixes which Loss,
        /// data utility and Dispatcher the model uses; the setter stores a given model as it is,
        /// without the Invoker wiring the getter adds.
        /// </summary>
        public PADViewModel.AssetModel Model
        {
            get
            {
                if (null == _model)
                {
                    _model = new PADViewModel.AssetModel(Loss, DataAccessors.PADDataManager.DataUtil,
                                                         this.Dispatcher);
                    _model.Invoker = new PADViewModel.AssetModel.MessageInvoker(OnInvokeMessage);
                }
                return _model;
            }
            set { _model = value; }
        }

        private void lstSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index follows the order of the four strings in the XAML list: 0 truck, 1 loss, 2
            // inventory, 3 commercial; a cleared selection gives -1 and returns to the main task
            // list.
            ResetControls(lstSource.SelectedIndex);
        }

        private void lstSearchPopup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected position goes straight to ResetPopupSearchOptions, so the order of
            // Model.PopupSearchOptions must match the case order there: loss, truck, inventory,
            // employee.
            ResetPopupSearchOptions(lstPopupSearchOptions.SelectedIndex);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("ucAssetWiz Loaded is called");
            // Setting the DataContext resolves the XAML bindings such as CurrentQueueItems,
            // PopupSearchOptions and the employee lists, and because Model is lazy it also creates
            // the model here; Loss must be assigned before the control loads for the model to
            // receive it.
            grdMain.DataContext = Model;

            if (LicenceException != null) LicenceException(PredictADry.BizLogic.Services.LicenceOptions.Asset, DataAccessors.Utils.IsAssetInstalled);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Back to main window called");
            tbInstruction.Text = "Click below to select your task";
            // Setting SelectedIndex to -1 raises lstSource_SelectionChanged only if a task was
            // selected, which already runs ResetControls(-1); the explicit call covers the case
            // where nothing was selected, so the main screen is always restored.
            lstSource.SelectedIndex = -1;
            ResetControls(lstSource.SelectedIndex);
            // Both staging lists are emptied so the next task starts without leftover scanned or
            // searched items; unlike ResetControls, this ignores IsCalledAfterDryOut.
            Model.AssetTempSourceList.Clear();
            Model.AssetGlobalSearchSourceList.Clear();
            txtTargetInv.Text = "";
            cmbSourceTruck.SelectedIndex = -1;
            cmbSourceLoss.SelectedIndex = -1;
            lstSource.SelectedIndex = -1;
            cmbTargetTruck.SelectedIndex = -1;
            // Clearing the two asset lists' DataContext and setting both types to NA leaves no
            // target or source for the next task to inherit.
            lstSourceAsset.DataContext = null;
            lstTargetAsset.DataContext = null;
            Model.SourceType = PADViewModel.AssetModel.AssetSourceType.NA;
            Model.TargetType = PADViewModel.AssetModel.AssetTargetType.NA;
        }

        private void btnTargetInvOk_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Inventory scan ok called");
            // Blank or whitespace input is ignored, while non-blank text goes to the model
            // untrimmed.
            if (txtTargetInv.Text.Trim().Length != 0) AddTargetInventory(txtTargetInv);
        }

        /// <summary>
        /// Returns the id shown in the transfer header: the holder barcode for trucks and
        /// warehouses, the loss owner name for losses and the employee name for employees. Other
        /// target types, or any exception such as a missing current holder or employee, leave the
        /// result empty; exceptions are logged and never rethrown.
        /// </summary>
        private string GetCurrentId()
        {
            string result = string.Empty;
            try
            {
                if (PADViewModel.AssetModel.AssetTargetType.Truck == Model.TargetType)
                {
                    var item = Model.CurrentContentHolderItem;
                    result = item.ContentHolderBarcode;
                }
                if (PADViewModel.AssetModel.AssetTargetType.Loss == Model.TargetType)
                {
                    result = Model.GetCurrentTargetLossOwnerName();
                }
                if (PADViewModel.AssetModel.AssetTargetType.Warehouse == Model.TargetType)
                {
                    var item = Model.CurrentInventoryHolderItem;
                    result = item.ContentHolderBarcode;
                }
                if (PADViewModel.AssetModel.AssetTargetType.Employee == Model.TargetType)
                {
                    result = Model.CurrentAssetTargetEmployee.Name;
                }

            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            return result;
        }

        private void OpenTransferScreen()
        {
            // Every target and transfer panel is collapsed first so only the one chosen below ends
            // up visible; grdMainScreen was already hidden by ResetControls on the way here.
            dpAssetTransfer.Visibility = Visibility.Collapsed;
            dpTargetTruck.Visibility = Visibility.Collapsed;
            grdCheckToLoss.Visibility = Visibility.Collapsed;
            dpTargetInv.Visibility = Visibility.Collapsed;
            grdMaterialMng.Visibility = Visibility.Collapsed;
            grdCommercial.Visibility = Visibility.Collapsed;
            dpTargetEmp.Visibility = Visibility.Collapsed;

            #region Initialize the text to display
            string transactionHeader = "You are loading assets to {0} ( {1} )";
            string transactionId = GetCurrentId();
            // The enum name fills the first slot and the id the second: a Truck target with
            // barcode T-100 gives "You are loading assets to Truck ( T-100 )", and a failed id
            // lookup gives "Truck (  )".
            transactionHeader = string.Format(transactionHeader, Model.TargetType, transactionId);
            #endregion

            try
            {
                #region Target: Truck
                if (PADViewModel.AssetModel.AssetTargetType.Truck == Model.TargetType)
                {
                    // lstTargetAsset shows AssetTempSourceList, the staging list filled by scans
                    // and search picks, rather than the truck's own asset list; only the template
                    // and header image differ per target.
                    Model.AssetListForCurrentTruck = null;
                    lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                    lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                    lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                    imgImage.Source = this.Resources["img_assettruck"] as ImageSource;

                    dpAssetTransfer.Visibility = Visibility.Visible;
                }
                #endregion

                #region Target: Loss
                if (PADViewModel.AssetModel.AssetTargetType.Loss == Model.TargetType)
                {
                    Model.AssetListForCurrentLoss = null;
                    lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                    lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                    lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                    imgImage.Source = this.Resources["img_assetloss"] as ImageSource;
                    dpAssetTransfer.Visibility = Visibility.Visible;
                }
                #endregion

                #region Target: Warehouse
                // No ItemTemplate is set for warehouses, so the list keeps whatever template the
                // previous target or scan left on it.
                if (PADViewModel.AssetModel.AssetTargetType.Warehouse == Model.TargetType)
                {

                    lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                    imgImage.Source = this.Resources["img_assetinv"] as ImageSource;
                    dpAssetTransfer.Visibility = Visibility.Visible;
                }
                #endregion

                #region Target : Material Management
                // Material management shows its own grid instead of the transfer panel, so
                // dpAssetTransfer stays collapsed for this target.
                if (PADViewModel.AssetModel.AssetTargetType.MaterailManagement == Model.TargetType)
                {
                    grdMaterialMng.Visibility = Visibility.Visible;
                    imgImage.Source = this.Resources["img_assetinv"] as ImageSource;
                }
                #endregion

                #region Target: Employee
                if (PADViewModel.AssetModel.AssetTargetType.Employee == Model.TargetType)
                {
                    Model.AssetListForCurrentSourceEmp = null;
                    lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                    lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                    imgImage.Source = this.Resources["img_emp"] as ImageSource;

                    dpAssetTransfer.Visibility = Visibility.Visible;
                }
                #endregion

                // The header resource string is formatted with the lower-case target name, for
                // example "truck"; the instruction line takes the task text from lstSource and is
                // left unchanged when no task is selected.
                tbTarget.Text = string.Format(ZenveTo.Common.Utils.PADResources.GetItem("rKeyheaderliststr"), Model.TargetType.ToString().ToLower());
                if (lstSource.SelectedValue != null) tbInstruction.Text = string.Format("Scan or Search assets to {0}", Convert.ToString(lstSource.SelectedValue));
                tbTargetInfo.Text = transactionHeader;

                // The staging list is cleared on every entry to the transfer panel unless
                // IsCalledAfterDryOut is set, in which case items already placed in it are kept
                // for this transfer.
                if (!Model.IsCalledAfterDryOut) Model.AssetTempSourceList.Clear();
                OnInvokeMessage("", MessageSensitivity.Satisfactory);

                // Focus moves to the barcode box so the next scanned or typed barcode lands there
                // and Return submits it through txtDirectScanBarcode_KeyUp.
                txtDirectScanBarcode.Focus();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            
        }

        /// <summary>
        /// Shows the target picker for the chosen task and sets Model.TargetType to match; any
        /// index outside 0 to 3, including -1, shows the main task list with TargetType NA.
        /// Model.TrackButtons must hold an entry for each index 0 to 3, because it supplies the
        /// add-button caption.
        /// </summary>
        private void ResetControls(Int32 index)
        {
            grdMainScreen.Visibility = Visibility.Collapsed;
            dpTargetTruck.Visibility = Visibility.Collapsed;
            grdCheckToLoss.Visibility = Visibility.Collapsed;
            dpTargetInv.Visibility = Visibility.Collapsed;
            grdMaterialMng.Visibility = Visibility.Collapsed;
            grdCommercial.Visibility = Visibility.Collapsed;
            dpTargetEmp.Visibility = Visibility.Collapsed;
            dpAssetTransfer.Visibility = Visibility.Collapsed;

            // The staging list survives only when IsCalledAfterDryOut is set; the null check lets
            // this run before the model has created the list.
            if (Model.AssetTempSourceList != null && !Model.IsCalledAfterDryOut) Model.AssetTempSourceList.Clear();

            switch (index)
            {
                case 0: //"Load assets onto Truck":
                    dpTargetTruck.Visibility = Visibility.Visible;
                    Model.TargetType = PADViewModel.AssetModel.AssetTargetType.Truck;
                    tbInstruction.Text = "Please select or enter truck ID";
                    btnAddToTarget.Content = Model.TrackButtons[index];
                    txtTargetTruck.Focus();
                    break;
                case 1: //"Load assets onto Loss":
                    grdCheckToLoss.Visibility = Visibility.Visible;
                    Model.TargetType = PADViewModel.AssetModel.AssetTargetType.Loss;
                    btnAddToTarget.Content = Model.TrackButtons[index];
                    tbInstruction.Text = "Please select or search the loss";
                    break;
                case 2: //"Load assets onto Inventory":
                    dpTargetInv.Visibility = Visibility.Visible;
                    Model.TargetType = PADViewModel.AssetModel.AssetTargetType.Warehouse;
                    btnAddToTarget.Content = Model.TrackButtons[index];
                    tbInstruction.Text = "Please enter warehouse ID";
                    txtTargetInv.Focus();
                    break;
                // Commercial shows its working grid directly, with no separate target picker or
                // transfer panel.
                case 3:
                    grdCommercial.Visibility = Visibility.Visible;
                    Model.TargetType = PADViewModel.AssetModel.AssetTargetType.Commercial;
                    tbInstruction.Text = "Please add or view your materials from here";
                    btnAddToTarget.Content = Model.TrackButtons[index];
                    break;
                default:
                    grdMainScreen.Visibility = Visibility.Visible;
                    Model.TargetType = PADViewModel.AssetModel.AssetTargetType.NA;
                    break;
            }
        }

        /// <summary>
        /// Switches the search popup between its option list and a single source panel and sets
        /// Model.SourceType to match; -1 and any unknown index return to the option list, clear its
        /// selection and unbind lstSourceAsset.
        /// </summary>
        private void ResetPopupSearchOptions(Int32 index)
        {
            lstPopupSearchOptions.Visibility = Visibility.Collapsed;
            dpSourceTruck.Visibility = Visibility.Collapsed;
            dpSourceEmp.Visibility = Visibility.Collapsed;
            spLossSearchPopup.Visibility = Visibility.Collapsed;
            spLocalLossSearchPopup.Visibility = Visibility.Collapsed;
            spGlobalLossSearchPopup.Visibility = Visibility.Collapsed;
            spInventorySearchPopup.Visibility = Visibility.Collapsed;

            tbNoItemselectdStatus.Visibility = Visibility.Collapsed;
            tbNoSearchTruckMessage.Visibility = Visibility.Collapsed;
            tbNoSearchEmpMessage.Visibility = Visibility.Collapsed;

            tbStatusMessage.Visibility = Visibility.Collapsed;

            // The header echoes the chosen option text, for example index 1 shows
            // Model.PopupSearchOptions[1]; the range check keeps -1 and out-of-range values from
            // indexing past the list.
            if (index < Model.PopupSearchOptions.Count && index > -1) tbPopupHeader.Text = Model.PopupSearchOptions[index];
            else tbPopupHeader.Text = "Please select an option";

            switch (index)
            {
                case 0: //"Search loss":
                    spLossSearchPopup.Visibility = Visibility.Visible;
                    spLocalLossSearchPopup.Visibility = Visibility.Visible;
                    Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Loss;
                    tbStatusMessage.Visibility = Visibility.Visible;
                    // Only the loss option calls Model.ResetEntries, and it opens on the local
                    // loss panel rather than the global search fields.
                    Model.ResetEntries();
                    break;
                case 1: //"Search truck":
                    dpSourceTruck.Visibility = Visibility.Visible;
                    Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Truck;
                    tbStatusMessage.Visibility = Visibility.Visible;
                    break;
                case 2: //"Search Inventory":
                    spInventorySearchPopup.Visibility = Visibility.Visible;
                    Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Warehouse;
                    tbStatusMessage.Visibility = Visibility.Visible;
                    break;
                case 3: //"Search Employee":
                    dpSourceEmp.Visibility = Visibility.Visible;
                    Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Employee;
                    tbStatusMessage.Visibility = Visibility.Visible;
                    break;
                default: //"None of the above":
                    lstPopupSearchOptions.Visibility = Visibility.Visible;
                    // Setting SelectedIndex to -1 raises lstSearchPopup_SelectionChanged when an
                    // option was selected, which calls back here with -1; that second pass takes
                    // this same branch and stops, because the selection is already -1 and no
                    // further change event fires.
                    lstPopupSearchOptions.SelectedIndex = -1;
                    lstSourceAsset.ItemsSource = null;
                    Model.SourceType = PADViewModel.AssetModel.AssetSourceType.NA;
                    break;
            }
        }

        private void txtDirectScanBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return with non-blank text submits, so the keystrokes that build up a barcode
            // are ignored.
            if (e.Key == Key.Return && txtDirectScanBarcode.Text.Trim().Length != 0)
            {
                AddScanAssetToTempList(txtDirectScanBarcode);
            }
        }

        private void btnSourceBarcode_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Source barcode scan ok called");
            AddScanAssetToTempList(txtDirectScanBarcode);
        }

        /// <summary>
        /// Marks the source as a direct scan, asks the model to put the barcode's asset into
        /// AssetTempSourceList, then rebinds lstTargetAsset to that list with the template for the
        /// current target. Employee targets need no rebinding here because OpenTransferScreen
        /// already bound them to the same list. The box is emptied and refocused so consecutive
        /// scans need no clicks.
        /// </summary>
        private void AddScanAssetToTempList(TextBox t)
        {
            Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Scan;
            this.Model.SaveSourceAssetToTempList(t.Text);

            #region Direct Asset scan list
            if (PADViewModel.AssetModel.AssetTargetType.Truck == Model.TargetType)
            {
                Model.AssetListForCurrentTruck = null;
                lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
            }
            if (PADViewModel.AssetModel.AssetTargetType.Loss == Model.TargetType)
            {
                Model.AssetListForCurrentLoss = null;
                lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
            }
            if (PADViewModel.AssetModel.AssetTargetType.Warehouse == Model.TargetType)
            {
                lstTargetAsset.ItemsSource = Model.AssetTempSourceList;
                lstTargetAsset.SelectedItem = Model.CurrentAssetTempSourceListItem;
                lstTargetAsset.ItemTemplate = this.Resources["MyAssetTemplate"] as DataTemplate;
            }
            #endregion

            t.Text = "";
            t.Focus();
        }

        private void btnAddToTarget_Click(object sender, RoutedEventArgs e)
        {
            // The list GetCurrentSourceObserver returns depends on Model.SourceType, set by the
            // search option and swap handlers, so only the checked rows of whichever source list
            // the popup last showed are copied into the staging list.
            var sourceObserver = Model.GetCurrentSourceObserver();
            foreach (var item in sourceObserver)
            {
                if (item.IsChecked) Model.SaveAssetToList(item, Model.AssetTempSourceList);
            }
            // Closing the popup also unchecks tbtnSearchAsset through the two-way IsOpen binding.
            pupAssetSearch.IsOpen = false;
        }

        private void lstSourceLossList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionoflstSourceLossList();
        }

        /// <summary>
        /// ClaimItem.Id serves as the loss id for both setting the current source loss and loading
        /// its assets; nothing happens without a selected claim, and an empty result raises an
        /// alert message instead of the inline status text used by the combo path.
        /// </summary>
        private void OnSelectionoflstSourceLossList()
        {
            Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Loss;
            var item = lstSourceLossList.SelectedItem as PADViewModel.ClaimItem;
            if (item == null) return;
            Model.SetCurrentSourceLossItem(item.Id);
            LoadUpdatedLossEquipments(item.Id);
            Model.AssetListForOtherLoss = null;
            lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
            lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
            lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;

            if (Model.AssetListForOtherLoss.Count == 0) OnInvokeMessage("No items found for current loss", MessageSensitivity.Alert);
        }

        /// <summary>
        /// Online, loss assets come from the server; offline, the local cache is shown and the user
        /// is told so. Connectivity is checked on each call, so a dropped connection switches paths
        /// on the next selection.
        /// </summary>
        private void LoadUpdatedLossEquipments(string lossid)
        {
            if (DataAccessors.Utils.IsConnectedToInternet)
                Model.RefreshLossAssetsFromServer(lossid);
            else
            {
                Model.ShowLossAssets(lossid);
                OnInvokeMessage("We cannot get data from server! The data you see is from local cache", MessageSensitivity.Alert);
            }
        }

        private void cmbTargetLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionofcmbTargetLoss();
        }

        /// <summary>
        /// The loss is recorded as the current target whenever one is selected, but the transfer
        /// screen opens only when IsLossSelectionInProgress is false; the flag is cleared on every
        /// call, so it holds back at most one selection.
        /// </summary>
        private void OnSelectionofcmbTargetLoss()
        {
            var item = cmbTargetLoss.SelectedItem as PredictADry.BizLogic.Loss;
            if (item != null)
            {
                Model.SetCurrentTargetLossItem(item.GlobalId);
                if (!Model.IsLossSelectionInProgress)
                {
                    OpenTransferScreen();
                }
            }
            Model.IsLossSelectionInProgress = false;
        }

        private void lstTargetLossList_NextClick(object sender, RoutedEventArgs e)
        {
            OnSelectionoflstTargetLossList();
        }

        /// <summary>
        /// SetCurrentTargetLossItem must run before OpenTransferScreen, whose header reads the
        /// current target loss owner name; the claim search is reset only after the screen has
        /// opened.
        /// </summary>
        private void OnSelectionoflstTargetLossList()
        {
            var item = lstTargetLossList.SelectedItem as PADViewModel.ClaimItem;
            if (item != null)
            {
                Model.SetCurrentTargetLossItem(item.Id);
                OpenTransferScreen();
                Model.ResetSearchClaims();
            }
        }

        /// <summary>
        /// The same model call serves source trucks with the role "Source"; here a failed save
        /// shows the model's text, and the box is emptied either way.
        /// </summary>
        private void AddTargetTruck(TextBox t)
        {
            var msg = Model.SaveContainer(t.Text, "Target");
            if (!msg.Status) OnInvokeMessage(msg.TextMessage, MessageSensitivity.NonSatisfactory);
            t.Text = "";
        }

        private void AddTargetInventory(TextBox t)
        {
            // The box is emptied whatever SaveInventoryContainer does, ready for the next
            // warehouse id.
            Model.SaveInventoryContainer(t.Text, "Target");
            t.Text = "";
        }

        private void txtTargetTruck_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Return && t.Text.Trim().Length != 0)
            {
                AddTargetTruck(t);
            }
        }

        private void txtTargetInventory_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Return && t.Text.Trim().Length != 0)
            {
                AddTargetInventory(t);
            }
        }

        private void txtTargetEmp_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Return && t.Text.Trim().Length != 0)
                SetCurrentTargetEmp();
        }
        private void btnTargetEmpOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtTargetEmp.Text.Trim().Length != 0) SetCurrentTargetEmp();
        }
        /// <summary>
        /// Picks the employee whose EmpID equals the trimmed text exactly, case included, and sets
        /// null when none matches. cmbTargetEmp binds its SelectedItem to
        /// CurrentAssetTargetEmployee, which is how a typed id can select the combo entry.
        /// </summary>
        private void SetCurrentTargetEmp()
        {
            Model.CurrentAssetTargetEmployee = Enumerable.FirstOrDefault<AssetEmployee>(Model.AssetTargetEmployees, (item) => item.EmpID.Equals(txtTargetEmp.Text.Trim()));
        }

        private void btnTargetOK_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Truck scan ok called");
            // Applies the same blank check as pressing Return in the box; AddTargetTruck clears
            // the box afterwards.
            if (txtTargetTruck.Text.Trim().Length != 0) AddTargetTruck(txtTargetTruck);
        }

        private void cmbTargetTruck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selection change routes to a shared handler that the double-click and Go button
            // also call.
            OnSelectionofcmbTargetTruck();
        }

        private void cmbTargetEmp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionofcmbTargetEmp();
        }

        private void cmbTargetInventory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionofcmbTargetInventory();
        }

        private void OnSelectionofcmbTargetTruck()
        {
            try
            {
                if (cmbTargetTruck.SelectedItem != null)
                {

                    // The header barcode comes from Model.CurrentContentHolderItem, not from this
                    // combo's selected item.
                    OpenTransferScreen();
                }
            }
            catch (Exception ex) { LogExtensions.LogThis(ex); }
        }

        /// <summary>
        /// Opens the transfer panel for a selected employee unless IsSingleEmp is set; the flag is
        /// cleared after any non-null selection, so it holds back only one.
        /// </summary>
        private void OnSelectionofcmbTargetEmp()
        {
            try
            {
                if (cmbTargetEmp.SelectedItem != null)
                {
                    if (!Model.IsSingleEmp)
                    {
                        OpenTransferScreen();
                    }
                    Model.IsSingleEmp = false;
                }
            }
            catch (Exception ex) { LogExtensions.LogThis(ex); }
        }

        private void OnSelectionofcmbTargetInventory()
        {
            try
            {
                if (cmbTargetInventory.SelectedItem != null)
                {

                    // The selected warehouse is not passed on; the header barcode comes from
                    // Model.CurrentInventoryHolderItem.
                    OpenTransferScreen();
                }
            }
            catch (Exception ex) { LogExtensions.LogThis(ex); }
        }

        /// <summary>
        /// Registers the typed id as the source container, then rebinds lstSourceAsset for the
        /// current SourceType. Both callers follow with OnSelectionofcmbSourceTruck, which
        /// refreshes and binds the list again. It always clears txtSourceTruck, which is the same
        /// box both callers pass.
        /// </summary>
        private void AddSourceTruck(TextBox t)
        {
            Model.SaveContainer(t.Text, "Source");
            txtSourceTruck.Text = "";

            switch (Model.SourceType)
            {
                case PADViewModel.AssetModel.AssetSourceType.Truck:
                    Model.AssetListForOtherTruck = null;
                    lstSourceAsset.ItemsSource = Model.AssetListForOtherTruck;
                    lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherTruckItem;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                    break;
                case PADViewModel.AssetModel.AssetSourceType.Loss:
                    Model.AssetListForOtherLoss = null;
                    lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
                    lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                    break;
                case PADViewModel.AssetModel.AssetSourceType.Scan:
                    break;
            }
        }

        private void txtSourceTruck_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Return && t.Text.Trim().Length != 0)
            {
                AddSourceTruck(t);
                OnSelectionofcmbSourceTruck();
            }
        }

        private void btnSourceTruckOK_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Source truck scan ok called");
            if (txtSourceTruck.Text.Trim().Length != 0)
            {
                AddSourceTruck(txtSourceTruck);
                OnSelectionofcmbSourceTruck();
            }
        }

        private void cmbSourceTruck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionofcmbSourceTruck();
        }

        /// <summary>
        /// Shared loader for the truck and employee source panels: the employee combo, its Go
        /// button and double-click land here too, and SourceType picks the branch. Each branch
        /// clears the model's list reference, refreshes where it can, binds lstSourceAsset and
        /// shows the empty-list notice when nothing was found.
        /// </summary>
        private void OnSelectionofcmbSourceTruck()
        {
            tbNoSearchTruckMessage.Visibility = Visibility.Collapsed;
            tbNoSearchEmpMessage.Visibility = Visibility.Collapsed;

            switch (Model.SourceType)
            {
                case PADViewModel.AssetModel.AssetSourceType.Truck:
                    Model.AssetListForOtherTruck = null;
                    string id = string.Empty;
                    if (null != Model.CurrentSourceContentHolderItem) id = Model.CurrentSourceContentHolderItem.ContentHolderBarcode;
                    // The server refresh needs both a known source truck barcode and a connection.
                    // The cache alert is raised when no barcode is known; with a barcode but no
                    // connection the refresh is skipped and the cached list is shown without an
                    // alert.
                    if (!string.IsNullOrEmpty(id))
                    {
                        if (DataAccessors.Utils.IsConnectedToInternet)
                            Model.RefreshTruckListFromServer(id, Model.AssetListForOtherTruck);
                    }
                    else OnInvokeMessage("We cannot get data from server! The data you see is from local cache", MessageSensitivity.Alert);

                    if (Model.AssetListForOtherTruck == null || Model.AssetListForOtherTruck.Count <= 0) tbNoSearchTruckMessage.Visibility = Visibility.Visible;
                    lstSourceAsset.ItemsSource = Model.AssetListForOtherTruck;
                    lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherTruckItem;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                    break;
                case PADViewModel.AssetModel.AssetSourceType.Loss:
                    Model.AssetListForOtherLoss = null;
                    lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
                    lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                    break;
                case PADViewModel.AssetModel.AssetSourceType.Employee:
                    Model.AssetListForCurrentSourceEmp = null;
                    // Same rule as the truck branch: the refresh needs a current source employee
                    // and a connection, and the cache alert is tied to the employee being missing.
                    if (null != Model.CurrentAssetSourceEmployee)
                    {
                        if (DataAccessors.Utils.IsConnectedToInternet)
                            Model.RefreshEmpListFromServer(Model.CurrentAssetSourceEmployee.EmpID);
                    }
                    else OnInvokeMessage("We cannot get data from server! The data you see is from local cache", MessageSensitivity.Alert);

                    lstSourceAsset.ItemsSource = Model.AssetListForCurrentSourceEmp;
                    lstSourceAsset.SelectedItem = Model.CurrentItemForCurrentSourceEmp;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;

                    if (Model.AssetListForCurrentSourceEmp == null || Model.AssetListForCurrentSourceEmp.Count == 0)
                        tbNoSearchEmpMessage.Visibility = Visibility.Visible;
                    break;
                case PADViewModel.AssetModel.AssetSourceType.Scan:
                    break;
            }
        }

        private void cmbSourceLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionofcmbSourceLoss();
        }

        /// <summary>
        /// Same flow as the loss list path but keyed on Loss.GlobalId from the local combo; an
        /// empty or null result is reported in tbNoItemselectdStatus inside the popup rather than
        /// as a status message.
        /// </summary>
        private void OnSelectionofcmbSourceLoss()
        {
            tbNoItemselectdStatus.Visibility = Visibility.Collapsed;
            var item = cmbSourceLoss.SelectedItem as PredictADry.BizLogic.Loss;
            if (item != null)
            {
                Model.SetCurrentSourceLossItem(item.GlobalId);
                LoadUpdatedLossEquipments(item.GlobalId);
                Model.AssetListForOtherLoss = null;
                lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
                lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
                lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;

                if (Model.AssetListForOtherLoss == null || Model.AssetListForOtherLoss.Count <= 0)
                {
                    tbNoItemselectdStatus.Visibility = Visibility.Visible;
                    tbNoItemselectdStatus.Text = "No items found for current loss";
                }
            }
        }

        /// <summary>
        /// Wired to the inventory Search button: it switches the source to warehouse and binds
        /// lstSourceAsset to the emptied global search list with the plain asset template.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Warehouse;
            Model.AssetGlobalSearchSourceList.Clear();
            lstSourceAsset.ItemsSource = Model.AssetGlobalSearchSourceList;
            lstSourceAsset.SelectedItem = Model.CurrentAssetGlobalSearchSourceListItem;
            lstSourceAsset.ItemTemplate = this.Resources["MyAssetTemplate"] as DataTemplate;
        }

        private void btnSourceSync_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Loss sync called");
            try
            {
                if (DataAccessors.Utils.IsConnectedToInternet) Model.SyncSourceFromServer();
            }
            catch (Exception ex) { LogExtensions.LogThis(ex); }
        }

        private void txtTargetInv_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Return && t.Text.Trim().Length != 0)
            {
                AddTargetInventory(t);
            }
        }

        /// <summary>
        /// Offline, this returns without any message. Otherwise the model syncs the target, the
        /// truck or loss list is refreshed, and lstTargetAsset is rebound to that target's own
        /// asset list instead of the staging list, so after a sync the panel shows what the target
        /// holds. Only a refresh returning true reports completion; warehouse and employee targets
        /// run none and get "Error in operation".
        /// </summary>
        private void btnTargetSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!DataAccessors.Utils.IsConnectedToInternet) return;

                bool refreshed = false;
                OnInvokeMessage("Synchronizing with server", MessageSensitivity.Satisfactory);
                Model.SyncTargetFromServer();
                switch (Model.TargetType)
                {
                    case PADViewModel.AssetModel.AssetTargetType.Truck:
                        if (cmbTargetTruck.SelectedItem != null)
                            refreshed = Model.RefreshTruckListFromServer(Convert.ToString(cmbTargetTruck.SelectedItem));
                        Model.AssetListForCurrentTruck = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentTruck;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                        break;
                    case PADViewModel.AssetModel.AssetTargetType.Loss:
                        // WorkingLossId is trimmed before the length check, so an id of spaces
                        // alone skips the refresh.
                        if (Model.WorkingLossId.Trim().Length > 0) refreshed = Model.RefreshLossAssetListFromServer(Model.WorkingLossId);
                        Model.AssetListForCurrentLoss = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentLoss;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        break;
                }

                if (refreshed) OnInvokeMessage("Synchronization complete", MessageSensitivity.Satisfactory);
                else OnInvokeMessage("Error in operation", MessageSensitivity.NonSatisfactory);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void SyncTargetListWithServer()
        {
            try
            {
                if (!DataAccessors.Utils.IsConnectedToInternet) return;

                bool refreshed = false;
                Model.SyncTargetFromServer();
                switch (Model.TargetType)
                {
                    case PADViewModel.AssetModel.AssetTargetType.Truck:
                        if (cmbTargetTruck.SelectedItem != null)
                            refreshed = Model.RefreshTruckListFromServer(Convert.ToString(cmbTargetTruck.SelectedItem));
                        Model.AssetListForCurrentTruck = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentTruck;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                        break;
                    case PADViewModel.AssetModel.AssetTargetType.Loss:
                        if (Model.WorkingLossId.Trim().Length > 0) refreshed = Model.RefreshLossAssetListFromServer(Model.WorkingLossId);
                        Model.AssetListForCurrentLoss = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentLoss;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void cmbSourceLoss_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click repeats the selection logic, so choosing the item that is already
            // selected, which raises no SelectionChanged, still proceeds.
            OnSelectionofcmbSourceLoss();
        }

        private void cmbTargetInventory_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionofcmbTargetInventory();
        }

        private void cmbTargetTruck_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionofcmbTargetTruck();
        }

        private void cmbTargetEmp_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionofcmbTargetEmp();
        }

        private void cmbTargetLoss_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionofcmbTargetLoss();
        }

        private void lstSourceLossList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionoflstSourceLossList();
        }

        private void lstTargetLossList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionoflstTargetLossList();
        }

        /// <summary>
        /// Tag 1, the Search button on the local panel, switches to the global search fields with
        /// SourceType Warehouse; Tag 2, the Local button, returns to the local loss combo with
        /// SourceType Loss. Both panels are hidden first, so any other tag leaves neither shown,
        /// and a missing Tag converts to 0.
        /// </summary>
        private void btnSwapLossScreenLayout_Click(object sender, RoutedEventArgs e)
        {
            spLocalLossSearchPopup.Visibility = Visibility.Collapsed;
            spGlobalLossSearchPopup.Visibility = Visibility.Collapsed;
            try
            {
                Button btn = sender as Button;
                int tagLoss = Convert.ToInt32(btn.Tag);
                Model.ResetEntries();
                switch (tagLoss)
                {
                    case 1:
                        spGlobalLossSearchPopup.Visibility = Visibility.Visible;
                        Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Warehouse;
                        break;
                    case 2:
                        spLocalLossSearchPopup.Visibility = Visibility.Visible;
                        Model.SourceType = PADViewModel.AssetModel.AssetSourceType.Loss;
                        break;
                }
            }
            catch (Exception ex) { LogExtensions.LogThis(ex); }

        }

        private void tbtnAssetSearch_Opened(object sender, RoutedEventArgs e)
        {
            // Both the Search toggle and the popup's Back button land here, always returning the
            // popup to its option list.
            ResetPopupSearchOptions(-1);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Raised by the check box in each material grid row; every one checks or unchecks all
            // items of the current source list, not just its own row.
            ToggleSelectAll(true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleSelectAll(false);
        }

        /// <summary>
        /// Applies the flag to every item of the list chosen by Model.GetCurrentSourceObserver; a
        /// null list is skipped.
        /// </summary>
        private void ToggleSelectAll(bool isChecked)
        {
            var sourceObserver = Model.GetCurrentSourceObserver();
            if (sourceObserver != null)
            {
                foreach (var item in sourceObserver)
                    item.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Same as the other overload but for an explicit collection, used by the target list's
        /// select-all box.
        /// </summary>
        private void ToggleSelectAll(bool isChecked, System.Collections.ObjectModel.ObservableCollection<PADViewModel.ContentHolderDetailsItem> items)
        {
            var sourceObserver = items;
            if (sourceObserver != null)
            {
                foreach (var item in sourceObserver)
                    item.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Refuses to save when no staged item is checked; All is true on an empty list, so an
        /// empty staging list gets the same alert. Warehouse targets save through
        /// SaveDirectAssetsToInv and all others through SaveAll. The UI, staging list and queue are
        /// reset before SendToServer, so the server call starts only after the local save, and any
        /// exception becomes a status message.
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Truck added done called");
            try
            {
                if (Model.AssetTempSourceList.All(item => !item.IsChecked))
                {
                    OnInvokeMessage("You must choose at least one item before you continue transaction", MessageSensitivity.Alert);
                    return;
                }
                if (Model.TargetType == PADViewModel.AssetModel.AssetTargetType.Warehouse) Model.SaveDirectAssetsToInv();
                else Model.SaveAll();

                // Setting SelectedIndex to -1 may already run ResetControls(-1) through
                // lstSource_SelectionChanged; the explicit call makes the reset certain when
                // nothing was selected.
                lstSource.SelectedIndex = -1;
                ResetControls(-1);
                Model.AssetTempSourceList.Clear();
                Model.CurrentQueueItems = null;
                
                this.Model.SendToServer();
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.NonSatisfactory);
            }
        }

        /// <summary>
        /// Created by EnableDispatcher at ApplicationIdle priority, so its ticks run only when the
        /// dispatcher has no higher-priority work queued.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = null;

        /// <summary>
        /// The timer and its Tick handler are set up only once; later calls just re-enable it, so
        /// repeated calls never attach timer_Tick twice.
        /// </summary>
        public void EnableDispatcher()
        {
            if (null == timer)
            {
                timer = timer
                                ??
                                new System.Windows.Threading.DispatcherTimer(
                                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += new EventHandler(timer_Tick);
            }
            timer.IsEnabled = true;
        }

        /// <summary>
        /// Runs queued actions from the front, removing each after it runs, then disables the timer
        /// so it stays idle until EnableDispatcher is called again.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            while (Actions.Count > 0)
            {
                Action item = Actions[0];
                if (null != item) item();
                Actions.Remove(item);
            }

            timer.IsEnabled = false;
        }

        private void CompleteTransaction()
        {
            try
            {
                if (DataAccessors.Utils.IsConnectedToInternet)
                {
                    ServiceHandlerUtil svcHdlr = new ServiceHandlerUtil(DataAccessors.PADDataManager.DataUtil.MachineIdentification, DataAccessors.PADDataManager.DataUtil.DBFactory);
                    svcHdlr.SynchronizeWithServer(true);
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            Model.ResetQueue();
        }

        private List<Action> _action;

        private List<System.Action> Actions
        {
            get
            {
                _action = _action ?? new List<Action>();
                return _action;
            }
        }
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            // Select-all for the target list works only while lstTargetAsset is bound to an
            // ObservableCollection of ContentHolderDetailsItem; with any other or no source,
            // toggling the box changes no item.
            ObservableCollection<PADViewModel.ContentHolderDetailsItem> items = this.lstTargetAsset.ItemsSource as ObservableCollection<PADViewModel.ContentHolderDetailsItem>;
            if (items != null)
                ToggleSelectAll(true, items);
        }

        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            ObservableCollection<PADViewModel.ContentHolderDetailsItem> items = this.lstTargetAsset.ItemsSource as ObservableCollection<PADViewModel.ContentHolderDetailsItem>;
            if (items != null)
                ToggleSelectAll(false, items);
        }

        private void cmbSourceTruck_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnSelectionofcmbSourceTruck();
        }

        private void cmbSourceTruck_Click(object sender, RoutedEventArgs e)
        {
            OnSelectionofcmbSourceTruck();
        }

        /// <summary>
        /// Go buttons proceed with the current selection without changing it, the same as
        /// double-click.
        /// </summary>
        private void btngocmbTargetTruck_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Truck selected from combo box go called");
            OnSelectionofcmbTargetTruck();
        }

        private void btngocmbTargetEmp_Click(object sender, RoutedEventArgs e)
        {
            OnSelectionofcmbTargetEmp();
        }

        private void btngocmbTargetInventory_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Warehouse selected from combo box go called");
            OnSelectionofcmbTargetInventory();
        }

        private void btngocmbTargetLoss_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Loss selected from combo box go called");
            OnSelectionofcmbTargetLoss();
        }

        private void btnGocmbSourceLoss_Click(object sender, RoutedEventArgs e)
        {
            OnSelectionofcmbSourceLoss();
        }

        private void btnSyncItems_Click(object sender, RoutedEventArgs e)
        {
            // The queue popup's Sync button only closes the popup, which also unchecks
            // tbtnServiceQueue through the two-way binding.
            pupAssetQueue.IsOpen = false;
        }


        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        {
        }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Go button of the employee source panel; it reuses the truck loader, which takes the
            // employee branch when SourceType is Employee.
            OnSelectionofcmbSourceTruck();
        }

        private void cmbSourceEmp_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reloads through the shared source loader, which picks the employee branch by
            // SourceType.
            OnSelectionofcmbSourceTruck();

        }

        private void cmbSourceEmp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionofcmbSourceTruck();
        }

        private void txtSourceEmp_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Return && t.Text.Trim().Length != 0)
                SetCurrentSourceEmp();
        }
        private void btnSourceEmpOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtSourceEmp.Text.Trim().Length != 0) SetCurrentSourceEmp();
        }
        /// <summary>
        /// Picks the employee whose EmpID equals the trimmed text exactly, case included, and sets
        /// null on no match; cmbSourceEmp binds its SelectedItem to this property.
        /// </summary>
        private void SetCurrentSourceEmp()
        {
            Model.CurrentAssetSourceEmployee = Enumerable.FirstOrDefault<AssetEmployee>(Model.AssetSourceEmployees, (item) => item.EmpID.Equals(txtSourceEmp.Text.Trim()));
        }

        /// <summary>
        /// Download button: needs a selected claim, then shows the spinner and a wait message and
        /// fetches the loss on a background thread. The franchise id starts as the user's and is
        /// replaced by Loss.FranId; if Loss is null that read throws, which is logged and leaves
        /// the user's id. The callback handler is attached for this download and detaches itself
        /// when it runs.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var item = lstTargetLossList.SelectedItem as PADViewModel.ClaimItem;

            if (item != null)
            {
                cpb.Visibility = System.Windows.Visibility.Visible;
                
                OnInvokeMessage(Application.Current.Resources["rKeygettinglosswait"] as string, MessageSensitivity.Satisfactory);

                string franIdToUse = PredictADry.GlobalShare.UserData.FranId;
                try
                {
                    franIdToUse = this.Loss.FranId;
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }

                // The claim's LossId is what CallServer receives as its lossname argument.
                RunThread.CallBackSubmitted2Arg += new RunThread.CallBackDelegate<string, ReturnMessage<string>>(RunThread_CallBackSubmitted2Arg);
                RunThread.Start<string, string>(CallServer, item.LossId, franIdToUse);
            }

        }

        /// <summary>
        /// On success the returned value becomes the current loss in the loss explorer and in
        /// PADDataManager before any UI work. Control access goes through Dispatcher.Invoke so it
        /// happens on the UI thread whichever thread raised the callback: the spinner is hidden,
        /// the download confirmed, CurrentLossId set again and OnSelectionoflstTargetLossList
        /// reused to open the transfer screen for the still-selected claim.
        /// </summary>
        void RunThread_CallBackSubmitted2Arg(string lossname, ReturnMessage<string> e)
        {
            if (e.Status)
            {
                DataAccessors.PADDataManager.DataUtil.LossExplorer.SetCurrentLoss(e.ReturnValue);
                DataAccessors.PADDataManager.CurrentLossId = DataAccessors.PADDataManager.DataUtil.LossExplorer.CurrentLossId;

                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    cpb.Visibility = System.Windows.Visibility.Collapsed;

                    OnInvokeMessage("", MessageSensitivity.Satisfactory);
                    wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyonsuccessfuldownload"] as string);

                    DataAccessors.PADDataManager.CurrentLossId = e.ReturnValue;
                    
                    OnSelectionoflstTargetLossList();
                }));
            }
            else
            {
                // On failure only the spinner, cursor and status are reset and the server's
                // message is shown in an error dialog; the current loss is left unchanged.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    cpb.Visibility = System.Windows.Visibility.Collapsed;

                    this.Cursor = Cursors.Arrow;
                    OnInvokeMessage("", MessageSensitivity.Satisfactory);
                    wndMessageBox.Instance.ShowDialog(this, e.TextMessage, WindowPopupBoxButton.Ok, MessageBoxImage.Error);
                }));
            }
            // Removing with a new delegate instance works because delegates to the same method on
            // the same object compare equal; detaching here stops this handler from also receiving
            // the result of a later download.
            RunThread.CallBackSubmitted2Arg -= new RunThread.CallBackDelegate<string, ReturnMessage<string>>(RunThread_CallBackSubmitted2Arg);
        }

        /// <summary>
        /// Runs on the background thread: asks the loss explorer for the loss by franchise id and
        /// loss id, with an empty third argument, then passes the id and result to
        /// RunThread.OnInvokeCallBack.
        /// </summary>
        private void CallServer(string lossname, string franid)
        {
            var msgx = DataAccessors.PADDataManager.DataUtil.LossExplorer.GetLoss(franid, lossname, string.Empty);

            RunThread.OnInvokeCallBack(lossname, msgx);
        }

        /// <summary>
        /// Host-supplied navigation callback; the New button invokes it with ModeEnum.New and does
        /// nothing when it is unset.
        /// </summary>
        public Action<PAD.Loss.ModeEnum> NewLossLink { get; set; }

        private void btnCreateNewLoss_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Create new loss called");
            if (null != NewLossLink) NewLossLink(PAD.Loss.ModeEnum.New);
        }

        private PADViewModel.ClaimItem CurrentClaimItem { get; set; }

        private void lstTargetLossList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the last non-null claim; a cleared selection does not reset CurrentClaimItem.
            var item = lstTargetLossList.SelectedItem as PADViewModel.ClaimItem; //Get the selected loss from list
            if (item != null)
            {
                CurrentClaimItem = item;
            }
        }

        /// <summary>
        /// Checks every row of lstSourceAsset directly; when the list is not bound to an
        /// ObservableCollection of ContentHolderDetailsItem the cast gives null, the loop throws
        /// and the exception is swallowed, leaving every row as it was.
        /// </summary>
        private void chkSourceAsset_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var lst = lstSourceAsset.ItemsSource as System.Collections.ObjectModel.ObservableCollection<PADViewModel.ContentHolderDetailsItem>;

                foreach (var item in lst)
                {
                    item.IsChecked = true;
                }
            }
            catch (Exception) { }
        }

        private void chkSourceAsset_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of chkSourceAsset_Checked, clearing every row under the same binding
            // condition.
            try
            {
                var lst = lstSourceAsset.ItemsSource as System.Collections.ObjectModel.ObservableCollection<PADViewModel.ContentHolderDetailsItem>;

                foreach (var item in lst)
                {
                    item.IsChecked = false;
                }
            }
            catch (Exception) { }
        }

        private void dpCommercialDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// pupCommercialItem has no IsOpen binding and StaysOpen keeps its default of true, so only
        /// btnOpenAddItemList_Click opens it and only this handler and the Close button shut it.
        /// </summary>
        private void btnAddcommercialItem_Click(object sender, RoutedEventArgs e)
        {
            Model.CommercialModel.AddCommercialItems();
            pupCommercialItem.IsOpen = false;
        }

        private void btnDeleteCommercialItems_Click(object sender, RoutedEventArgs e)
        {
            // The success text is sent as soon as the delete call returns without throwing; no
            // result from the model is checked.
            Model.CommercialModel.DeleteCommercialItems();
            OnInvokeMessage("Selected items deleted successfully", MessageSensitivity.Satisfactory);
        }

        private void btnOpenAddItemList_Click(object sender, RoutedEventArgs e)
        {
            pupCommercialItem.IsOpen = true;
        }

        private void btnCommercialAddItemClose_Click(object sender, RoutedEventArgs e)
        {
            pupCommercialItem.IsOpen = false;
        }
    }
}
