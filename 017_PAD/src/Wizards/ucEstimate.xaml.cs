/*
 * Code-behind for the estimate screen. UserControl_Loaded builds a CustomPricingModel for the
 * current loss, hooks its events and makes it the DataContext of MyGrid. From then on, each step
 * radio button goes through radFlow_Checked, which sets the model's PageView and shows that step's
 * panels. Price-list and adjustment downloads run on a background thread through RunThread. A
 * single callback marshals the result back to the dispatcher, and the shared DownloadSource flag
 * tells it which download finished. "Change Pricelist" saves the current view in prevtab, and
 * "Done" on the price-list panel returns to it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PredictADry.BizLogic.Services;
using TextCalc;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PADViewModel;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucEstimate.xaml
    /// </summary>
    public partial class ucEstimate : UserControl, PAD.Mitigation.ILoss, IUpdateStatus     {
        /// <summary>
        /// Tells the shared download callback which request ran: true for the price list, false for
        /// adjustments. Each click handler sets it before starting its thread, so the callback
        /// reads the value of the most recent click.
        /// </summary>
        private bool _downloadSource = false;
        /// <summary>
        /// The page view that was active when "Change Pricelist" was clicked; btn_save_Click
        /// restores it. Until that button is used it holds the enum's default value.
        /// </summary>
        private CustomPricingModel.etViewType prevtab;
        public ucEstimate() {
            InitializeComponent();

            // fix to populate styles
            System.Windows.ResourceDictionary resDict = Utils.GetStyleResource();
            // When GetStyleResource returns null, the control keeps only the resources declared in
            // its own XAML.
            if(null != resDict)
                this.Resources.MergedDictionaries.Add(resDict);
        }
        /// <summary>
        /// Null until UserControl_Loaded runs, so every handler that uses the model depends on the
        /// control having loaded first.
        /// </summary>
        private CustomPricingModel CustomModel { get; set; }

        /// <summary>
        /// Any exception from reading Loss.GlobalId, such as Loss being null, yields an empty
        /// string instead of propagating.
        /// </summary>
        private string LossId {
            get { try { return this.Loss.GlobalId; } catch { return ""; } }
        }

        public Action<LicenceOptions, bool> LicenceException { get; set; }

        #region ILoss Members
       /// <summary>
       /// Set by the host. CurrentLoss uses only its GlobalId to fetch the loss again from
       /// LossExplorer.
       /// </summary>
       public PredictADry.BizLogic.Loss Loss { get; set; }

        /// <summary>
        /// Backing delegate for InvokeMessage. The explicit add and remove let OnInvokeMessage test
        /// and call it directly.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }
        #endregion

        private bool DownloadSource {
            get { return _downloadSource; }
            set { _downloadSource = value; }
        }

        /// <summary>
        /// Messages are dropped when no handler is attached. The model gets this method as
        /// MethodInvoker, so its messages take the same path to the host.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity) {
            if (null != _invokeMessage)
                _invokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Formats the exception text with the name of the method that threw, or "Unknown" when
        /// TargetSite is null. For example, a message "Timeout" thrown in DownloadCustomPriceList
        /// becomes "Exception : Timeout, Target: DownloadCustomPriceList".
        /// </summary>
        protected void OnInvokeMessage(Exception ex, MessageSensitivity sensitivity) {
            string target = "Unknown";
            if (null != ex.TargetSite)
                target = ex.TargetSite.Name;

            string message = string.Format("Exception : {0}, Target: {1}", ex.Message, target);
            OnInvokeMessage(message, sensitivity);
        }

        /// <summary>
        /// The licence check runs first and may disable MyGrid. Its failures are only logged, so
        /// model setup still runs. Events are attached before the model is stored and bound, so
        /// loads it starts after binding reach the handlers. Checking radSavedItems at the end
        /// fires radFlow_Checked, which opens the Saved Items step.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                if (null != LicenceException) {
                    MyGrid.IsEnabled = Utils.IsMitigationInstalled;
                    LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled);
                }
            } catch (Exception ex) {
                ex.LogThis();
            }
            this.PreviousPageView = CustomPricingModel.etViewType.eCategory;
            CustomPricingModel cm = new CustomPricingModel(CurrentLoss, PADDataManager.DataUtil);
            cm.UIDispatcher = this.Dispatcher;
            cm.MethodInvoker = OnInvokeMessage;
            cm.UpdateWorkflowStatus = OnUpdateWorkflowStatus;

            cm.PropertyChanged += new PropertyChangedEventHandler(customPriceModel_PropertyChanged);
            cm.DataLoadStarted += new EventHandler(model_DataLoadStarted);
            cm.DataLoadComplete += new EventHandler(model_DataLoadComplete);
            this.CustomModel = cm;

            // The XAML bindings CustomPriceLists and CustomCategories resolve against this model
            // once it becomes the DataContext.
            MyGrid.DataContext = this.CustomModel;
            // This value is replaced almost at once: checking radSavedItems on the next line sets
            // PageView to eSavedItems through radFlow_Checked.
            this.CustomModel.PageView = CustomPricingModel.etViewType.eCategory;
            radSavedItems.IsChecked = true;
        }
        
        /// <summary>
        /// The model raises DataLoadStarted and DataLoadComplete around its loads; the two handlers
        /// only toggle its WaitCursor.
        /// </summary>
        void model_DataLoadComplete(object sender, EventArgs e) {
            this.CustomModel.WaitCursor = false;
        }

        void model_DataLoadStarted(object sender, EventArgs e) {
            this.CustomModel.WaitCursor = true;
        }

        private CustomPricingModel.etViewType PreviousPageView { get; set; }

        /// <summary>
        /// Reacts to the model's own property changes. A change of PageView to eSearch reruns
        /// btnSearch_Click with null arguments, which reshapes the panels for search. A change of
        /// IsOthersVisible swaps the search and category panels. Other properties are ignored.
        /// </summary>
        private void customPriceModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {


            switch (e.PropertyName) {
                case "PageView":
                    // serch button in title menu
                    CustomPricingModel.etViewType whr = CustomModel.PageView;
                    if (whr == CustomPricingModel.etViewType.eSearch)
                        btnSearch_Click(null, null);
                    break;
                case "IsOthersVisible":
                    SetOthersPanel();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Shows exactly one of the search box and the category picker: the search box when
        /// IsOthersVisible is true, otherwise the category picker.
        /// </summary>
        private void SetOthersPanel() {
            bool isOthersViewable = CustomModel.IsOthersVisible;
            if (isOthersViewable) {
                this.panel_search.Visibility = System.Windows.Visibility.Visible;
                this.panel_category.Visibility = System.Windows.Visibility.Collapsed;
            } else {
                this.panel_search.Visibility = System.Windows.Visibility.Collapsed;
                this.panel_category.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// The step button handled last. radFlow_Checked uses it to skip repeated Checked events
        /// from the same button.
        /// </summary>
        private RadioButton CurrentButton { get; set; }

        /// <summary>
        /// Does nothing until lstLineItems exists, since Checked can fire while InitializeComponent
        /// is still building the tree. Every step panel is collapsed and lstReference is
        /// re-enabled, then the Tag selects the panels, the instruction text and the PageView. For
        /// example, "Adjustments" shows spAdjustments, spLineItem and the pricing template list,
        /// and sets eAdjustment.
        /// </summary>
        private void radFlow_Checked(object sender, RoutedEventArgs e) {
            try {
                if (null != lstLineItems) {
                    RadioButton button = sender as RadioButton;
                    if (null != CurrentButton && CurrentButton.Equals(button))
                        return;

                    CurrentButton = button;
                    this.spPriceList.Visibility = System.Windows.Visibility.Collapsed;
                    this.spLineItem.Visibility = System.Windows.Visibility.Collapsed;
                    this.spFilteredLineItems.Visibility = System.Windows.Visibility.Collapsed;
                    this.panel_category.Visibility = System.Windows.Visibility.Collapsed;
                    this.panel_search.Visibility = System.Windows.Visibility.Collapsed;
                    this.spSavedItems.Visibility = System.Windows.Visibility.Collapsed;
                    this.spAdjustments.Visibility = System.Windows.Visibility.Collapsed;
                    this.spTotal.Visibility = System.Windows.Visibility.Collapsed;
                    this.lstReference.IsEnabled = true;
                    this.spPricingTemplateList.Visibility = System.Windows.Visibility.Collapsed;
                    this.spAllAreasList.Visibility = System.Windows.Visibility.Collapsed;
                    // A Tag matching no case leaves every panel collapsed and PageView unchanged.
                    switch (button.Tag.ToString()) {
                        case "PriceList":
                            CustomModel.PageView = CustomPricingModel.etViewType.ePriceList;
                            this.spPriceList.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = "Please select a pricelist for your loss. The pricelist is generally based on the zip code of the loss.";
                            break;
                        case "Category":
                            CustomModel.PageView = CustomPricingModel.etViewType.eCategory;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
                            this.spFilteredLineItems.Visibility = System.Windows.Visibility.Visible;
                            this.panel_category.Visibility = System.Windows.Visibility.Visible;
                            // With "as string", a missing resource key gives null, which leaves
                            // the instruction TextBlock empty.
                            this.tbInstruction.Text = Application.Current.Resources["rKeynotecategory"] as string;
                            this.spAllAreasList.Visibility = System.Windows.Visibility.Visible;
                            this.spPricingTemplateList.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case "Reference":
                            CustomModel.PageView = CustomPricingModel.etViewType.eReference;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
                            this.spFilteredLineItems.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = Application.Current.Resources["rKeynotereference"] as string;
                            break;
                        case "Search":
                            CustomModel.PageView = CustomPricingModel.etViewType.eSearch;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
                            this.spFilteredLineItems.Visibility = System.Windows.Visibility.Visible;

                            this.panel_search.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = "Please type complete or partial item or category code in the search textbox to view the matching line items";
                            this.spAllAreasList.Visibility = System.Windows.Visibility.Visible;
                            this.spPricingTemplateList.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case "SavedItems":
                            CustomModel.PageView = CustomPricingModel.etViewType.eSavedItems;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;

                            this.spSavedItems.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = "All the saved item for a room are displayed below. You can click on any room to view its saved items.";
                            this.spPricingTemplateList.Visibility = System.Windows.Visibility.Visible;
                            this.spAllAreasList.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case "Adjustments":
                            CustomModel.PageView = CustomPricingModel.etViewType.eAdjustment;
                            this.spAdjustments.Visibility = System.Windows.Visibility.Visible;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = "Please choose any adjustment items from the list below and click on Apply.";
                            this.spPricingTemplateList.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case "SPAdjustments":
                            CustomModel.PageView = CustomPricingModel.etViewType.eSpAdjustment;
                            this.spAdjustments.Visibility = System.Windows.Visibility.Visible;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = "Please choose any special adjustment items from the list below and click on Apply.";
                            this.spPricingTemplateList.Visibility = System.Windows.Visibility.Visible;
                            break;
                        case "Total":
                            CustomModel.PageView = CustomPricingModel.etViewType.eTotal;
                            this.spTotal.Visibility = System.Windows.Visibility.Visible;
                            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
                            this.tbInstruction.Text = "View the loss Total. You can always adjust by clicking on any menu item from the above.";
                            this.spPricingTemplateList.Visibility = System.Windows.Visibility.Visible;
                            break;
                    }
                    // Decides between the search and category panels from IsOthersVisible,
                    // overriding what the case above chose. On the Category step, a model still in
                    // search mode therefore shows the search box. On steps where
                    // spFilteredLineItems is collapsed, the choice has no visible effect.
                    SetOthersPanel();
                }
            } catch (Exception ex) {
                ex.LogThis();
            }
        }
        #region Lookups
        /// <summary>
        /// Looks the loss up again through LossExplorer on every access. Unlike LossId, it throws
        /// when Loss is null.
        /// </summary>
        private PredictADry.BizLogic.Loss CurrentLoss {
            get { return PADDataManager.DataUtil.LossExplorer.GetLoss(this.Loss.GlobalId); }
        }
        protected DataManager DataUtil {
            get { return PADDataManager.DataUtil; }
        }

        #endregion
        #region download

        /// <summary>
        /// Warns and stops when offline. Otherwise it sets DownloadSource to true, turns on the
        /// wait cursor and runs CallServer with chk true on a background thread, passing the loss's
        /// franchise id. The reply arrives through RunThread_CallBackSubmitted1Arg.
        /// </summary>
        private void btnDownloadPriceList_Click(object sender, RoutedEventArgs e) {
            try {
                if (!Utils.IsConnectedToInternet) {
                    OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);
                    return;
                }
                DownloadSource = true;
                string msg = Application.Current.Resources["rKeyGettingPricelist"] as string;
                OnInvokeMessage(msg, MessageSensitivity.Information);
                CustomModel.WaitCursor = true;
                RunThread.Start<string, bool>(CallServer, CurrentLoss.FranId, true);
                RunThread.CallBackSubmitted1Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
            } catch (Exception ex) {
                ex.LogThis();
                OnInvokeMessage(ex, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Same flow as the price-list download, but with DownloadSource false and chk false.
        /// CallServer ignores the franchise id in that branch.
        /// </summary>
        private void btnDownloadAdjustment_Click(object sender, RoutedEventArgs e) {

            try {
                if (!Utils.IsConnectedToInternet) {
                    OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);
                    return;
                }
                DownloadSource = false;
                string msg = Application.Current.Resources["rKeyGettingAdjustment"] as string;
                OnInvokeMessage(msg, MessageSensitivity.Information);
                CustomModel.WaitCursor = true;
                RunThread.Start<string, bool>(CallServer, CurrentLoss.FranId, false);
                RunThread.CallBackSubmitted1Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
            } catch (Exception ex) {
                ex.LogThis();
                OnInvokeMessage(ex, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, so every branch goes through Dispatcher.Invoke before
        /// touching the model or the controls. DownloadSource chooses between price list and
        /// adjustments, and e.Status chooses between success and failure. Every branch turns off
        /// the wait cursor. Failures also reset the control cursor to Arrow and show e.TextMessage
        /// as an error.
        /// </summary>
        void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> e) {
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
            if(DownloadSource) {
                if(e.Status) {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate {
                        CustomModel.WaitCursor = false;
                        string msg = Application.Current.Resources["rKeyPricelistDownloaded"] as string;
                        OnInvokeMessage(msg, MessageSensitivity.Information);
                        // Clears the collections bound to lstPriceList and cmbCategory after a
                        // successful price-list download.
                        CustomModel.CustomPriceLists = null;
                        CustomModel.CustomCategories = null;
                    }));
                } else {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate {
                        CustomModel.WaitCursor = false;
                        this.Cursor = Cursors.Arrow;
                        OnInvokeMessage(e.TextMessage, MessageSensitivity.Error);
                    }));
                }
            } else {
                if(e.Status) {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate {
                        CustomModel.WaitCursor = false;
                        string msg = Application.Current.Resources["rKeyAdjustmentDownloaded"] as string;
                        OnInvokeMessage(msg, MessageSensitivity.Information);
                        // After a successful adjustment download, the model reloads its
                        // adjustments instead of clearing any bound collection.
                        CustomModel.ReLoadAdjustments();
                    }));
                } else {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate {
                        CustomModel.WaitCursor = false;
                        this.Cursor = Cursors.Arrow;
                        OnInvokeMessage(e.TextMessage, MessageSensitivity.Error);
                    }));
                }
            }
        }

        /// <summary>
        /// Runs on the background thread. chk true downloads the custom price list for franId;
        /// false downloads the adjustment list. Either result goes to RunThread.OnInvokeCallBack,
        /// which is how it reaches RunThread_CallBackSubmitted1Arg. Exceptions thrown by the
        /// download calls are not caught here.
        /// </summary>
        private void CallServer(string franId, bool chk) {
            if(chk) {
                ReturnMessage<bool> ret = DataUtil.DownLoadDataUtil.DownloadCustomPriceList(franId);
                RunThread.OnInvokeCallBack(ret);
            } else {
                ReturnMessage<bool> re = DataUtil.DownLoadDataUtil.DownloadAdjustmentList();
                RunThread.OnInvokeCallBack(re);
            }
        }

        #endregion
        /// <summary>
        /// Set by the host. UserControl_Loaded hands OnUpdateWorkflowStatus to the model, so the
        /// model can trigger this through the control.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }
        public void OnUpdateWorkflowStatus() {
            if (null != UpdateWorkflowStatus)
                UpdateWorkflowStatus();
        }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        public Action<string> LoadContentMethod { get; set; }

        /// <summary>
        /// Asks the host to show the named content. Nothing happens when the host has set no
        /// LoadContentMethod.
        /// </summary>
        private void OnLoadContentMethod(string contentName) {
            if(null != LoadContentMethod)
                LoadContentMethod(contentName);
        }

        /// <summary>
        /// WindowFactory.CurrentInvokerData must be set before the content load, so the
        /// work-authorization form it opens can read which work-auth id to show. Without a current
        /// custom reference, the user gets a warning instead.
        /// </summary>
        private void btnSign_Click(object sender, RoutedEventArgs e) {
            if (CustomModel.CurrentCustomReference != null) {
                string workAuthId = CustomModel.CurrentCustomReference.WorkAuthId;
                PAD.DataAccessors.WindowFactory.CurrentInvokerData = new PAD.Loss.AlertEventArgs("WORKAUTHORIZATION", workAuthId, "WORKAUTH");
                OnLoadContentMethod("WORKAUTHORIZATION");
            } else
                OnInvokeMessage("Cannot open form associated with the pricelist", MessageSensitivity.Warning);
        }

        /// <summary>
        /// "Change Pricelist": saves the current view in prevtab for the Done button, then checks
        /// radPriceList. Its Checked handler shows the price-list panel and sets PageView again.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            prevtab = CustomModel.PageView;
            CustomModel.PageView = CustomPricingModel.etViewType.ePriceList;
            radPriceList.IsChecked = true;
        }
        #region Category view
        /// <summary>
        /// Switches the line-item area into search mode. Setting IsOthersVisible to true raises a
        /// property change that runs SetOthersPanel, and the explicit visibility lines below apply
        /// the same layout directly. customPriceModel_PropertyChanged also calls this method, with
        /// null sender and args.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e) {
            this.CustomModel.IsOthersVisible = true;
            CustomModel.PageView = CustomPricingModel.etViewType.eSearch;
            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
            this.spFilteredLineItems.Visibility = System.Windows.Visibility.Visible;

            this.panel_search.Visibility = System.Windows.Visibility.Visible;
            this.panel_category.Visibility = System.Windows.Visibility.Collapsed;
            this.tbInstruction.Text = "Please type complete or partial item or category code in the search textbox to view the matching line items";
        }

        /// <summary>
        /// Reverses btnSearch_Click: clears IsOthersVisible, returns PageView to eCategory and
        /// shows the category picker with its instruction text.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e) {
            this.CustomModel.IsOthersVisible = false;
            CustomModel.PageView = CustomPricingModel.etViewType.eCategory;
            this.spLineItem.Visibility = System.Windows.Visibility.Visible;
            this.spFilteredLineItems.Visibility = System.Windows.Visibility.Visible;

            this.panel_search.Visibility = System.Windows.Visibility.Collapsed;
            this.panel_category.Visibility = System.Windows.Visibility.Visible;

            tbInstruction.Text = Application.Current.Resources["rKeynotecategory"] as string;
        }

        #endregion
        /// <summary>
        /// Uses the selection of lstSavedItems. The "as" cast gives null when nothing is selected or
        /// the item is not IEstimatable, and the model receives that null.
        /// </summary>
        private void lstSavedItems_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            CustomModel.CurrentCustomPriceItem = lstSavedItems.SelectedItem as IEstimatable;
        }


        /// <summary>
        /// The txtCalc Tag holds the bound line item through Tag="{Binding}". When the item has a
        /// calculation but no calculation value yet, the value is seeded from the calculation. An
        /// existing value is never overwritten, so this takes effect only on the first change.
        /// </summary>
        private void txtAttValue_MessageChanged(object sender, DependencyPropertyChangedEventArgs e) {
            txtCalc cal = sender as txtCalc;
            CustomPriceLineItem item = cal.Tag as CustomPriceLineItem;
            if (item.LineItemCalculationValue == null && item.LineItemCalculation != null) {
                item.LineItemCalculationValue = item.LineItemCalculation;
            }
        }

        /// <summary>
        /// Same seeding rule as txtAttValue_MessageChanged, applied to saved items from
        /// SavedItemTemplate.
        /// </summary>
        private void txtAttSavedValue_MessageChanged(object sender, DependencyPropertyChangedEventArgs e) {
            txtCalc cal = sender as txtCalc;
            CustomPriceSavedItem item = cal.Tag as CustomPriceSavedItem;
            if (item.LineItemCalculationValue == null && item.LineItemCalculation != null) {
                item.LineItemCalculationValue = item.LineItemCalculation;
            }
        }

        /// <summary>
        /// "Done" on the price-list panel: restores prevtab and checks the matching step button,
        /// whose Checked handler redraws that step. A prevtab with no case here, such as ePriceList
        /// or eSearch, still sets PageView, but radPriceList stays checked and its panel stays
        /// visible.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            this.CustomModel.PageView = prevtab;
            switch(CustomModel.PageView) {
                case CustomPricingModel.etViewType.eCategory:
                    radCategory.IsChecked = true;
                    break;
                case CustomPricingModel.etViewType.eSpAdjustment:
                    radspAdjustments.IsChecked = true;
                    break;
                case CustomPricingModel.etViewType.eAdjustment:
                    radAdjustments.IsChecked = true;
                    break;

                case CustomPricingModel.etViewType.eSavedItems:
                    radSavedItems.IsChecked = true;
                    break;
                case CustomPricingModel.etViewType.eTotal:
                    radTotal.IsChecked = true;
                    break;
            }
        }
    }
}
