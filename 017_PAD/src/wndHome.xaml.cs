/*
 * Hosts the main shell window: a row of navigation radio buttons, a central panel (dpMain) that
 * shows one module at a time, a workflow-step list for the selected loss, message and licence
 * overlays, and an idle lock screen. Modules are built here or by WindowFactory and wired to the
 * window's callbacks (messages, licence failures, navigation back into LoadContent). ShowModule
 * then places them, and _currentModule tracks the one on screen. Picking a loss in the explorer
 * sets SelectedLoss and loads the workflow steps through the lazily created WorkflowSelector. Step
 * constraints are recomputed on thread-pool delegates whose results are marshalled back through
 * the Dispatcher. A one-minute DispatcherTimer counts idle minutes, which key and mouse input
 * reset, and locks the screen or logs off when the configured limit is reached.
 */
using ZenveTo.Common.Utils;
using ZenveTo.CommonUtils;
using ZenveTo.DynamicForms;
using Microsoft.Win32;
using Microsoft.Windows.Controls;
using Newtonsoft.Json;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PAD.Options;
using PAD.Wizards;
using PADViewModel;
using PADViewModel.WorkFlow;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;  // for VisualBrush
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WPFWindow;
using GlobalShare = PredictADry.GlobalShare;
using LogLevel = TORRERIO.InstallDB.LogLevel;

namespace PAD
{
    /// <summary>
    /// Interaction logic for wndHome.xaml
    /// </summary>
    public partial class wndHome : Window
    {
        /// <summary>
        /// Created lazily by the WorkFlow property; every access to the workflow goes through that
        /// property, so the PropertyChanged handler is subscribed only once.
        /// </summary>
        WorkflowSelector selector;
        /// <summary>
        /// Minute timer that refreshes the clock and drives the idle check; it is created in
        /// Window_Loaded, so it is null until the window has loaded.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// One-second timer that animates the dots after the download status text; each download
        /// progress callback starts it and download completion stops it.
        /// </summary>
        DispatcherTimer timerWF;
        /// <summary>
        /// Static loss list enumerated by GetSelectedLosses.
        /// </summary>
        private static PredictADry.BizLogic.Losses losslist;
        /// <summary>
        /// Set while the licence re-entry dialog is open, so further licence errors raised
        /// meanwhile are ignored.
        /// </summary>
        public bool IsLicenceBusy { get; set; }

        /// <summary>
        /// The selector is built with the loss selected at first access and with this window's
        /// Dispatcher. Later loss changes reach it through LoadWorkflowSteps rather than through a
        /// new instance.
        /// </summary>
        public WorkflowSelector WorkFlow
        {
            get
            {
                if (selector == null)
                {
                    selector = new WorkflowSelector(SelectedLoss, PAD.DataAccessors.PADDataManager.DataUtil, this.Dispatcher);
                    selector.PropertyChanged += new PropertyChangedEventHandler(WorkflowSelector_PropertyChanged);
                }
                return selector;
            }
        }

        /// <summary>
        /// Holds the steps control created by LoadMitigationSteps.
        /// </summary>
        ucMitigationSteps mitigationSteps = null;
        /// <summary>
        /// The module currently shown in dpMain. Navigation methods set it before calling
        /// ShowModule, and LoadContent reads its old value to unhook and dispose the module being
        /// left.
        /// </summary>
        System.Windows.UIElement _currentModule = null;
        /// <summary>
        /// True once a close has been confirmed or forced; home_Closing skips its confirmation
        /// prompt while it is set.
        /// </summary>
        bool IsClosing = false;
        /// <summary>
        /// Set by LoadContent(string) just before it changes the selector's CurrentStep, so
        /// WorkflowSelector_PropertyChanged does not load the same module a second time; that
        /// handler clears it again.
        /// </summary>
        bool IsContentLoaded = false;
        private double _mainWindowWorkingWidth = 800d;
        private double _mainWindowWorkingHeight = 600d;
        private bool _isHelpVideoPresent = false;
        /// <summary>
        /// Backing field of IsClosingforAutoLogOff; it is true only while the log-out handler that
        /// sets it closes the window, which makes home_Closing skip its prompt.
        /// </summary>
        private bool _isClosingforAutoLogOff = false;

        public UIElement CurrentModule
        {
            get { return _currentModule; }
        }
        /// <summary>
        /// The explorer is created once in the constructor and reused as the home module;
        /// navigation re-shows it rather than rebuilding it.
        /// </summary>
        public ucLossExplorer Explorer { get { return leCurrent; } }
        public ucLossExplorer leCurrent = null;
        public UserManagement UserManagement { get { return PADDataManager.DataUtil.UserManagement; } }

        private PredictADry.BizLogic.Loss _selectedLoss = null;
        /// <summary>
        /// Setting the loss also publishes it to both shared CommonDataUtils instances, so modules
        /// and business code see the same selection. If the loss reads back as null, reading
        /// OwnerName throws and the empty catch leaves the loss name and time zone text as they
        /// were.
        /// </summary>
        public PredictADry.BizLogic.Loss SelectedLoss
        {
            get { return _selectedLoss; }
            set
            {
                _selectedLoss = value;
                try
                {
                    PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss = value;
                    PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss = value;
                    txtLossDisplay.Text = PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.OwnerName;
                    #region TimeZone
                    // The time zone label doubles as the download progress line
                    // (DownloadAllCallback writes there), so the label is only overwritten while
                    // no download is running.
                    if (!PADDataManager.DataUtil.DownLoadDataUtil.IsDownloadOn)
                    {
                        // A loss without a time zone leaves the label's previous text in place.
                        if (!string.IsNullOrEmpty(PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.TimeZone))
                        {
                            tbTimeZone.FontWeight = FontWeights.Thin;
                            tbTimeZone.Text = "Date timezone: " + PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.TimeZone;
                        }
                    }
                    #endregion
                }
                catch
                {
                }
            }
        }

        #region 3D

        /// <summary>
        /// Wraps a static flag on PADDataManager, so the value is shared beyond this window;
        /// ShowModule reads it to choose how a module is placed.
        /// </summary>
        bool Is3DAnimationEnabled
        {
            get { return PADDataManager.Is3DAnimationEnabled; }
            set { PADDataManager.Is3DAnimationEnabled = value; }
        }

        #endregion

        #region Ctor
        /// <summary>
        /// Builds the loss explorer once and subscribes this window to its events, so selection,
        /// editing, log-off and profile changes in the explorer drive the rest of the window. No
        /// module is shown here; Window_Loaded chooses between the login module and the explorer.
        /// </summary>
        public wndHome()
        {
            InitializeComponent();
            // The optional style dictionary is merged over the XAML resources; a later THEME
            // change clears Resources and so removes it again.
            var myResourceDictionary = PAD.DataAccessors.Utils.GetStyleResource();
            if (myResourceDictionary != null)
            {
                Resources.MergedDictionaries.Add(myResourceDictionary);
            }
            // The 3D flag is copied from the stored Disable3DAnimation setting before any module
            // is shown.
            Is3DAnimationEnabled = PADDataManager.DataUtil.CommonDataUtils.Disable3DAnimation;

            leCurrent = new ucLossExplorer();
            leCurrent.SelectedLoss += new ucLossExplorer.SelectedLossDelegate(leCurrent_SelectedLoss);
            leCurrent.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            leCurrent.SelectionChanged += new ucLossExplorer.StepSelectionDelegate(_mitigationSteps_SelectionChanged);
            leCurrent.NextClicked += new EventHandler<PADEventArgs>(leCurrent_NextClicked);
            leCurrent.LossEdited += new EventHandler(leCurrent_LossEdited);
            leCurrent.LogOff += new EventHandler(leCurrent_LogOff);
            leCurrent.ProfileUpdated += new EventHandler(leCurrent_ProfileUpdated);
            leCurrent.IsVisibleChanged += new DependencyPropertyChangedEventHandler(leCurrent_IsVisibleChanged);
            // The explorer calls ShowIndependentModule to open the asset and timecard modules.
            leCurrent.LoadContentMethod = ShowIndependentModule;
            // The Required button opens the mandatory forms only when a loss is selected; without
            // one the click does nothing.
            leCurrent.btnRequired.Click += (s, e) => { if (SelectedLoss != null) btnRequiredClick(s, e); };
            leCurrent.CurrentModalBackground = this.ModalPopupBackground;

            try
            {
                // A dragger width that cannot be read or converted to int leaves
                // FloorPlannerConstants.DragSeed unchanged, because the catch is empty.
                int dragseed = Convert.ToInt32(PADDataManager.DataUtil.CommonDataUtils.GetDraggerWidth());
                ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.DragSeed = dragseed;

            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Recomputes the global-time permission and reloads the workflow steps for the current
        /// context. Without a selected loss, the signed-in user's franchise and primary account are
        /// used with an empty insurance company and job type. With a loss, all four values come
        /// from the loss. Also called directly after a successful login.
        /// </summary>
        internal void leCurrent_ProfileUpdated(object sender, EventArgs e)
        {
            string franId = GlobalShare.UserData.FranId;
            string insuranceId = string.Empty;
            string primAccountId = GlobalShare.UserData.PrimaryAccount;
            string jobType = string.Empty;
            if (SelectedLoss != null)
            {
                franId = SelectedLoss.FranId;
                primAccountId = SelectedLoss.PrimaryAccount;
                insuranceId = SelectedLoss.InsuranceCompany;
                jobType = SelectedLoss.JobType;
            }
            SetPermissionToGlobalTime(franId);
            this.tbtnGlobalTime.IsEnabled = PADDataManager.HasPermission;
            this.WorkFlow.LoadWorkflowSteps(SelectedLoss, franId, insuranceId, primAccountId, jobType);
        }

        /// <summary>
        /// Stores in the static PADDataManager.HasPermission whether the user holds a security
        /// token for the franchise; callers read that flag right afterwards to enable the global
        /// time button.
        /// </summary>
        private static void SetPermissionToGlobalTime(string franId)
        {
            PADDataManager.HasPermission = PADDataManager.DataUtil.UserManagement.DoesSecurityTokenExists(GlobalShare.UserData.Username, franId);
        }


        /// <summary>
        /// IsClosing is cleared first, so the Close inside LogOut goes through home_Closing's
        /// confirmation. If the user declines there, the window stays open and the login module is
        /// shown.
        /// </summary>
        void leCurrent_LogOff(object sender, EventArgs e)
        {
            IsClosing = false;
            LogOut();
            NeedsLogin = true;
            ShowLogin();
        }

       

        /// <summary>
        /// Opens a module by name through WindowFactory. Only ASSET and TIMECARD are wired. For any
        /// other name, or a factory result of another type, _currentModule keeps its previous
        /// value, which is then shown again. The My Loss button is unchecked and enabled so the
        /// user can return to the explorer.
        /// </summary>
        void ShowIndependentModule(string moduleName, int setting)
        {
            PAD.Mitigation.ILoss currentModule = PAD.DataAccessors.WindowFactory.GetFactory(moduleName, setting);
            switch (moduleName)
            {
                case "ASSET":
                    if (currentModule is ucAssetWiz)
                    {
                        ucAssetWiz asset = currentModule as ucAssetWiz;
                        asset.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                        asset.LicenceException = InvokeLicenceException;
                        asset.NewLossLink = ShowNewLoss;
                        _currentModule = asset;

                    }
                    break;
                case "TIMECARD":
                    if (currentModule is ucTimecard)
                    {
                        ucTimecard timecard = currentModule as ucTimecard;
                        timecard.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                        timecard.LicenceException = InvokeLicenceException;
                        // The timecard module receives the selected loss directly, which may be
                        // null.
                        timecard.Loss = SelectedLoss;
                        _currentModule = timecard;
                    }
                    break;
            }
            if (_currentModule != null)
                ShowModule(_currentModule);
            btnMyLoss.IsChecked = false;
            btnMyLoss.IsEnabled = true;

        }

        /// <summary>
        /// Prompts for a new licence key when a licence error arrives. Dispatcher.Invoke blocks
        /// until the modal dialog closes, so IsLicenceBusy stays true for the dialog's whole life
        /// and a second error during that time returns at once. The typed key is saved only when
        /// the user confirms.
        /// </summary>
        void ServiceHandler_LicenceException(object sender, LicenceErrorEventArgs e)
        {
            if (IsLicenceBusy)
                return;

            IsLicenceBusy = true;

            string msg = string.Format(PADResources.GetItem("rKeyreenterlogin"), e.ErrorMessage);
            this.Dispatcher.Invoke(new Action(() =>
            {
                wndMessageBox win = new wndMessageBox();
                win.InputCaption = PADResources.GetItem("rKeyenterlicence");
                // The dialog's notes field is prefilled with the stored licence so the user edits
                // the existing key.
                win.Notes = PADDataManager.DataUtil.CommonDataUtils.GetLicence();
                bool? retVal = win.ShowDialog(this, msg, WindowPopupBoxButton.OKCancel, MessageBoxImage.Asterisk, DialogStyle.UnboundOnly);
                if (retVal.HasValue && retVal.Value)
                {
                    Licencing licence = PADDataManager.DataUtil.ServiceHandler.Licence;
                    licence.LicenceKey = win.Notes;
                    licence.SaveLicence();
                }
            }));
            IsLicenceBusy = false;
        }

        /// <summary>
        /// Both log handlers, one routed and one with plain EventArgs, lead to ShowLogWindow, so
        /// controls raising either kind of event can open it.
        /// </summary>
        private void btnSettings_LogClicked(object sender, RoutedEventArgs e)
        {
            ShowLogWindow();
        }

        private void btnSettingsEq_LogClicked(object sender, EventArgs e)
        {
            ShowLogWindow();
        }

        /// <summary>
        /// Shows the log export module. Its SettingsUpdate event is routed to
        /// lossexport_SettingsUpdate, so it can also change full screen, theme and workflow.
        /// setbuttondisabled(null) enables every navigation button and UncheckAll clears their
        /// checked state, since this module has no button of its own.
        /// </summary>
        private void ShowLogWindow()
        {
            PAD.Options.ucLogExport lossexport = new PAD.Options.ucLogExport();
            lossexport.SettingsUpdate += new EventHandler<NotifySettingsEventArgs>(lossexport_SettingsUpdate);
            lossexport.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            _currentModule = lossexport;
            if (_currentModule != null)
                ShowModule(_currentModule);
            btnMyLoss.IsChecked = false;
            btnMyLoss.IsEnabled = true;
            HideQuickStatusModule();
            setbuttondisabled(null);
            UncheckAll();
        }

        /// <summary>
        /// Applies a settings change raised by the log export or settings module, chosen by e.Type;
        /// other types are ignored.
        /// </summary>
        void lossexport_SettingsUpdate(object sender, NotifySettingsEventArgs e)
        {
            switch (e.Type)
            {
                case SettingsType.FULLSCREEN:
                    var dpiFactors = CalculateDpiFactors();

                    // Fills the primary screen's working area from the top-left corner, measured
                    // in WPF units by MainWindowWorkingWidth and MainWindowWorkingHeight.
                    Width = MainWindowWorkingWidth;
                    Height = MainWindowWorkingHeight;
                    this.Left = 0;
                    this.Top = 0;
                    this.WindowState = WindowState.Normal;

                    break;
                case SettingsType.THEME:
                    // A null dictionary leaves the theme unchanged.
                    if (e.CurrentDictionary != null)
                    {
                        // The new dictionary replaces, rather than adds to, the resources of this
                        // window, the explorer and the explorer's lossAlert child (found by name).
                        // Brushes such as BlueShade used by lossModule_InvokeMessage then resolve
                        // from it. It is also stored in ProjectSettings as the current dictionary.
                        WPFWindow.ProjectSettings.CurrentResourceDictionary = e.CurrentDictionary;
                        this.Resources.Clear();
                        this.Resources.MergedDictionaries.Add(e.CurrentDictionary);
                        this.leCurrent.Resources.Clear();
                        this.leCurrent.Resources.MergedDictionaries.Add(e.CurrentDictionary);
                        ucLossAlert alert = leCurrent.FindName("lossAlert") as ucLossAlert;
                        if (alert != null)
                        {
                            alert.Resources.Clear();
                            alert.Resources.MergedDictionaries.Add(e.CurrentDictionary);
                        }
                    }
                    break;

                case SettingsType.WORKFLOW:
                    // Without a selected loss, the insurance company and job type are empty; the
                    // franchise and account passed below come from the signed-in user in either
                    // case.
                    string insuranceID = SelectedLoss != null ? SelectedLoss.InsuranceCompany : string.Empty;
                    string jobType = SelectedLoss != null ? SelectedLoss.JobType : string.Empty;

                    this.WorkFlow.LoadWorkflowSteps(SelectedLoss, PredictADry.GlobalShare.UserData.FranId, insuranceID, PredictADry.GlobalShare.UserData.PrimaryAccount, jobType);

                    break;
            }
        }

        #region Loss Related
        /// <summary>
        /// Opens the loss form in edit mode on the selected loss and marks the New Loss button as
        /// the current screen.
        /// </summary>
        void leCurrent_LossEdited(object sender, EventArgs e)
        {
            ShowNewLoss(ModeEnum.Edit);
            setbuttondisabled(btnNewLoss);
        }
        /// <summary>
        /// Moves the steps popup next to the control that raised the event. The popup is closed
        /// before PlacementTarget changes and then reopened, so it is positioned again at the new
        /// target. The modal background covers the rest of the window until closeMitigationPopup
        /// hides it.
        /// </summary>
        void leCurrent_NextClicked(object sender, PADEventArgs e)
        {
            pupMitigationSteps.IsOpen = false;
            pupMitigationSteps.PlacementTarget = (e).Source as UIElement;
            pupMitigationSteps.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            pupMitigationSteps.IsOpen = true;
            ModalPopupBackground.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Handles a loss picked in the explorer in three stages. The loss is stored at once, and
        /// the workflow steps are loaded through Dispatch. Data work (current row, rule list,
        /// franchise, floor selection reset) then runs on a thread-pool thread through the
        /// delegate's BeginInvoke, and OnSelectLossCallback finishes the UI on the Dispatcher.
        /// </summary>
        void leCurrent_SelectedLoss(string selectedSection, SelectedLossEventArgs e)
        {
            SelectedLoss = e.SelectedLoss;
            this.Dispatch(() =>
            {

                string franId = GlobalShare.UserData.FranId;
                string primAccountId = GlobalShare.UserData.PrimaryAccount;
                string insuranceId = string.Empty;
                string jobType = string.Empty;
                // The try covers a null SelectedLoss: the user's franchise and account stay as
                // defaults, and the insurance company and job type stay empty.
                try
                {

                    franId = SelectedLoss.FranId;
                    primAccountId = SelectedLoss.PrimaryAccount;
                    insuranceId = SelectedLoss.InsuranceCompany;
                    jobType = SelectedLoss.JobType;
                }
                catch
                {
                }



                WorkFlow.LoadWorkflowSteps(SelectedLoss, franId, insuranceId, primAccountId, jobType);

            });
            // This body runs off the UI thread and touches only data objects; it returns the
            // selector field so the callback's EndInvoke has a typed result.
            Func<PADViewModel.WorkFlow.WorkflowSelector> d = () =>
            {
                string globalId = SelectedLoss.GlobalId;
                PADDataManager.DataUtil.LossExplorer.Losses.SetCurrentRow(globalId);
                PADDataManager.DataUtil.ExceptionUtils.SetRuleList(globalId, GlobalShare.UserData.UserId);
                PADDataManager.FranId = SelectedLoss.FranId;
                WindowFactory.CurrentFloorSelection = null;
                return selector;
            };
            // e travels as the async state, so OnSelectLossCallback can read it back from
            // AsyncState.
            d.BeginInvoke(OnSelectLossCallback, e);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the selection work ends. EndInvoke completes the
        /// asynchronous call and would rethrow an exception raised by the work. The UI update is
        /// posted to the Dispatcher and skipped entirely while a login is pending.
        /// </summary>
        void OnSelectLossCallback(IAsyncResult result)
        {
            AsyncResult aResult = result as AsyncResult;
            Func<PADViewModel.WorkFlow.WorkflowSelector> d = aResult.AsyncDelegate as Func<PADViewModel.WorkFlow.WorkflowSelector>;
            if (result.IsCompleted)
            {
                PADViewModel.WorkFlow.WorkflowSelector myself = d.EndInvoke(result);
                SelectedLossEventArgs e1 = aResult.AsyncState as SelectedLossEventArgs;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!NeedsLogin)
                    {
                        string fran = GlobalShare.UserData.FranId;
                        // A null SelectedLoss keeps the user's own franchise for the permission
                        // check.
                        try
                        {
                            fran = SelectedLoss.FranId;

                        }
                        catch
                        {
                        }
                        SetPermissionToGlobalTime(fran);
                        this.tbtnGlobalTime.IsEnabled = PADResources.HasPermission;
                        // The global-time pickers are reset to the current time for each newly
                        // selected loss.
                        dpTimestampDate.SelectedDate = DateTime.Now;
                        tpTimestampTime.SelectedDateTime = DateTime.Now;
                        this.ResetAlerts();
                        btnMitigation.IsEnabled = true;


                        // Binds the workflow lists on first use and starts the asynchronous
                        // constraint refresh.
                        SetWorkflowSteps();

                        this.dpbtnPanel.IsEnabled = true;
                        lstWorkflows.Visibility = Visibility.Visible;
                        SetWorkFlowDisplayMode();
                    }
                }));

            }
        }

        /// <summary>
        /// Enables the quick links button only when the loaded workflow contains a step whose
        /// WFName is exactly "Readings" and a loss is selected; the shared IsReadingModuleAvailable
        /// flag is set to match. Both start as false, so an exception, for example before the steps
        /// exist, leaves them false.
        /// </summary>
        public void SetIsQuickLinkEnable()
        {
            try
            {
                btnQuickLinks.IsEnabled = false;
                PADDataManager.DataUtil.CommonDataUtils.IsReadingModuleAvailable = false;

                WorkFlowElement element = WorkFlow.WorkflowSteps.FirstOrDefault(w => w.WFName.Equals("Readings"));
                if (element != null)
                {
                    PADDataManager.DataUtil.CommonDataUtils.IsReadingModuleAvailable = true;
                    btnQuickLinks.IsEnabled = SelectedLoss != null && PADDataManager.DataUtil.CommonDataUtils.IsReadingModuleAvailable;

                }
                SetWorkFlowDisplayMode();
            }
            catch
            {
            }
        }

        public void SetWorkFlowDisplayMode()
        {
        }

        /// <summary>
        /// False until SetWorkflowSteps first binds the lists to the selector; the binding is done
        /// once per window.
        /// </summary>
        private bool WorkFlowStepAssigned { get; set; }
        /// <summary>
        /// The first call binds lstSteps, lstWorkflows and vbWorkFlow to the selector. Every call,
        /// first or not, then starts the asynchronous constraint refresh.
        /// </summary>
        private void SetWorkflowSteps()
        {
            try
            {
                if (!WorkFlowStepAssigned)
                {
                    lstSteps.DataContext = lstWorkflows.DataContext = WorkFlow;
                    vbWorkFlow.DataContext = WorkFlow;
                    WorkFlowStepAssigned = true;
                    ExecuteResetWorkflowConstraint();
                }
                else
                {
                    ExecuteResetWorkflowConstraint();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Module

        /// <summary>
        /// Shows the loss form for a new loss or, in Edit mode, for the selected loss. The workflow
        /// button panel is disabled and the quick status hidden while the form is open, and the
        /// form reports a saved loss through LossUpdated.
        /// </summary>
        public void ShowNewLoss(ModeEnum mode)
        {
            ucNewLoss newloss = new ucNewLoss();
            _currentModule = newloss;
            newloss.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            newloss.LossUpdated += new EventHandler(newloss_LossUpdated);
            if (mode == ModeEnum.Edit)
            {
                newloss.Loss = this.SelectedLoss;
            }
            newloss.Mode = mode;
            if (_currentModule != null)
            {
                ShowModule(_currentModule);
            }
            setbuttondisabled(btnNewLoss);
            dpbtnPanel.IsEnabled = false;
            HideQuickStatusModule();
        }

        /// <summary>
        /// Runs after the loss form or the download module has saved a loss. The sender's Loss
        /// becomes the selection, the explorer is reloaded and selects it, the workflow selector is
        /// reset, and the explorer is shown again. The explorer is hidden during the reload and
        /// made visible at the end. If any step throws, only the Get Loss button is re-enabled and
        /// the explorer may stay hidden.
        /// </summary>
        void newloss_LossUpdated(object sender, EventArgs e)
        {
            try
            {
                leCurrent.Visibility = Visibility.Hidden;
                _currentModule = null;
                leCurrent.NeedContentLoading = true;
                PAD.Mitigation.ILoss newloss = sender as ILoss;
                SelectedLoss = newloss.Loss;
                leCurrent.ReloadContent();
                // Makes the saved loss the current row of the shared loss list, as
                // leCurrent_SelectedLoss does for a picked loss.
                PADDataManager.DataUtil.LossExplorer.Losses.SetCurrentRow(SelectedLoss.GlobalId);
                WorkflowSelector workflowselecter = WorkFlow;
                workflowselecter.Reset();
                btnMitigation.IsEnabled = true;
                btnNewLoss.IsEnabled = true;
                btnGetLoss.IsEnabled = true;
                leCurrent.SelectLoss(SelectedLoss);
                btnMyLoss.IsChecked = true;
                btnSettings.IsChecked = false;
                _currentModule = leCurrent;
                leCurrent.Visibility = Visibility.Visible;
                ShowModule(leCurrent);
            }
            catch
            {
                btnGetLoss.IsEnabled = true;
            }
        }

        #region login Related
        /// <summary>
        /// True while no user is signed in. Window_Loaded, OnSelectLossCallback and
        /// CheckForAutoLogOff check it, and only a successful login sets it back to false.
        /// </summary>
        public bool NeedsLogin
        {
            get;
            set;
        }

        /// <summary>
        /// Replaces the current module with the login module and clears the explorer selection. The
        /// braced block after ShowModule always runs: it hides the workflow status canvas and
        /// re-enables the minute timer, which CheckForAutoLogOff disables before a log-off.
        /// </summary>
        public void ShowLogin()
        {
            this.bdInfoBox.Visibility = Visibility.Hidden;
            this.leCurrent.SelectLoss(null);
            ucLogin login = new ucLogin();
            login.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            login.MessageReceived += new ucLogin.MessageDelegate(login_MessageReceived);
            login.WindowClosed += new EventHandler(login_WindowClosed);
            _currentModule = login;
            if (_currentModule != null)
                ShowModule(_currentModule);
            {
                cnvWorkflowStatus.Visibility = Visibility.Hidden;
                if (timer != null)
                    timer.IsEnabled = true;
            }
        }
        /// <summary>
        /// Hides the workflow list and status and disables the workflow buttons when the explorer
        /// loses its selection. The shared current loss is cleared, while SelectedLoss in this
        /// window keeps its value.
        /// </summary>
        internal void OnLossUnselected()
        {
            try
            {
                lstWorkflows.Visibility = Visibility.Hidden;
                PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss = null;
                this.cnvWorkflowStatus.Visibility = Visibility.Hidden;
                this.dpbtnPanel.IsEnabled = false;

            }
            catch
            {

            }
        }
        /// <summary>
        /// Closing the login module closes the whole window, which still passes through
        /// home_Closing.
        /// </summary>
        void login_WindowClosed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles the login result. On success the resources are reloaded, the workflow is
        /// reloaded for the new user, any file passed at start is imported and the explorer is
        /// shown. On failure the message appears in the popup. isFilename is only assigned in the
        /// success branch, so the failure branch always shows the message.
        /// </summary>
        void login_MessageReceived(string Message, bool IsSuccess)
        {
            bool isFilename = false;
            if (IsSuccess)
            {
                PAD.DataAccessors.Utils.ReloadResource();
                this.NeedsLogin = false;
                this.bdInfoBox.Visibility = Visibility.Visible;
                canvMitigationSteps.Visibility = Visibility.Visible;
                leCurrent_ProfileUpdated(this, EventArgs.Empty);
                _currentModule = leCurrent;
                isFilename = ImportCurrentLoss();
                ShowModule(leCurrent);

                // The MFA configuration key joins account, franchise and user id with underscores;
                // for example account A1, franchise F2 and user 7 give A1_F2_7_MFATOKEN. When no
                // such entry exists, the user is offered a full download from the server.
                string userAccount = string.Format("{0}_{1}_{2}_{3}", GlobalShare.UserData.PrimaryAccount, GlobalShare.UserData.FranId, GlobalShare.UserData.UserId, "MFATOKEN");
                UserConfiguration userConfig = new UserConfiguration(userAccount, "MFATOKEN", PADDataManager.DataUtil.DBFactory);
                if (!userConfig.IsExists)
                {
                    this.lossModule_InvokeMessage(Message, MessageSensitivity.High);                    
                    bool? retVal = wndMessageBox.Instance.ShowConfirm(this, "You need to download settings & document from the server before using the application, do you wish to start the download process now?");
                    if (retVal.HasValue && retVal.Value)
                    {
                        DownloadAll();
                    }
                }

            }
            else
            {
                if (!isFilename)
                {
                    pupMessage.IsOpen = true;
                    txtPopup.Text = Message;
                }
            }
        }
        #endregion

        #region Downloads
        /// <summary>
        /// Progress callback passed to DownloadAll; its label update is dispatched to the UI
        /// thread. While the download flag is on, each call restarts the dot timer with a zeroed
        /// count, and the label becomes "Downloading" followed by the module name.
        /// </summary>
        private void DownloadAllCallback(string moduleName)
        {
            this.Dispatch(() =>
            {
                if (PADDataManager.DataUtil.DownLoadDataUtil.IsDownloadOn)
                {
                    timerWF.Start();
                    timerWFCount = 0;            
                }
                tbTimeZone.Text = string.Format("Downloading {0}", moduleName);
            });
        }
        /// <summary>
        /// Starts the full download on a thread-pool thread with true as its first argument and
        /// DownloadAllCallback for progress; OnDownloadAllComplete runs when it ends. The label is
        /// left-aligned and padded 135 units while the download runs, and the completion handler
        /// restores centre alignment and zero padding.
        /// </summary>
        public void DownloadAll()
        {
            Func<bool, Action<string>, ReturnMessage<bool>> d = PADDataManager.DataUtil.DownLoadDataUtil.DownloadAll;
            d.BeginInvoke(true, DownloadAllCallback, OnDownloadAllComplete, null);
            this.lossModule_InvokeMessage("Downloading all from server, Please wait." + Environment.NewLine + "Please note that all master data might not be available till download is complete.", MessageSensitivity.High);
            tbTimeZone.FontWeight = FontWeights.SemiBold;
            tbTimeZone.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            tbTimeZone.Padding = new Thickness(135, 0, 0, 0);

        }
        /// <summary>
        /// Collects the download result with EndInvoke and updates the UI through Dispatch. Success
        /// shows a high-sensitivity message, and failure shows the returned text at low
        /// sensitivity. Then the progress bar and modal background are hidden, the dot timer stops
        /// and IsDownloadOn is cleared, which lets SelectedLoss write the time zone to the label
        /// again.
        /// </summary>
        void OnDownloadAllComplete(IAsyncResult result)
        {
            AsyncResult aResult = result as AsyncResult;
            if (aResult.IsCompleted)
            {
                Func<bool, Action<string>, ReturnMessage<bool>> d = aResult.AsyncDelegate as Func<bool, Action<string>, ReturnMessage<bool>>;
                ReturnMessage<bool> retMsg = d.EndInvoke(result);
                this.Dispatch(() =>
                {
                    if (retMsg.Status)
                    {
                        this.lossModule_InvokeMessage("Download all complete.", MessageSensitivity.High);

                    }
                    else
                    {
                        this.lossModule_InvokeMessage(retMsg.TextMessage, MessageSensitivity.Low);
                    }
                    cpb.Visibility = Visibility.Hidden;
                    IsModalCanvas = false;
                    ModalCalculatorBackground.Visibility = Visibility.Hidden;
                    timerWF.Stop();
                    tbTimeZone.Text = "Download all complete";
                    PADDataManager.DataUtil.DownLoadDataUtil.IsDownloadOn = false;
                    tbTimeZone.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    tbTimeZone.Padding = new Thickness(0, 0, 0, 0);
                });
            }
        }
        #endregion

        /// <summary>
        /// Shows a fresh steps control and routes its step selection to LoadContent.
        /// </summary>
        private void LoadMitigationSteps()
        {
            mitigationSteps = new ucMitigationSteps();
            mitigationSteps.SelectionChanged += new ucMitigationSteps.StepSelectionDelegate(_mitigationSteps_SelectionChanged);
            ShowModule(mitigationSteps);
        }

        /// <summary>
        /// The explorer and the steps control both report a step by link name, which goes straight
        /// to LoadContent(string).
        /// </summary>
        private void _mitigationSteps_SelectionChanged(UIElement sender, string SelectedButton)
        {
            LoadContent(SelectedButton);
        }

        /// <summary>
        /// Shows an already built module synchronously; floor planner and moisture map modules use
        /// it to switch to their classic view. The module receives the selected loss and the
        /// message and licence callbacks and, by type, callbacks back into LoadContent and this
        /// method. Unlike LoadContent, it neither unhooks nor disposes the previous module and does
        /// not change the workflow step.
        /// </summary>
        public void LoadUIElementOnDemand(UIElement currentModule)
        {
            PAD.Mitigation.ILoss newExtModule = currentModule as PAD.Mitigation.ILoss;
            _currentModule = currentModule;
            newExtModule.LicenceException = InvokeLicenceException;
            if (_currentModule != null)
                ShowModule(_currentModule);

            if (newExtModule != null)
            {
                newExtModule.Loss = this.SelectedLoss;
                newExtModule.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                leCurrent.NeedContentLoading = false;
                IsContentLoaded = true;
                this.txtPopup.Text = "";
                pupMessage.IsOpen = false;
                btnMyLoss.IsChecked = false;
                btnMyLoss.IsEnabled = true;
            }

            if (newExtModule is ucFloorPlanner)
            {
                PAD.Mitigation.ucFloorPlanner ucFloor = newExtModule as PAD.Mitigation.ucFloorPlanner;
                ucFloor.LoadContentMethod = LoadContent;
                ucFloor.LoadFloorPlanClassic = LoadUIElementOnDemand;
                ucFloor.AlertModel = this.leCurrent.Alerts;
            }

            if (newExtModule is ucCreateFloorPlanner)
            {
                PAD.Loss.ucCreateFloorPlanner ucCreateFloor = newExtModule as PAD.Loss.ucCreateFloorPlanner;
                ucCreateFloor.LoadFloorPlanClassic = LoadUIElementOnDemand;

            }


            if (newExtModule is ucMoistureMappingWiz)
            {
                PAD.Wizards.ucMoistureMappingWiz ucMoiWiz = newExtModule as PAD.Wizards.ucMoistureMappingWiz;
                ucMoiWiz.LoadContentMethod = LoadContent;
                ucMoiWiz.LoadClassicModule = LoadUIElementOnDemand;
            }
            if (newExtModule is ucMoistureMapping)
            {
                PAD.Wizards.ucMoistureMapping ucMoiWiz = newExtModule as PAD.Wizards.ucMoistureMapping;
                ucMoiWiz.LoadContentMethod = LoadContent;
                ucMoiWiz.LoadClassicModule = LoadUIElementOnDemand;
            }

            // Modules that report status receive LoadQuickStatusModule to refresh the workflow
            // status, the explorer, and LoadContent for navigation.
            IUpdateStatus dryStatus = newExtModule as IUpdateStatus;
            if (dryStatus != null)
            {
                dryStatus.UpdateWorkflowStatus = LoadQuickStatusModule;
                dryStatus.LossModule = this.leCurrent;
                dryStatus.LoadContentMethod = LoadContent;
            }

            dpbtnPanel.IsEnabled = true;
            // LoadQuickStatusModule acts only when a loss is selected and a module name is
            // recorded.
            LoadQuickStatusModule();
        }

        /// <summary>
        /// Downloads rule status for the user's franchise on a thread-pool thread; no callback is
        /// given, so nothing waits for it or reads a result.
        /// </summary>
        private void DownloadRuleItems()
        {
            Action d = () =>
            {
                BackgroundServiceModel bsmodel = new BackgroundServiceModel(PADDataManager.DataUtil);
                bsmodel.DownloadRuleStatus(GlobalShare.UserData.FranId);
            };
            d.BeginInvoke(null, null);
        }

        /// <summary>
        /// Replaces the current module with a given element, such as the quick entry or quick links
        /// view from OpenAlternateView. The swap runs later on the Dispatcher. lastModule is
        /// captured now, so the log written afterwards names the module being left even if
        /// _currentModule changes meanwhile.
        /// </summary>
        public void LoadContent(UIElement element)
        {

            var lastModule = _currentModule;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PredictADry.BizLogic.Loss loss = SelectedLoss;
                int settingID = 0;
                try
                {
                    settingID = loss.Setting;
                }
                catch
                {
                    settingID = 0;
                }

                // Unhooking the old module's InvokeMessage stops it from writing to the message
                // popup after it has been replaced.
                if (_currentModule != null)
                    Remove(_currentModule);

                PAD.Mitigation.ILoss newExtModule = element as PAD.Mitigation.ILoss;
                _currentModule = newExtModule as UIElement;
                newExtModule.LicenceException = InvokeLicenceException;

                if (newExtModule != null)
                {

                    newExtModule.Loss = this.SelectedLoss;
                    newExtModule.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                    leCurrent.NeedContentLoading = false;
                    this.txtPopup.Text = "";
                    this.pupMessage.IsOpen = false;

                    btnMyLoss.IsChecked = false;
                    btnMyLoss.IsEnabled = true;
                }

                if (newExtModule is ucMoistureMappingWiz)
                {
                    ucMoistureMappingWiz ucMoiWiz = newExtModule as ucMoistureMappingWiz;
                    ucMoiWiz.LoadContentMethod = LoadContent;
                    ucMoiWiz.LoadClassicModule = LoadUIElementOnDemand;
                }
                if (newExtModule is ucMoistureMapping)
                {
                    ucMoistureMapping ucMoiWiz = newExtModule as ucMoistureMapping;
                    ucMoiWiz.LoadContentMethod = LoadContent;
                    ucMoiWiz.LoadClassicModule = LoadUIElementOnDemand;
                }

                IUpdateStatus dryStatus = newExtModule as IUpdateStatus;
                if (dryStatus != null)
                {
                    dryStatus.UpdateWorkflowStatus = LoadQuickStatusModule;
                    dryStatus.LossModule = this.leCurrent;
                    dryStatus.LoadContentMethod = LoadContent;
                }
                if (_currentModule != null)
                    ShowModule(_currentModule);

                dpbtnPanel.IsEnabled = true;
                btnMyLoss.IsEnabled = true;
                if (!(lastModule is IUpdateStatus))
                    LoadQuickStatusModule();
                // The previous module is disposed only after the new one has been shown.
                if (lastModule is IDisposable)
                {
                    (lastModule as IDisposable).Dispose();

                }              
            }));
            // The log write runs on a thread-pool thread, so the UI thread does not wait for it.
            Action<string> logAction = WriteAllLogs;
            logAction.BeginInvoke(lastModule.ToString(), null, null);
        }

        /// <summary>
        /// Navigates to the module behind a workflow link. The link must belong to a loaded step,
        /// with two exceptions. DAMAGEINFO is renamed WATERDAMAGE when no step uses DAMAGEINFO, and
        /// MOISTUREMAP passes when a READINGS step exists. Any other unknown link returns with no
        /// change. An exception during the check, such as steps not yet loaded, is swallowed and
        /// the load goes ahead.
        /// </summary>
        public void LoadContent(string selection)
        {
            try
            {
                if (WorkFlow.WorkflowSteps.FirstOrDefault(wfSelector => wfSelector.WFLink.Equals(selection)) == null)
                {
                    if (selection == "DAMAGEINFO") //for damageinfo wFLink will be replace(Dirty fix)
                        selection = "WATERDAMAGE";
                    if (WorkFlow.WorkflowSteps.FirstOrDefault(wfSelector => wfSelector.WFLink.Equals(selection)) == null)
                    {
                        // For example, MOISTUREMAP with steps FLOORPLANNER and READINGS passes,
                        // while EQUIPMENT with the same steps returns here.
                        if (!(WorkFlow.WorkflowSteps.FirstOrDefault(wfSelector => wfSelector.WFLink.Equals("READINGS")) != null && selection == ("MOISTUREMAP")))
                            return;
                    }
                }
            }
            catch
            {
            }
            // Captured before the Dispatcher call so the log names the module being left.
            var lastModule = _currentModule;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PredictADry.BizLogic.Loss loss = SelectedLoss;
                int settingID = 0;
                try
                {
                    // With no selected loss the null dereference is caught, and setting 0 is
                    // passed to WindowFactory.
                    settingID = loss.Setting;
                }
                catch
                {
                    settingID = 0;
                }

                if (_currentModule != null)
                    Remove(_currentModule);

                PAD.Mitigation.ILoss newExtModule = WindowFactory.GetFactory(selection, settingID);
                _currentModule = newExtModule as UIElement;
                newExtModule.LicenceException = InvokeLicenceException;

                if (newExtModule != null)
                {

                    newExtModule.Loss = this.SelectedLoss;
                    newExtModule.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                    leCurrent.NeedContentLoading = false;
                    WorkflowSelector workflowselecter = this.WorkFlow;
                    // Must be set before CurrentStep changes: the selector's PropertyChanged
                    // handler sees it and does not call LoadContent again for the same step.
                    IsContentLoaded = true;
                    // The step is looked up with the link after any DAMAGEINFO rename. A
                    // MOISTUREMAP that passed only through READINGS matches no step, so
                    // CurrentStep becomes null.
                    workflowselecter.CurrentStep = workflowselecter.WorkflowSteps.FirstOrDefault(wfSelector => wfSelector.WFLink.Equals(selection));
                    // The previous and next steps are derived from the new current step, in that
                    // order.
                    workflowselecter.PreviousStep = workflowselecter.GetPrevousStep();
                    workflowselecter.NextStep = workflowselecter.GetNextStep();
                    this.txtPopup.Text = "";
                    this.pupMessage.IsOpen = false;

                    btnMyLoss.IsChecked = false;
                    btnMyLoss.IsEnabled = true;
                }

                if (newExtModule is ucFloorPlanner)
                {
                    PAD.Mitigation.ucFloorPlanner ucFloor = newExtModule as PAD.Mitigation.ucFloorPlanner;
                    ucFloor.LoadContentMethod = LoadContent;
                    ucFloor.LoadFloorPlanClassic = LoadUIElementOnDemand;
                    ucFloor.AlertModel = this.leCurrent.Alerts;
                }


                if (newExtModule is ucCreateFloorPlanner)
                {
                    PAD.Loss.ucCreateFloorPlanner ucCreateFloor = newExtModule as PAD.Loss.ucCreateFloorPlanner;
                    ucCreateFloor.LoadFloorPlanClassic = LoadUIElementOnDemand;

                }


                // The asset wizard receives ShowNewLoss so it can open the loss form.
                if (newExtModule is ucAssetWiz)
                {
                    ucAssetWiz wiz = newExtModule as ucAssetWiz;
                    wiz.NewLossLink = ShowNewLoss;
                }

                if (newExtModule is ucMoistureMappingWiz)
                {
                    ucMoistureMappingWiz ucMoiWiz = newExtModule as ucMoistureMappingWiz;
                    ucMoiWiz.LoadContentMethod = LoadContent;
                    ucMoiWiz.LoadClassicModule = LoadUIElementOnDemand;
                }
                if (newExtModule is ucMoistureMapping)
                {
                    ucMoistureMapping ucMoiWiz = newExtModule as ucMoistureMapping;
                    ucMoiWiz.LoadContentMethod = LoadContent;
                    ucMoiWiz.LoadClassicModule = LoadUIElementOnDemand;
                }
                if (newExtModule is ucFPEquipments)
                {
                    ucFPEquipments ucfpeq = newExtModule as ucFPEquipments;
                    ucfpeq.LoadContentMethod = LoadContent;
                }


                IUpdateStatus dryStatus = newExtModule as IUpdateStatus;
                if (dryStatus != null)
                {
                    dryStatus.UpdateWorkflowStatus = LoadQuickStatusModule;
                    dryStatus.LossModule = this.leCurrent;
                    dryStatus.LoadContentMethod = LoadContent;
                }
                if (_currentModule != null)
                    ShowModule(_currentModule);

                dpbtnPanel.IsEnabled = true;
                btnMyLoss.IsEnabled = true;
                if (!(lastModule is IUpdateStatus))
                    LoadQuickStatusModule();
                if (lastModule is IDisposable)
                {
                    (lastModule as IDisposable).Dispose();

                }
            }));
            Action<string> logAction = WriteAllLogs;
            logAction.BeginInvoke(lastModule.ToString(), null, null);
        }

        /// <summary>
        /// Hands the module name to the shared Logger together with the logger's save routine. It
        /// runs off the UI thread after each module change, and on the UI thread when the window
        /// unloads.
        /// </summary>
        private void WriteAllLogs(string moduleName)
        {
            ZenveTo.CommonUtils.Logger.WriteData(PADDataManager.DataUtil.LoggerUtils.SaveLogData, moduleName);
        }

        /// <summary>
        /// Unsubscribes this window's message handler; elements that are not ILoss are ignored. A
        /// new delegate instance removes the earlier subscription because delegates to the same
        /// method on the same target compare equal.
        /// </summary>
        private void Remove(UIElement uIElement)
        {
            PAD.Mitigation.ILoss viewElement = uIElement as PAD.Mitigation.ILoss;
            if (viewElement != null)
                viewElement.InvokeMessage -= new InvokeMessageDelegate(lossModule_InvokeMessage);
        }

        /// <summary>
        /// Shows or hides the shared message popup and colours it by sensitivity: High uses
        /// BlueShade, Medium uses TealShade, and any other value uses MaroonShade. An empty or null
        /// message closes the popup. The brushes come from this window's Resources, so a missing
        /// key gives a null background.
        /// </summary>
        void lossModule_InvokeMessage(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            this.pupMessage.IsOpen = !string.IsNullOrEmpty(message);
            if (sensitivity == MessageSensitivity.High)
                this.brdPopup.Background = this.Resources["BlueShade"] as Brush;
            else if (sensitivity == MessageSensitivity.Medium)
                this.brdPopup.Background = this.Resources["TealShade"] as Brush;
            else
                this.brdPopup.Background = this.Resources["MaroonShade"] as Brush;

            this.txtPopup.Text = message;
        }
        #endregion

        /// <summary>
        /// Returns the device transform of the application's main window; M11 and M22 are its
        /// horizontal and vertical scale, 1.0 at 96 DPI. It throws when that window has no
        /// presentation source yet.
        /// </summary>
        private System.Windows.Media.Matrix CalculateDpiFactors()
        {
            Window mainForm = Application.Current.MainWindow;
            System.Windows.PresentationSource vis = System.Windows.PresentationSource.FromVisual(mainForm);
            return vis.CompositionTarget.TransformToDevice;
        }

        /// <summary>
        /// Converts the primary screen's working area from pixels to WPF units; a 1920-pixel width
        /// at 150% scaling (M11 = 1.5) gives 1280.
        /// </summary>
        public Double MainWindowWorkingWidth
        {
            get
            {
                var dpiFactors = CalculateDpiFactors();

                return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / (Double)dpiFactors.M11;
            }
        }
        public Double MainWindowWorkingHeight
        {
            get
            {
                var dpiFactors = CalculateDpiFactors();

                return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / (Double)dpiFactors.M22;
            }
        }

        /// <summary>
        /// Prepares the window after it loads. It shows the login module when needed, registers
        /// per-user configuration and applies the window size. It then sets the lock screen
        /// greeting, shows the explorer for a signed-in user, links the business layer to this
        /// window and starts the timers. Several steps sit in empty catches, so a failure in one
        /// does not stop the rest.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application current = Application.Current;
            if (NeedsLogin)
                ShowLogin();

            try
            {
                // Configurations are keyed by account, franchise and user id joined with
                // underscores, the same key as the MFA entry without its suffix.
                string userAccount = string.Format("{0}_{1}_{2}", PredictADry.GlobalShare.UserData.PrimaryAccount, PredictADry.GlobalShare.UserData.FranId, PredictADry.GlobalShare.UserData.UserId);
                UserConfigurations config = new UserConfigurations(userAccount, PADDataManager.DataUtil.DBFactory);
                PredictADry.BizLogic.CommonDataUtils.Configurations = config;
                PredictADry.BizLogic.CommonDataUtils.ParentWindow = this;
            }
            catch
            {
            }

            bool isFullScreen = PADDataManager.DataUtil.CommonDataUtils.GetFullScreen();

            PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("isFullScreen " + isFullScreen.ToString() + " Forms.Screen.PrimaryScreen.WorkingArea.Width =" + this.MainWindowWorkingWidth.ToString() + " Forms.Screen.PrimaryScreen.WorkingArea.Height =" + this.MainWindowWorkingHeight.ToString() + " this.WindowState =" + this.WindowState.ToString() + " Forms.Screen.PrimaryScreen.BitsPerPixel =" + System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel.ToString(), "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Info);

            // In windowed mode the working area is recorded in CommonDataUtils, and the window
            // then takes the stored custom width and height at the top-left corner. In full-screen
            // mode the size is left unchanged here.
            if (!isFullScreen)
            {
                this.WindowState = WindowState.Normal;
                this.Left = 0;
                this.Top = 0;


                PADDataManager.DataUtil.CommonDataUtils.WindowWidth = this.MainWindowWorkingWidth;
                PADDataManager.DataUtil.CommonDataUtils.WindowHeight = this.MainWindowWorkingHeight;
                this.Width = PADDataManager.DataUtil.CommonDataUtils.CUSTOMWINDOWWIDTH;
                this.Height = PADDataManager.DataUtil.CommonDataUtils.CUSTOMWINDOWHEIGHT;
                this.Left = 0;
                this.Top = 0;
            }



            string fullname = string.Empty;
            try
            {
                Users users = new Users(PADDataManager.DataUtil.DBFactory);
                // Only the first row's user name is used; an empty table leaves the greeting
                // without a name.
                if (users.Count > 0)
                    fullname = users[0].Row.USER_NAME;
            }
            catch
            {
            }
            tbBasicInstruction2.Text = "Hi " + fullname + "," + Environment.NewLine + "TORRERIO is locked. Please enter your password to continue.";

            if (!NeedsLogin)
            {
                this.dpTimestampDate.DisplayDateEnd = DateTime.Now;
                // A signed-in user gets any pending file import before the explorer is shown.
                ImportCurrentLoss();

                this.leCurrent.Visibility = Visibility.Visible;
                _currentModule = leCurrent;
                ShowModule(leCurrent);

            }
            // The business layer is given UpdateErrorMessage for error text and this window's
            // Dispatcher.
            PredictADry.BizLogic.DataManager.ShowErrorMessage = UpdateErrorMessage;
            PredictADry.BizLogic.DataManager.CurrentUIDispatcher = this.Dispatcher;

            if (tbCount != null && leCurrent.MyLosses != null)
            {
                // The counter shows how many of the explorer's losses have ISSERVERUPDATEAVAILABLE
                // set.
                tbCount.Text = leCurrent.MyLosses.Count(ls => ls.ISSERVERUPDATEAVAILABLE == true).ToString();
            }
            else
                tbCount.Text = "0";

            try
            {

                // A user still marked as locked in the database is locked or logged off again at
                // start.
                if (PADDataManager.DataUtil.UserManagement.GetUserLockedstatus())
                {
                    AutoLogOut();
                }
            }
            catch
            {
            }

            #region User Settings
            try
            {
                tbUserInfo.Text = string.Format((string)Application.Current.Resources["rKeyuserinfo"], GlobalShare.UserData.FullName);
                tbPrimaryAccount.Text = string.Format("Primary Account : {0}", GlobalShare.UserData.PrimaryAccount);
                tbFranId.Text = string.Format("Primary Franchise : {0}", GlobalShare.UserData.FranId);

                // The configured frequency is divided by 60000 because the idle counter grows by
                // one on each 60000 ms tick; a frequency of 300000 gives a limit of 5.
                PADDataManager.DataUtil.CommonDataUtils.Addedtimeulimitinmsforlogoff = PADDataManager.DataUtil.CommonDataUtils.GetAutoLogOffFreqency() / 60000;



                // At ApplicationIdle priority a tick is raised only when the Dispatcher has no
                // higher-priority work, so ticks can arrive late while the UI is busy.
                timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
                timer.Interval = TimeSpan.FromMilliseconds(60000);
                timer.Tick += new EventHandler(timer_Tick);
                timer.IsEnabled = true;
                timer.Start();
                tbTime.Text = string.Format("{0}", DateTime.Now.ToString("ddd, dd MMM yyyy hh:mm tt"));
                // The dot timer is created but not started; DownloadAllCallback starts it.
                timerWF = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
                timerWF.Interval = TimeSpan.FromMilliseconds(1000);
                timerWF.Tick += new EventHandler(timerWF_Tick);
            }
            catch
            {
            }
            #endregion
        }

        /// <summary>
        /// Each minute, refreshes the clock text (weekday, day, month, year and 12-hour time with
        /// AM/PM) and queues the idle check.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            tbTime.Text = string.Format("{0}", DateTime.Now.ToString("ddd, dd MMM yyyy hh:mm tt"));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CheckForAutoLogOff();
            }));
        }
        /// <summary>
        /// Ticks since the last progress callback; reset there and on every fifth tick.
        /// </summary>
        int timerWFCount = 0;
        /// <summary>
        /// Appends a dot each second. On the fifth tick all dots are stripped and one is added
        /// back, so the label shows one to four dots and then starts again at one. Replace removes
        /// every period in the text, including any in the module name.
        /// </summary>
        private void timerWF_Tick(object sender, EventArgs e)
        {            
            tbTimeZone.Text += ".";
            timerWFCount++;
            if (timerWFCount >= 5)
            {
                timerWFCount = 0;
                tbTimeZone.Text = tbTimeZone.Text.Replace(".", "") + ".";
            }
        }

        /// <summary>
        /// Counts idle minutes. The counter is compared with the limit before it is incremented,
        /// and key or mouse input resets it to 0. With a limit of 5 and no input from a count of 0,
        /// the sixth tick finds 5, disables the timer and calls AutoLogOut; the count is then set
        /// to 0 and incremented to 1. A limit of 0 or less, or a pending login, skips the log-off,
        /// and any error resets the count.
        /// </summary>
        private void CheckForAutoLogOff()
        {
            try
            {
                if (PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff >= PADDataManager.DataUtil.CommonDataUtils.Addedtimeulimitinmsforlogoff && !this.NeedsLogin && PADDataManager.DataUtil.CommonDataUtils.Addedtimeulimitinmsforlogoff > 0)
                {
                    timer.IsEnabled = false;
                    PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff = 0;
                    this.AutoLogOut();
                }
                PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff += 1;
            }
            catch
            {
                PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff = 0;
            }
        }

        /// <summary>
        /// Imports the loss file named in Utils.OpenFilePath into the user's Personal folder and
        /// loads it into the explorer by the returned loss id. After a success or failure result
        /// the path is cleared, so the same file is not imported twice. Returns false when there is
        /// no path or the import failed.
        /// </summary>
        private bool ImportCurrentLoss()
        {
            if (!String.IsNullOrEmpty(PAD.DataAccessors.Utils.OpenFilePath))
            {
                var retVal = PADDataManager.DataUtil.LossExplorer.SaveDownloadMitigationFile(PAD.DataAccessors.Utils.OpenFilePath, Environment.GetFolderPath(Environment.SpecialFolder.Personal));

                if (retVal.Status)
                {
                    string lossId = retVal.ReturnValue;
                    leCurrent.LossId = lossId;
                    leCurrent.LoadContent();
                    this.lossModule_InvokeMessage(retVal.TextMessage, MessageSensitivity.High);
                }
                else
                {
                    LogExtensions.LogThis(retVal.ExceptionMessage, LogLevel.Fatal);
                    this.lossModule_InvokeMessage(retVal.TextMessage, MessageSensitivity.Medium);
                }
                PAD.DataAccessors.Utils.OpenFilePath = null;
                return retVal.Status;
            }
            else
                return false;

        }

        bool IsAnimation3DHandlerAdded { get; set; }

        private void Add3dAnimationHandler()
        {
        }
        /// <summary>
        /// Given to the business layer in Window_Loaded for error text; TextBlock_MouseDown_1
        /// clears it.
        /// </summary>
        public void UpdateErrorMessage(string errorMessage)
        {
            this.tbErrorMessage.Text = errorMessage;
        }

        public UIElement PreviousElement { get; set; }

        /// <summary>
        /// Builds a border painted with a VisualBrush of the element at its current rendered size;
        /// returns null for null input.
        /// </summary>
        private Border GetVisualBorder(UIElement currentUIVisual)
        {
            if (currentUIVisual != null)
            {
                FrameworkElement element = currentUIVisual as FrameworkElement;
                VisualBrush pBrush = new VisualBrush(element);
                Border pBrushBorder = new Border();
                pBrushBorder.Height = element.ActualHeight;
                pBrushBorder.Width = element.ActualWidth;
                pBrushBorder.Background = pBrush;
                pBrushBorder.UpdateLayout();
                return pBrushBorder;
            }
            else
                return null;
        }
        public ContentControl CurrentContent { get; set; }

        /// <summary>
        /// Puts a module into dpMain, replacing whatever was there. With the 3D flag set, the
        /// argument is shown and recorded as current. Otherwise _currentModule is shown instead of
        /// the argument, so callers set _currentModule first; every caller in this class does so
        /// except LoadMitigationSteps. The second branch also forces a layout pass before
        /// Utils.GetObject receives the module.
        /// </summary>
        private void ShowModule(UIElement module)
        {
            if (Is3DAnimationEnabled)
            {
                _currentModule = module;
                dpMain.Children.Clear();
                dpMain.Children.Add(module);
            }
            else
            {
                this.dpMain.Children.Clear();
                this.dpMain.Children.Add(_currentModule);
                dpMain.UpdateLayout();
                UIElement uScreenShot = PAD.DataAccessors.Utils.GetObject(_currentModule as FrameworkElement);
                this.dpMain.Visibility = Visibility.Visible;
            }
        }

        void cnt3d_AnimationCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Last server message shown; used to show each distinct message only once.
        /// </summary>
        public string CurrentServerMessage { get; set; }

        /// <summary>
        /// Stores a licence received from the service and shows the server's message once per
        /// distinct text. The same message arriving again is skipped, while a different one is
        /// shown and becomes CurrentServerMessage. The check and the dialog run on the Dispatcher.
        /// </summary>
        void ServiceHandler_LicenceMessage(object sender, LicenceMessageEventArgs e)
        {
            if (e.Licence != null)
                PAD.DataAccessors.Utils.CurrentLicence = e.Licence;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!string.IsNullOrEmpty(e.ReturnMessage.ServerMessage) && !e.ReturnMessage.ServerMessage.Equals(CurrentServerMessage))
                {
                    CurrentServerMessage = e.ReturnMessage.ServerMessage;
                    WPFWindow.wndMessageBox.Instance.ShowDialog(e.ReturnMessage.ServerMessage, WindowPopupBoxButton.OK, MessageBoxImage.Asterisk, DialogStyle.None);
                }
            }));
        }

        /// <summary>
        /// Returns to the explorer without the disposal, reload and state resets that
        /// LoadMyLossScreen performs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            btnMyLoss.IsEnabled = false;
            _currentModule = leCurrent;
            ShowModule(leCurrent);
        }

        private void btnNewLoss_Click(object sender, RoutedEventArgs e)
        {
            ShowNewLoss(ModeEnum.New);
            setbuttondisabled(btnNewLoss);
            btnMyLoss.IsChecked = false;
        }
        /// <summary>
        /// Returns to the explorer, refreshes quick links and clears the recorded module name,
        /// which stops LoadQuickStatusModule from refreshing. The explorer reloads only when the
        /// shared IsLossDirtyChanged flag is set, and the flag is cleared afterwards.
        /// </summary>
        private void btnMyLoss_MouseDown(object sender, RoutedEventArgs e)
        {
            LoadMyLossScreen();
            SetIsQuickLinkEnable();
            cnvWorkflowStatus.Visibility = Visibility.Hidden;
            PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModule = "";
            IsHelpVideoPresent = false;

            if (PADDataManager.DataUtil.CommonDataUtils.IsLossDirtyChanged)
            {
                leCurrent.LoadContent();
                PADDataManager.DataUtil.CommonDataUtils.IsLossDirtyChanged = false;
            }

            try
            {
                if (PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss != null)
                {
                    lstWorkflows.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enables the help button when a help video exists and dims it to 10% opacity otherwise.
        /// </summary>
        public bool IsHelpVideoPresent
        {
            get { return _isHelpVideoPresent; }
            set
            {
                _isHelpVideoPresent = value;
                tbtnHelp.IsEnabled = _isHelpVideoPresent;
                tbtnHelp.Opacity = tbtnHelp.IsEnabled ? 1 : 0.1;
            }
        }

        /// <summary>
        /// Shows the explorer in place of the current module, which is disposed when it implements
        /// IDisposable. Leaving the download module makes the explorer load its content again.
        /// CurrentStep is cleared so no step stays selected; with a null step, the PropertyChanged
        /// handler loads nothing.
        /// </summary>
        private void LoadMyLossScreen()
        {
            if (_currentModule is ucDownloadLoss)
                leCurrent.NeedContentLoading = true;
            leCurrent.Visibility = Visibility.Visible;
            if (_currentModule != null && _currentModule is IDisposable)
            {
                (_currentModule as IDisposable).Dispose();
            }
            _currentModule = leCurrent;
            ShowModule(leCurrent);
            this.txtPopup.Text = "";
            this.pupMessage.IsOpen = false;
            setbuttondisabled(btnMyLoss);
            WorkFlow.CurrentStep = null;
            LoadQuickStatusModule();
        }

        /// <summary>
        /// Adds the explorer's losses to its displayed list when there are any, and clears the home
        /// refresh flag. An exception before that point leaves the flag as it was.
        /// </summary>
        public void LoadLossesIfNeeded()
        {
            try
            {
                PredictADry.BizLogic.Losses losses = leCurrent.GetLosses();
                List<PredictADry.BizLogic.Loss> lossItems = losses.ToList();
                if (lossItems.Count > 0 && leCurrent != null)
                {
                    leCurrent.AddLossToList(lossItems);
                }
                PADDataManager.DataUtil.CommonDataUtils.IsHomeScreenRefreshRequired = false;
            }
            catch
            {
            }
        }

        private void btnNewLoss_MouseDown(object sender, RoutedEventArgs e)
        {
            OpenNewLossModule();
            IsHelpVideoPresent = false;
        }

        /// <summary>
        /// Opens the new loss form after hiding the workflow list.
        /// </summary>
        public void OpenNewLossModule()
        {
            DeselectCurrentLoss();
            ShowNewLoss(ModeEnum.New);
            this.txtPopup.Text = "";
            this.pupMessage.IsOpen = false;
            setbuttondisabled(btnNewLoss);
            dpbtnPanel.IsEnabled = false;
            HideQuickStatusModule();
        }

        /// <summary>
        /// Only hides the workflow list; SelectedLoss keeps its value.
        /// </summary>
        private void DeselectCurrentLoss()
        {
            try
            {
                lstWorkflows.Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the selector's current step and resets it; SetSummaryModule uses this for modules
        /// outside the workflow.
        /// </summary>
        private void DisableWSElement()
        {
            WorkflowSelector workflowselecter = WorkFlow;
            workflowselecter.CurrentStep = null;
            workflowselecter.Reset();
        }

        private void btnGetLoss_MouseDown(object sender, RoutedEventArgs e)
        {
            DeselectCurrentLoss();
            OpenSearchLossModule();
            IsHelpVideoPresent = false;
        }

        /// <summary>
        /// Shows the loss download module; a loss it saves comes back through newloss_LossUpdated,
        /// just like a new loss.
        /// </summary>
        public void OpenSearchLossModule()
        {
            try
            {
                ucDownloadLoss lossDownload = new ucDownloadLoss();
                lossDownload.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                lossDownload.LossUpdated += new EventHandler(newloss_LossUpdated);
                _currentModule = lossDownload;
                ShowModule(_currentModule);
                this.txtPopup.Text = "";
                this.pupMessage.IsOpen = false;
                setbuttondisabled(btnGetLoss);
                dpbtnPanel.IsEnabled = false;
                HideQuickStatusModule();
            }
            catch
            {
                btnGetLoss.IsEnabled = true;
            }
        }

        private void btnSettings_MouseDown(object sender, RoutedEventArgs e)
        {
            DeselectCurrentLoss();
            OpenSettings();
            IsHelpVideoPresent = false;
        }

        /// <summary>
        /// Shows the downloads options module under the Settings button.
        /// </summary>
        private void OpenSettings()
        {
            PAD.Options.ucDownloads downloads = new PAD.Options.ucDownloads();
            downloads.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            _currentModule = downloads;
            ShowModule(downloads);
            this.txtPopup.Text = "";
            this.pupMessage.IsOpen = false;
            setbuttondisabled(btnSettings);
            dpbtnPanel.IsEnabled = false;
            HideQuickStatusModule();
        }

        private void UncheckAll()
        {
            btnSettings.IsChecked = false;
            btnGetLoss.IsChecked = false;
            btnNewLoss.IsChecked = false;
            btnAbout.IsChecked = false;
            btnDocuments.IsChecked = false;
            btnMyLoss.IsChecked = false;
        }

        /// <summary>
        /// Shows the settings module under the About button; its settings changes go to
        /// lossexport_SettingsUpdate.
        /// </summary>
        private void btnAbout_MouseDown(object sender, RoutedEventArgs e)
        {
            DeselectCurrentLoss();
            PAD.Options.ucSettings settings = new PAD.Options.ucSettings();
            settings.SettingsUpdate += new EventHandler<NotifySettingsEventArgs>(lossexport_SettingsUpdate);
            settings.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            _currentModule = settings;
            ShowModule(_currentModule);
            this.txtPopup.Text = "";
            this.pupMessage.IsOpen = false;
            setbuttondisabled(btnAbout);
            dpbtnPanel.IsEnabled = false;
            HideQuickStatusModule();
            IsHelpVideoPresent = false;
        }

        /// <summary>
        /// Shows the documents module; its message handler is attached after it is placed.
        /// </summary>
        private void btnDocuments_MouseDown(object sender, RoutedEventArgs e)
        {
            DeselectCurrentLoss();
            PAD.Wizards.ucDocuments documents = new PAD.Wizards.ucDocuments();
            _currentModule = documents;
            ShowModule(_currentModule);
            documents.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
            this.txtPopup.Text = "";
            this.pupMessage.IsOpen = false;
            setbuttondisabled(btnDocuments);
            dpbtnPanel.IsEnabled = false;
            HideQuickStatusModule();
            IsHelpVideoPresent = false;
        }

        /// <summary>
        /// Enables every navigation button, then disables and checks the button passed in, so the
        /// active screen cannot be clicked again. With null, all buttons stay enabled. A sender
        /// that is not a RadioButton throws inside the try, and the catch leaves the buttons
        /// enabled.
        /// </summary>
        private void setbuttondisabled(object sender)
        {
            try
            {
                btnSettings.IsEnabled = true;
                btnGetLoss.IsEnabled = true;
                btnNewLoss.IsEnabled = true;
                btnAbout.IsEnabled = true;
                btnMinimise.IsEnabled = true;
                btnLogOut.IsEnabled = true;
                btnDocuments.IsEnabled = true;
                btnMyLoss.IsEnabled = true;
                if (sender != null)
                {
                    RadioButton selectedButton = sender as RadioButton;
                    selectedButton.IsEnabled = false;
                    selectedButton.IsChecked = true;
                }
            }
            catch
            {
                btnGetLoss.IsEnabled = true;
            }
        }

        private void SayBye()
        {
        }

        /// <summary>
        /// Ends the session: logs out through UserManagement, clears the access token and MFA
        /// state, and blanks every stored MFATOKEN configuration value. The window is closed in
        /// finally even when a step fails. The close passes through home_Closing, so whether the
        /// window really closes depends on IsClosing and the user's answer.
        /// </summary>
        public void LogOut()
        {
            try
            {
                UserManagement.LogOut();
                GlobalShare.UserData.AccessToken = string.Empty;
                NeedsLogin = true;
                PADDataManager.DataUtil.UserManagement.IsUserMFA = false;
                PADDataManager.DataUtil.UserManagement.MFAToken = string.Empty;
                UserConfigurations configurations = new UserConfigurations(PADDataManager.DataUtil.DBFactory, "'MFATOKEN'");
                foreach (UserConfiguration configuration in configurations)
                {
                    configuration.Row.CONFIG_VALUE = string.Empty;
                    configuration.Save();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// With an access token, the session is logged off and the login module shown. Without one,
        /// the screen is locked instead. The greeting is refreshed, a floor planner or moisture map
        /// step is swapped for the explorer, the lock canvas is shown and the user is saved as
        /// locked, a flag UnlockScreen clears.
        /// </summary>
        public void AutoLogOut()
        {
            try
            {
                if (!string.IsNullOrEmpty(GlobalShare.UserData.AccessToken))
                {
                    IsClosing = false;
                    UserManagement.LogOut();
                    GlobalShare.UserData.AccessToken = string.Empty;
                    NeedsLogin = true;
                    PADDataManager.DataUtil.UserManagement.IsUserMFA = false;
                    ShowLogin();
                }
                else
                {
                    string fullname = string.Empty;
                    try
                    {
                        Users users = new Users(PADDataManager.DataUtil.DBFactory);
                        // An empty user table throws here, and the greeting is built without a
                        // name.
                        fullname = users[0].Row.USER_NAME;
                    }
                    catch
                    {
                    }
                    tbBasicInstruction2.Text = "Hi " + fullname + "," + Environment.NewLine + "TORRERIO is locked. Please enter your password to continue.";

                    string currentLink = string.Empty;
                    try
                    {
                        // A null CurrentStep throws and is caught, leaving the current module on
                        // screen.
                        currentLink = WorkFlow.CurrentStep.WFLink;
                        switch (currentLink)
                        {
                            case "FLOORPLANNER":
                            case "MOISTUREMAP":
                                LoadMyLossScreen();
                                SetIsQuickLinkEnable();
                                break;
                        }
                    }
                    catch
                    {
                    }
                    this.cnvScreensaver.Visibility = Visibility.Visible;
                    User currentUser = new User(GlobalShare.UserData.UserId, PADDataManager.DataUtil.DBFactory);
                    currentUser.ISLOCKED = true;
                    currentUser.Save();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Keeps the My Loss button disabled while the explorer is visible and enables it when the
        /// explorer is hidden or collapsed.
        /// </summary>
        private void leCurrent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (leCurrent.Visibility == Visibility.Visible)
            {
                btnMyLoss.IsEnabled = false;
                dpbtnPanel.IsEnabled = true;
            }
            else if (leCurrent.Visibility == Visibility.Collapsed || leCurrent.Visibility == Visibility.Hidden)
            {
                btnMyLoss.IsEnabled = true;
            }
            Add3dAnimationHandler();
        }

        private void torrerioAssistant_HideCommand(object sender, RoutedEventArgs e)
        {
        }

        private void imgTorrerioAssistant_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pupMessage.IsOpen = false;
        }

        /// <summary>
        /// Either variant of the mitigation button opens the steps popup below btnMitigation.
        /// </summary>
        private void btnMitigation_Click(object sender, RoutedEventArgs e)
        {
            openMitigationPopup();
        }

        private void btnMitigationEq_Click(object sender, EventArgs e)
        {
            openMitigationPopup();
        }

        /// <summary>
        /// Clicking the modal background, the close button or the popup's text closes the steps
        /// popup and its background.
        /// </summary>
        private void modalScreen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            closeMitigationPopup();
        }

        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            closeMitigationPopup();
        }

        /// <summary>
        /// The popup is closed before its target changes, so it positions itself under
        /// btnMitigation when it reopens.
        /// </summary>
        private void openMitigationPopup()
        {
            pupMitigationSteps.IsOpen = false;
            pupMitigationSteps.PlacementTarget = btnMitigation;
            pupMitigationSteps.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            pupMitigationSteps.IsOpen = true;
            ModalPopupBackground.Visibility = System.Windows.Visibility.Visible;
        }

        private void closeMitigationPopup()
        {
            pupMitigationSteps.IsOpen = false;
            ModalPopupBackground.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Opens the export step through the same link check as any other step.
        /// </summary>
        private void btnExportLoss_Click(object sender, RoutedEventArgs e)
        {
            LoadContent("EXPORTLOSS");
        }

        /// <summary>
        /// Starts the storyboard kept in the popup's resources each time the popup opens; a missing
        /// storyboard throws here.
        /// </summary>
        private void pupMessage_Opened(object sender, EventArgs e)
        {
            Storyboard storyboard = pupMessage.Resources["sbrdBooleanAnimate"] as Storyboard;
            storyboard.Begin(pupMessage);
        }

        private void pupMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pupMessage.IsOpen = false;
        }

        /// <summary>
        /// Asks for confirmation unless a close was already confirmed (IsClosing is set). When
        /// IsClosingforAutoLogOff is set, the prompt is skipped and the answer counts as yes. Yes
        /// lets the window close and sets IsClosing, while No or a dismissed dialog (null) cancels
        /// the close.
        /// </summary>
        private void home_Closing(object sender, CancelEventArgs e)
        {
            if (!IsClosing)
            {
                bool? retVal = true;
                if (!IsClosingforAutoLogOff)
                    retVal = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyclosewarning"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.None);
                e.Cancel = retVal.HasValue ? !retVal.Value : true;
                IsClosing = !e.Cancel;
            }
        }

        /// <summary>
        /// Keeps the window in step with the selector. A CurrentStep change loads that step's
        /// module, unless LoadContent(string) set IsContentLoaded while making the change itself.
        /// IsNextEnabled and IsPreviousEnabled drive the arrow buttons, and IsContentLoaded is
        /// cleared after every notification.
        /// </summary>
        private void WorkflowSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WorkflowSelector workflowselecter = sender as WorkflowSelector;
            if (!IsContentLoaded && e.PropertyName.Equals("CurrentStep"))
            {
                if (workflowselecter.CurrentStep != null)
                    LoadContent(workflowselecter.CurrentStep.WFLink);
            }
            else if (e.PropertyName.Equals("IsNextEnabled"))
                btnNext.IsEnabled = workflowselecter.IsNextEnabled;
            else if (e.PropertyName.Equals("IsPreviousEnabled"))
                btnPrev.IsEnabled = workflowselecter.IsPreviousEnabled;
            IsContentLoaded = false;
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            closeMitigationPopup();
        }

        private void tblock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pupMessage.IsOpen = false;
        }

        /// <summary>
        /// If moving the step changes CurrentStep, the PropertyChanged handler loads the module;
        /// the constraints are then recomputed on the UI thread.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            WorkFlow.DecrementStep();
            ResetWorkflowConstraint();
        }

        private void btnPrevEq_Click(object sender, EventArgs e)
        {
            WorkFlow.DecrementStep();
            ResetWorkflowConstraint();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            WorkFlow.IncrementStep();
            ResetWorkflowConstraint();
        }

        private void btnNextEq_Click(object sender, EventArgs e)
        {
            WorkFlow.IncrementStep();
            ResetWorkflowConstraint();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseTORRERIO();
        }

        /// <summary>
        /// Asks for confirmation, then sets IsClosing before Close so home_Closing does not ask a
        /// second time. The licence file copy is cleared whether or not the user closed.
        /// </summary>
        private void CloseTORRERIO()
        {
            pupMitigationSteps.IsOpen = false;
            ModalPopupBackground.Visibility = System.Windows.Visibility.Hidden;
            bool? retVal = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyclosewarning"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.None);
            if (retVal.HasValue && retVal.Value)
            {
                SayBye();
                IsClosing = true;
                this.Close();
            }
            PADDataManager.DataUtil.CommonDataUtils.ClearLicenseFileCopy();
        }

        private void btnMinimise_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnLogOut_Click(object sender, RoutedEventArgs e)
        {
            CallLogOut();
        }

        /// <summary>
        /// After confirmation, LogOut closes the window through home_Closing. If that close is
        /// declined, IsClosing is still false, so the login module is shown and the menu and loss
        /// name are reset. The workflow list is hidden in every confirmed case.
        /// </summary>
        public void CallLogOut()
        {
            bool? retVal = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyclosedeletewarning"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.None);
            if (retVal.HasValue && retVal.Value)
            {
                try
                {
                    LogOut();
                    if (!IsClosing)
                    {
                        SayBye();
                        this.NeedsLogin = true;
                        ShowLogin();
                        this.ResetMenuItems();
                        this.txtLossDisplay.Text = "";
                    }
                }
                catch
                {
                }
                finally
                {
                    lstWorkflows.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Re-enables the checked menu button, which setbuttondisabled left disabled, so it can be
        /// clicked again after the next login.
        /// </summary>
        public void ResetMenuItems()
        {
            try
            {
                RadioButton checkedButton = grdMenu.Children.OfType<RadioButton>().Where(r => r.IsChecked.GetValueOrDefault()).FirstOrDefault();
                if (checkedButton != null)
                {
                    checkedButton.IsEnabled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recomputes step constraints on the UI thread, unlike ExecuteResetWorkflowConstraint,
        /// which uses a thread-pool thread.
        /// </summary>
        private void ResetWorkflowConstraint()
        {
            WorkFlow.ResetWorkFlowConstraint(SelectedLoss);
        }

        private void ResetWorkflowColor()
        {
            WorkFlow.ResetWorkflowColorOnly(SelectedLoss);
        }

        /// <summary>
        /// Constraints are recomputed when the mitigation button is pressed, before the click opens
        /// the popup.
        /// </summary>
        private void btnMitigation_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ResetWorkflowConstraint();
        }

        /// <summary>
        /// When history is available, GetPreviousData is called on the selector and the constraints
        /// are recomputed.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (WorkFlow.IsHistoryAvailable)
            {
                WorkFlowElement previous = WorkFlow.GetPreviousData();
                int index = WorkFlow.WorkflowSteps.IndexOf(previous);
                ResetWorkflowConstraint();
            }
        }

        /// <summary>
        /// A left double-click anywhere on the window fills the working area.
        /// </summary>
        private void home_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                Width = MainWindowWorkingWidth;
                Height = MainWindowWorkingHeight;
                this.Left = 0;
                this.Top = 0;
            }
        }

        private void btnRequiredClick(object sender, RoutedEventArgs e)
        {
            ucMandatoryForms mandatoryForms = new ucMandatoryForms();
            SetSummaryModule(mandatoryForms);
        }

        /// <summary>
        /// Shows a module that belongs to no workflow step. The module receives the loss and the
        /// callbacks, the steps popup closes, the selector's current step is cleared and both step
        /// lists lose their selection.
        /// </summary>
        public void SetSummaryModule(UIElement element)
        {
            _currentModule = element;
            PAD.Mitigation.ILoss summaryModule = _currentModule as PAD.Mitigation.ILoss;
            if (_currentModule != null)
            {
                ShowModule(_currentModule);
            }
            if (summaryModule != null)
            {
                summaryModule.Loss = this.SelectedLoss;
                summaryModule.LicenceException = InvokeLicenceException;
                summaryModule.InvokeMessage += new InvokeMessageDelegate(lossModule_InvokeMessage);
                leCurrent.NeedContentLoading = false;
                pupMessage.IsOpen = false;
                btnMyLoss.IsChecked = false;
                btnMyLoss.IsEnabled = true;
            }
            dpbtnPanel.IsEnabled = true;
            pupMitigationSteps.IsOpen = false;
            DisableWSElement();
            lstSteps.SelectedIndex = -1;
            lstWorkflows.SelectedIndex = -1;
        }

        private void btnSummaryClick(object sender, RoutedEventArgs e)
        {
            SetSummaryModule(new ucLossSummary());
        }

        /// <summary>
        /// Shows the no-licence overlay for the option that failed, or hides it when hasLicence is
        /// true. The option is kept in tbBasicInstruction.Tag for btnAcceptLicence_Click. An option
        /// without a message of its own hides the overlay again.
        /// </summary>
        public void InvokeLicenceException(LicenceOptions currentLicenceoptions, bool hasLicence)
        {
            if (hasLicence)
                this.cnvNoLicense.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                txtLicenceNo.Text = txtWarning.Text = string.Empty;
                this.tbWarning.Visibility = System.Windows.Visibility.Hidden;
                this.cnvNoLicense.Visibility = System.Windows.Visibility.Visible;
                switch (currentLicenceoptions)
                {
                    case LicenceOptions.MITIGATION:
                        tbBasicInstruction.Text = "Mitigation licence pending, please contact system administrator";
                        break;
                    case LicenceOptions.ASSET:
                        tbBasicInstruction.Text = "Asset  licence pending, please contact system administrator";
                        break;
                    case LicenceOptions.CONTENT:
                        tbBasicInstruction.Text = "Content licence pending, please contact system administrator";
                        break;
                    case LicenceOptions.TIMECARD:
                        tbBasicInstruction.Text = "Timecard licence pending, please contact system administrator";
                        break;
                    default:
                        this.cnvNoLicense.Visibility = System.Windows.Visibility.Hidden;
                        break;
                }
                tbBasicInstruction.Tag = currentLicenceoptions;
            }
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.cnvNoLicense.Visibility = System.Windows.Visibility.Hidden;
            LoadMyLossScreen();
        }

        public void  ResetAlerts()
        {
        }

        private void btnCloseQLink_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads a System.Drawing.Color from the window's resources. A missing key or a value of
        /// another type falls into the catch, and white is returned. The two properties below work
        /// the same way, with silver and light blue as their fallbacks.
        /// </summary>
        public System.Drawing.Color FloorBackground
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorBackground"];
                }
                catch
                {
                    return System.Drawing.Color.White;
                }
            }
        }

        public System.Drawing.Color FloorNCeilingColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorCeiling"];
                }
                catch
                {
                    return System.Drawing.Color.Silver;
                }
            }
        }

        public System.Drawing.Color WallColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorWall"];
                }
                catch
                {
                    return System.Drawing.Color.LightBlue;
                }
            }
        }

        /// <summary>
        /// Choosing a step closes the popup; a click that leaves no selection keeps it open.
        /// </summary>
        private void lstSteps_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (lstSteps.SelectedItem != null)
                closeMitigationPopup();
        }

        public PADViewModel.WorkFlow.ModuleConstraint WorkflowStatus { get; set; }
        /// <summary>
        /// Hides the workflow status canvas while a screen outside the workflow is shown.
        /// </summary>
        private void HideQuickStatusModule()
        {
            cnvWorkflowStatus.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Refreshes step constraints only when a loss is selected and a module name is recorded in
        /// CurrentSelectedModule.
        /// </summary>
        private void LoadQuickStatusModule()
        {
            if (SelectedLoss != null)
            {

                if (!string.IsNullOrEmpty(PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModule))
                {
                    ExecuteResetWorkflowConstraint();
                }
            }
        }

        /// <summary>
        /// Computes constraints for the selected loss on a thread-pool thread and applies them in
        /// StatusCallback. Several refreshes can be in flight at once, and each one applies its
        /// result when it ends.
        /// </summary>
        private void ExecuteResetWorkflowConstraint()
        {
            try
            {

                WorkflowStatus = WorkflowStatus ?? new PADViewModel.WorkFlow.ModuleConstraint();
                Func<PredictADry.BizLogic.Loss, ModuleConstraint> d = WorkFlow.ResetWorkFlowConstraint;
                d.BeginInvoke(SelectedLoss, StatusCallback, null);
            }
            catch
            {
            }
        }
        /// <summary>
        /// EndInvoke collects the constraint on this pool thread and would rethrow a failure of the
        /// computation; ResetConstraint is then posted to the Dispatcher.
        /// </summary>
        void StatusCallback(IAsyncResult result)
        {
            AsyncResult aResult = result as AsyncResult;
            if (aResult.IsCompleted)
            {
                Func<PredictADry.BizLogic.Loss, ModuleConstraint> d = aResult.AsyncDelegate as Func<PredictADry.BizLogic.Loss, ModuleConstraint>;
                ModuleConstraint constraint = d.EndInvoke(result);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WorkFlow.ResetConstraint(constraint);
                }));
            }
        }

        /// <summary>
        /// Maps the numeric Tag of a status button to a workflow link, sets the drying chamber
        /// status for codes 0, 2 and 3, loads the module and selects the step. For example, Tag 2
        /// sets DryingChamberStatus to 3 and opens DRYCHAMBER. An unknown tag leaves the link
        /// empty, which LoadContent normally rejects, and CurrentStep becomes null. LoadContent
        /// queues its work, so the step is assigned before the module appears.
        /// </summary>
        private void tbtnStatus_Click(object sender, RoutedEventArgs e)
        {
            Button imgStatus = sender as Button;
            string code = imgStatus.Tag as string;
            string status = string.Empty;
            switch (code)
            {
                case "0":
                    WindowFactory.DryingChamberStatus = "1";
                    status = "DRYCHAMBER";
                    break;
                case "1":
                    status = "LINEITEMS";
                    break;
                case "2":
                    WindowFactory.DryingChamberStatus = "3";
                    status = "DRYCHAMBER";
                    break;
                case "3":
                    WindowFactory.DryingChamberStatus = "4";
                    status = "DRYCHAMBER";
                    break;
                case "4":
                    status = "MOISTUREMAP";
                    break;
                case "5":
                    status = "CLASSNCATEGORY";
                    break;
                case "6":
                    status = "FLOORPLANNER";
                    break;
                case "7":
                    status = "NOTES";
                    break;
                case "8":
                    status = "PICTURE";
                    break;
                case "9":
                    status = "EXPORTLOSS";
                    break;
                case "10":
                    status = "WORKAUTHORIZATION";
                    break;
                case "11":
                    status = "EQUIPMENT";
                    break;
                case "12":
                    status = "ESTIMATE";
                    break;
                case "13":
                    status = "READINGS";
                    break;

            }
            LoadContent(status);
            WorkflowSelector ws = WorkFlow;
            WorkFlowElement element = ws.WorkflowSteps.FirstOrDefault(wfSelector => wfSelector.WFLink.Equals(status));
            ws.CurrentStep = element;
        }

        /// <summary>
        /// While true, a click on the calculator background does not hide it; OnDownloadAllComplete
        /// clears it.
        /// </summary>
        private bool IsModalCanvas { get; set; }

        private void ModalCalculatorBackground_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsModalCanvas)
                ModalCalculatorBackground.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// When the quick links popup closes, a floor planner on screen resets its equipment and
        /// the modal background is hidden.
        /// </summary>
        private void pupQlinks_Closed(object sender, EventArgs e)
        {
            if (_currentModule is ucFloorPlanner)
            {
                ucFloorPlanner module = _currentModule as ucFloorPlanner;
                module.ResetEquipments();
            }

            if (ModalPopupBackground != null)
                ModalPopupBackground.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Clears the navigation buttons and opens the READINGS step.
        /// </summary>
        private void btnQuickLinks_Click(object sender, RoutedEventArgs e)
        {
            setbuttondisabled(null);
            UncheckAll();
            LoadContent("READINGS");
        }

        /// <summary>
        /// Combines the date picker's day with the time picker's hours, minutes and seconds into a
        /// default timestamp for new readings. A time of 14:30:05 gives the chosen day at 14:30:05,
        /// with milliseconds dropped. An empty picker makes the cast throw, and an error message is
        /// shown instead.
        /// </summary>
        private void btnChangeTimestamp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime selecteDate = (DateTime)this.dpTimestampDate.SelectedDate;
                DateTime selecteTime = (DateTime)this.tpTimestampTime.SelectedDateTime;
                DateTime deaultDateTime = new DateTime(selecteDate.Year, selecteDate.Month, selecteDate.Day, selecteTime.Hour, selecteTime.Minute, selecteTime.Second);
                PADDataManager.DefaultDateTime = deaultDateTime;
                PADDataManager.IsDateTimeModified = true;
                this.pupGlobalTime.IsOpen = false;
                lossModule_InvokeMessage("Default date modified and will be applied for every reading!", MessageSensitivity.High);
            }

            catch
            {
                lossModule_InvokeMessage("Error occurred", MessageSensitivity.Medium);
            }
        }

        /// <summary>
        /// The two checkbox handlers set and clear the static flag that turns business-layer data
        /// alerts on and off.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PredictADry.BizLogic.DataManager.ShowDataAlerts = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            PredictADry.BizLogic.DataManager.ShowDataAlerts = false;
        }

        private void TextBlock_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            tbErrorMessage.Text = string.Empty;
        }

        /// <summary>
        /// Tries the licence typed into the overlay; an empty text box does nothing. DoLogin
        /// returns the licence options now held, and the overlay closes when they include the
        /// pending option stored in the Tag. Otherwise a warning stays visible. A missing or
        /// non-option Tag leaves NONE as the option tested.
        /// </summary>
        private void btnAcceptLicence_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtLicenceNo.Text.Length > 0)
            {
                LicenceOptions returnProperty = DoLogin(txtLicenceNo.Text);
                LicenceOptions currentLicenceoptions = LicenceOptions.NONE;
                try
                {
                    currentLicenceoptions = (LicenceOptions)tbBasicInstruction.Tag;
                }
                catch
                {
                }
                bool hasLicence = returnProperty.HasFlag(currentLicenceoptions);
                if (hasLicence)
                    this.cnvNoLicense.Visibility = System.Windows.Visibility.Hidden;
                else
                {
                    this.tbWarning.Visibility = System.Windows.Visibility.Visible;
                    this.txtWarning.Text = "Sorry, unable to open this module using this Licence Key.";
                }
            }
        }

        /// <summary>
        /// Starts the login.
        /// </summary>
        private LicenceOptions DoLogin(string licence)
        {
            try
            {
                {
                    // Revalidation runs only when online. The stored user name, the value decoded
                    // from UserData.UserChabikathi and the new licence are sent, and on success
                    // the licence is saved and the cached one cleared.
                    if (PAD.DataAccessors.Utils.IsConnectedToInternet)
                    {
                        PADDataManager.DataUtil.UserManagement.IsUserValidated = false;
                        string currentPassword = ZenveTo.Common.Utils.Encodings.DecodeFrom64(UserData.UserChabikathi);
                        if (PADDataManager.DataUtil.UserManagement.AuthenticateUserInfo(GlobalShare.UserData.Username, currentPassword, licence, true))
                        {
                            PADDataManager.DataUtil.UserManagement.IsUserValidated = true;
                            PADDataManager.DataUtil.CommonDataUtils.SaveLicence(UserData.LicenceNumber);
                            PAD.DataAccessors.Utils.CurrentLicence = null;
                            wndMessageBox.Instance.ShowMessage("Your profile has been updated");
                        }
                    }
                }
                // The stored licence status is parsed by name into LicenceOptions whether or not
                // revalidation ran. Enum.Parse accepts comma-separated names and throws for text
                // that matches none, and the rethrow passes that exception to the caller.
                string strLicence = PADDataManager.DataUtil.CommonDataUtils.GetLicenceStatus();
                LicenceOptions retLicenceOptions = (LicenceOptions)Enum.Parse(typeof(LicenceOptions), strLicence);
                return retLicenceOptions;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Writes the window's own name to the log when it unloads.
        /// </summary>
        private void home_Unloaded(object sender, RoutedEventArgs e)
        {
            WriteAllLogs(this.ToString());
        }

        /// <summary>
        /// Swaps to the quick entry view for Alternate or the quick links view for Main through
        /// LoadContent(UIElement); any other value passes null.
        /// </summary>
        public void OpenAlternateView(EditorView enumView)
        {
            System.Windows.UIElement element = null;
            switch (enumView)
            {
                case EditorView.Alternate:
                    element = new ucLossQuickEntry();
                    break;
                case EditorView.Main:
                    element = new ucLossQuickLinks();
                    break;
            }
            LoadContent(element);
        }

        private void tbCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.LoadBackdatedLossList();
        }
        private void btnLossDownloads_Click(object sender, RoutedEventArgs e)
        {
            this.LoadBackdatedLossList();
        }

        private void LoadBackdatedLossList()
        {
        }

        private void lstLossUpdates_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void txtCloseLossList_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Downloads the losses whose ids GetSelectedLosses collects, using a download module that
        /// is created but never shown.
        /// </summary>
        private void btnGetloss_Click(object sender, RoutedEventArgs e)
        {
            List<string> GlobalIDs = GetSelectedLosses();
            ucDownloadLoss lossDownload = new ucDownloadLoss();
            lossDownload.DownLoadLosses(GlobalIDs);
        }

        /// <summary>
        /// Turns every loss in the static losslist into its LossId text.
        /// </summary>
        public static List<string> GetSelectedLosses()
        {
            List<string> losses = new List<string>();
            foreach (var loss in losslist)
                losses.Add(loss.LossId.ToString());
            return losses;
        }

        /// <summary>
        /// Any key release resets the idle counter that CheckForAutoLogOff reads; the mouse handler
        /// below does the same for mouse releases.
        /// </summary>
        private void home_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff = 0;
            }
            catch
            {
            }
        }

        private void home_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff = 0;
            }
            catch
            {
            }
        }

        private void btnUnlock_Click(object sender, RoutedEventArgs e)
        {
            UnlockScreen();
        }

        /// <summary>
        /// Checks the typed password. A match hides the lock screen, resets the idle counter,
        /// clears the box, saves the user as unlocked and re-enables the minute timer that
        /// CheckForAutoLogOff disabled. A mismatch keeps the lock screen and shows a warning.
        /// </summary>
        private void UnlockScreen()
        {
            try
            {
                string currentPassword = txtPassword.Password;
                bool isValid = PADDataManager.DataUtil.UserManagement.GetUserValidity(currentPassword);
                if (isValid)
                {
                    txtLockWarning.Text = "";
                    this.cnvScreensaver.Visibility = System.Windows.Visibility.Hidden;
                    PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff = 0;
                    txtPassword.Password = "";
                    User currentUser = new User(GlobalShare.UserData.UserId, PADDataManager.DataUtil.DBFactory);
                    currentUser.ISLOCKED = false;
                    currentUser.Save();

                    timer.IsEnabled = true;

                }
                else
                {
                    txtLockWarning.Text = "Password is not matching. Please enter again.";
                    this.cnvScreensaver.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Pressing Return in the password box unlocks, as the button does.
        /// </summary>
        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UnlockScreen();
            }
        }

        /// <summary>
        /// The unlock button is enabled only for non-blank input, and whitespace-only input is
        /// cleared.
        /// </summary>
        private void txtPassword_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            btnUnlock.IsEnabled = txtPassword.Password.Trim().Length > 0;
            if (txtPassword.Password.Trim().Length == 0)
                txtPassword.Password = "";
        }

        public bool IsClosingforAutoLogOff
        {
            get { return _isClosingforAutoLogOff; }
            set { _isClosingforAutoLogOff = value; }
        }
        /// <summary>
        /// Logs out and closes with IsClosingforAutoLogOff set, so home_Closing closes without
        /// asking and sets IsClosing. The login module is then shown and the flag cleared. The
        /// whole body is skipped when IsClosing is already true, and the workflow list is hidden in
        /// every case.
        /// </summary>
        private void btnLogOutTorrerio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsClosing)
                {
                    UserManagement.LogOut();
                    IsClosingforAutoLogOff = true;
                    this.Close();
                    this.NeedsLogin = true;
                    ShowLogin();
                    this.ResetMenuItems();
                    IsClosingforAutoLogOff = false;
                    this.txtLossDisplay.Text = "";
                }
            }
            catch
            {
            }
            finally
            {
                lstWorkflows.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// True between a press and a release on the move image; home_MouseUp also clears it, so a
        /// release outside the image ends the drag.
        /// </summary>
        bool mouseIsDown = false;

        private void imgMove_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void imgMove_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }

        private void imgMove_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void imgMove_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // get mouse drag start point
            this.firstPoint = e.GetPosition(this);

            mouseIsDown = true;
        }

        /// <summary>
        /// Moves the window by the pointer's offset from the press point. For a press at X 100 and
        /// a pointer now at X 130, xChange is -30 and Left grows by 30.
        /// </summary>
        private void imgMove_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseIsDown)
            {

                double xChange = firstPoint.X - e.GetPosition(this).X;
                double yChange = firstPoint.Y - e.GetPosition(this).Y;

                double newLeft = this.Left - xChange;
                double newTop = this.Top - yChange;



                this.Left = newLeft;
                this.Top = newTop;
            }
        }

        /// <summary>
        /// Press position relative to the window, stored by imgMove_MouseDown.
        /// </summary>
        Point firstPoint;

        private void imgMove_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseIsDown = false;
        }

        private void home_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseIsDown = false;
        }

        /// <summary>
        /// Fills the working area from the top-left corner; errors, such as a missing presentation
        /// source in CalculateDpiFactors, are ignored.
        /// </summary>
        private void imgFullscreen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Width = MainWindowWorkingWidth;
                Height = MainWindowWorkingHeight;
                this.Left = 0;
                this.Top = 0;
            }
            catch
            {
            }

        }

        /// <summary>
        /// After the first render the window takes the stored custom width and height at the
        /// top-left corner, whatever the full-screen setting read in Window_Loaded.
        /// </summary>
        private void home_ContentRendered(object sender, EventArgs e)
        {

            try
            {
                Width = PADDataManager.DataUtil.CommonDataUtils.CUSTOMWINDOWWIDTH;
                Height = PADDataManager.DataUtil.CommonDataUtils.CUSTOMWINDOWHEIGHT;
                this.Left = 0;
                this.Top = 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Plays the help video for the current context in a modal window, or reports that none is
        /// available when the path is empty.
        /// </summary>
        private void tbtnHelp_Click(object sender, RoutedEventArgs e)
        {

            string movPath = WindowFactory.GetHelpVideoPath();
            if (!string.IsNullOrEmpty(movPath))
            {
                winHelp win = new PAD.Wizards.winHelp(movPath);
                win.ShowDialog();
            }
            else
            {
                wndMessageBox.Instance.ShowMessage("Sorry. No help video available");
            }
        }

        /// <summary>
        /// Clicking a step in either list clears IsModuleLoadFromHome before the selection changes.
        /// </summary>
        private void lstSteps_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PredictADry.BizLogic.CommonDataUtils.IsModuleLoadFromHome = false;
        }

        private void lstWorkflows_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PredictADry.BizLogic.CommonDataUtils.IsModuleLoadFromHome = false;
        }

        private void imgFullscreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Width = MainWindowWorkingWidth;
                Height = MainWindowWorkingHeight;
                this.Left = 0;
                this.Top = 0;
            }
            catch
            {
            }
        }

        private void lstWorkflows_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
