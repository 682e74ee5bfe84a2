/*
 * Drives the line-item picker. The area list on the left chooses an area, and the radio buttons
 * choose a source: saved items, worksheet, category, reference, macro rules, search or forms. Each
 * source fills lstLineItems from the shared LineItemModel with its own item template. PageView
 * records the active source; UpdateDataSpace refills the list from it, and InitialState then shows
 * or hides Save, Copy, Delete, Paste and Clear from the model's flags. Macro rules read ticked
 * rows straight from the generated list containers and call the rule-management data utilities,
 * while downloads run on a worker thread and report back through a callback marshalled to the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using WPFWindow;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using PredictADry.BizLogic;
using PAD.DataAccessors;
using PADViewModel;
using System.Data;
using System.ComponentModel;
using PAD.Mitigation;
using PredictADry.BizLogic.Services;
using PAD.Loss;
using ZenveTo.CommonUtils;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucLineItemsWiz.xaml
    /// </summary>
    public partial class ucLineItemsWiz : UserControl, ILoss, IUpdateStatus, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Which source the list currently shows. WRK_, CAT_, REF_, SAV_, SEARCH_ and FORMS follow
        /// the radio buttons. MACRULE_ is the macro rule screen, and MACITEM_ is the sub-screen
        /// reached through Add Items, where category items are picked for a rule. NONE is the value
        /// before load. UpdateDataSpace, InitialState, checkchanged and SearchItems all branch on
        /// it.
        /// </summary>
        enum etViewType { WRK_, CAT_, REF_, SAV_, MACRULE_, MACITEM_, SEARCH_, NONE, FORMS }

        /// <summary>
        /// Backing store for Model. It is private and has no default value, so the Model getter
        /// treats a null value as not yet created and builds the LineItemModel on its first read.
        /// </summary>
        private static readonly DependencyProperty dpModel = DependencyProperty.Register("dpModel", typeof(LineItemModel), typeof(ucLineItemsWiz));

        /// <summary>
        /// Starts as NONE, so UpdateDataSpace hides the standard buttons until a source has been
        /// chosen. UserControl_Loaded moves it to SAV_.
        /// </summary>
        private etViewType _pageView = etViewType.NONE;
        /// <summary>
        /// Cache for VendorCode. It stays null until the property is first read.
        /// </summary>
        private string vendorCode = null;
        private DataTable _lineItems;
        private ICollectionView currentView;
        private string _areaId;
        private DataTable _levelDetails;
        private DataTable _activity;
        private DataTable _workSheetMaster;
        private DataTable _workSheetDetails;
        private DataTable _workSheetItems;
        private DataTable _dtCategory;
        private DataTable _dtCategoryItems;
        private DataTable _dtReferenceList;
        private DataTable _dtReferenceDetails;
        private bool _downloadSource = false;
        /// <summary>
        /// Set when the item list for the chosen category must be reloaded the next time
        /// checkchanged runs in the MACITEM_ view. checkchanged clears it after that reload, and
        /// UpdateDataSpace clears it before handling MACRULE_.
        /// </summary>
        private bool IsItemGridUpdateRequired = false;
        /// <summary>
        /// One-shot CollectionChanged handlers for the worksheet master and detail collections.
        /// They live in fields so each lambda can unsubscribe itself and set its field back to null
        /// after the first change it sees.
        /// </summary>
        private NotifyCollectionChangedEventHandler delworksheetMaster = null;
        private NotifyCollectionChangedEventHandler delworksheetDetail = null;
        #endregion

        #region Constructor
        public ucLineItemsWiz()
        {
            InitializeComponent();
            // The shared style dictionary is merged after InitializeComponent; when
            // Utils.GetStyleResource returns null, nothing is merged.
            ResourceDictionary resource = Utils.GetStyleResource();
            if (resource != null)
                this.Resources.MergedDictionaries.Add(resource);
            // SearchItems calls LastSearchedItem.Equals, so the value must never be null. Starting
            // at empty also means the first non-empty search text always counts as new.
            LastSearchedItem = string.Empty;
        }
        #endregion
        #region ILoss Members
        /// <summary>
        /// Optional host callback. When it is set, UserControl_Loaded reports the
        /// CalculationDatabased option through it, together with Utils.IsMitigationInstalled.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }
        public PredictADry.BizLogic.Loss Loss { get; set; }

        /// <summary>
        /// Looked up from Loss.InsuranceCompany on the first read and cached in vendorCode. Because
        /// the test is IsNullOrEmpty, an empty result is not cached, and the lookup runs again on
        /// the next read. Loss must be set before this property is read, and also before Model is
        /// read, since Model reads this property.
        /// </summary>
        public string VendorCode
        {
            get
            {
                if (string.IsNullOrEmpty(vendorCode))
                    vendorCode = PADDataManager.DataUtil.PricingUtil.GetVendorCode(Loss.InsuranceCompany);
                return vendorCode;
            }
        }

        private event InvokeMessageDelegate _invokeMessage;
        /// <summary>
        /// The explicit accessors forward to the private _invokeMessage field, so OnInvokeMessage
        /// can test it and raise it.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        #endregion

        #region Properteis
        private etViewType PageView
        {
            get { return _pageView; }
            set { _pageView = value; }
        }

        /// <summary>
        /// Returns Loss.GlobalId, or an empty string when reading it throws, for instance while
        /// Loss is still null.
        /// </summary>
        string LossId
        {
            get
            {
                try
                {
                    return Loss.GlobalId;
                }
                catch
                {
                    return "";
                }

            }
        }

        public DataTable LineItems
        {
            get
            {
                return _lineItems;
            }
            set
            {
                _lineItems = value;
            }
        }

        public DataTable LevelDetails
        {
            get
            {
                return _levelDetails;
            }
            set
            {
                _levelDetails = value;
            }
        }

        public String AreaId
        {
            get
            {
                return _areaId;
            }
            set
            {
                _areaId = value;
            }
        }

        public DataTable Activity
        {
            get
            {
                return _activity;
            }
            set
            {
                _activity = value;
            }
        }

        DataTable WorkSheetMaster { get { return _workSheetMaster; } set { _workSheetMaster = value; } }
        DataTable WorkSheetDetails { get { return _workSheetDetails; } set { _workSheetDetails = value; } }
        DataTable WorkSheetItemDetails { get { return _workSheetItems; } set { _workSheetItems = value; } }

        DataTable Category
        {
            get { return _dtCategory; }
            set { _dtCategory = value; }
        }

        DataTable CategoryItems
        {
            get { return _dtCategoryItems; }
            set { _dtCategoryItems = value; }
        }

        DataTable ReferenceList
        {
            get { return _dtReferenceList; }
            set { _dtReferenceList = value; }
        }

        DataTable ReferenceDetails
        {
            get { return _dtReferenceDetails; }
            set { _dtReferenceDetails = value; }
        }

        bool DownloadSource
        {
            get { return _downloadSource; }
            set { _downloadSource = value; }
        }

        #endregion
        /// <summary>
        /// Raises InvokeMessage only when something has subscribed. It is also passed to the forms
        /// module as that module's message handler, so messages from the smart forms reach the host
        /// through the same event.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, Mitigation.MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null) _invokeMessage(message, sensitivity);
        }

        #region Event Methods
        /// <summary>
        /// Initial setup, where the order matters. The first Model read builds the model, which
        /// needs Loss. Checking radSavedItems runs radFlow_Checked for the saved-items source.
        /// PopulateAreas then selects the first area, and FillSavedData loads that area's saved
        /// items. Any exception is logged and can leave the control only partly set up.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {



                LogExtensions.LogThis("ucLineItemswiz Loaded is called");

                if (LicenceException != null)
                {
                    // When the host supplies LicenceException, the whole right-hand workspace is
                    // enabled only if the mitigation component is installed.
                    this.MyGrid.IsEnabled = Utils.IsMitigationInstalled;
                    LicenceException(LicenceOptions.CalculationDatabased, Utils.IsMitigationInstalled);
                }

                // Checking the radio button raises radFlow_Checked at once. That handler shows the
                // saved-items panel, sets the instruction text and records CurrentButton.
                radSavedItems.IsChecked = true;
                LevelDetails = PADDataManager.DataUtil.ItemUtils.GetLevelDetails(Loss.GlobalId);
                // Set explicitly as well, so that the area selection raised by PopulateAreas takes
                // the saved-items branch in lstAreas_SelectionChanged.
                PageView = etViewType.SAV_;

                // PopulateAreas selects index 0, which raises lstAreas_SelectionChanged. That
                // handler sets Model.CurrentArea and AreaId before the saved items are fetched
                // below.
                PopulateAreas();
                FillSavedData();

                // The Category, Reference and Macro sources are hidden when the model reports
                // IsDisableItem; Saved Items, Worksheet, Search and Forms stay available.
                radCategory.Visibility = Model.IsDisableItem ? Visibility.Collapsed : Visibility.Visible;
                radReference.Visibility = Model.IsDisableItem ? Visibility.Collapsed : Visibility.Visible;
                radMacro.Visibility = Model.IsDisableItem ? Visibility.Collapsed : Visibility.Visible;

                // The Add New popup binds against the model, and its activity combo lists
                // Model.Activities.
                this.pnlSaveNewLi.DataContext = Model;
                this.cmbAct.ItemsSource = Model.Activities;
            }
            catch (Exception ex)
            {

                LogExtensions.LogThis(ex);
            }
        }
        /// <summary>
        /// Builds the LineItemModel lazily on the first read and stores it in dpModel, so every
        /// later read returns the same instance. The model receives this control's Dispatcher for
        /// UI work, and its load events show and hide the progress spinner. Reading this property
        /// needs Loss to be set, because the constructor receives Loss and VendorCode.
        /// </summary>
        public LineItemModel Model
        {
            get
            {
                LineItemModel model = GetValue(dpModel) as LineItemModel;
                if (model == null)
                {
                    string strVendorCode = VendorCode;
                    model = new LineItemModel(PADDataManager.DataUtil, Loss, strVendorCode);
                    model.UIDispatcher = this.Dispatcher;
                    model.DataLoadStarted += new EventHandler(model_DataLoadStarted);
                    model.DataLoadComplete += new EventHandler(model_DataLoadComplete);
                    // Goes through the setter so the new model is stored before it is returned.
                    Model = model;
                }
                return model;

            }
            set
            {
                SetValue(dpModel, value);
            }
        }

        /// <summary>
        /// Hides the circular progress bar once the model reports that its load has finished.
        /// </summary>
        void model_DataLoadComplete(object sender, EventArgs e)
        {
            cpb.Visibility = Visibility.Hidden;
        }

        void model_DataLoadStarted(object sender, EventArgs e)
        {
            cpb.Visibility = Visibility.Visible;
            // Forces a layout pass immediately, instead of waiting for the dispatcher's next
            // layout pass.
            cpb.UpdateLayout();
        }

        /// <summary>
        /// Copies the list's selected row into Model.CurrentLineItem, which CheckCurrentItem later
        /// marks as checked. Clearing the selection sets it to null and leaves IsItemSelected
        /// unchanged on the previous item.
        /// </summary>
        private void lstLineItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.CurrentLineItem = lstLineItems.SelectedItem as ILineItem;
            if (Model.CurrentLineItem != null)
                Model.CurrentLineItem.IsItemSelected = true;
        }

        /// <summary>
        /// The template is swapped before ItemsSource is set, so the saved rows are generated with
        /// the notes column.
        /// </summary>
        private void FillSavedData()
        {
            try
            {
                lstLineItems.ItemTemplate = Resources["dtSavedLineItems"] as DataTemplate;
                lstLineItems.ItemsSource = Model.GetSavedItems();
            }
            catch (Exception ecx)
            {

            }
        }

        /// <summary>
        /// Switching areas updates the model's current area, AreaId and the heading. In the
        /// saved-items view the list, and in the forms view the form, is refilled straight away. In
        /// every other view, ResetDataSpace is queued to run on the model in the background
        /// instead. Select All is unchecked, which also unchecks every item through
        /// chkSelectAll_CheckedChanged if it was checked.
        /// </summary>
        private void lstAreas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.CurrentArea = (lstAreas.SelectedItem as AreaItem);
            AreaId = Model.CurrentArea.AreaId;
            chkSelectAll.IsChecked = false;
            lblAreaName.Text = Model.CurrentArea.AreaName;
            lblAreaHeading.Visibility = Visibility.Visible;
            if (PageView != etViewType.SAV_ && PageView != etViewType.FORMS)
                ResetDataSpace();
            else
                UpdateDataSpace();

            if (lstLineItems.Items.Count == 0 && PageView == etViewType.SAV_)
            {
                tbNoItems.Visibility = Visibility.Visible;
            }
            else
            {
                tbNoItems.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Used when the area changes while Forms is the source. The first call creates the forms
        /// module. Later calls reuse it, show it again, and push the new area id and name into its
        /// model before reloading the form.
        /// </summary>
        private void ReloadSmartModule()
        {
            if (SmartModule == null)
                LoadSmartForms();
            else
            {
                SmartModule.Visibility = Visibility.Visible;
                SmartModule.Model.ParentId = AreaId;
                SmartModule.Model.ParentName = Model.CurrentArea.AreaName;
                SmartModule.Model.ReloadForm();
            }
        }

        /// <summary>
        /// LossExplorer.CurrentLossId is set before Model.IsAreaExists is read. When areas exist,
        /// the list is bound to the model's area view and the first area is selected. When there
        /// are none, the instruction text is set, and the data block, flow panel and legend are
        /// hidden or disabled so nothing can be picked.
        /// </summary>
        private void PopulateAreas()
        {
            try
            {
                PADDataManager.DataUtil.LossExplorer.CurrentLossId = Loss.GlobalId;
                if (Model.IsAreaExists)
                {
                    lstAreas.DataContext = Model.GetCollectionViewArea();
                    lstAreas.SelectedIndex = 0;
                    EnableAllButtons(Model.IsAreaExists);
                }
                else
                {
                    tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynoarealitemerror");
                    brdDataBlock.Visibility = Visibility.Collapsed;
                    panelFlow.IsEnabled = false;
                    spLegends.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }
        /// <summary>
        /// Sets IsEnabled only. Whether each button is visible is decided separately, by
        /// ChangeVisibility, InitialState and the macro handlers.
        /// </summary>
        private void EnableAllButtons(bool DoEnable)
        {
            btnClear.IsEnabled = DoEnable;
            btnPaste.IsEnabled = DoEnable;
            btnCopy.IsEnabled = DoEnable;
            btnDelete.IsEnabled = DoEnable;
            btnSave.IsEnabled = DoEnable;
            btnMacAddItem.IsEnabled = DoEnable;
            btnApplyMacro.IsEnabled = DoEnable;
            btnMacSaveRule.IsEnabled = DoEnable;
            btnMacSaveItems.IsEnabled = DoEnable;
            btnMacBack.IsEnabled = DoEnable;
            btnDeleteRuleItem.IsEnabled = DoEnable;
        }

        /// <summary>
        /// Handles both Checked and Unchecked. IsChecked is passed through as a nullable value, so
        /// the model receives true or false for the two states. Any other code that sets
        /// chkSelectAll.IsChecked to false also ends up here.
        /// </summary>
        private void chkSelectAll_CheckedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chkbx = sender as CheckBox;
                Model.CheckAllLineItems(chkbx.IsChecked);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Saves through the model, then checks radSavedItems so radFlow_Checked switches to the
        /// saved-items view, then notifies the host workflow. If Saved Items was already the
        /// checked source, setting IsChecked to true raises no Checked event.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try { 
                 LogExtensions.LogThis("Saving Line items called");
                AddItems();
                radSavedItems.IsChecked = true;
                OnUpdateWorkflowStatus();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// UpdateDataSpace runs whether or not the user confirmed, so the list and the button
        /// states are rebuilt either way.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try { 
                 LogExtensions.LogThis("deleting line items called");
                DeleteItems();

                UpdateDataSpace();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Only exceptions are logged here; the model's ReturnMessage is not inspected.
        /// </summary>
        private void AddItems()
        {
            try
            {
                Model.SaveLineItems();
            }
            catch (Exception ex)
            {

                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation with the rKeydeleteconfirm resource text, and only an explicit Yes
        /// deletes. The model's ReturnMessage decides the message: success shows TextMessage as
        /// ALERT, and failure shows ExceptionMessage as CANCEL. Exceptions are logged and shown as
        /// CANCEL too.
        /// </summary>
        private void DeleteItems()
        {
            try
            {
                bool? res = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydeleteconfirm"] as string,
                                                                WindowPopupBoxButton.YesNo, MessageBoxImage.Question,DialogStyle.Filled);
                if (res.HasValue && res.Value)
                {
                    ReturnMessage<bool> resstatus = Model.DeleteSelectedItems();
                    if(resstatus.Status)
                        OnInvokeMessage(resstatus.TextMessage, Mitigation.MessageSensitivity.ALERT);
                    else
                        OnInvokeMessage(resstatus.ExceptionMessage, Mitigation.MessageSensitivity.CANCEL);

                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex.Message, Mitigation.MessageSensitivity.CANCEL);
            }
        }
        /// <summary>
        /// True only while chkbox_Checked runs InitialState. This lets a row checkbox toggle
        /// refresh the button states without re-running the search from txtSearch.
        /// </summary>
        bool bolcheckBoxHit;
        public bool CheckBoxHit
        {
            get { return bolcheckBoxHit; }
            set { bolcheckBoxHit = value; }
        }
        /// <summary>
        /// Shared by the row checkboxes of the three bound templates. The flag is set before
        /// InitialState and cleared after it.
        /// </summary>
        private void chkbox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxHit = true;
            InitialState();
            CheckBoxHit = false;
        }

        #endregion

        #region Worksheet functioning

        /// <summary>
        /// Binds the master combo to the model's collection. That collection may still be empty
        /// when this runs, so a one-shot CollectionChanged handler selects the first entry on the
        /// first change and then unsubscribes. Selecting the entry raises
        /// cmbWorkSheetMaster_SelectionChanged, which moves on to the detail combo.
        /// </summary>
        private void GetWorkSheetMaster()
        {
            try
            {
                ObservableCollection<WorkSheetMasterItem> worksheetMaster = Model.WorkSheetMaster;
                this.cmbWorkSheetMaster.DataContext = worksheetMaster;
                delworksheetMaster = (s, e) => 
                {
                    cmbWorkSheetMaster.SelectedIndex = 0; 
                    if (delworksheetMaster != null) 
                    { 
                        worksheetMaster.CollectionChanged -= delworksheetMaster;
                        delworksheetMaster = null; 
                    } 
                };
                worksheetMaster.CollectionChanged += delworksheetMaster;  
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Records the chosen worksheet on the model first. GetWorkSheetDetails then binds whatever
        /// Model.WorkSheetDetail returns.
        /// </summary>
        private void cmbWorkSheetMaster_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Model.CurrentWorkSheetMasterItem = cmbWorkSheetMaster.SelectedItem as WorkSheetMasterItem;
                GetWorkSheetDetails();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Same one-shot pattern as GetWorkSheetMaster. On the first change, the first detail is
        /// selected and the combo enabled, but only if the collection then holds at least one
        /// entry. The handler unsubscribes either way, so a later fill selects nothing
        /// automatically.
        /// </summary>
        private void GetWorkSheetDetails()
        {
            try
            {
                ObservableCollection<WorkSheetDetailItem> worksheetDetail = Model.WorkSheetDetail;
                cmbWorkSheetDetails.DataContext = worksheetDetail;
                delworksheetDetail = (s,e) =>
                                      {
                                          if (worksheetDetail.Count > 0)
                                          {
                                              cmbWorkSheetDetails.SelectedItem = worksheetDetail[0];
                                              cmbWorkSheetDetails.IsEnabled = true;
                                              cmbWorkSheetDetails.SelectedIndex = 0;

                                          }
                                          if (delworksheetDetail != null)
                                          {
                                              worksheetDetail.CollectionChanged -= delworksheetDetail;
                                              delworksheetDetail = null ;
                                          }
                                      };
                worksheetDetail.CollectionChanged += delworksheetDetail;      
            }   
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Records the chosen detail and reloads the list, completing the chain from master to
        /// detail to items.
        /// </summary>
        private void cmbWorkSheetDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.CurrentWorkSheetDetailItem = cmbWorkSheetDetails.SelectedItem as WorkSheetDetailItem;
            FillWorksheetData();
        }

        /// <summary>
        /// Uses the plain line-item template. btnSave is set from IsWorkSheetItemExists, but when
        /// this is called from UpdateDataSpace, InitialState runs afterwards and sets btnSave again
        /// from IsItemSelected.
        /// </summary>
        private void FillWorksheetData()
        {
            try
            {
                lstLineItems.ItemTemplate = Resources["dtLineItems"] as DataTemplate;
                lstLineItems.ItemsSource = Model.GetWorkSheetItems();
                btnSave.Visibility = Model.IsWorkSheetItemExists ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ecx)
            {

            }
        }
        #endregion

        /// <summary>
        /// Only switches to the search template. The rows themselves come from SearchItems when the
        /// user types.
        /// </summary>
        private void FillSearchData()
        {

            try
            {
                lstLineItems.ItemTemplate = Resources["dtSearchLineItems"] as DataTemplate;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        #region Category
        /// <summary>
        /// Binds the category combo and, when the model has categories, selects the first one.
        /// Setting SelectedIndex raises cmbCategory_SelectionChanged, which fills the list.
        /// CurrentItemCategory is also assigned here directly.
        /// </summary>
        private void GetCategory()
        {
            try
            {
                cmbCategory.DataContext = Model.ItemCategories;
                if (Model.IsItemCategoryExists)
                {
                    cmbCategory.SelectedIndex = 0;
                    Model.CurrentItemCategory = cmbCategory.SelectedItem as ItemCategoryDataItem;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Each category change records the choice on the model and refills the list from
        /// Model.GetCategoryItems.
        /// </summary>
        private void cmbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.CurrentItemCategory = cmbCategory.SelectedItem as ItemCategoryDataItem;
            FillCategoryData();
        }

        private void FillCategoryData()
        {
            try
            {
                lstLineItems.ItemTemplate = Resources["dtLineItems"] as DataTemplate;
                lstLineItems.ItemsSource = Model.GetCategoryItems();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }
        #endregion

        #region Reference

        /// <summary>
        /// Works like GetCategory, for reference lists: it binds the combo, selects the first entry
        /// when one exists, and lets the SelectionChanged handler fill the list.
        /// </summary>
        private void GetReferenceList()
        {
            try
            {
                cmbReference.DataContext = Model.ReferenceItems;
                if (Model.IsReferenceItemExists)
                {
                    cmbReference.SelectedIndex = 0;
                    Model.CurrentReferenceItem = cmbReference.SelectedItem as ReferenceDataItem;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void cmbReference_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.CurrentReferenceItem = cmbReference.SelectedItem as ReferenceDataItem;
            FillReferenceData();
        }

        /// <summary>
        /// Reference items share the plain line-item template with worksheet and category items.
        /// </summary>
        private void FillReferenceData()
        {
            try
            {
                lstLineItems.ItemTemplate = Resources["dtLineItems"] as DataTemplate;
                lstLineItems.ItemsSource = Model.GetReferenceItems();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }
        #endregion

        /// <summary>
        /// Hides or shows every source panel and the source-specific buttons together.
        /// radFlow_Checked calls it with false and then turns back on only what the chosen source
        /// needs. btnSave, btnPaste, btnClear, btnMacSaveItems and btnMacBack are not changed here.
        /// </summary>
        private void ChangeVisibility(bool DoEnable)
        {
            Visibility state = Visibility.Collapsed;
            if (DoEnable) state = Visibility.Visible;

            panel_worksheet.Visibility = state;
            panel_category.Visibility = state;
            panel_reference.Visibility = state;
            panel_saveitems.Visibility = state;
            panel_rule.Visibility = state;
            panel_item.Visibility = state;

            btnDelete.Visibility = state;
            btnCopy.Visibility = state;
            btnMacAddItem.Visibility = state;
            btnApplyMacro.Visibility = state;
            btnMacSaveRule.Visibility = state;
            btnDeleteRuleItem.Visibility = state;
        }
        /// <summary>
        /// The forms module. LoadSmartForms creates it once, and after that it is only shown or
        /// hidden; radFlow_Checked collapses it whenever another source is picked.
        /// </summary>
        private ucSmartLoss SmartModule { get; set; }

        #region Flow functioning

        /// <summary>
        /// The radio button handled last. Picking the same one again returns before anything is
        /// reset.
        /// </summary>
        RadioButton CurrentButton { get; set; }

        /// <summary>
        /// Switches the source. CheckForSave first offers to save checked items, and the switch
        /// happens only when it returns true. The shared reset clears the list, restores single
        /// selection, hides all panels, clears the search text on screen and on the model, and
        /// hides the macro Save Items and Back buttons. The Tag string, matching the XAML values,
        /// then chooses the panels, PageView and instruction text. UpdateDataSpace and the No items
        /// check run afterwards even when CheckForSave returned false.
        /// </summary>
        private void radFlow_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstLineItems != null && CheckForSave())
                {
                    RadioButton rdButton = sender as RadioButton;
                    tbNoItems.Visibility = Visibility.Collapsed;
                    // This return leaves the whole handler, so UpdateDataSpace below is skipped as
                    // well.
                    if (CurrentButton != null && CurrentButton.Equals(rdButton))
                        return;
                    lstLineItems.ItemsSource = null;
                    lstLineItems.SelectionMode = SelectionMode.Single;
                    ChangeVisibility(false);
                    cmboRuleName.IsEnabled = true;
                    CurrentButton = rdButton;
                    spSearchItemsPanel.Visibility = Visibility.Visible;
                    txtSearch.Text = string.Empty;
                    Model.SearchString = string.Empty;
                    spWorkingArea.Visibility = Visibility.Visible;
                    if (SmartModule != null) SmartModule.Visibility = Visibility.Collapsed;
                    btnMacSaveItems.Visibility = Visibility.Collapsed;
                    btnMacBack.Visibility = Visibility.Collapsed;
                    // A Tag outside these cases leaves every panel hidden and PageView unchanged.
                    switch (rdButton.Tag.ToString())
                    {
                        case "Saved Items":
                            {
                                panel_saveitems.Visibility = Visibility.Visible;
                                PageView = etViewType.SAV_;
                                btnCopy.Visibility = Visibility.Visible;
                                btnDelete.Visibility = Visibility.Visible;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynotelineitem");
                                break;
                            }
                        case "Worksheet":
                            {
                                panel_worksheet.Visibility = Visibility.Visible;
                                PageView = etViewType.WRK_;
                                GetWorkSheetMaster();
                                btnCopy.Visibility = Visibility.Visible;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynoteworksheet"); 
                                break;
                            }
                        case "Category":
                            {
                                panel_category.Visibility = Visibility.Visible;
                                PageView = etViewType.CAT_;
                                GetCategory();
                                btnCopy.Visibility = Visibility.Visible;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynotecategory");
                                break;
                            }
                        case "Reference":
                            {
                                panel_reference.Visibility = Visibility.Visible;
                                PageView = etViewType.REF_;
                                GetReferenceList();
                                btnCopy.Visibility = Visibility.Visible;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynotereference");
                                break;
                            }

                        // FillUserDropDown runs before PageView becomes MACRULE_, so the
                        // cmboRuleName_SelectionChanged call it raises still sees the previous
                        // view. Multiple selection and the hidden search panel apply only to the
                        // rule list.
                        case "Macro":
                            {
                                panel_rule.Visibility = Visibility.Visible;
                                FillUserDropDown("");
                                PageView = etViewType.MACRULE_;
                                btnDelete.Visibility = Visibility.Collapsed;
                                btnSave.Visibility = Visibility.Collapsed;
                                btnMacAddItem.Visibility = Visibility.Visible;
                                btnApplyMacro.Visibility = Visibility.Visible;
                                this.spRuleName.Visibility = Visibility.Collapsed;
                                spRuleDesc.Visibility = Visibility.Collapsed;
                                chkSelectAll.Visibility = Visibility.Collapsed;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynotemacroitem");
                                lstLineItems.SelectionMode = SelectionMode.Multiple;
                                btnDeleteRuleItem.Visibility = Visibility.Visible;
                                spSearchItemsPanel.Visibility = Visibility.Collapsed;
                                
                                break;
                            }
                        case "Search":
                            {
                                PageView = etViewType.SEARCH_;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynotesearchitem");
                                break;
                            }
                        // The working area is collapsed, and the forms module takes its place in
                        // the same grid.
                        case "Forms":
                            {

                                spWorkingArea.Visibility = Visibility.Collapsed;
                                LoadSmartForms();
                                PageView = etViewType.FORMS;
                                tbInstruction.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeynoteformitem");                          
                                break;
                            }
                    }
                }
                // Refills the list for the new source, then sets the button states.
                UpdateDataSpace();
                if (lstLineItems.Items.Count == 0 && PageView == etViewType.SAV_)
                {
                    tbNoItems.Visibility = Visibility.Visible;
                }
                else
                {
                    tbNoItems.Visibility = Visibility.Collapsed;
                }
                // Unchecking Select All also unchecks every item through
                // chkSelectAll_CheckedChanged when it was checked.
                chkSelectAll.IsChecked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Creates the forms module on first use with the current loss and area, and forwards its
        /// messages through OnInvokeMessage. It is added to grdMainWorkspace next to spWorkingArea.
        /// Reading Model.CurrentArea.AreaName requires an area to be selected.
        /// </summary>
        private void LoadSmartForms()
        {
            if (SmartModule == null)
            {
                SmartModule = new ucSmartLoss("LINEITEM");
                SmartModule.Loss = Loss;
                SmartModule.ParentId = AreaId;
                SmartModule.ParentName = Model.CurrentArea.AreaName;
                SmartModule.InvokeMessage += new InvokeMessageDelegate(OnInvokeMessage);
                grdMainWorkspace.Children.Add(SmartModule);
            }
            else SmartModule.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// Called before switching sources. When the model has checked items, it asks whether to
        /// save them: Yes saves and reports a failed save as INFO, and No sets ResetDirtyFlag on
        /// the model. Both answers return true, as does the case with no checked items; only an
        /// exception returns false.
        /// </summary>
        private bool CheckForSave()
        {
            try
            {
                if (Model.HasCheckedItems)
                {

                    bool? retVal = wndMessageBox.Instance.ShowDialog(this, ZenveTo.Common.Utils.PADResources.GetItem("rKeyitemsmodifiederrormsg"),
                                                  WindowPopupBoxButton.YesNo, MessageBoxImage.Question,DialogStyle.Filled);
                    if (retVal.HasValue && retVal.Value)
                    {
                        ReturnMessage<string> msg = Model.SaveLineItems();
                        if (!msg.Status) OnInvokeMessage(msg.ExceptionMessage, Mitigation.MessageSensitivity.INFO);
                        return true;
                    }
                    else
                    {
                        Model.ResetDirtyFlag = true;
                        return true;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Delegate BeginInvoke queues Model.ResetDataSpace on a thread-pool thread under .NET
        /// Framework and returns at once, so the area change does not wait for the reset. The
        /// result is never awaited.
        /// </summary>
        private void ResetDataSpace()
        {
            Action dataChange = Model.ResetDataSpace;
            dataChange.BeginInvoke(null, null);
        }

        /// <summary>
        /// Central refresh, keyed on PageView. Each list source reloads its list, Forms reloads the
        /// forms module, and MACRULE_ re-evaluates the macro buttons. Afterwards, the ordinary
        /// sources get their button states from InitialState, while NONE and the two macro views
        /// hide Save, Copy, Paste, Delete and Clear.
        /// </summary>
        private void UpdateDataSpace()
        {
            try
            {
                switch (PageView)
                {
                    case etViewType.WRK_:
                        FillWorksheetData();
                        break;
                    case etViewType.CAT_:
                        FillCategoryData();
                        break;
                    case etViewType.REF_:
                        FillReferenceData();
                        break;
                    case etViewType.SAV_:
                        FillSavedData();
                        break;
                    case etViewType.MACRULE_:
                        // Clearing the flag first means checkchanged never reloads category items
                        // when called from here.
                        IsItemGridUpdateRequired = false;
                        checkchanged();
                        break;
                    case etViewType.SEARCH_:
                        FillSearchData();
                        break;
                    case etViewType.FORMS:
                        ReloadSmartModule();
                        break;
                }
                if (PageView != etViewType.NONE && PageView != etViewType.MACITEM_ && PageView!=etViewType.MACRULE_)
                    InitialState();
                else
                {
                    btnSave.Visibility = Visibility.Collapsed;
                    btnCopy.Visibility = Visibility.Collapsed;
                    btnPaste.Visibility = Visibility.Collapsed;
                    btnDelete.Visibility = Visibility.Collapsed;
                    btnClear.Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Sets the standard buttons from the model's flags. Save and Copy appear only when an item
        /// is selected, Delete only in the saved-items view, and Clear and Paste only while the
        /// copy list has items. Unless a row checkbox triggered the call, any text in txtSearch is
        /// applied again, so the list stays filtered after a refill.
        /// </summary>
        private void InitialState()
        {
            try
            {
                Visibility showList = GetVisibility(Model.IsCurrentListHasItems);
                Visibility showSelected = GetVisibility(Model.IsItemSelected);
                Visibility showCopied = GetVisibility(Model.IsCopyListHasItems);
                btnSave.Visibility = showSelected;
                btnCopy.Visibility = showSelected;
                if (PageView == etViewType.SAV_)
                    btnDelete.Visibility = showSelected;
                btnClear.Visibility = showCopied;
                btnPaste.Visibility = showCopied;
                 if(!bolcheckBoxHit)
                     if(!string.IsNullOrEmpty(txtSearch.Text))
                         SearchItems(txtSearch.Text);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies the checked items into the model's copy list. If the copy list already holds
        /// items, the user is asked first. Paste and Clear are then shown whatever the answer was.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("Copying line items called");

                bool? retVal=null;
                if (Model.CopyList.Count > 0)
                {
                    retVal = wndMessageBox.Instance.ShowDialog(this, ZenveTo.Common.Utils.PADResources.GetItem("rKeycopylisterrormsg"),
                                                      WindowPopupBoxButton.YesNo, MessageBoxImage.Question,DialogStyle.Filled);
                }
                bool yesChecked = false;
                // retVal is null when no prompt was shown or no answer came back. An explicit Yes
                // gives false and only an explicit No gives true, so the flag passed to
                // CreateCopyList is true only after a No.
                if (retVal.HasValue) yesChecked = !retVal.Value;
                Model.CreateCopyList(yesChecked);
                btnPaste.Visibility = Visibility.Visible;
                btnClear.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Pastes the copy list through the model, then rebuilds the current view's list and button
        /// states.
        /// </summary>
        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("Paste line items called");
                Model.PasteCopyList();
                UpdateDataSpace();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Empties the copy list and hides Paste and Clear; InitialState also keeps them hidden
        /// while the copy list is empty.
        /// </summary>
        private void btnClr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.ClearCopyList();
                btnPaste.Visibility = Visibility.Collapsed;
                btnClear.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Marks Model.CurrentLineItem as checked. That is the row lstLineItems_SelectionChanged
        /// recorded last, so editing a combo or text field checks the selected row. With no
        /// selection, nothing happens.
        /// </summary>
        private void CheckCurrentItem()
        {
            try
            {
                if (Model.CurrentLineItem != null)
                {
                    Model.CurrentLineItem.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }
        private void cmbActivities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckCurrentItem();
        }

        private void txtCalculations_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckCurrentItem();
        }

        /// <summary>
        /// Expects a ucDescriptionBox whose Tag holds the row's ILineItem, and copies its text into
        /// LineItemNotes. A failed cast or a missing Tag is logged, and CheckCurrentItem still
        /// runs.
        /// </summary>
        private void txtNotes_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox tb = sender as ucDescriptionBox;
                ILineItem item = tb.Tag as ILineItem;
                item.LineItemNotes = tb.GetText();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            CheckCurrentItem();
        }
        /// <summary>
        /// Returns Collapsed rather than Hidden, so a hidden button also gives up its space in the
        /// WrapPanel.
        /// </summary>
        public Visibility GetVisibility(bool value)
        {
            if (value)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true when no generated row has its chk box ticked, and stops at the first ticked
        /// one. The macro templates' checkbox has no binding, so the visual CheckBox is the only
        /// record of the choice and the containers must be searched. Rows without a generated
        /// container are skipped and count as unticked.
        /// </summary>
        private bool IsNoRowsSelected()
        {
            bool isSel = true;
            for (int i = 0; i < this.lstLineItems.Items.Count; i++)
            {
                ListBoxItem lbi = (this.lstLineItems.ItemContainerGenerator.ContainerFromItem(this.lstLineItems.Items[i]) as ListBoxItem);
                if (lbi != null)
                {
                    ContentPresenter cp = Utils.FindVisualChild<ContentPresenter>(lbi);
                    // FindName on the content template looks up the named element in the template
                    // instance applied to this ContentPresenter. Every template in the resources
                    // names its checkbox chk.
                    CheckBox myRadioButton = lbi.ContentTemplate.FindName("chk", cp) as CheckBox;
                    if (myRadioButton.IsChecked.GetValueOrDefault())
                    {
                        isSel = false;
                        break;
                    }
                }
            }
            return isSel;
        }

        /// <summary>
        /// Rebuilds the rule list. Index 0 is the --Select one-- placeholder, index 1 is New, and
        /// saved rules follow from index 2, sorted by RULE_NM. When selectedName matches a rule,
        /// that rule is selected; otherwise index 0 is. For rules B and A with selectedName B, the
        /// items become placeholder, New, A, B, and index 3 is selected. Clearing first drops the
        /// selection to -1, which cmboRuleName_SelectionChanged ignores; the final SelectedIndex
        /// assignment raises that handler again.
        /// </summary>
        private void FillUserDropDown(string selectedName)
        {
            try
            {
                // GetRuleNames is called with the vendor code and true, and its Table property
                // supplies the rows.
                DataTable dtRuleName = PADDataManager.DataUtil.RuleManagementUtils.GetRuleNames(VendorCode,true).Table;
                cmboRuleName.Items.Clear();
                int index = 0;
                cmboRuleName.Items.Add("--Select one--");
                cmboRuleName.Items.Add("New");
                if (dtRuleName.Rows.Count > 0)
                {
                    foreach (DataRow ritem in dtRuleName.AsEnumerable().OrderBy(ritem => ritem["RULE_NM"] as string))
                    {
                        DropdownItem<DataRow> item = new DropdownItem<DataRow>(ritem.GetRowValue("RULE_NM"), ritem);
                        cmboRuleName.Items.Add(item);
                        if (!selectedName.Equals("") && selectedName.Equals(ritem.GetRowValue("RULE_NM")))
                            index = cmboRuleName.Items.Count - 1;
                    }
                }
                cmboRuleName.SelectedIndex = index;
                cmboRuleName.UpdateLayout();
                cmboRuleName.Focus();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Rebuilds the category list for Add Items from the vendor's categories. The --Select
        /// one-- placeholder is added only when rows exist, so an empty result leaves the combo
        /// with no items.
        /// </summary>
        private void LoadCategoryList()
        {
            try
            {
                cmboCategory.Items.Clear();
                DataTable dtCatList = PADDataManager.DataUtil.RuleManagementUtils.GetCategoryList(VendorCode);
                if (dtCatList.Rows.Count > 0)
                {
                    cmboCategory.Items.Add("--Select one--");
                    foreach (DataRow ritem in dtCatList.Rows)
                    {
                        DropdownItem<DataRow> item = new DropdownItem<DataRow>(ritem.GetRowValue("CAT_DESC"), ritem);
                        cmboCategory.Items.Add(item);
                    }

                    cmboCategory.SelectedIndex = 0;
                    cmboCategory.Focus();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }

        }

        /// <summary>
        /// Shows the macro panels and buttons for the current sub-screen. In MACITEM_ the category
        /// panel is shown and, if IsItemGridUpdateRequired is set, the item list is reloaded once.
        /// Save Items and Back need MACITEM_ with rows in the list. Save Macro needs MACRULE_ with
        /// New, at index 1, selected. Apply Macro and Add Items need MACRULE_ with rows.
        /// </summary>
        private void checkchanged()
        {

            panel_item.Visibility = Visibility.Collapsed;
            switch (_pageView)
            {
                case etViewType.MACRULE_:
                    panel_rule.Visibility = Visibility.Visible;
                    break;
                case etViewType.MACITEM_:
                    panel_item.Visibility = Visibility.Visible;
                    if (IsItemGridUpdateRequired)
                    {
                        FillItemsListInGridView();
                        IsItemGridUpdateRequired = false;
                    }
                    break;
            }
            btnMacSaveItems.Visibility = (_pageView == ucLineItemsWiz.etViewType.MACITEM_ && lstLineItems.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            btnMacBack.Visibility = (_pageView == ucLineItemsWiz.etViewType.MACITEM_ && lstLineItems.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            btnMacSaveRule.Visibility = (_pageView == ucLineItemsWiz.etViewType.MACRULE_ && cmboRuleName.SelectedIndex == 1) ? Visibility.Visible : Visibility.Collapsed;
            btnApplyMacro.Visibility = (_pageView == ucLineItemsWiz.etViewType.MACRULE_ && lstLineItems.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            btnMacAddItem.Visibility = (_pageView == ucLineItemsWiz.etViewType.MACRULE_ && lstLineItems.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// Loads the items of the chosen category, but only when a saved rule (index 2 or above)
        /// and a real category (index 1 or above) are selected. The category's CAT_CD comes from
        /// the DataRow behind the dropdown entry. The table is wrapped in its default view and
        /// shown with the dtMacroItems template.
        /// </summary>
        private void FillItemsListInGridView()
        {
            try
            {

                if (cmboRuleName.SelectedIndex > 1 && cmboCategory.SelectedIndex > 0)
                {
                    DropdownItem<DataRow> item = (DropdownItem<DataRow>)cmboCategory.SelectedItem;
                    DataTable dtItemList = PADDataManager.DataUtil.ItemUtils.GetMacroCategories(item.Key.GetRowValue("CAT_CD"));
                    currentView = CollectionViewSource.GetDefaultView(dtItemList);
                    lstLineItems.ItemsSource = currentView;
                    lstLineItems.ItemTemplate = Resources["dtMacroItems"] as DataTemplate;
                    lstLineItems.UpdateLayout();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Reacts to the rule choice; -1, raised while the list is cleared, is ignored. For the
        /// placeholder (0), the name stays read-only and Apply Macro shows. For New (1), the name
        /// and description are editable and Save Macro shows. For a saved rule (2 and up), the name
        /// is read-only, the description is shown but disabled, and Add Items replaces Save Macro.
        /// The rule's details and items are then loaded, and Delete Items appears once the list has
        /// rows.
        /// </summary>
        private void cmboRuleName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnDeleteRuleItem.Visibility = Visibility.Collapsed;
            if (cmboRuleName.SelectedIndex == -1)
                return;
            lstLineItems.ItemsSource = null;
            txtRuleName.IsReadOnly = false;
            if (cmboRuleName.SelectedIndex >= 0)
            { 
                if(cmboRuleName.SelectedIndex != 1)
                        txtRuleName.IsReadOnly = true;

                btnMacSaveRule.Visibility = Visibility.Visible;
                if (cmboRuleName.SelectedIndex == 1)
                {
                    btnApplyMacro.Visibility = Visibility.Collapsed;
                    spRuleName.Visibility = Visibility.Visible;
                    spRuleDesc.Visibility = Visibility.Visible;
                    txtDesc.IsEnabled = true;
                }
                else
                {
                    btnApplyMacro.Visibility = Visibility.Visible;
                    spRuleName.Visibility = Visibility.Collapsed;
                    spRuleDesc.Visibility = Visibility.Visible;
                    txtDesc.IsEnabled = false;
                }
                txtRuleName.Focus();
            }
            else
            {
                btnMacSaveRule.Visibility = Visibility.Collapsed;
            }
            if (cmboRuleName.SelectedIndex != -1 && cmboRuleName.SelectedIndex != 0 && cmboRuleName.SelectedIndex != 1)
            {
                btnMacSaveRule.Visibility = Visibility.Collapsed;
                btnMacAddItem.Visibility = Visibility.Visible;
            }
            else
            {
                btnDeleteRuleItem.Visibility = Visibility.Collapsed;
                btnMacAddItem.Visibility = Visibility.Collapsed;
            }
            SetRuleNameDetails();
            FillItemOnRuleNameInGridView();
            // Tells checkchanged to reload the category items the next time the Add Items view is
            // shown.
            IsItemGridUpdateRequired = true;
            try
            {
                if (lstLineItems.Items.Count > 0)
                {
                    this.btnDeleteRuleItem.Visibility = Visibility.Visible;
                }
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// Clears the name and description first, so the placeholder and New start empty. For a
        /// saved rule, it then fills both from the first row returned for its GUID_TX. A DBNull
        /// column still gives an empty string through ToString.
        /// </summary>
        private void SetRuleNameDetails()
        {
            try
            {
                txtRuleName.Clear();
                txtDesc.Clear();
                if (cmboRuleName.SelectedIndex != -1 && cmboRuleName.SelectedIndex != 0 && cmboRuleName.SelectedIndex != 1)
                {
                    DropdownItem<DataRow> item = (DropdownItem<DataRow>)cmboRuleName.SelectedItem;
                    DataTable dtRuleName = PADDataManager.DataUtil.RuleManagementUtils.GetRuleNameDetails(item.Key["GUID_TX"].ToString());
                    if (dtRuleName.Rows.Count > 0)
                    {
                        txtRuleName.Text = dtRuleName.Rows[0]["RULE_NM"] == null ? "" : dtRuleName.Rows[0]["RULE_NM"].ToString();
                        txtDesc.Text = dtRuleName.Rows[0]["RULE_DESC"] == null ? "" : dtRuleName.Rows[0]["RULE_DESC"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// For a saved rule, loads its items by the rule's GUID_TX and shows them with the
        /// dtMacroLineItems template. Apply Macro is visible only when the rule has items. For
        /// indexes 0 and 1, the list is left as it is.
        /// </summary>
        private void FillItemOnRuleNameInGridView()
        {
            try
            {
                if (cmboRuleName.SelectedIndex != -1 && cmboRuleName.SelectedIndex != 0 && cmboRuleName.SelectedIndex != 1)
                {
                    DropdownItem<DataRow> item = (DropdownItem<DataRow>)cmboRuleName.SelectedItem;
                    DataTable dtItemList = PADDataManager.DataUtil.RuleManagementUtils.GetRuleItemByParentId(item.Key["GUID_TX"].ToString());
                    int count = dtItemList.Rows.Count;
                    currentView = CollectionViewSource.GetDefaultView(dtItemList);
                    lstLineItems.ItemsSource = currentView;
                    lstLineItems.ItemTemplate = Resources["dtMacroLineItems"] as DataTemplate;
                    lstLineItems.UpdateLayout();
                    btnApplyMacro.Visibility = count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }

        }

        /// <summary>
        /// Saves or updates the rule's name and description. A name ending in NEW, in any letter
        /// case, is refused and selected for retyping, so New and PipeNew are both rejected. With
        /// New selected in the combo, a non-empty name creates a rule with an empty id and the
        /// returned status is passed back; an empty name gives an alert. Otherwise the selected
        /// rule is updated by its GUID_TX, and RuleNames is reset to null. Only the create path can
        /// return true, and that is what makes btnMacSaveRule_Click refill the combo.
        /// </summary>
        private bool SaveRuleName()
        {
            try
            {
                if (txtRuleName.Text.ToUpper().EndsWith("NEW"))
                {
                    txtRuleName.SelectAll();
                    txtRuleName.Focus();
                    return false;
                }
                if (cmboRuleName.SelectedIndex == 1)
                {
                    if (txtRuleName.Text.Length > 0)
                    {
                        ReturnMessage<bool> resRuleStatus = PADDataManager.DataUtil.RuleManagementUtils.SaveRuleName("",
                                                                                        txtRuleName.Text, txtDesc.Text, vendorCode);
                        OnInvokeMessage(resRuleStatus.TextMessage, Mitigation.MessageSensitivity.ALERT);
                        return resRuleStatus.Status;
                    }
                    else
                    {
                        OnInvokeMessage("Please enter name.", Mitigation.MessageSensitivity.ALERT);
                        return false;
                    }
                }
                else
                {
                    DropdownItem<DataRow> item = (DropdownItem<DataRow>)cmboRuleName.SelectedItem;
                    ReturnMessage<bool> resRuleStatus = PADDataManager.DataUtil.RuleManagementUtils.SaveRuleName(item.Key["GUID_TX"].ToString(),
                                                                      txtRuleName.Text, txtDesc.Text, VendorCode);
                    PADDataManager.DataUtil.RuleManagementUtils.RuleNames = null;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                return false;
            }
        }

        /// <summary>
        /// Requires at least one ticked row; otherwise the rkeysavemacroerrormsg resource text is
        /// shown. After the ticked category items are saved into the rule, it returns to the rule
        /// screen: the rule's items are reloaded, PageView goes back to MACRULE_, the buttons are
        /// re-evaluated, and the rule combo, which Add Items locked, is enabled again.
        /// </summary>
        private void btnMacSaveItems_Click(object sender, RoutedEventArgs e)
        {
            if (!IsNoRowsSelected())
            {
                SaveLineItems();
                IsItemGridUpdateRequired = true;
                FillItemOnRuleNameInGridView();
                PageView = etViewType.MACRULE_;
                checkchanged();
                cmboRuleName.IsEnabled = true;
            }
            else
                OnInvokeMessage(Application.Current.Resources["rkeysavemacroerrormsg"] as string, Mitigation.MessageSensitivity.ALERT);
        }

        /// <summary>
        /// After a new rule is created, the combo is refilled with that name selected, which raises
        /// cmboRuleName_SelectionChanged for the new entry.
        /// </summary>
        private void btnMacSaveRule_Click(object sender, RoutedEventArgs e)
        {
            if (SaveRuleName())
            {
                string ruletext = txtRuleName.Text;
                FillUserDropDown(txtRuleName.Text);
            }
        }

        /// <summary>
        /// Index 0 is the placeholder and empties the list; any real category loads its items. Save
        /// Items and Back are shown only for a real category.
        /// </summary>
        private void cmboCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmboCategory.SelectedIndex > 0)
                {
                    FillItemsListInGridView();
                }
                else
                    lstLineItems.ItemsSource = null;
                btnMacSaveItems.Visibility = cmboCategory.SelectedIndex > 0 ? Visibility.Visible : Visibility.Collapsed;
                btnMacBack.Visibility = cmboCategory.SelectedIndex > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Applies the ticked rule rows to the current area. For each ticked, generated row it
        /// reads the category and item codes, the txt_cal text, and the activity, which is column 0
        /// of the combo's selected DataRowView or empty when nothing is selected. It calls
        /// AddRuleItems with AreaId and the vendor code, but only while PageView is MACRULE_. A
        /// failing row is logged and reported as CANCEL, and the loop carries on. The success
        /// message is shown once for each saved row. Returns true unless the loop itself throws.
        /// </summary>
        private bool SaveRuleItems()
        {

            try
            {
                int itemscounter = lstLineItems.Items.Count;

                for (int i = 0; i < itemscounter; i++)
                {
                    ListBoxItem lbi = (this.lstLineItems.ItemContainerGenerator.ContainerFromItem(this.lstLineItems.Items[i]) as ListBoxItem);
                    if (lbi != null)
                    {
                        ContentPresenter cp = Utils.FindVisualChild<ContentPresenter>(lbi);
                        CheckBox myRadioButton = lbi.ContentTemplate.FindName("chk", cp) as CheckBox;
                        if (myRadioButton.IsChecked.GetValueOrDefault())
                        {
                            DataRowView dr = (this.lstLineItems.Items[i] as DataRowView);
                            TextBox txtCalculations = lbi.ContentTemplate.FindName("txt_cal", cp) as TextBox;
                            TextBlock txbCatCode = lbi.ContentTemplate.FindName("txb_catcd", cp) as TextBlock;
                            TextBlock txbItemCode = lbi.ContentTemplate.FindName("txb_itemcd", cp) as TextBlock;
                            ComboBox cmbActivities = lbi.ContentTemplate.FindName("cmb", cp) as ComboBox;
                            DataRowView dractivity = (cmbActivities.SelectedItem as DataRowView);
                            String activity = dractivity == null ? "" : dractivity.Row[0].ToString();
                            try
                            {

                                if (PageView == etViewType.MACRULE_)
                                {
                                    ReturnMessage<string> retItem = PADDataManager.DataUtil.ItemUtils.AddRuleItems("", AreaId, txbCatCode.Text, txbItemCode.Text, activity, String.Empty, txtCalculations.Text.ToString(),vendorCode);
                                    if (retItem.Status)
                                        OnInvokeMessage(Application.Current.Resources["rKeymacrosavedsuccess"] as string, Mitigation.MessageSensitivity.ALERT);
                                    else
                                        OnInvokeMessage(retItem.TextMessage, Mitigation.MessageSensitivity.CANCEL);
                                }
                              
                            }
                            catch (Exception ex)
                            {
                                LogExtensions.LogThis(ex);
                                OnInvokeMessage(ex.Message, Mitigation.MessageSensitivity.CANCEL);
                            }

                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                return false;
            }

        }

        /// <summary>
        /// Needs at least one ticked rule row. After the rows are applied, the current area is
        /// assigned to the model again, AreaId is read from it again, and checking radSavedItems
        /// switches to the saved-items view.
        /// </summary>
        private void btnApplyMacro_Click(object sender, RoutedEventArgs e)
        {
            if (!IsNoRowsSelected())
            {
                SaveRuleItems();
                var tempArea = Model.CurrentArea;
                Model.CurrentArea = tempArea;
                AreaId = Model.CurrentArea.AreaId;
                radSavedItems.IsChecked = true;

            }
            else
                OnInvokeMessage(Application.Current.Resources["rkeysavemacroerrormsg"] as string, Mitigation.MessageSensitivity.ALERT);

        }

        /// <summary>
        /// Adds the ticked category items to the selected rule. It runs only when a saved rule
        /// (index 2 and up) and a real category (index 1 and up) are chosen. Each ticked, generated
        /// row is saved with the rule's GUID_TX and VENDOR_CODE, the row's category code, item code
        /// and description, an empty string and true. Each result's TextMessage is shown, and a
        /// failing row is logged while the loop continues.
        /// </summary>
        private void SaveLineItems()
        {
            if (this.cmboRuleName.SelectedIndex != -1 && this.cmboRuleName.SelectedIndex != 0 && this.cmboRuleName.SelectedIndex != 1 && this.cmboCategory.SelectedIndex != -1 && this.cmboCategory.SelectedIndex != 0)
            {
                DropdownItem<DataRow> r_item = (DropdownItem<DataRow>)cmboRuleName.SelectedItem;
                try
                {
                    for (int i = 0; i < this.lstLineItems.Items.Count; i++)
                    {

                        ListBoxItem lbi = (this.lstLineItems.ItemContainerGenerator.ContainerFromItem(this.lstLineItems.Items[i]) as ListBoxItem);
                        if (lbi != null)
                        {
                            ContentPresenter cp = Utils.FindVisualChild<ContentPresenter>(lbi);
                            CheckBox myRadioButton = lbi.ContentTemplate.FindName("chk", cp) as CheckBox;
                            if (myRadioButton.IsChecked.GetValueOrDefault())
                            {
                                DataRowView dr = (this.lstLineItems.Items[i] as DataRowView);
                                TextBox txtCalculations = lbi.ContentTemplate.FindName("txt_cal", cp) as TextBox;
                                TextBox txtNotes = lbi.ContentTemplate.FindName("txt_notes", cp) as TextBox;
                                TextBlock txbDesc = lbi.ContentTemplate.FindName("txb_item_desc", cp) as TextBlock;
                                TextBlock txbCatcode = lbi.ContentTemplate.FindName("txb_catcd", cp) as TextBlock;
                                TextBlock txbItemCode = lbi.ContentTemplate.FindName("txb_itemcd", cp) as TextBlock;
                                ComboBox cmbActivities = lbi.ContentTemplate.FindName("cmb", cp) as ComboBox;
                                try
                                {
                                    ReturnMessage<bool> resRuleItemStatus =
                                        PADDataManager.DataUtil.RuleManagementUtils.SaveRuleItem(r_item.Key["GUID_TX"].ToString(),
                                                                                                   txbCatcode.Text, txbItemCode.Text, txbDesc.Text, "", r_item.Key["VENDOR_CODE"].ToString(), true);
                                    OnInvokeMessage(resRuleItemStatus.TextMessage, Mitigation.MessageSensitivity.ALERT);
                                }
                                catch (Exception ex)
                                {
                                    LogExtensions.LogThis(ex);
                                }
                            }
                        }

                    }

                }
                catch (Exception ex) { LogExtensions.LogThis(ex); }
            }
        }

        /// <summary>
        /// Enters the Add Items sub-screen. PageView becomes MACITEM_, the list is emptied, the
        /// categories are loaded with the placeholder selected, and checkchanged shows the category
        /// panel. The rule combo is disabled, so the rule cannot change until Save Items or Back
        /// enables it again.
        /// </summary>
        private void btnMacAddItem_Click(object sender, RoutedEventArgs e)
        {
            PageView = etViewType.MACITEM_;
            lstLineItems.ItemsSource = null;
            LoadCategoryList();
            cmboCategory.SelectedIndex = 0;
            checkchanged();
            cmboRuleName.IsEnabled = false;
            btnMacBack.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Does nothing when no row is ticked. After confirmation, the ticked items are deleted and
        /// the rule's list is reloaded. The flag makes the Add Items view reload its category list
        /// the next time.
        /// </summary>
        private void btnDeleteRuleItem_Click(object sender, RoutedEventArgs e)
        {
            if (!IsNoRowsSelected())
            {
                bool? res = wndMessageBox.Instance.ShowConfirm(this, ZenveTo.Common.Utils.PADResources.GetItem("rKeydeleteconfirm"));
                if (res.HasValue && res.Value)
                {
                    UpdateRuleItems();
                    FillItemOnRuleNameInGridView();
                    IsItemGridUpdateRequired = true;
                }
            }
        }
        /// <summary>
        /// Deletes each ticked, generated row by the GUID_TX of its DataRow. A failure on one row
        /// is logged, and the remaining rows are still processed.
        /// </summary>
        private void UpdateRuleItems()
        {

            for (int i = 0; i < this.lstLineItems.Items.Count; i++)
            {
                ListBoxItem lbi = (this.lstLineItems.ItemContainerGenerator.ContainerFromItem(this.lstLineItems.Items[i]) as ListBoxItem);
                if (lbi != null)
                {
                    ContentPresenter cp = Utils.FindVisualChild<ContentPresenter>(lbi);
                    CheckBox myRadioButton = lbi.ContentTemplate.FindName("chk", cp) as CheckBox;
                    if (myRadioButton.IsChecked.GetValueOrDefault())
                    {
                        DataRowView dr = (this.lstLineItems.Items[i] as DataRowView);
                        try
                        {
                            PADDataManager.DataUtil.RuleManagementUtils.DeleteRuleItems(dr.Row["GUID_TX"].ToString());
                        }
                        catch (Exception ex)
                        {
                            LogExtensions.LogThis(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires an internet connection; otherwise an INFO message is shown. The download itself
        /// runs in CallServer on a RunThread worker with the WORKSHEET type. The spinner stays
        /// visible until RunThread_CallBackSubmitted1Arg hides it.
        /// </summary>
        private void btnDownloadWorksheet_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Worksheet download called ");

            if (!Utils.IsConnectedToInternet)
            {
                OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), Mitigation.MessageSensitivity.INFO);
                return;
            }

            OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeyGettingWorksheet"), Mitigation.MessageSensitivity.ALERT);
            cpb.Visibility = Visibility.Visible;
            RunThread.Start<object>(CallServer, DownloadItemType.WORKSHEET);
            RunThread.CallBackSubmitted3Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>, bool>(RunThread_CallBackSubmitted1Arg);
        }

        /// <summary>
        /// Runs on the worker thread. franId and account default to the values in
        /// GlobalShare.UserData, and are replaced by the loss's own values when reading those does
        /// not throw. WORKSHEET downloads worksheets for that pair; any other type downloads rule
        /// details for VendorCode. The result goes back through RunThread.OnInvokeCallBack, with a
        /// flag telling whether it was a worksheet download.
        /// </summary>
        void CallServer(object state)
        {
 
            DownloadItemType type = (DownloadItemType)state;
            ReturnMessage<bool> retMessage = null;
            string franId = PredictADry.GlobalShare.UserData.FranId;
            string account = PredictADry.GlobalShare.UserData.PrimaryAccount;
            try
            {
                franId = Loss.FranId;
                account = Loss.PrimaryAccount;
            }
            catch { }
            if (type == DownloadItemType.WORKSHEET)
                retMessage = PADDataManager.DataUtil.DownLoadDataUtil.DownloadWorksheets(franId, account);
            else
                retMessage = PADDataManager.DataUtil.DownLoadDataUtil.DownloadRuleDetail(VendorCode);
            bool IsWorkSheet = DownloadItemType.WORKSHEET == type ? true : false;
            RunThread.OnInvokeCallBack(retMessage, IsWorkSheet);
        }

        /// <summary>
        /// Receives the download result. All UI work is marshalled with Dispatcher.Invoke, which
        /// waits for the UI thread. A successful worksheet download reloads the worksheet master
        /// and the item list, and a successful rule download refills the rule combo. In every
        /// branch the spinner is hidden and the result's TextMessage is shown, as ALERT on success
        /// and CANCEL on failure.
        /// </summary>
        void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> e, bool IsWorkSheet)
        {
            RunThread.CallBackSubmitted3Arg -= RunThread_CallBackSubmitted1Arg;
            try
            {
                if (e.Status)
                {
                    if (IsWorkSheet)
                    {
                        try
                        {

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate()
                                {
                                    Model.ReloadWorksheetMaster();
                                    lstLineItems.ItemsSource = Model.GetWorkSheetItems();
                                    
                                    cpb.Visibility = Visibility.Hidden;
                                    OnInvokeMessage(e.TextMessage, Mitigation.MessageSensitivity.ALERT);

                                }));

                        }
                        catch (Exception ex)
                        {
                            LogExtensions.LogThis(ex);
                        }
                    }
                    else
                    {
                        try
                        {

                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate()
                            {
                                FillUserDropDown("");
                                cpb.Visibility = Visibility.Hidden;
                                OnInvokeMessage(e.TextMessage, Mitigation.MessageSensitivity.ALERT);

                            }));
                           
                        }
                        catch (Exception ex)
                        {
                            LogExtensions.LogThis(ex);
                        }
                    }

                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate()
                    {
                        cpb.Visibility = Visibility.Hidden;
                        OnInvokeMessage(e.TextMessage, Mitigation.MessageSensitivity.CANCEL);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }

        }

        /// <summary>
        /// Leaves the Add Items sub-screen without saving. The rule's items are reloaded, PageView
        /// returns to MACRULE_, the rule combo is enabled again, and Add Items and Delete Items are
        /// shown.
        /// </summary>
        private void btnMacBack_Click(object sender, RoutedEventArgs e)
        {
            IsItemGridUpdateRequired = true;
            FillItemOnRuleNameInGridView();
            PageView = etViewType.MACRULE_;
            checkchanged();
            cmboRuleName.IsEnabled = true;
            btnMacAddItem.Visibility = Visibility.Visible;
            this.btnDeleteRuleItem.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Same flow as btnDownloadWorksheet_Click, except that CallServer receives RULE and the
        /// success path refills the rule combo.
        /// </summary>
        private void btnDownloadRuleItems_Click(object sender, RoutedEventArgs e)
        {
            if (!Utils.IsConnectedToInternet)
            {
                OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), Mitigation.MessageSensitivity.INFO);
                return;
            }

            OnInvokeMessage(Application.Current.Resources["rKeyGettingRuleItems"] as string, Mitigation.MessageSensitivity.ALERT);

            cpb.Visibility = Visibility.Visible;
            RunThread.Start<object>(CallServer, DownloadItemType.RULE);
            RunThread.CallBackSubmitted3Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>, bool>(RunThread_CallBackSubmitted1Arg);
        }

        /// <summary>
        /// Treats a visible Save button as a sign of unsaved work, because InitialState shows it
        /// only while the model reports a selected item. If the user confirms the prompt, the items
        /// are saved and the view switches to saved items.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (btnSave.Visibility == Visibility.Visible)
            {
                bool? retVal = wndMessageBox.Instance.ShowConfirm(this, ZenveTo.Common.Utils.PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                if (retVal.HasValue && retVal.Value)
                {
                    AddItems();
                    radSavedItems.IsChecked = true;
                }
            }
        }

        #region Line item save new
        /// <summary>
        /// Closing the Add New popup, whether by Save or by clicking outside it, refreshes the
        /// current view.
        /// </summary>
        private void pnlSaveNewLi_Closed(object sender, EventArgs e)
        {
            UpdateDataSpace();
        }


        /// <summary>
        /// Moves the notes from the description box onto Model.NewSavedItem and clears the box. It
        /// then saves the new item through the model and refreshes both the list and the host's
        /// workflow status. An item without a category code or an item code triggers the
        /// rKeycategoryitemrequired message and is not saved.
        /// </summary>
        private void btnSaveNewItem_Click(object sender, RoutedEventArgs e)
        {
            
            Model.NewSavedItem.LineItemNotes = txt_addnewnotes.Text;
            txt_addnewnotes.Text = string.Empty;
            if(string.IsNullOrEmpty(Model.NewSavedItem.CategoryCode) || string.IsNullOrEmpty(Model.NewSavedItem.ItemCode))
            {
                OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeycategoryitemrequired"), Mitigation.MessageSensitivity.INFO);
                return;
            }

            Model.SaveNewLineItem();
            UpdateDataSpace();
            OnUpdateWorkflowStatus();
        }

        #endregion

        #region Search


        /// <summary>
        /// The text whose results the list currently shows. SearchItems compares against it to skip
        /// repeated work, so it must never be null.
        /// </summary>
        public string LastSearchedItem { get; set; }
        /// <summary>
        /// Shared by txtSearch and the text box in the Add New popup. Typing in either one updates
        /// Model.SearchString, unchecks all items and re-runs the search.
        /// </summary>
        private void txtSearch_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            Model.SearchString = txtBox.Text;
            Model.CheckAllLineItems(false);
            SearchItems(txtBox.Text);
        }

        /// <summary>
        /// Works in two steps. First it fetches the current source's collection into
        /// Model.CurrentListView. For Search it queries Model.GetAllItems instead, but only when
        /// the text changed and is either empty or at least three characters long: ab runs no query
        /// and resets LastSearchedItem, while abc runs the query and records abc, which also skips
        /// the second step. Then, when the text still differs from LastSearchedItem, a filter is
        /// installed on CurrentListView and bound to the list.
        /// </summary>
        private void SearchItems(string txtVal)
        {
            try
            {
                {
                    switch (PageView)
                    {
                        case etViewType.WRK_:
                            Model.CurrentListView = Model.GetWorkSheetItems();
                            break;
                        case etViewType.CAT_:
                            Model.CurrentListView = Model.GetCategoryItems();
                            break;
                        case etViewType.REF_:
                            Model.CurrentListView = Model.GetReferenceItems();
                            break;
                        case etViewType.SAV_:
                            Model.CurrentListView = Model.GetSavedItems();
                            break;
                        case etViewType.SEARCH_:
                            if (!LastSearchedItem.Equals(txtVal))
                            {
                                if (txtVal.Length > 2 || txtVal.Length == 0)
                                {
                                    lstLineItems.ItemsSource = Model.GetAllItems(txtVal, VendorCode);
                                    LastSearchedItem = txtVal;
                                }
                                else
                                {
                                    lstLineItems.ItemsSource = null;
                                    LastSearchedItem = string.Empty;
                                }
                            }
                            break;
                    }
                }
                

                if (!LastSearchedItem.Equals(txtVal))
                {
                    if (txtVal.Length > 0)
                    {
                        // An item matches when its item code, description or category code starts
                        // with Model.SearchString, ignoring case. It also matches when the
                        // lowercase join of category code, item code and description contains the
                        // search text. With category WTR, item DRY and search rdr, no field starts
                        // with rdr, but the joined wtrdry contains it, so the item matches.
                        Model.CurrentListView.Filter = e =>
                        {
                            ILineItem lnItem = e as ILineItem;
                            if (lnItem.ItemCode.StartsWith(Model.SearchString, StringComparison.InvariantCultureIgnoreCase)
                                || lnItem.ItemDescription.StartsWith(Model.SearchString, StringComparison.InvariantCultureIgnoreCase)
                                || lnItem.CategoryCode.StartsWith(Model.SearchString, StringComparison.InvariantCultureIgnoreCase))
                                return true;
                            else
                                return string.Format("{0}{1}{2}", lnItem.CategoryCode.ToLower(), lnItem.ItemCode.ToLower(), lnItem.ItemDescription.ToLower()).Contains(Model.SearchString.ToLower());
                        };
                        lstLineItems.ItemsSource = Model.CurrentListView;
                        LastSearchedItem = txtVal;
                    }
                    else
                    {
                        // Empty text binds the current view again and records that no search is
                        // active.
                        lstLineItems.ItemsSource = Model.CurrentListView;
                        LastSearchedItem = string.Empty;
                    }
                }

            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        #endregion

        #region various support methods

        /// <summary>
        /// Binds the element's ItemsSource two-way to the given view through SetBinding below.
        /// </summary>
        internal void SetItemsBinding(ICollectionView collectionView, ItemsControl element)
        {
            SetBinding(ItemsControl.ItemsSourceProperty, element, collectionView);
        }

        /// <summary>
        /// The binding has a Source but no Path, so the target property receives the source object
        /// itself.
        /// </summary>
        internal Binding SetBinding(DependencyProperty property, FrameworkElement source, object ditem)
        {
            Binding binding = new Binding();
            binding.Source = ditem;
            binding.Mode = BindingMode.TwoWay;
            source.SetBinding(property, binding);
            return binding;
        }


        /// <summary>
        /// Host callback called after items are saved or a new item is added, so the surrounding
        /// workflow can refresh its status.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
        }

        #endregion


        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        public Action<string> LoadContentMethod { get; set; }

        #region IDisposable

        /// <summary>
        /// Reading Model here creates a model when none exists yet, so the null check always passes
        /// and Loss must be set, as for any other Model access. Disposal is handed entirely to
        /// LineItemModel.Dispose.
        /// </summary>
        public void Dispose()
        {
            if (Model != null)
            {
                Model.Dispose();
            }
        }

        #endregion
    }
}
