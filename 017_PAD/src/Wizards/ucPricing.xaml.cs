/*
 * Lets the user assign a franchise price list to the current loss, review the list's categories,
 * classes and zip codes, save checked affected areas, apply adjustments and view the final
 * estimate totals. On load the control fills the price-list combo, tries to reselect the loss's
 * saved list through SetPriceListMessage, and binds the estimate lists through PopulateEstimate.
 * Four radio buttons switch between these steps through SetRadBtnstyle. Price-list and adjustment
 * downloads run through RunThread with CallServer, and the shared DownloadSource flag tells the
 * single callback which refresh to run on the UI thread. Most handlers catch exceptions, log them
 * and raise them as text through the InvokeMessage event.
 */
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.DataUtil;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using System;
using System.Data;
using WPFWindow;
using PADViewModel.Estimates;
using PADViewModel;
using ZenveTo.FloorPlanner.ObjectClasses;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace PAD.Wizards
{
    public partial class ucPricing : UserControl, ILoss, IUpdateStatus
    {
        #region "protected fields"

        /// <summary>
        /// Cache of the franchise's price lists. It is filled lazily by priceListNames and replaced
        /// on every LoadPriceListNames call, and SetPriceListMessage walks it in the same order the
        /// combo items were added.
        /// </summary>
        private FranchisePriceLists _pricelistnames;
        /// <summary>
        /// Key of the combo item last selected. It is 0 when the placeholder is chosen, and Save
        /// stores whatever value it holds at that moment.
        /// </summary>
        private long _franprlid;
        private DataTable _Leveltotal;
        private PredictADry.BizLogic.Loss _loss;
        private string _dryareaguidtx;
        private long _catid;
        private long _clsid;
        private bool _FinalState;
        private string _AdjustmentRate;
        private bool _State;
        private bool _AdjustmentState;
        private bool _AdjustmentListState;
        private bool _PriceListState;
        private ListBoxItem _currentListBoxItem;
        /// <summary>
        /// True while the pending background download is a price list and false for adjustments;
        /// the callback reads it to choose which list to refresh.
        /// </summary>
        private bool _downloadSource = false;
        private DataManager _bridge;
        /// <summary>
        /// Created on first access of Model from the current Loss; later changes to Loss do not
        /// rebuild it unless Model is assigned.
        /// </summary>
        EstimateModel _model = null;
        /// <summary>
        /// Created on first access of CPModel with IsNormalPricing set to true.
        /// </summary>
        CustomPricingModel _cpmodel = null;

        #endregion "private variables"



        #region Constructors
        /// <summary>
        /// InitializeComponent runs first so the XAML resources exist before the shared style
        /// dictionary is merged; a null dictionary is skipped.
        /// </summary>
        public ucPricing()
        {
            
            InitializeComponent();
            ResourceDictionary dictionary = Utils.GetStyleResource();
            if(dictionary!=null)
                this.Resources.MergedDictionaries.Add(dictionary);
        }
        #endregion Constructors

        /// <summary>
        /// Raised on load with the construction-cost option and whether mitigation is installed.
        /// The pricing grid's enabled state is only changed when a handler is attached.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        #region "protected property"
        /// <summary>
        /// Must be set before the control loads, because LossId, Model, CPModel, CurrentLoss and
        /// IsFloorPlanCreated all read Loss.GlobalId.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss
        {
            get { return _loss; }
            set { _loss = value; }
        }

        #endregion

        #region 'Events'
        /// <summary>
        /// InvokeMessage is for Sending System Messages through the Mediator
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        /// <summary>
        /// The explicit accessors store handlers in the private delegate, so OnInvokeMessage can
        /// check it for null and invoke it directly. With no subscriber, messages are silently
        /// dropped.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage
        {
            add { this._invokeMessage += value; }
            remove { this._invokeMessage -= value; }
        }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Raised after a price list is saved, adjustments are applied or affected areas are saved,
        /// so the host can refresh its workflow state.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus.Invoke();
        }
        #endregion

        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        public Action<string> LoadContentMethod { get; set; }

        #region "private Property"
        private bool DownloadSource
        {
            get { return _downloadSource; }
            set { _downloadSource = value; }
        }

        private bool AdjustmentListState { get => _AdjustmentListState; set => _AdjustmentListState = value; }
        private bool AdjustmentState { get => _AdjustmentState; set => _AdjustmentState = value; }
        #endregion

        #region "public property"
        /// <summary>
        /// Throws if Loss has not been assigned.
        /// </summary>
        public string LossId
        {
            get { return this.Loss.GlobalId; }
        }
       
        /// <summary>
        /// The getter fetches the lists only on first use, using the primary account and franchise
        /// id of the current loss.
        /// </summary>
        public FranchisePriceLists priceListNames
        {
            get
            {
                if (_pricelistnames == null)
                    _pricelistnames = PricingUtil.GetFranchisePriceLists(PrimaryAccount, FranId);
                return _pricelistnames;
            }
            set { _pricelistnames = value; }
        }
        public System.Windows.Controls.ComboBox COMPriceList
        {
            get { return comPriceList; }
        }

        /// <summary>
        /// Resolved from the shared PADDataManager.DataUtil on every access, not from the Bridge
        /// property.
        /// </summary>
        private LossPricing PricingUtil
        {
            get { return DataAccessors.PADDataManager.DataUtil.PricingUtil; }
        }
        public Categories PriceCategory
        {
            get { return PricingUtil.Categories; }
        }
        public Classes PriceClasses
        {
            get { return PricingUtil.Classes; }
        }

        public DataManager Bridge
        {
            get { return _bridge; }
            set { _bridge = value; }
        }

        public EstimateModel Model
        {
            get
            {
                if (_model == null)
                    _model = new EstimateModel(Loss, DataAccessors.PADDataManager.DataUtil);
                return _model;
            }
            set{ _model = value; }
        }

        public CustomPricingModel CPModel
        {
            get
            {
                if (_cpmodel == null)
                {
                    _cpmodel = new CustomPricingModel(Loss, DataAccessors.PADDataManager.DataUtil);
                    _cpmodel.IsNormalPricing = true;
                }
                return _cpmodel;
            }
            set
            {
                _cpmodel = value;
            }
        }
        #endregion

        #region "private property"

        private long FrancisePricelistId
        {
            get { return _franprlid; }
            set { _franprlid = value; }
        }

        private string DryAreaGuidTx
        {
            get { return _dryareaguidtx; }
            set { _dryareaguidtx = value; }
        }

        private long CatId
        {
            get { return _catid; }
            set { _catid = value; }
        }

        private long ClsId
        {
            get { return _clsid; }
            set { _clsid = value; }
        }

        /// <summary>
        /// Looked up again from the loss explorer by global id on every access. Each of ZipCode,
        /// FranId, PrimaryAccount, LossName and LossContactName therefore repeats the lookup, and
        /// LossContactName does it twice.
        /// </summary>
        private PredictADry.BizLogic.Loss CurrentLoss
        {
            get { return PADDataManager.DataUtil.LossExplorer.GetLoss(Loss.GlobalId); }
        }

        /// <summary>
        /// DataUtil provides a centralized location for common utilities user controls
        /// need to access the bridge
        /// </summary>
        protected DataManager DataUtil
        {
            get { return PADDataManager.DataUtil; }
        }

        protected DryArea AreaUtil
        {
            get { return DataUtil.AreaUtil; }
        }

        /// <summary>
        /// Any exception, such as a missing loss or a null zip column, yields an empty string,
        /// which is what the price-list download then receives.
        /// </summary>
        private string ZipCode
        {
            get
            {
                try
                {
                    return CurrentLoss.Row.ADDRESS_ZIP_CD.Trim();
                }
                catch
                {
                    return "";
                }
            }
        }
        private string FranId
        {
            get { return CurrentLoss.Row.FRANID; }
        }

        private string PrimaryAccount
        {
            get { return CurrentLoss.Row.PRI_ACCT_CD; }
        }

        private string LossName
        {
            get { return CurrentLoss.Row.LOSS_NM; }
        }

        /// <summary>
        /// Decodes the stored contact name using the encryption level saved on the same row.
        /// </summary>
        private string LossContactName
        {
            get { return Encodings.DecodeFrom64(CurrentLoss.Row.CONTACT_NM, CurrentLoss.Row.ENCRYPTIONLEVEL); }
        }

        /// <summary>
        /// Index 0 is the placeholder item, so it and no selection (-1) both give an empty name.
        /// </summary>
        private string PriceListName
        {
            get
            {
                return COMPriceList.SelectedIndex > 0 ? COMPriceList.Text : "";
            }
        }

        private DataTable Leveltotal
        {
            get { return _Leveltotal; }
            set { _Leveltotal = value; }
        }


        private bool FinalState
        {
            get { return _FinalState; }
            set { _FinalState = value; }
        }

        private string AdjustmentRate
        {
            get { return _AdjustmentRate; }
            set { _AdjustmentRate = value; }
        }

        /// <summary>
        /// One-shot flag. A new price-list selection sets it, so the next LayoutUpdated of the
        /// class/category list relabels the rows once and then clears it, instead of relabelling on
        /// every layout pass.
        /// </summary>
        private bool State
        {
            get { return _State; }
            set { _State = value; }
        }

        private bool PriceListState
        {
            get { return _PriceListState; }
            set { _PriceListState = value; }
        }
        #endregion


        #region "UserControl Events"

        /// <summary>
        /// Occurs when UserControl is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                LogExtensions.LogThis("ucPricing Loaded is called");
                #region "Display of User Control "

                // Without a subscriber, neither the grid's enabled state nor the licence callback
                // is touched.
                if (LicenceException != null)
                {
                    Pricinggrid.IsEnabled = Utils.IsMitigationInstalled;
                    LicenceException.Invoke(LicenceOptions.ConstructionCost, Utils.IsMitigationInstalled);
                }
                #endregion

                #region "Pricelist data load and display"
                lblMessage.Text = "";
                LoadPriceListNames();

                // Starting at the placeholder lets SetPriceListMessage move the selection to the
                // loss's saved list. That move raises SelectionChanged, which loads the list's
                // classes and zip codes.
                comPriceList.SelectedIndex = 0;
                SetPriceListMessage();
                // Clearing the cached rooms and adjustments makes the following PopulateEstimate
                // bind data for this loss instead of earlier results.
                Model.EstimatedRooms = null;
                CPModel.EstimatedAdjustment = null;
                CPModel.AdjustmentsView = null;
                PopulateEstimate();
                radFlow1.IsChecked = true;
                AdjustmentListState = true;
                AdjustmentState = true;
                // If the selection is still the placeholder, no saved list was found, so the
                // price-list step is shown. Otherwise the estimate panel is shown and step four is
                // checked.
                if (comPriceList.SelectedIndex == 0)
                {
                    grdPriceList.Visibility = Visibility.Visible;
                    radFlow1.IsChecked = true;
                }
                else
                    {
                    WrapEstimate.Visibility = Visibility.Visible;
                    radFlow4.IsChecked = true;
                   
                    }


                // UpdateLayout makes the list generate its items from the new binding, so
                // Items.Count is current before deciding whether to show the empty message.
                lst_dispPricelist.UpdateLayout();
                if (lst_dispPricelist.Items.Count == 0)
                {
                    txbEditPriceMessage.Visibility = Visibility.Visible;
                }
                else
                {
                    txbEditPriceMessage.Visibility = Visibility.Collapsed;
                }
                lst_dispPricelist_finalview.UpdateLayout();
                if (lst_dispPricelist_finalview.Items.Count == 0)
                {
                    txbPriceMessage.Visibility = Visibility.Visible;
                }

                // With no areas for the loss, the pricing grid is hidden and the no-floor-plan
                // message is shown instead.
                Pricinggrid.Visibility = IsFloorPlanCreated ? Visibility.Visible : Visibility.Collapsed;
                spNoFPMessage.Visibility = IsFloorPlanCreated ? Visibility.Collapsed : Visibility.Visible;

                #endregion


            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }

        }

        public bool IsFloorPlanCreated
        {
            // True when the area utility returns at least one row for this loss.
            get { return PADDataManager.DataUtil.AreaUtil.GetAreasForClassCategory(Loss.GlobalId).Rows.Count > 0; }
        }



        private void grdPriceList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-applies the minimum-charge labels whenever the grid is shown or hidden, since
            // regenerated containers lose the earlier text changes.
            lb_classcategory_display();
        }

        private void lb_classcategory_LayoutUpdated(object sender, EventArgs e)
        {
            if (State == true)
            {
                lb_classcategory_display();
                State = false;
            }
        }

        /// <summary>
        /// Loads the categories, classes and zipcodes of the selected pricelist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comPriceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // The placeholder at index 0 cannot be saved as an assignment.
                btn_save.IsEnabled = !COMPriceList.SelectedIndex.Equals(0);
                // The index is -1 when nothing is selected, for example right after
                // LoadPriceListNames clears the items; that case is ignored.
                if (COMPriceList.SelectedIndex >= 0)
                {
                    // Every combo item is a DropdownItem<long> built in LoadPriceListNames. The
                    // placeholder carries key 0, so selecting it loads the price list with id 0.
                    DropdownItem<long> selectedItem = (DropdownItem<long>)COMPriceList.SelectedItem;
                    FrancisePricelistId = selectedItem.Key;
                    LoadCategoryClasses(FrancisePricelistId);

                    // Set after the category table is bound, so the layout pass that follows
                    // relabels the new rows.
                    State = true;
                    LoadZipcodes(FrancisePricelistId);


                }

            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }

        }


        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Pricelist saved called");
            // The estimate is rebuilt after saving, so its rooms and totals reflect the newly
            // assigned list before the workflow status is refreshed.
            Save();
            PopulateEstimate();
            OnUpdateWorkflowStatus();
        }


        #region "AdjustmentListCode"
        private void Button_Apply_Adjustment(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other handlers, exceptions here are reported but not logged.
                LogExtensions.LogThis("Adjustment appiled called");
                CPModel.SaveNormalAdjustments();
                OnUpdateWorkflowStatus();
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        #endregion
        private void radFlow_Checked(object sender, RoutedEventArgs e)
        {
            SetRadBtnstyle(sender);
        }

        private void btnDownloadPriceList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("Pricelist download called");
                if (!DataAccessors.Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Medium);
                    return;
                }
                // Set before the worker starts so that the shared callback follows the price-list
                // branch.
                DownloadSource = true;
                string msg = Application.Current.Resources["rKeyGettingPricelist"] as string;
                OnInvokeMessage(msg, MessageSensitivity.OK);
                cpb.Visibility = Visibility.Visible;
                // Detaching before attaching keeps exactly one subscription when the button is
                // clicked more than once. The callback also detaches itself after it fires.
                RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
                RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
                // ZipCode is read here on the UI thread and passed in, with true selecting the
                // price-list download in CallServer.
                RunThread.Start(CallServer, ZipCode, true);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        private void btnDownloadAdjustment_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("Adjustment download called");
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Medium);
                    return;
                }
                // False sends the callback down the adjustment branch, and CallServer ignores the
                // zip code in this case.
                DownloadSource = false;
                string msg = Application.Current.Resources["rKeyGettingAdjustment"] as string;
                OnInvokeMessage(msg, MessageSensitivity.OK);
                cpb.Visibility = Visibility.Visible;
                RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
                RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
                RunThread.Start(CallServer, ZipCode, false);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        /// <summary>
        /// Raised from CallServer through RunThread.OnInvokeCallBack, so every UI change goes
        /// through Dispatcher.Invoke. The progress indicator is hidden in each of the four
        /// outcomes.
        /// </summary>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> e)
        {
            // Detaches first so a later download starts with a single subscription, regardless of
            // the outcome.
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
            if (DownloadSource)
            {
                if (e.Status)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        string msg = Application.Current.Resources["rKeyPricelistDownloaded"] as string;
                        OnInvokeMessage(msg, MessageSensitivity.OK);
                        // Rebuilding the combo shows newly downloaded lists but clears the items
                        // and resets the current selection.
                        LoadPriceListNames();
                    }));
                }

                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        // On failure, the cursor is reset and the text returned by the download is
                        // shown at low sensitivity.
                        Cursor = System.Windows.Input.Cursors.Arrow;
                        OnInvokeMessage(e.TextMessage, MessageSensitivity.Low);
                    }));
                }
            }
            else
            {
                if (e.Status)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        string msg = Application.Current.Resources["rKeyAdjustmentDownloaded"] as string;
                        OnInvokeMessage(msg, MessageSensitivity.OK);
                        // Reloads the adjustment list so downloaded items appear in the adjustment
                        // step.
                        PopulateAdjustmentItems();
                    }));

                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        Cursor = System.Windows.Input.Cursors.Arrow;
                        OnInvokeMessage(e.TextMessage, MessageSensitivity.Low);
                    }));
                }
            }
        }

        /// <summary>
        /// Worker body for both downloads. chk true downloads price lists for the zip code, chk
        /// false downloads the adjustment list. Either result goes to RunThread.OnInvokeCallBack,
        /// which raises RunThread_CallBackSubmitted1Arg.
        /// </summary>
        private void CallServer(string zipcode, bool chk)
        {
            if (chk)
            {
                if (zipcode == "") zipcode = string.Empty;
                ReturnMessage<bool> result = DataUtil.DownLoadDataUtil.DownloadPriceList(zipcode);
                RunThread.OnInvokeCallBack(result);
            }
            else
            {
                ReturnMessage<bool> result = DataUtil.DownLoadDataUtil.DownloadAdjustmentList();
                RunThread.OnInvokeCallBack(result);
            }

        }

        private void btnSaveAffectedArea_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Counts the rooms actually saved. For example, with three checked rooms where one
                // has a larger affected area and the user answers No, two are saved and no warning
                // follows.
                int canDelete = 0;
                foreach (EstimatedRoom s in Model.EstimatedRooms)
                {
                    if (s.IsChecked)
                    {
                        // Rooms whose affected area is larger need a Yes before saving; a dialog
                        // closed without an answer returns null and counts as No.
                        if (s.IsAffectedAreaGreater)
                        {
                            bool? r = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyaffectedareawarning"] as string, WindowPopupBoxButton.YesNo, System.Windows.MessageBoxImage.Question, DialogStyle.Inform);
                            if (r.HasValue && r.Value == true)
                            {
                                Model.SaveAffectedArea(s);
                                canDelete++;
                            }
                        }
                        else
                        {
                            Model.SaveAffectedArea(s);
                            canDelete++;
                        }
                    }
                }
                // Warns only when no checked room was saved, including when no room is checked at
                // all.
                if (canDelete == 0)
                    OnInvokeMessage(PADResources.GetItem("rKeydatanotsaved"), MessageSensitivity.Medium);

                PopulateEstimate();
            }
            finally
            {
                // There is no catch here, so exceptions from saving still propagate, but the
                // workflow status is refreshed first.
                OnUpdateWorkflowStatus();
            }
        }

        /// <summary>
        /// Reloads the normal adjustments, clears the cached view and binds the whole model to the
        /// adjustment list, so its bindings resolve against CPModel's properties.
        /// </summary>
        private void PopulateAdjustmentItems()
        {
            CPModel.ReLoadNormalAdjustments();
            CPModel.AdjustmentsView = null;
            var myCollectionView = CollectionViewSource.GetDefaultView(CPModel.Adjustments);
            Lst_dispadjustment.DataContext = CPModel;
        }

        #endregion

        #region "Methods"

        private void PopulateEstimate()
        {
            try
            {
                // Assigns null and then reads the property back for binding, so the lists bind to
                // the room collection the model provides after the reset.
                Model.EstimatedRooms = null;
                var myCollectionView = CollectionViewSource.GetDefaultView(Model.EstimatedRooms);
                // Both the edit list and the final view share one collection view, so the level
                // grouping added next applies to both.
                lst_dispPricelist.DataContext = myCollectionView;
                lst_dispPricelist_finalview.DataContext = myCollectionView;

                myCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
                PriceListState = true;

                // Totals are filled only when at least one room exists. Otherwise the total text
                // blocks keep whatever they last showed.
                if (Model.EstimatedRooms.Count > 0)
                {
                    // The loss total is taken from the first room and used only when it is a boxed
                    // float.
                    if (Model.EstimatedRooms[0].LossTotal is float lt)
                        CPModel.TotalPrice = lt;

                    // Adjustments and tax adjustments are reset and read back the same way as the
                    // rooms before binding to the final-view lists.
                    CPModel.EstimatedAdjustment = null;
                    Lst_dispadjustment_finaview.DataContext = CPModel.EstimatedAdjustment;
                    CPModel.EstimatedTaxAdjustment = null;
                    Lst_disptaxadjustment_finaview.DataContext = CPModel.EstimatedTaxAdjustment;

                    if (Model.EstimatedRooms[0].LossTotal is float tt)
                        Totalpricingfinalfinal.Text = Math.Round((double)tt, 2).ToString();
                    Grandtotalpricingfinalval.Text = Math.Round((decimal)CPModel.GrandTotal, 2).ToString();
                    // Tax and net totals update their text only when the model has a value;
                    // otherwise the previous text stays.
                    if (CPModel.TaxTotal.HasValue) txtTaxVal.Text = Math.Round(CPModel.TaxTotal.Value, 2).ToString();
                    if (CPModel.FinalTotal.HasValue) tbNetTotal.Text = Math.Round(CPModel.FinalTotal.Value, 2).ToString();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        /// <summary>
        /// Managing display data of classcategory list 
        /// </summary>
        private void lb_classcategory_display()
        {
            try
            {
                // Forces the item containers to exist. ContainerFromItem still returns null for
                // items without a container, and those are skipped.
                lb_classcategory.UpdateLayout();
                for (int i = 0; i < lb_classcategory.Items.Count; i++)
                {
                    ListBoxItem lb = lb_classcategory.ItemContainerGenerator.ContainerFromItem(lb_classcategory.Items[i]) as ListBoxItem;
                    if (lb != null)
                    {
                        ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(lb);
                        // Looks up the Category and Class text blocks by name inside the item's
                        // data template, using the presenter found in the container.
                        TextBlock CategoryTextBlockVar = lb.ContentTemplate.FindName("Category", contentPresenter) as TextBlock;
                        TextBlock ClassTextBlockVar = lb.ContentTemplate.FindName("Class", contentPresenter) as TextBlock;
                        // A category of "0" marks the minimum-charge row. After its text is
                        // replaced, later passes no longer match it until the container is
                        // regenerated.
                        if (CategoryTextBlockVar.Text.Trim().Equals("0"))
                        {
                            CategoryTextBlockVar.Text = Application.Current.Resources["rKeyminimumcharge"] as string;
                            ClassTextBlockVar.Text = "---";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged and are not raised to the user.
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Loading Dashdry_Category and Dashdry_Class data in datagrid .
        /// </summary>
        /// <param name="parentId"></param>
        private void LoadCategoryClasses(long parentId)
        {
            try
            {
                // Binds the selected list's DataTable to the class/category list, whose template
                // shows the Category and Class fields.
                PriceLists priceLists = PricingUtil.GetPriceList(parentId);
                DataTable table = priceLists.Table;
                lb_classcategory.DataContext = table;
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of the requested
        /// type, checking each child before descending into it. For example, a ListBoxItem
        /// containing a Border that holds a ContentPresenter yields that presenter. It returns null
        /// when no descendant matches.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Loading Dashdry_Zipcodes data in datagrid .
        /// </summary>
        /// <param name="parentId"> Used to filter for zipcodes</param>
        private void LoadZipcodes(long parentId)
        {
            try
            {
                PriceListZipCodes priceListsZips = PricingUtil.GetPriceListZipcodes(parentId);

                DataTable zipTable = priceListsZips.Table;
                // With no zip codes, the list and its header are hidden and a message is shown.
                // The list's DataContext is only replaced when rows exist.
                var myCollectionView = CollectionViewSource.GetDefaultView(zipTable);
                if (myCollectionView.IsEmpty)
                {
                    lb_zipcode.Visibility = Visibility.Collapsed;
                    ZipcodeHeader.Visibility = Visibility.Hidden;
                    ZipcodeHeaderMessage.Visibility = Visibility.Visible;
                }
                else
                {
                    lb_zipcode.DataContext = myCollectionView;
                    lb_zipcode.Visibility = Visibility.Visible;
                    ZipcodeHeader.Visibility = Visibility.Visible;
                    ZipcodeHeaderMessage.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }


        /// <summary>
        /// //Load Pricelist names      
        /// </summary>
        private void LoadPriceListNames()
        {
            try
            {
                // Clearing the items drops the selection to -1; the SelectionChanged handler
                // ignores that index.
                COMPriceList.Items.Clear();
                //add select pricelist to drop down control
                DropdownItem<long> selectItem = new DropdownItem<long>($"<--{Application.Current.Resources["rKeyselect"]}-->", 0);
                COMPriceList.Items.Add(selectItem);

                // Refreshes the cache through the setter, so later lookups see the same lists that
                // fill the combo.
                priceListNames = PricingUtil.GetFranchisePriceLists(PrimaryAccount, FranId);
                foreach (FranchisePriceList inlist in priceListNames)
                {
                    // Each item is added in its own try, so a failing row is reported and the
                    // remaining lists are still added.
                    try
                    {
                        selectItem = new DropdownItem<long>(inlist.Row.PRL_NM, inlist.Row.FRAN_PRL_ID_NB);
                        COMPriceList.Items.Add(selectItem);
                    }
                    catch (Exception ex)
                    {
                        OnInvokeMessage(ex, MessageSensitivity.Low);
                    }
                }

            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }



        /// <summary>
        /// Deletes the loss's existing adjustments first, in a separate try, so the save of the
        /// selected items still runs if the delete fails. It then saves, rebuilds the estimate and
        /// reports success or the apply-selected warning.
        /// </summary>
        private void SaveAdjustmentData()
        {
            try
            {
                ReturnMessage<bool> returnValues = PricingUtil.LossAdjustmentUtil.DeleteAdjustment(CurrentLoss.GlobalId);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
            try
            {
                bool returnValues = CPModel.SaveAdjustmentItems();
                PopulateEstimate();
                if (returnValues)
                {
                    string message = "Adjustments updated successfully";
                    OnInvokeMessage(message, MessageSensitivity.OK);
                }
                else
                {
                    string msg = Application.Current.Resources["rKeyapplyselectedwarning"] as string;
                    OnInvokeMessage(msg, MessageSensitivity.Low);
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }

        }
        private void GetLst_dispadjustment_finaviewData()
        {
           
        }

        /// <summary>
        /// Stores the selected price-list key as the loss's default, then writes the assignment
        /// text, built from the list name and the decoded contact name, to both message labels.
        /// </summary>
        private void Save()
        {
            try
            {
                Reset();
                PricingUtil.SaveDefaultPricelist(FrancisePricelistId, LossId);
                string message = string.Format(Application.Current.Resources["rKeyassignmenttext"] as string, PriceListName, LossContactName);
                lblMessage.Text = message;
                lblMessageFinal.Text = message;

            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        private void Reset()
        {
            try
            {
                lblMessage.Text = "";            
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }
        /// <summary>
        /// Setting the message of pricelist
        /// </summary>
        private void SetPriceListMessage()
        {
            try
            {
                // The saved default's name decides the branch, and its id is used to find the
                // matching combo item.
                string priceListName = PricingUtil.GetDefaultPricelistName(LossId);
                long parentId = PricingUtil.GetDefaultPricelistID(LossId);
                // Counts from 1 to match the combo offset created by the placeholder. For example,
                // if the saved id belongs to the third cached list, i reaches 3 and combo index 3
                // is selected.
                int i = 0;
                if (!priceListName.Trim().Equals(""))
                {
                    foreach (FranchisePriceList inlist in priceListNames)
                    {
                        try
                        {
                            i = i + 1;
                            if (parentId.Equals(inlist.Row.FRAN_PRL_ID_NB))
                            {
                                // Setting the index raises SelectionChanged, which loads that
                                // list's classes and zip codes. If no id matches, the selection
                                // stays where it was.
                                COMPriceList.SelectedIndex = i;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            OnInvokeMessage(ex, MessageSensitivity.Low);
                        }
                    }
                    string message = string.Format(Application.Current.Resources["rKeyassignmenttext"] as string, priceListName, LossContactName);
                    lblMessage.Text = message;
                    lblMessageFinal.Text = message;

                }
                else
                {

                    // A blank default name means no list is assigned, so only the contact name
                    // goes into the no-assignment text.
                    string message = string.Format(Application.Current.Resources["rKeyNoassignmenttext"] as string, LossContactName);
                    lblMessage.Text = message;
                    lblMessageFinal.Text = message;

                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
        }

        /// <summary>
        /// Re-enables all four step buttons and disables the checked one, so the current step
        /// cannot be clicked again. The sender must be a RadioButton, or disabling it throws.
        /// </summary>
        public void SetRadBtnstyle(object btn)
        {
            RadioButton btnvalue = btn as RadioButton;
            radFlow1.IsEnabled = true;
            radFlow2.IsEnabled = true;
            radFlow4.IsEnabled = true;
            radFlow3.IsEnabled = true;
            btnvalue.IsEnabled = false;

            if (radFlow1.Equals(btnvalue))
            {
                tbInstruction.Text = Application.Current.Resources["rKeySelectPricelistTab"] as string;
            }

            else if (radFlow2.Equals(btnvalue))
            {
                tbInstruction.Text = Application.Current.Resources["rKeySelectedEditAreaTab"] as string;

            }
            else if (radFlow3.Equals(btnvalue))
            {
                tbInstruction.Text = Application.Current.Resources["rKeySelectedEditAdjustmentTab"] as string;
                // Adjustments are reloaded before the item count is read, and UpdateLayout makes
                // that count reflect the new binding.
                PopulateAdjustmentItems();
                Lst_dispadjustment.UpdateLayout();
                // With no adjustments, the list, apply button and adjustment text are hidden while
                // the download button stays visible. When adjustments exist, all of them are
                // shown.
                if (Lst_dispadjustment.Items.Count == 0)
                {
                    txbAdjustPriceMessage.Visibility = Visibility.Visible;
                    Lst_dispadjustment.Visibility = Visibility.Hidden;
                    btnApplyAdjustment.Visibility = Visibility.Hidden;
                    btnDownloadAdjustment.Visibility = Visibility.Visible;
                    txtAdj.Visibility = Visibility.Hidden;
                }
                else
                {
                    txbAdjustPriceMessage.Visibility = Visibility.Collapsed;
                    Lst_dispadjustment.Visibility = Visibility.Visible;
                    btnApplyAdjustment.Visibility = Visibility.Visible;
                    btnDownloadAdjustment.Visibility = Visibility.Visible;
                    txtAdj.Visibility = Visibility.Visible;
                }
                PopulateEstimate();

            }
            else
            {
                // Every other button, including step four, shows the final estimate instructions
                // and rebuilds the estimate.
                tbInstruction.Text = Application.Current.Resources["rKeySelectedFinalEstimateTab"] as string;
                PopulateEstimate();
                GetLst_dispadjustment_finaviewData();
            }
        }

        /// <summary>
        /// Uses the dimension text boxes of CurrentListBoxItem, converting feet and inches to total
        /// inches. For example, 10 ft 6 in by 12 ft 0 in gives TotalInches of 126 and 144, and the
        /// result's Dimension is the product of the two Dimension values. If an exception occurs,
        /// the initially constructed value is returned.
        /// </summary>
        private FloorObjectDimension CalculateSquareFeet()
        {
            FloorObjectDimension sqfootage = new FloorObjectDimension(100.0F);
            try
            {
                FloorObjectDimension floorlength = new FloorObjectDimension(100.0F);
                FloorObjectDimension floorbreadth = new FloorObjectDimension(100.0F);
                floorlength.TotalInches = (LengthFeet * 12) + LengthInches;
                floorbreadth.TotalInches = (WidthFeet * 12) + WidthIches;
                sqfootage.Dimension = floorlength.Dimension * floorbreadth.Dimension;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
            return sqfootage;
        }


        #region Delegate methods
        /// <summary>
        /// Forwards the message to subscribers of InvokeMessage; it does nothing when there are
        /// none.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }
        /// <summary>
        /// Builds the text from the exception message and the name of the method that threw, using
        /// "Unknown" when TargetSite is null.
        /// </summary>
        protected void OnInvokeMessage(Exception ex, MessageSensitivity sensitivity)
        {
            string targetName = "Unknown";
            if (ex.TargetSite != null)
                targetName = ex.TargetSite.Name;
            string message = string.Format("Exception : {0}, Target: {1}", ex.Message, targetName);
            OnInvokeMessage(message, sensitivity);
        }

        #endregion

        /// <summary>
        /// TryParse leaves 0 for empty or non-numeric text, and a null box throws inside the try,
        /// so any failure also returns 0.
        /// </summary>
        private int GetDimension(TextCalc.txtCalc txt)
        {
            int val = 0;
            try
            {
                int.TryParse(txt.Message, out val);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex, MessageSensitivity.Low);
            }
            return val;
        }
        #endregion

        /// <summary>
        /// Setting an item also looks up its ContentPresenter, so the dimension properties search
        /// the template of that item. Setting null clears both the item and the presenter.
        /// </summary>
        ListBoxItem CurrentListBoxItem
        {
            get
            {
                return _currentListBoxItem;
            }
            set
            {
                _currentListBoxItem = value;
                CurrentContentPresenter = null;
                if (value != null)
                {
                    try
                    {
                        CurrentContentPresenter = FindVisualChild<ContentPresenter>(_currentListBoxItem);
                    }
                    catch (System.Exception ex)
                    {
                        OnInvokeMessage(ex, MessageSensitivity.Low);
                    }
                }
            }
        }

        ContentPresenter CurrentContentPresenter { get; set; }

        /// <summary>
        /// Finds the named text box in the current item's template and parses it. Any failure, such
        /// as no current item, is reported and yields 0.
        /// </summary>
        int LengthFeet
        {
            get
            {
                try
                {
                    return GetDimension(CurrentListBoxItem.ContentTemplate.FindName("Txtlengthfeet", CurrentContentPresenter) as TextCalc.txtCalc);
                }
                catch (System.Exception ex)
                {
                    OnInvokeMessage(ex, MessageSensitivity.Low);
                }
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as LengthFeet, for the length-inches box.
        /// </summary>
        int LengthInches
        {
            get
            {
                try
                {
                    return GetDimension(CurrentListBoxItem.ContentTemplate.FindName("TxtlengthInch", CurrentContentPresenter) as TextCalc.txtCalc);
                }
                catch (System.Exception ex)

                {
                    OnInvokeMessage(ex, MessageSensitivity.Low);
                }
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as LengthFeet, for the breadth-feet box, which CalculateSquareFeet uses as
        /// the width.
        /// </summary>
        int WidthFeet
        {
            get
            {
                try
                {
                    return GetDimension(CurrentListBoxItem.ContentTemplate.FindName("TxtBreadthfeet", CurrentContentPresenter) as TextCalc.txtCalc);
                }
                catch (System.Exception ex)

                {
                    OnInvokeMessage(ex, MessageSensitivity.Low);
                }
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as LengthFeet, for the breadth-inches box.
        /// </summary>
        int WidthIches
        {
            get
            {
                try
                {
                    return GetDimension(CurrentListBoxItem.ContentTemplate.FindName("TxtBreadthInch", CurrentContentPresenter) as TextCalc.txtCalc);
                }
                catch (System.Exception ex)
                {
                    OnInvokeMessage(ex, MessageSensitivity.Low);
                }
                return 0;
            }
        }

        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        {

        }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        {

        }
    }
}
