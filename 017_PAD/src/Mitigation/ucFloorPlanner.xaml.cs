/*
 * A WPF user control that manages the floor levels of the current loss and offers two editors for
 * them: a hosted floor-planner control that is loaded per level, and an ink sketch pad with text
 * annotations and a background image. The selected level flows from the level list into
 * FloorPlannerModel.CurrentLevel and WindowFactory.CurrentFloorSelection. From there it drives
 * either FloorPlanManager.LoadAsync or OnLevelSelected, depending on CurrentTab. The model and the
 * manager are created lazily on first use and their events are wired back into this control. Those
 * events open dialogs, pop-ups and status messages, and pass module requests to the host through
 * LoadContentMethod. On unload, unsaved sketches are offered for saving and moisture areas are
 * created, while the loss's Dirty flag is kept as it was before that work.
 */
using ZenveTo.BaseClasses;
using ZenveTo.FloorPlanner;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.MoistureMapping.Utils;
using Microsoft.Win32;
using Microsoft.Windows.Controls;
using PAD.DataAccessors;
using PAD.Wizards;
using PADViewModel;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFWindow;
using Utils = PAD.DataAccessors.Utils;
using ImageSource = System.Windows.Media.ImageSource;
using MoistureMappingManager = ZenveTo.MoistureMapping.Utils.MoistureMappingManager;

namespace PAD.Mitigation
{
    /// <summary>
    /// Interaction logic for ucFloorPlanner.xaml
    /// </summary>
    public partial class ucFloorPlanner : UserControl, ILoss, IUpdateStatus, IDisposable
    {
        #region declaration

        /// <summary>
        /// Backing store for Model. The Model getter creates and stores a FloorPlannerModel the
        /// first time it finds this value null.
        /// </summary>
        private static readonly DependencyProperty dpModel = DependencyProperty.Register("dpModel", typeof(FloorPlannerModel), typeof(ucFloorPlanner));

        /// <summary>
        /// Monitor object taken by lstLevels_SelectionChanged around the whole level switch.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Created on first read of the FloorPlanManager property, which also wires all of its
        /// events; use the property rather than this field.
        /// </summary>
        private FloorPlanManager _floorPlanManager;

        /// <summary>
        /// Which editor is active. rb_Checked sets it from the checked radio button's Tag, and
        /// lstLevels_SelectionChanged reads it to choose between loading the floor plan and
        /// redrawing the sketch.
        /// </summary>
        private FloorPlanMode _currentTab;

        /// <summary>
        /// Mode values stored in Mode by CallPopup after trimming and upper-casing, and matched in
        /// pupAddLevel_Opened and btnOK_Click. Any other value falls to the add path in
        /// btnOK_Click.
        /// </summary>
        private const string CON_ADD_MODE = "ADD";

        private const string CON_EDIT_MODE = "EDIT";

        private const string CON_DELETE_MODE = "DELETE";

        /// <summary>
        /// Set by ucDescriptionBox_ChangedCallBack just before it writes AreaDescription, so that
        /// fmodel_PropertyChanged does not write the same text back into the box that produced it.
        /// </summary>
        private bool isAreaDescriptionSet = false;

        private const string JPG_FORMAT = ".jpg";

        private const string JPEG_FORMAT = ".jpeg";

        private const string PNG_FORMAT = ".png";

        private const string BMP_FORMAT = ".bmp";

        /// <summary>
        /// Lazily created through UndoStrokes and RedoStrokes; each is trimmed to its ten newest
        /// strokes before a push.
        /// </summary>
        private Stack<Stroke> _undoStrokes;

        private Stack<Stroke> _redoStrokes;

        /// <summary>
        /// Preview shape added to the canvas children while a line, straight line or rectangle is
        /// being dragged, and removed again when the ink stroke is collected.
        /// </summary>
        private System.Windows.Shapes.Shape TemporaryDraw;

        /// <summary>
        /// Canvas position of the last preview mouse-down; the preview shapes in
        /// icMainImage_PreviewMouseMove are drawn from this point.
        /// </summary>
        private Point DrawPointStart;

        /// <summary>
        /// True from a mouse-down on the canvas until the next collected stroke with points has
        /// been reshaped; it gates both the preview drawing and RecalculateStylusPoints.
        /// </summary>
        private bool IsDrawingModeStarted;

        /// <summary>
        /// Shape tool in use. rad_Click resets it to FreeHand, and radLine_Click and
        /// radStLine_Click select the line tools.
        /// </summary>
        private ShapeType CurrentType = ShapeType.FreeHand;

        /// <summary>
        /// Created and configured on first read of FloorPlannerControl.
        /// </summary>
        private ZenveToFloorPlanner _floorPlanner;

        #endregion declaration

        #region Constructors

        public ucFloorPlanner()
        {
            // The style dictionary is merged only after InitializeComponent, so it is added to the
            // resources the XAML has already set up.
            InitializeComponent();

            ResourceDictionary resourceDictionary = Utils.GetStyleResource();

            if (resourceDictionary != null)
            {
                this.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }

        #endregion

        /// <summary>
        /// Supplied by the host. It is called with a module name such as "EQUIPMENT" or a name from
        /// FloorEventArgs when the floor planner asks to open another module.
        /// </summary>
        public Action<string> LoadContentMethod { get; set; }

        public bool IsClassicAvailable { get; set; }

        #region Interface implementation

        /// <summary>
        /// Runs each time the control enters the visual tree, so every event subscription below is
        /// removed before it is added to keep one handler per event across repeated loads.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The loss's Dirty flag is read before any work and restored after the
                // class-factor and recommendation resets, so opening the planner does not by
                // itself mark the loss as changed.
                bool isDirty = PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Dirty;

                LogExtensions.LogThis("ucFloorPlanner Loaded here");

                this.Focus();

                // The licence callback path only runs when the host has set LicenceException. It
                // hosts the planner, enables the grid according to Utils.IsMitigationInstalled,
                // and reports that state back through the callback.
                if (LicenceException != null)
                {
                    AddFloorPlannerControl();

                    MyGrid.IsEnabled = Utils.IsMitigationInstalled;

                    FloorPlanManager.PropertyChanged -= FloorPlanManager_PropertyChanged;
                    FloorPlanManager.PropertyChanged += FloorPlanManager_PropertyChanged;

                    if (!Utils.IsMitigationInstalled)
                    {
                        floorPlannerContainer.Visibility = Visibility.Collapsed;
                    }

                    LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled);
                }

                // A floor selection left by another module brings its level back into focus here,
                // and its floor object is cleared so that it is not reopened on the next visit.
                if (WindowFactory.CurrentFloorSelection != null)
                {
                    CurrentFloorSelection cfs = WindowFactory.CurrentFloorSelection;

                    if (!string.IsNullOrEmpty(cfs.LevelId)) Model.SetCurrentLevel(cfs.LevelId);

                    WindowFactory.CurrentFloorSelection.CurrentFloorObject = null;
                }

                this.pupMoistureDescription.DataContext = FloorPlanManager;
                // The manager calls this to show the pullout pop-up with the date and time pickers
                // reset to the loss's default time.
                FloorPlanManager.OpenMessage = () => { this.pupPulloutMesssage.IsOpen = true; lstLevels.Focus(); ResetPulloutStopTime(); };

                // Messages raised inside the model are forwarded to InvokeMessage subscribers
                // through OnInvokeMessage.
                Model.Invoker = OnInvokeMessage;

                // The same method name is overloaded for both events: the Changing handler prompts
                // to save before CurrentLevel switches, and the Changed handler refreshes the area
                // note box.
                Model.PropertyChanging -= new PropertyChangingEventHandler(fmodel_PropertyChanged);
                Model.PropertyChanged -= new PropertyChangedEventHandler(fmodel_PropertyChanged);
                Model.PropertyChanging += new PropertyChangingEventHandler(fmodel_PropertyChanged);
                Model.PropertyChanged += new PropertyChangedEventHandler(fmodel_PropertyChanged);

                this.DataContext = Model;

                // Failures while resetting class factors or the recommendation mode are swallowed,
                // so the rest of the load still runs.
                try
                {
                    //reset class factors
                    Utils.ResetAllClassFactors();
                    PADDataManager.DataUtil.CommonDataUtils.SetLossRecommendationMode();
                    PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(isDirty);
                }
                catch { }

                createGridOfColor();
                // Area type names offered by cboItem for "A" annotations come from the lazily
                // built FloorPlannerControl.
                cboItem.ItemsSource = FloorPlannerControl.FloorObj.DefaultAreaTypes;
                int loss_setting = Loss.Setting;

                // Default colour that RecalculateStylusPoints applies to a finished stroke until
                // the user picks one from the colour grid.
                SelectedColor = Colors.Black;

                AddFloorPlannerControl();

                // PopulateLevels guarantees at least one level, so OnLevelSelected and the tab
                // selection below have a current level to work with.
                PopulateLevels();

                OnLevelSelected();

                // When the classic floor plan is available the floor-plan tab starts checked,
                // otherwise the sketch pad does; checking the radio button fires rb_Checked, which
                // loads the chosen editor.
                IsClassicAvailable = PADDataManager.DataUtil.CommonDataUtils.GetFloorPlanClassicAvailability();

                if (IsClassicAvailable)
                    rbFloorPlan.IsChecked = true;
                else
                    rbSketchPad.IsChecked = true;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Resets both the date picker and the time picker to the default date and time for the
        /// loss's FranId and hands the same value to the manager, so the pop-up opens with matching
        /// values.
        /// </summary>
        void ResetPulloutStopTime()
        {
            DateTime pulloutdatetime = PADDataManager.GetDefaultDateTime(this.Loss.FranId);

            this.dpTimestampDate.SelectedDate = pulloutdatetime;
            this.tpTimestampTime.SelectedDateTime = pulloutdatetime;
            FloorPlanManager.CurrentSelectedDateTime = pulloutdatetime;
        }

        public AlertModel AlertModel { get; set; }

        /// <summary>
        /// Opens modal dialogs requested by the manager through property-change names.
        /// "MoistureReadingModel" opens the moisture map, and "AreaHelper" opens the class
        /// determination helper built on FloorPlanManager.AreaHelper.
        /// </summary>
        void FloorPlanManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MoistureReadingModel":
                    winMoistureMap mw = new winMoistureMap(FloorPlanManager);
                    mw.ShowDialog();
                    break;

                case "AreaHelper":
                    ucAreaHelper uc = new ucAreaHelper(this.Loss, FloorPlanManager.AreaHelper, "CLASSCAT");
                    HelperWindow hw = new HelperWindow("Class Determination Helper", uc);
                    hw.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Asks the manager to reset air movers and then dehumidifiers; a failure in either is
        /// logged and the rest is skipped.
        /// </summary>
        public void ResetEquipments()
        {
            try
            {
                FloorPlanManager.ResetAirmovers();

                FloorPlanManager.ResetDehumidifiers();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }

        public PredictADry.BizLogic.Loss Loss { get; set; }
        #endregion

        #region Events

        public event InvokeMessageDelegate InvokeMessage;

        /// <summary>
        /// Single outlet for status messages from this control, the model and the manager; nothing
        /// happens when no handler is attached.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        #endregion event

        #region  Private property

        private string LossId
        {
            get
            {
                return this.Loss.GlobalId;
            }
        }

        #endregion

        #region Public Property

        /// <summary>
        /// Lazily creates the FloorPlannerModel for the current Loss, subscribes
        /// model_PropertyChanged, and stores the model in dpModel, so later reads return the same
        /// instance. Loss must be set before the first read.
        /// </summary>
        public FloorPlannerModel Model
        {
            get
            {
                object obj = this.GetValue(dpModel);

                if (obj == null)
                {
                    FloorPlannerModel model = new FloorPlannerModel(PADDataManager.DataUtil, Loss);

                    model.PropertyChanged += model_PropertyChanged;

                    Model = model;

                    return model;
                }
                else
                {
                    return obj as FloorPlannerModel;
                }
            }
            set
            {
                this.SetValue(dpModel, value);
            }
        }

        /// <summary>
        /// Keeps the level list's selection in step when the model changes CurrentLevel by itself,
        /// for example after deleting a level.
        /// </summary>
        void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FloorPlannerModel model = sender as FloorPlannerModel;

            if (e.PropertyName.Equals("CurrentLevel"))
            {
                lstLevels.SelectedItem = model.CurrentLevel;
            }
        }

        #endregion

        /// <summary>
        /// Opens the level pop-up in delete mode; the deletion itself happens in btnOK_Click.
        /// </summary>
        private void btnDeleteLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CallPopup(CON_DELETE_MODE);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Seeds a "Main Level" when the loss has no levels, binds the list, and enables the edit
        /// and delete buttons and the planner only when the list shows at least one level.
        /// </summary>
        private void PopulateLevels()
        {
            try
            {
                if (Model.LevelItems.Count == 0)
                {
                    LevelItem levelEntry = new LevelItem() { LevelName = "Main Level", LevelDescription = "", CurrentLoss = this.Loss };
                    Model.AddNewLevel(levelEntry);

                    Model.CurrentLevel = levelEntry;
                }

                lstLevels.DataContext = Model.LevelItems;
                lstLevels.SelectedItem = Model.CurrentLevel;

                bool isLevelExists = lstLevels.Items.Count > 0;

                btnEditLevel.IsEnabled = isLevelExists;
                btnDeleteLevel.IsEnabled = isLevelExists;
                floorPlannerContainer.IsEnabled = isLevelExists;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Same enabling rule as PopulateLevels, but based on the model's IsLevelExists rather than
        /// the list's item count.
        /// </summary>
        private void ResetFloorPlanner()
        {
            try
            {
                bool isLevelExists = Model.IsLevelExists;

                floorPlannerContainer.IsEnabled = isLevelExists;
                btnDeleteLevel.IsEnabled = isLevelExists;
                btnEditLevel.IsEnabled = isLevelExists;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Toggles the left panel between hidden and 250 wide. The right panel takes up the
        /// difference, so the two always total 1350: 0 + 1350 when hidden, 250 + 1100 when shown.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (brdLeftPanel.Width != 0)
                {
                    brdLeftPanel.Width = 0;
                    brdLeftPanel.MaxWidth = 0;
                    brdLeftPanel.MinWidth = 0;
                    grdRightPanel.Width = 1350d;
                    grdRightPanel.MaxWidth = 1350d;
                    grdRightPanel.MinWidth = 1350d;
                }
                else
                {
                    brdLeftPanel.Width = 250;
                    brdLeftPanel.MaxWidth = 250;
                    brdLeftPanel.MinWidth = 250;
                    grdRightPanel.Width = 1100d;
                    grdRightPanel.MaxWidth = 1100d;
                    grdRightPanel.MinWidth = 1100d;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private double ExpanderWidth { get; set; }

        /// <summary>
        /// Creates the manager on first use with a white floor colour and this control's
        /// Dispatcher. The load, error, module and equipment events, the air-mover callback, the
        /// default date-time source and the workflow-status callback are wired only at that moment.
        /// </summary>
        private FloorPlanManager FloorPlanManager
        {
            get
            {
                if (_floorPlanManager == null)
                {
                    _floorPlanManager = new FloorPlanManager(this.Loss, PADDataManager.DataUtil, System.Drawing.Color.White, Dispatcher); //view model controller...

                    _floorPlanManager.AfterLoaded += new EventHandler(FloorPlanManager_AfterLoaded);
                    _floorPlanManager.BeforeLoading += new EventHandler(FloorPlanManager_BeforeLoading);
                    _floorPlanManager.ErrorOccurred += new EventHandler(FloorPlanManager_ErrorOccurred);
                    _floorPlanManager.Invoker = OnInvokeMessage;

                    _floorPlanManager.OpenLossModule += new EventHandler<FloorEventArgs>(_floorPlanManager_FloorOpenLossModule);
                    _floorPlanManager.FloorEquipmentsSelected += new EventHandler<EQEventArgs>(_floorPlanManager_FloorEquipmentsSelected);

                    _floorPlanManager.OnAddAirMover = FloorPlanAirMoverAdded;

                    _floorPlanManager.GetDefaultDateTime = PADDataManager.GetDefaultDateTime;
                    _floorPlanManager.PropertyChanged += _floorPlanManager_PropertyChanged;

                    _floorPlanManager.Invoker = OnInvokeMessage;

                    _floorPlanManager.UpdateWorkflowStatus = UpdateWorkflowStatus;
                }

                return _floorPlanManager;
            }
        }

        /// <summary>
        /// Mirrors the manager's pop-up state onto the pullout pop-up; when the manager closes it,
        /// the air-mover counter pop-up is closed along with it. "DoPulloutWarningMessage" copies
        /// the warning text into the pop-up.
        /// </summary>
        void _floorPlanManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case ("DoOpenPulloutPopup"):
                    {
                        DateTime pulloutdatetime = PADDataManager.GetDefaultDateTime(this.Loss.FranId);
                        lstLevels.Focus();
                        this.pupPulloutMesssage.IsOpen = FloorPlanManager.DoOpenPulloutPopup;

                        if (!FloorPlanManager.DoOpenPulloutPopup)
                            pupAirmoverCounters.IsOpen = false;
                    }
                    break;

                case ("DoPulloutWarningMessage"):
                    {
                        this.txtPullOutWarningMsg.Text = FloorPlanManager.DoPulloutWarningMessage;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the air-mover counts sent by the manager and opens or closes the counter pop-up
        /// according to doOpenPopup.
        /// </summary>
        private void FloorPlanAirMoverAdded(double min, double max, double actual, double activeamcount, bool doOpenPopup)
        {
            pupAirmoverCounters.IsOpen = doOpenPopup;

            // PSI-295 
            if (max < 0)
            {
                max = 0;
            }

            if (min < 0)
            {
                min = 0;
            }

            if (actual < 0)
            {
                actual = 0;
            }
            if (activeamcount < 0)
            {
                activeamcount = 0;
            }

            this.tbMaximum.Text = max.ToString();
            this.tbMinimum.Text = min.ToString();
            this.tbActual.Text = actual.ToString();
            this.tbActive.Text = activeamcount.ToString();
        }

        /// <summary>
        /// Stores the selected equipment data where the equipment module can read it, then asks the
        /// host to switch to that module.
        /// </summary>
        private void _floorPlanManager_FloorEquipmentsSelected(object sender, EQEventArgs e)
        {
            DataAccessors.WindowFactory.CurrentEquipmentInvokerData = e;

            if (LoadContentMethod != null)
                LoadContentMethod("EQUIPMENT");
        }

        /// <summary>
        /// Publishes the clicked floor data through WindowFactory.CurrentFloorSelection before
        /// asking the host to open the named module, so the module can read the selection when it
        /// loads.
        /// </summary>
        private void _floorPlanManager_FloorOpenLossModule(object sender, FloorEventArgs e)
        {
            if (WindowFactory.CurrentFloorSelection == null)
                WindowFactory.CurrentFloorSelection = e.CurrentFloorData;
            else
                WindowFactory.CurrentFloorSelection.CurrentFloorObject = e.CurrentFloorData.CurrentFloorObject;

            DataAccessors.WindowFactory.CurrentFloorSelection = e.CurrentFloorData;
            if (LoadContentMethod != null)

                LoadContentMethod(e.ModuleName);
        }

        #region FloorPlanManager events

        /// <summary>
        /// Shows the manager's LastError as an error message.
        /// </summary>
        private void FloorPlanManager_ErrorOccurred(object sender, EventArgs e)
        {
            try
            {
                OnInvokeMessage(FloorPlanManager.LastError, MessageSensitivity.Error);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// While a level loads, the list and the planner are disabled so the user cannot switch
        /// levels mid-load. ResetFloorPlanner runs first so that the edit and delete buttons still
        /// follow whether levels exist.
        /// </summary>
        private void FloorPlanManager_BeforeLoading(object sender, EventArgs e)
        {
            try
            {
                lstLevels.IsEnabled = false;

                // The loading text is built from two resource strings around the level name, for
                // example "<loading> Main Level -<wait>".
                OnInvokeMessage(string.Format(Application.Current.Resources["rKeyloadingmsg"] as string + " {0} -" + Application.Current.Resources["rKeywaitmsg"], Model.CurrentLevel.LevelName), MessageSensitivity.Information);

                ResetFloorPlanner();

                floorPlannerContainer.IsEnabled = false;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Clears the status line with an empty confirmation message, re-enables the list and the
        /// planner, and redraws the loaded plan.
        /// </summary>
        private void FloorPlanManager_AfterLoaded(object sender, EventArgs e)
        {
            try
            {
                this.OnInvokeMessage("", MessageSensitivity.Confirmation);

                floorPlannerContainer.IsEnabled = true;
                lstLevels.IsEnabled = true;
                FloorPlanManager.RefreshFloorPlan();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        #endregion

        /// <summary>
        /// Puts the manager's planner control into the host container and sets the shared static
        /// FloorPlannerConstants.FloorColor from the "floorgridcolor" resource string. A missing or
        /// unparsable resource throws to the caller.
        /// </summary>
        private void AddFloorPlannerControl()
        {
            floorPlannerContainer.Child = FloorPlanManager.FloorPlannerControl;

            System.Drawing.ColorConverter colorConvertor = new System.Drawing.ColorConverter();

            FloorPlannerConstants.FloorColor = (System.Drawing.Color)colorConvertor.ConvertFromString(this.Resources["floorgridcolor"] as string);
        }

        /// <summary>
        /// A selection index of -1, for example while the list is being rebound, is ignored.
        /// Otherwise the selected level becomes current and is published through WindowFactory.
        /// </summary>
        private void lstLevels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lock (locker)
                {
                    if (lstLevels.SelectedIndex != -1)
                    {
                        Model.CurrentLevel = lstLevels.SelectedItem as LevelItem;

                        string levelId = Model.CurrentLevel.LevelId;

                        // With the classic plan available, the tab is picked from stored data. A
                        // level with level details, or with neither level details nor area
                        // details, goes to the floor plan, and a level with only area details goes
                        // to the sketch-area tab.
                        if(IsClassicAvailable)
                        {
                            int count = PADDataManager.DataUtil.CommonDataUtils.GetLevelDetails(levelId);

                            if (count <= 0)
                            {
                                count = PADDataManager.DataUtil.CommonDataUtils.GetAreaDetails(levelId);

                                if (count > 0)
                                    rbSketchArea.IsChecked = true;
                                else
                                    rbFloorPlan.IsChecked = true;
                            }
                            else
                                rbFloorPlan.IsChecked = true;
                        }                       

                        WindowFactory.CurrentFloorSelection = new CurrentFloorSelection() { LevelId = levelId };

                        // The floor plan is loaded asynchronously for a non-empty level id; the
                        // manager's BeforeLoading and AfterLoaded events handle the enabling
                        // around the load.
                        if (CurrentTab.Equals(FloorPlanMode.FloorPlan))
                        {
                            string lossId = PADDataManager.CurrentLossId;

                            if (string.IsNullOrEmpty(levelId))
                                return;

                            FloorPlanManager.LevelId = levelId;

                            FloorPlanManager.LoadAsync(levelId);
                                
                        }

                        if (CurrentTab.Equals(FloorPlanMode.SketchPad) || CurrentTab.Equals(FloorPlanMode.RoomDefinitions))
                        {
                            // The sketch is redrawn only after icMainImage has raised Loaded,
                            // because OnLevelSelected works on that canvas.
                            if (IsImageLoaded)
                                OnLevelSelected();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        public FloorPlanMode CurrentTab
        {
            get { return _currentTab; }
            set { _currentTab = value; }
        }

        public string Mode { get; set; }

        /// <summary>
        /// Clears the note box, stores the normalised mode, and opens the pop-up, whose Opened
        /// handler then shapes the fields for that mode.
        /// </summary>
        private void CallPopup(string status)
        {
            txtNote.SetText("");
            Mode = status.Trim().ToUpper();
            pupAddLevel.IsOpen = true;
        }

        private void PopulateLevelNames()
        {
            try
            {
                cboLevels.DataContext = Model.LevelDetailItems;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Creates a level from the combo text and the note. An empty or whitespace-only name is
        /// refused with a message and focus returns to the combo. On success the new level is
        /// selected and its plan is loaded using the id returned by AddNewLevel.
        /// </summary>
        private void CallLevelCreate()
        {
            try
            {
                if (Loss != null)
                {
                    string levelName = cboLevels.Text.Trim();

                    if (string.IsNullOrEmpty(levelName))
                    {
                        OnInvokeMessage(Application.Current.Resources["rKeylevelnname"] as string, MessageSensitivity.Error);
                        cboLevels.Focus();
                        return;
                    }

                    string lossId = Loss.GlobalId;

                    string description = txtNote.GetText();

                    LevelItem level = new LevelItem() { LevelName = levelName, LevelDescription = description, CurrentLoss = Loss };

                    ReturnMessage<string> exceptionLevel = Model.AddNewLevel(level);

                    if (!exceptionLevel.Status)
                        wndMessageBox.Instance.ShowError(this, exceptionLevel.ExceptionMessage);
                    else
                    {
                        Model.CurrentLevel = level;

                        lstLevels.DataContext = Model.LevelItems;
                        lstLevels.IsEnabled = true;
                        lstLevels.SelectedItem = Model.CurrentLevel;

                        FloorPlanManager.LoadAsync(exceptionLevel.ReturnValue);

                        floorPlannerContainer.IsEnabled = true;
                        brdFloorPlan.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Resets the pop-up to its add layout and then adjusts it by mode. Edit pre-fills the
        /// current level's name and description, and delete hides both inputs and only shows the
        /// confirmation text.
        /// </summary>
        private void pupAddLevel_Opened(object sender, EventArgs e)
        {
            try
            {
                PopulateLevelNames();

                cboLevels.Text = "";
                cboLevels.IsEnabled = true;
                cboLevels.Visibility = Visibility.Visible;
                txtNote.Visibility = Visibility.Visible;

                switch (Mode.ToUpper())
                {
                    case (CON_ADD_MODE):
                        cboLevels.IsEnabled = true;
                        lblnote.Text = Application.Current.Resources["rKeydescription"] as string;
                        break;

                    case (CON_EDIT_MODE):
                        cboLevels.Text = Model.CurrentLevel.LevelName;
                        cboLevels.IsEnabled = true;
                        lblnote.Text = Application.Current.Resources["rKeydescription"] as string;
                        txtNote.Focus();
                        txtNote.SetText(Model.CurrentLevel.LevelDescription);
                        break;

                    case (CON_DELETE_MODE):
                        cboLevels.Visibility = Visibility.Collapsed;
                        txtNote.Visibility = Visibility.Collapsed;
                        lblnote.Text = Application.Current.Resources["rKeydeletelevel"] as string;
                        bg_Grid.Margin = new Thickness(25, 0, 25, 20);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Names longer than 50 characters are refused for every mode before any change is made.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cboLevels.Text.Length > 50)
                {
                    wndMessageBox.Instance.ShowMessage("Name cannot contain more than 50 characters.");
                    return;
                }

                switch (Mode.ToUpper())
                {
                    case (CON_EDIT_MODE):

                        if (Model.CurrentLevel != null)
                        {
                            // A name already used by another level is refused only when the
                            // description is unchanged, so a rename to an existing name goes
                            // through if the description is edited too.
                            if (Model.IsCurrentLevelNameExists(cboLevels.Text, Model.CurrentLevel))
                            {
                                string description = txtNote.GetText();

                                if (Model.CurrentLevel.LevelDescription.Equals(description))
                                {
                                    OnInvokeMessage("Level with same name already exists!", MessageSensitivity.Information);
                                    return;
                                }
                            }

                            Model.CurrentLevel.LevelName = cboLevels.Text;
                            Model.CurrentLevel.LevelDescription = txtNote.GetText();

                            ReturnMessage<bool> exceptionMessage = Model.SaveCurrentLevel();
                            if (!exceptionMessage.Status)
                                wndMessageBox.Instance.ShowError(this, exceptionMessage.ExceptionMessage);
                            else
                                OnUpdateWorkflowStatus();

                            // The list is unbound and rebound so that it shows the edited name,
                            // and then the edited level is selected again.
                            lstLevels.SelectedItem = null;
                            lstLevels.DataContext = null;
                            lstLevels.DataContext = Model.LevelItems;
                            lstLevels.SelectedItem = Model.CurrentLevel;
                        }
                        break;

                    case (CON_DELETE_MODE):
                        if (Model.CurrentLevel != null)
                        {
                            // After the deletion the list follows the model's new current level.
                            // When no levels remain, the level id is blanked, an empty plan is
                            // loaded, and the list is disabled.
                            Model.DeleteCurrentLevel();

                            lstLevels.SelectedItem = Model.CurrentLevel;

                            if (Model.LevelItems.Count == 0)
                            {
                                Model.CurrentLevel.LevelId = string.Empty;
                                FloorPlanManager.Load(string.Empty);
                                lstLevels.IsEnabled = false;
                                lstLevels.SelectedItem = null;
                            }
                        }
                        break;

                    default:
                        CallLevelCreate();
                        break;
                }

                // Edit, delete and the planner are enabled only when the list still has levels
                // after the action; the pop-up is then closed.
                bool isLevelExists = lstLevels.Items.Count > 0;

                btnEditLevel.IsEnabled = isLevelExists;
                btnDeleteLevel.IsEnabled = isLevelExists;
                floorPlannerContainer.IsEnabled = isLevelExists;

                pupAddLevel.IsOpen = false;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            cboLevels.Text = "";
            txtNote.SetText("");
            pupAddLevel.IsOpen = false;
        }

        private void btnAddLevel_Click(object sender, RoutedEventArgs e)
        {
            CallPopup(CON_ADD_MODE);
        }

        private void btnEditLevel_Click(object sender, RoutedEventArgs e)
        {
            CallPopup(CON_EDIT_MODE);
        }

        /// <summary>
        /// Offers to save an unsaved sketch and updates the workflow status; the loss's Dirty flag
        /// is restored afterwards to its value from before these steps.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isDirty = PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Dirty;

                CallSave();
                OnUpdateWorkflowStatus();

                PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(isDirty);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// For each level and area of the loss, moisture areas are created when the area has none,
        /// and inside-wall moisture areas are requested for every area. A failure in that inner
        /// call only skips that area, while any other failure stops the whole pass silently.
        /// </summary>
        private void CreateMoistureAreas()
        {
            try
            {
                PADDataManager.DataUtil.LossExplorer.CurrentLossId = Loss.GlobalId;

                Levels levels = PADDataManager.DataUtil.LossExplorer.LevelUtils.GetLevels(LossId);

                foreach (Level level in levels)
                {
                    Areas areas = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreas(level.Id);

                    foreach (Area area in areas)
                    {
                        MoistureMappingManager manager = new MoistureMappingManager();
                        manager.DBFactory = PADDataManager.DataUtil.DBFactory;
                        if (!area.HasMoistureAreas)
                        {
                            manager.CreateMoistureAreas(area.ParentId, area.AreaId);
                        }

                        try
                        {
                            manager.CreateInsideWallMoistureAreas(area.AreaId, 100, PADDataManager.DataUtil.DBFactory);
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        private void pupProperties_Opened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the "FloorBackground" resource as a drawing colour. When the key is missing the
        /// null value cannot be unboxed, or when the value has another type the cast fails, and in
        /// both cases the getter falls back to white.
        /// </summary>
        public System.Drawing.Color FloorBackground
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)this.Resources["FloorBackground"];
                }
                catch
                {
                    return System.Drawing.Color.White;
                }
            }
        }

        /// <summary>
        /// Same lookup and fallback pattern for "FloorCeiling", with silver as the fallback.
        /// </summary>
        public System.Drawing.Color FloorNCeilingColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)this.Resources["FloorCeiling"];
                }
                catch
                {
                    return System.Drawing.Color.Silver;
                }
            }
        }

        /// <summary>
        /// Same lookup and fallback pattern for "FloorWall", with light blue as the fallback.
        /// </summary>
        public System.Drawing.Color WallBackground
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)this.Resources["FloorWall"];
                }
                catch
                {
                    return System.Drawing.Color.LightBlue;
                }
            }
        }

        /// <summary>
        /// Checks or unchecks every dry-chamber area through the manager.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            FloorPlanManager.CheckAllDryChamberAreas(true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            FloorPlanManager.CheckAllDryChamberAreas(false);
        }

        private void pupProperties_Opened_1(object sender, EventArgs e)
        {
            lstLevels.Focus();
        }

        private void pupAirMovers_Opened(object sender, EventArgs e)
        {
            lstLevels.Focus();
        }

        public Action UpdateWorkflowStatus { get; set; }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private void pupDehus_Opened(object sender, EventArgs e)
        {
            lstLevels.Focus();
        }

        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        {
        }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        {
        }

        private void txtEMCValue_txtChangeEvent(string textContent)
        {
        }

        /// <summary>
        /// Checks or unchecks only the current dry-chamber areas through the manager.
        /// </summary>
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            FloorPlanManager.CheckCurrentDryChamberAreas(true);
        }

        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            FloorPlanManager.CheckCurrentDryChamberAreas(false);
        }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        public Action<UIElement> LoadFloorPlanClassic { get; set; }

        private void btnCloseMM_Click(object sender, RoutedEventArgs e)
        {
            this.pupMoistureDescription.IsOpen = false;
        }

        /// <summary>
        /// Opening the moisture description also opens the pullout pop-up with the pickers reset to
        /// the default time.
        /// </summary>
        private void pupMoistureDescription_Opened(object sender, EventArgs e)
        {
            this.pupPulloutMesssage.IsOpen = true;
            lstLevels.Focus();
            ResetPulloutStopTime();
        }

        public bool AllowTSChange { get; set; }

        /// <summary>
        /// Accepts the picked pullout date and time only if it is not later than now; the manager
        /// then takes the value and closes the pop-up through DoOpenPulloutPopup. A future time
        /// only shows a message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime CurrentDateTime = DateTime.Now;

                DateTime pulloutdatetime = GetPulloutDateTime(this.dpTimestampDate.SelectedDate, this.tpTimestampTime.SelectedDateTime);

                if (pulloutdatetime <= CurrentDateTime)
                {
                    FloorPlanManager.CurrentSelectedDateTime = pulloutdatetime;
                    FloorPlanManager.DoOpenPulloutPopup = false;
                }
                else
                    OnInvokeMessage("Future datetime is not allowed", MessageSensitivity.Information);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Clears the manager's flag first, whose change notification also closes the air-mover
        /// counter pop-up, and then closes the pullout pop-up.
        /// </summary>
        private void btnPullOutClose_Click(object sender, RoutedEventArgs e)
        {
            this.FloorPlanManager.DoOpenPulloutPopup = false;

            this.pupPulloutMesssage.IsOpen = false;
        }

        private void btnAMCountClose_Click(object sender, RoutedEventArgs e)
        {
            this.pupAirmoverCounters.IsOpen = false;
        }

        /// <summary>
        /// With no date picked the result is DateTime.Now, whatever the time is. With a date only,
        /// the result is midnight of that date. For example, a chosen day with time 14:30:15.250
        /// becomes that day at 14:30:15.250, since only the time-of-day parts of the time value are
        /// added.
        /// </summary>
        private DateTime GetPulloutDateTime(DateTime? pulloutdate, DateTime? pullouttime)
        {
            DateTime date = DateTime.Now;

            if (pulloutdate.HasValue)
            {
                date = pulloutdate.Value;
                date = date.Date;

                if (pullouttime.HasValue)
                {
                    DateTime time = pullouttime.Value;
                    date = date.AddHours(time.Hour);
                    date = date.AddMinutes(time.Minute);
                    date = date.AddSeconds(time.Second);
                    date = date.AddMilliseconds(time.Millisecond);
                }
            }
            return date;
        }

        /// <summary>
        /// Layout exceptions from the hosted Windows Forms planner are marked as handled, so they
        /// are not thrown into WPF layout.
        /// </summary>
        private void floorPlannerContainer_LayoutError(object sender, System.Windows.Forms.Integration.LayoutExceptionEventArgs e)
        {
            e.ThrowException = false;
        }

        /// <summary>
        /// The radio button's Tag must be the name of a FloorPlanMode value; Enum.Parse throws here
        /// for any other text. Buttons without content return before the tab changes.
        /// </summary>
        private void rb_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            if (rb.Content == null) return;

            CurrentTab = (FloorPlanMode)Enum.Parse(typeof(FloorPlanMode), rb.Tag.ToString());

            // The list's selected level becomes current and is published, like a level selection,
            // before the new tab loads its content.
            Model.CurrentLevel = lstLevels.SelectedItem as LevelItem;

            string levelId = Model.CurrentLevel.LevelId;
            WindowFactory.CurrentFloorSelection = new CurrentFloorSelection() { LevelId = levelId };

            switch (CurrentTab)
            {
                // The floor-plan tab reloads the plan for a non-empty level id, and the two sketch
                // tabs redraw the sketch once the canvas has loaded.
                case FloorPlanMode.FloorPlan:

                    if (string.IsNullOrEmpty(levelId))
                        return;

                    FloorPlanManager.LoadAsync(levelId);
                    break;

                case FloorPlanMode.SketchPad:
                    if (IsImageLoaded)
                        OnLevelSelected();
                    break;

                case FloorPlanMode.RoomDefinitions:
                    if (IsImageLoaded)
                        OnLevelSelected();
                    break;
            }
        }

        private void rb_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Repeats the constructor's steps: it runs InitializeComponent again and merges the style
        /// dictionary a second time.
        /// </summary>
        private void LoadSketchPad()
        {
            InitializeComponent();

            ResourceDictionary resourceDictionary = Utils.GetStyleResource();

            if (resourceDictionary != null)
            {
                this.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }

        /// <summary>
        /// Fills the equipment combo with every equipment type for the current level, with no area
        /// filter. Nothing changes when there is no current level.
        /// </summary>
        private void ApplyEquipmentSource()
        {
            try
            {
                if (Model.CurrentLevel != null)
                {
                    EquipmentsModel equipmentsModel = new EquipmentsModel(this.Loss, this.Dispatcher, PADDataManager.DataUtil);

                    equipmentsModel.CurrentEquipmentType = "All";

                    equipmentsModel.CurrentAreaFilterItem = null;

                    cboEquipments.ItemsSource = equipmentsModel.LoadEquipments(new ObservableCollection<EquipmentDataItem>(), Model.CurrentLevel.LevelId);
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Starts from the signed-in user's FranId and primary account and replaces each with the
        /// loss's value, each in its own try, so that one failed lookup keeps its default. Every
        /// EQUIP_NM row maps to red, and a repeated name makes Dictionary.Add throw with nothing
        /// here to catch it.
        /// </summary>
        private Dictionary<string, Color> GetEquipments()
        {
            Dictionary<string, Color> _dicItems = new Dictionary<string, Color>();
            string fanId = UserData.FranId;
            string primaryaccount = UserData.PrimaryAccount;
            try
            {
                fanId = this.Loss.FranId;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            try
            {
                primaryaccount = this.Loss.PrimaryAccount;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            DataTable dtOtherTypes = PADDataManager.DataUtil.CommonDataUtils.GetOtherTypes(fanId, primaryaccount);

            foreach (DataRow row in dtOtherTypes.Rows)
            {
                string key = row["EQUIP_NM"].ToString();

                _dicItems.Add(key, Colors.Red);
            }

            return _dicItems;
        }

        /// <summary>
        /// Refreshes the area note box when the current area changes, and for AreaDescription
        /// changes that did not come from the box itself. The suppression flag is cleared after
        /// every notification, so it only ever skips one.
        /// </summary>
        private void fmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentArea"))
            {
                dsAreaNote.SetText(Model.AreaDescription);
            }

            if (e.PropertyName.Equals("AreaDescription") && !isAreaDescriptionSet)
                dsAreaNote.SetText(Model.AreaDescription);

            isAreaDescriptionSet = false;
        }

        private bool IsFloorChanged { get; set; }

        private bool isCurrentNoteSelected = false;

        /// <summary>
        /// The Changing notification for CurrentLevel comes before the old level is replaced, so
        /// CallSave can still offer to save the sketch of the level being left. Note changes from
        /// outside the note box are copied into it.
        /// </summary>
        private void fmodel_PropertyChanged(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentLevel"))
            {
                CallSave();
            }
            else if (e.PropertyName.Equals("CurrentNote") && !isCurrentNoteSelected)
            {
                txtNote.SetText(Model.CurrentNote);
            }

            isCurrentNoteSelected = false;
        }

        /// <summary>
        /// Asks to save only when the sketch has changed. The changed flag is cleared whatever the
        /// answer, so a "no" is not asked again for the same edits.
        /// </summary>
        private void CallSave()
        {
            if (IsFloorChanged)
            {
                bool? result = wndMessageBox.Instance.ShowConfirm("You have an unsaved floor diagram, do you want to save it now?");

                if (result.HasValue && result.Value)
                {
                    SaveCurrentImage_Click(icMainImage, null);
                }
            }
            IsFloorChanged = false;
        }

        /// <summary>
        /// Clears the canvas strokes and deletes every annotation. The annotations go through a
        /// temporary list because removing items from CurrentAnnotations while enumerating it would
        /// throw. The background image and canvas brush are reset before the stored sketch is
        /// loaded.
        /// </summary>
        private void OnLevelSelected()
        {
            icMainImage.Strokes.Clear();
            ObservableCollection<WPFWindow.ImageAnnotation> tempList = new ObservableCollection<WPFWindow.ImageAnnotation>();

            foreach (WPFWindow.ImageAnnotation item in Model.CurrentAnnotations)
            {
                item.Delete();
                tempList.Add(item);
            }

            foreach (WPFWindow.ImageAnnotation item in tempList)
                Model.CurrentAnnotations.Remove(item);

            Model.BackgroundImageBytes = this.BackgroundImage = null;
            icMainImage.Background = this.Resources["SketchPadBackground"] as Brush;

            ApplyEquipmentSource();

            // Redrawing needs a current level whose stored stroke has either Data or DataXml.
            if (Model != null && Model.CurrentLevel != null && Model.CurrentLevel.Stroke != null && (!string.IsNullOrEmpty(Model.CurrentLevel.Stroke.Data) || !string.IsNullOrEmpty(Model.CurrentLevel.Stroke.DataXml)))
            {
                InkCanvas icFloor = null;

                string xaml = string.Empty;

                try
                {
                    // DataXml is preferred and its escaped angle brackets are restored before
                    // deserialising. If DataXml is null, Replace throws, the catch logs it, xaml
                    // stays empty, and the plain Data XAML below is parsed instead.
                    xaml = Model.CurrentLevel.Stroke.DataXml;
                    xaml = xaml.Replace("&lt;", "<").Replace("&gt;", ">");

                    icFloor = new InkCanvas();

                    Utils.DeSerialize(xaml, icFloor);
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }

                if (string.IsNullOrEmpty(xaml))
                {
                    xaml = Model.CurrentLevel.Stroke.Data;

                    StringReader stringReader = new StringReader(xaml);
                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);
                    icFloor = (InkCanvas)System.Windows.Markup.XamlReader.Load(xmlReader);
                }

                icMainImage.Measure(icFloor.DesiredSize);
                icMainImage.Arrange(new Rect(icFloor.DesiredSize));

                // Strokes are copied one by one from the temporary canvas into the visible one.
                foreach (Stroke s in icFloor.Strokes)
                    icMainImage.Strokes.Add(s);

                // Annotations stored for this loss and level are recreated on the canvas and
                // tracked in CurrentAnnotations.
                Annotations annotions = new Annotations(this.Loss.GlobalId, Model.CurrentLevel.LevelId, PADDataManager.DataUtil.DBFactory);

                foreach (Annotation ann in annotions)
                {
                    this.AddAnnotation(icMainImage, ann);
                }

                // Stored background bytes are decoded from a memory stream and used as the canvas
                // brush, replacing the default sketch pad background.
                if (Model.CurrentLevel.Stroke.BackgroundImage != null)
                {
                    System.IO.MemoryStream memorystream = new System.IO.MemoryStream(Model.CurrentLevel.Stroke.BackgroundImage);
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memorystream;
                    bitmapImage.EndInit();
                    icMainImage.Background = new ImageBrush(bitmapImage);
                }
            }
        }

        /// <summary>
        /// Rebuilds one stored annotation at its saved point, moved by -4,-4 as new annotations are
        /// on click, with the annotation and editor styles from this control's resources.
        /// </summary>
        private void AddAnnotation(InkCanvas currentInk, Annotation annotation)
        {
            Point annotationPosition = new Point(annotation.Row.AnnotationPointX, annotation.Row.AnnotationPointY);

            annotationPosition.Offset(-4, -4);

            Style imageAnnotation = this.Resources["AnnotationStyle"] as Style;

            Style imageAnnotationEditor = this.Resources["AnnotationEditorStyle"] as Style;

            WPFWindow.ImageAnnotation ia = WPFWindow.ImageAnnotation.Create(annotation.AnnotationId, currentInk, annotationPosition, imageAnnotation, imageAnnotationEditor);

            ia.Text = annotation.Text;

            Model.CurrentAnnotations.Add(ia);
        }

        public bool IsTextMode { get; set; }

        /// <summary>
        /// Each tool radio button carries an InkCanvasEditingMode in its Tag. Choosing one returns
        /// the shape tool to freehand, and only the button whose tooltip is "Text" turns on
        /// annotation placement by click.
        /// </summary>
        private void rad_Click(object sender, RoutedEventArgs e)
        {
            RadioButton sender1 = sender as RadioButton;
            IsTextMode = false;

            CurrentType = ShapeType.FreeHand;
            icMainImage.EditingMode = (InkCanvasEditingMode)sender1.Tag;

            if (sender1.ToolTip.Equals("Text"))
            {
                IsTextMode = true;
            }
        }

        public Stroke CurrentStroke { get; set; }

        public bool StrokeCollectionStarted { get; set; }

        public StylusPoint StartStylusPoint { get; set; }

        #region undo & redo properties

        /// <summary>
        /// Both stacks are created on first read, so these getters never return null.
        /// </summary>
        public Stack<Stroke> UndoStrokes
        {
            get
            {
                _undoStrokes = _undoStrokes ?? new Stack<Stroke>();
                return _undoStrokes;
            }
        }

        public Stack<Stroke> RedoStrokes
        {
            get
            {
                _redoStrokes = _redoStrokes ?? new Stack<Stroke>();
                return _redoStrokes;
            }
        }

        /// <summary>
        /// Past ten entries the stack is rebuilt from its ten newest strokes. Take(10) reads from
        /// the top and Reverse pushes the oldest first, so order is kept. For example, 11 entries
        /// become 10 and the push makes 11, which means the stack never holds more than 11.
        /// </summary>
        public void AddUndoStroke(Stroke currentStroke)
        {
            if (UndoStrokes.Count > 10) _undoStrokes = new Stack<Stroke>(UndoStrokes.Take(10).Reverse());
            UndoStrokes.Push(currentStroke);
        }

        /// <summary>
        /// Same trimming rule for the redo stack before pushing.
        /// </summary>
        public void DeleteUndoStroke(Stroke currentStroke)
        {
            if (RedoStrokes.Count > 10) _redoStrokes = new Stack<Stroke>(RedoStrokes.Take(10).Reverse());

            RedoStrokes.Push(currentStroke);
        }

        #endregion undo & redo properties

        /// <summary>
        /// Uses the chosen width for both pen width and height, keeping the current colour and
        /// highlighter setting. The eraser is five times the pen size, so a width of 2 gives a 10
        /// by 10 eraser.
        /// </summary>
        private void cmbWidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DrawingAttributes drawingAttributes = new DrawingAttributes();

            double width = Convert.ToDouble(cmbWidth.SelectedItem);
            double height = Convert.ToDouble(cmbWidth.SelectedItem);
            drawingAttributes.Width = width;
            drawingAttributes.Height = height;

            drawingAttributes.Color = icMainImage.DefaultDrawingAttributes.Color;
            drawingAttributes.IsHighlighter = icMainImage.DefaultDrawingAttributes.IsHighlighter;
            icMainImage.DefaultDrawingAttributes = drawingAttributes;

            icMainImage.EraserShape = new RectangleStylusShape(width * 5, height * 5);
            // WPF only applies a new EraserShape when EditingMode changes, so the mode is switched
            // to None and back.
            InkCanvasEditingMode flag = icMainImage.EditingMode;
            icMainImage.EditingMode = InkCanvasEditingMode.None;
            icMainImage.EditingMode = flag;

            CurrentAttributes = drawingAttributes;
        }

        public DrawingAttributes CurrentAttributes { get; set; }

        /// <summary>
        /// Create the color picker grid from a list of color found in the Brushes class
        /// </summary>
        private void createGridOfColor()
        {
            // One swatch for each public static property of System.Windows.Media.Brushes, each of
            // which returns a SolidColorBrush, laid out in the ugColors grid.
            PropertyInfo[] listBrushes = typeof(System.Windows.Media.Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (PropertyInfo info in listBrushes)
            {
                Border border = new Border();
                border.Background = (SolidColorBrush)info.GetValue(null, null);
                border.BorderBrush = Brushes.Transparent;
                border.MouseDown += new MouseButtonEventHandler(ColorPicker_MouseDown);
                ugColors.Children.Add(border);
            }
        }

        /// <summary>
        /// Current select color name
        /// </summary>
        private Color SelectedColor
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the clicked swatch with a black border, makes its colour the stroke colour and the
        /// pen colour, shows it on the toggle button, and unchecks that button.
        /// </summary>
        private void ColorPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border border = (Border)sender;
                border.BorderBrush = new SolidColorBrush(Colors.Black);
                border.BorderThickness = new Thickness(1d);

                SolidColorBrush scb = (SolidColorBrush)border.Background;

                SelectedColor = scb.Color;
                icMainImage.DefaultDrawingAttributes.Color = scb.Color;
                tbtnselectedColor.Background = new SolidColorBrush(icMainImage.DefaultDrawingAttributes.Color);

                tbtnselectedColor.IsChecked = false;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Delegate passed to Model.SaveCurrentImage. It renders the sketch to a JPEG at the given
        /// path, then stores the strokes and the canvas XAML through the model and saves each
        /// annotation. It returns the path, or an empty string after showing the error.
        /// </summary>
        private string Save(string img)
        {
            // The scroll viewer is moved to its origin so the rendered bitmap starts at the canvas
            // origin; the earlier offsets are put back once the JPEG is written.
            double offsetX = svDrawingPane.HorizontalOffset;

            svDrawingPane.ScrollToHome();

            double offSetY = svDrawingPane.VerticalOffset;
            svDrawingPane.ScrollToLeftEnd();

            int dx = Convert.ToInt32(icMainImage.Margin.Left);
            int dy = Convert.ToInt32(icMainImage.Margin.Top);

            try
            {
                string fileName = img;

                // The JPEG is only written when the path passes the whitelist check and the file
                // already exists; FileMode.Create then truncates and overwrites it. Otherwise
                // nothing is saved and the path is still returned.
                if(PADDataManager.DataUtil.CommonDataUtils.Whitelist_Path_Validation(fileName))
                {
                    if (File.Exists(fileName))
                    {
                        using (FileStream fs = new FileStream(Path.GetFullPath(fileName), FileMode.Create, FileAccess.Write))
                        {
                            int width = (int)icMainImage.ActualWidth;
                            int height = (int)icMainImage.ActualHeight;

                            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 0, 0, PixelFormats.Default);

                            // The bitmap has the canvas's size and first receives the border that
                            // holds the canvas, then a second visual with each non-empty
                            // annotation text drawn in 12-point black Arial at its position.
                            bmp.Render(brdMainImage);

                            DrawingVisual visual = new DrawingVisual();

                            DrawingContext context = visual.RenderOpen();

                            foreach (ImageAnnotation note in Model.CurrentAnnotations)
                            {
                                if (!string.IsNullOrEmpty(note.Text))
                                {
                                    FormattedText text = new FormattedText(note.Text, System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black);
                                    context.DrawText(text, note.ImageAnnotationPosition);
                                }
                            }

                            context.Close();

                            bmp.Render(visual);

                            var encoder = new JpegBitmapEncoder();

                            encoder.Frames.Add(BitmapFrame.Create(bmp));

                            encoder.Save(fs);

                            fs.Close();

                            svDrawingPane.ScrollToHorizontalOffset(offsetX);
                            svDrawingPane.ScrollToVerticalOffset(offSetY);

                            Brush tempBrush = icMainImage.Background;

                            // The background brush is removed while the canvas is written as XAML,
                            // so the stored markup does not carry the image; the image is saved
                            // separately as bytes. The brush is restored on both the success and
                            // the failure path.
                            icMainImage.Background = null;

                            try
                            {
                                string xaml = Utils.Serialize(this.icMainImage.Strokes, this.icMainImage.ActualWidth, this.icMainImage.ActualHeight);

                                string xamlString = xaml;

                                string xaml2 = System.Windows.Markup.XamlWriter.Save(icMainImage);

                                Model.SaveFloorPlan(xamlString, xaml2, BackgroundImage);
                            }
                            catch (Exception ex)
                            {
                                LogExtensions.LogThis(ex);
                                icMainImage.Background = tempBrush;
                                throw;
                            }
                            icMainImage.Background = tempBrush;

                            // Each annotation is saved with its text, position, loss and level.
                            // When the store reports the record exists, its id is copied back so
                            // later saves update that record.
                            foreach (WPFWindow.ImageAnnotation item in Model.CurrentAnnotations)
                            {
                                Annotation annotation = new Annotation(item.AnnotationId, PADDataManager.DataUtil.DBFactory);

                                annotation.Text = item.Text;
                                annotation.PositionX = item.ImageAnnotationPosition.X;
                                annotation.PositionY = item.ImageAnnotationPosition.Y;
                                annotation.LossId = this.Loss.GlobalId;
                                annotation.LevelId = Model.CurrentLevel.LevelId;
                                annotation.Save();

                                if (annotation.IsExists)
                                    item.AnnotationId = annotation.AnnotationId;
                            }
                        }
                    }
                }              

                return img;
            }
            catch (Exception e)
            {
                wndMessageBox.Instance.ShowError(this, e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Passes the chosen background bytes to the model before saving. When the model reports
        /// failure, the changed flag stays set so that CallSave will ask again.
        /// </summary>
        private void SaveCurrentImage_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                Model.BackgroundImageBytes = this.BackgroundImage;
                if (!Model.SaveCurrentImage(Save))
                    return;
                IsFloorChanged = false;

                OnInvokeMessage("Floor saved successfully", MessageSensitivity.Confirmation);
            }
        }

        /// <summary>
        /// Only in text mode does a left click place an annotation, set 4 pixels up and left of the
        /// click. Status comes from the Tag of the combo that switched to text mode. "A" uses the
        /// chosen area type, "E" uses the chosen equipment's name and its colour code, and any
        /// other status leaves the text empty.
        /// </summary>
        private void icMainImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsTextMode) return;

            InkCanvas canvas = sender as InkCanvas;
            Point currentPoint = e.GetPosition(canvas);
            // Adjust the annotation position so that we can click the left-of-center
            // of the text box and then start typing.
            currentPoint.Offset(-4, -4);
            Style imageAnnotation = this.Resources["AnnotationStyle"] as Style;
            Style imageAnnotationEditor = this.Resources["AnnotationEditorStyle"] as Style;

            ImageAnnotation inkAnnotation = ImageAnnotation.Create(string.Empty, canvas, currentPoint, imageAnnotation, imageAnnotationEditor);

            switch (Status)
            {
                case "A":
                    inkAnnotation.Text = Convert.ToString(cboItem.SelectedItem);
                    // The selection is cleared so the next click does not reuse the same area
                    // type.
                    cboItem.SelectedItem = null;
                    break;

                case "E":

                    EquipmentDataItem eq = cboEquipments.SelectedItem as EquipmentDataItem;
                    if (eq == null) break;
                    inkAnnotation.Text = (eq).EquipmentName;
                    LossEquipments equipments = new LossEquipments(PADDataManager.DataUtil);

                    string colorCode = equipments.GetEquipmentColorCode(eq.EnumerationType.ToString());

                    // A colour code that ColorConverter cannot parse is logged, and the annotation
                    // keeps its default background.
                    try
                    {
                        Color eqColor = (Color)ColorConverter.ConvertFromString(colorCode);
                        inkAnnotation.BackgroundBrush = new SolidColorBrush(eqColor);
                    }
                    catch (Exception ex)
                    {
                        LogExtensions.LogThis(ex);
                    }

                    cboEquipments.SelectedItem = null;
                    break;
            }

            // Every click in text mode adds an annotation and marks the sketch as changed, even
            // when no equipment was chosen.
            Model.CurrentAnnotations.Add(inkAnnotation);
            IsFloorChanged = true;
        }

        /// <summary>
        /// Strokes drawn with no level selected only produce a message and are not tracked for undo
        /// or marked as changed.
        /// </summary>
        private void icMainImage_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (lstLevels.SelectedItem == null)
                OnInvokeMessage("Level not found", MessageSensitivity.Information);
            else
            {
                if (IsDrawingModeStarted)
                {
                    CurrentStroke = CurrentStroke ?? e.Stroke;

                    if (CurrentStroke.StylusPoints.Count > 0)
                    {
                        StartStylusPoint = CurrentStroke.StylusPoints[0];
                        // The stroke was drawn in the light-gray preview colour set on mouse-down.
                        // Here it gets the chosen colour and, for the line tools, is reduced to
                        // its end points.
                        RecalculateStylusPoints(e.Stroke, SelectedColor);
                        IsDrawingModeStarted = false;
                    }
                }

                // The dragged preview shape is removed now that the real stroke exists.
                if (TemporaryDraw != null)
                {
                    if (icMainImage.Children.Contains(TemporaryDraw))
                        icMainImage.Children.Remove(TemporaryDraw);

                    TemporaryDraw = null;
                }
                IsFloorChanged = true; ;
                AddUndoStroke(e.Stroke);
            }
        }

        /// <summary>
        /// Pop on an empty stack throws InvalidOperationException, which is logged, so redo with
        /// nothing to redo changes nothing. A redone stroke goes straight back onto the undo stack
        /// without the ten-entry trim.
        /// </summary>
        private void rad_RedoClick(object sender, RoutedEventArgs e)
        {
            if (RedoStrokes != null)
            {
                try
                {
                    Stroke tempStroke = RedoStrokes.Pop();
                    icMainImage.Strokes.Add(tempStroke);
                    UndoStrokes.Push(tempStroke);
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }
            }
        }

        /// <summary>
        /// Same pattern in the other direction: the stroke is taken off the canvas and kept for
        /// redo, and an empty undo stack only logs.
        /// </summary>
        private void rad_UndoClick(object sender, RoutedEventArgs e)
        {
            if (UndoStrokes != null)
            {
                try
                {
                    Stroke tempStroke = UndoStrokes.Pop();
                    icMainImage.Strokes.Remove(tempStroke);
                    RedoStrokes.Push(tempStroke);
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }
            }
        }

        /// <summary>
        /// Strokes with fewer than two points are left as drawn. The stroke is recorded as
        /// SelectedStroke and given currentColor before any reshaping.
        /// </summary>
        private void RecalculateStylusPoints(Stroke stroke, Color currentColor)
        {
            if (stroke.StylusPoints.Count <= 1) return;

            double startX = stroke.StylusPoints[0].X;
            double startY = stroke.StylusPoints[0].Y;
            double endX = stroke.StylusPoints[stroke.StylusPoints.Count - 1].X;
            double endY = stroke.StylusPoints[stroke.StylusPoints.Count - 1].Y;

            SelectedStroke = stroke;
            stroke.DrawingAttributes.Color = currentColor;

            switch (CurrentType)
            {
                case ShapeType.StraightLine:
                    // Snaps to the dominant axis. From (10,10) to (60,25) the x distance of 50 is
                    // at least the y distance of 15, so the end becomes (60,10) and the line is
                    // horizontal. Equal distances also snap horizontally.
                    if (Math.Abs(startX - endX) >= Math.Abs(startY - endY))
                        endY = startY;
                    else
                        endX = startX;

                    ClearJunkPoints(stroke);
                    StylusPoint sp = new StylusPoint(endX, endY);
                    stroke.StylusPoints.Add(sp);

                    break;

                // A plain line keeps only the first and last points of the freehand path.
                case ShapeType.Line:
                    ClearJunkPoints(stroke);
                    StylusPoint sp2 = new StylusPoint(endX, endY);
                    stroke.StylusPoints.Add(sp2);
                    break;
            }
        }

        /// <summary>
        /// Removes every point except the first, copying them out first so the collection is not
        /// changed while it is being read; callers then add the single end point.
        /// </summary>
        private void ClearJunkPoints(Stroke stroke)
        {
            List<StylusPoint> points = new List<StylusPoint>();
            for (int i = 1; i < stroke.StylusPoints.Count; i++)
                points.Add(stroke.StylusPoints[i]);

            foreach (StylusPoint point in points)
                stroke.StylusPoints.Remove(point);
        }

        private void radLine_Click(object sender, RoutedEventArgs e)
        {
            RadioButton sender1 = sender as RadioButton;
            IsTextMode = false;

            CurrentType = ShapeType.Line;
            icMainImage.EditingMode = InkCanvasEditingMode.Ink;
        }

        private void radStLine_Click(object sender, RoutedEventArgs e)
        {
            RadioButton sender1 = sender as RadioButton;
            IsTextMode = false;

            CurrentType = ShapeType.StraightLine;
            icMainImage.EditingMode = InkCanvasEditingMode.Ink;
        }

        public Stroke SelectedStroke { get; set; }

        /// <summary>
        /// Every press on the canvas starts a new drawing gesture from this point and draws the
        /// provisional ink in light gray until the stroke is collected.
        /// </summary>
        private void icMainImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DrawPointStart = e.GetPosition(icMainImage);
            icMainImage.DefaultDrawingAttributes.Color = Colors.LightGray;
            IsDrawingModeStarted = true;
        }

        private void icMainImage_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Updates the preview shape while the gesture is active; freehand draws no preview.
            if (IsDrawingModeStarted)
            {
                Point currentPoint = e.GetPosition(icMainImage);
                switch (CurrentType)
                {
                    case ShapeType.Line:
                        // The Line preview is created once per gesture and then moved from the
                        // start point to the pointer.
                        if (TemporaryDraw == null)
                        {
                            TemporaryDraw = new System.Windows.Shapes.Line();
                            icMainImage.Children.Add(TemporaryDraw);
                        }
                        //line
                        System.Windows.Shapes.Line curren_line = TemporaryDraw as System.Windows.Shapes.Line;
                        curren_line.Stroke = Brushes.Black;
                        curren_line.StrokeThickness = 3;
                        curren_line.X1 = DrawPointStart.X;
                        curren_line.X2 = currentPoint.X;
                        curren_line.Y1 = DrawPointStart.Y;
                        curren_line.Y2 = currentPoint.Y;
                        System.Windows.Controls.Canvas.SetLeft(curren_line, DrawPointStart.X);
                        System.Windows.Controls.Canvas.SetTop(curren_line, DrawPointStart.Y);

                        break;

                    case ShapeType.StraightLine:

                        if (TemporaryDraw == null)
                        {
                            TemporaryDraw = new System.Windows.Shapes.Line();
                            icMainImage.Children.Add(TemporaryDraw);
                        }

                        //straight line
                        System.Windows.Shapes.Line curren_straight_line = TemporaryDraw as System.Windows.Shapes.Line;

                        double x1 = DrawPointStart.X;
                        double x2 = currentPoint.X;
                        double y1 = DrawPointStart.Y;
                        double y2 = currentPoint.Y;

                        // Uses the same dominant-axis rule as RecalculateStylusPoints, so the
                        // preview matches the final straight stroke.
                        if (Math.Abs(x1 - x2) >= Math.Abs(y1 - y2))
                            y2 = y1;
                        else
                            x2 = x1;

                        curren_straight_line.Stroke = Brushes.Black;
                        curren_straight_line.StrokeThickness = 3;
                        curren_straight_line.X1 = x1;
                        curren_straight_line.X2 = x2;
                        curren_straight_line.Y1 = y1;
                        curren_straight_line.Y2 = y2;
                        System.Windows.Controls.Canvas.SetLeft(curren_straight_line, DrawPointStart.X);
                        System.Windows.Controls.Canvas.SetTop(curren_straight_line, DrawPointStart.Y);
                        break;

                    case ShapeType.Rectangle:
                        if (TemporaryDraw == null)
                        {
                            TemporaryDraw = new System.Windows.Shapes.Rectangle();
                            icMainImage.Children.Add(TemporaryDraw);
                        }
                        // Rectangle
                        double height = Math.Abs(DrawPointStart.Y - currentPoint.Y);
                        double width = Math.Abs(DrawPointStart.X - currentPoint.X);
                        System.Windows.Shapes.Rectangle recentDraw = TemporaryDraw as System.Windows.Shapes.Rectangle;
                        recentDraw.Stroke = Brushes.Black;
                        recentDraw.StrokeThickness = 3;
                        recentDraw.Height = height;
                        recentDraw.Width = width;
                        recentDraw.Margin = new Thickness(DrawPointStart.X, DrawPointStart.Y, 0, 0);
                        System.Windows.Controls.Canvas.SetLeft(recentDraw, DrawPointStart.X);
                        System.Windows.Controls.Canvas.SetTop(recentDraw, DrawPointStart.Y);

                        break;
                }
            }
        }

        private void tbtnToggle_Click(object sender, RoutedEventArgs e)
        {
        }

        private void tcSourceLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public bool IsImageLoaded { get; set; }

        /// <summary>
        /// Set once the canvas has loaded; tab and level changes redraw the sketch only after this
        /// is true.
        /// </summary>
        private void icMainImage_Loaded(object sender, RoutedEventArgs e)
        {
            IsImageLoaded = true;
        }

        /// <summary>
        /// The description box's Tag holds the model. The flag is raised before writing, so the
        /// resulting AreaDescription notification does not echo the text back into the box.
        /// </summary>
        private void ucDescriptionBox_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox uc = sender as ucDescriptionBox;

                FloorPlannerModel model = uc.Tag as FloorPlannerModel;

                isAreaDescriptionSet = true;
                model.AreaDescription = uc.GetText();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Same pattern for the level note: the flag stops the CurrentNote notification from
        /// writing the text back into txtNote.
        /// </summary>
        private void txtNote_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox uc = sender as ucDescriptionBox;

                FloorPlannerModel model = uc.Tag as FloorPlannerModel;

                isCurrentNoteSelected = true;
                model.CurrentNote = uc.GetText();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private string Status { get; set; }

        /// <summary>
        /// Choosing an item switches to the text tool and stores the combo's Tag as Status, which
        /// tells the next canvas click whether to place an area label or an equipment label.
        /// </summary>
        private void cboItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox c = sender as ComboBox;
            radText.IsChecked = true;

            Status = c.Tag as string;
            rad_Click(radText, null);
        }

        /// <summary>
        /// Erasing counts as a change for the save prompt.
        /// </summary>
        private void icMainImage_StrokeErased(object sender, RoutedEventArgs e)
        {
            IsFloorChanged = true;
        }

        /// <summary>
        /// Builds the planner the first time it is read. It is given the DB factory, the
        /// recommendation flags, active dehumidifiers and air scrubbers for the current loss's
        /// FranId, its shapes, and the extra equipment types, and then its menus are hidden. An
        /// exception is logged and whatever instance exists so far is returned.
        /// </summary>
        public ZenveToFloorPlanner FloorPlannerControl
        {
            get
            {
                try
                {
                    if (_floorPlanner == null)
                    {
                        _floorPlanner = new ZenveToFloorPlanner();
                        _floorPlanner.FloorObj.DbFactory = PADDataManager.DataUtil.DBFactory;

                        _floorPlanner.FloorObj.IsSLASimpleRecommendation = PADDataManager.DataUtil.CommonDataUtils.GetSLARecommendation(Loss.GlobalId);

                        _floorPlanner.FloorObj.IsSimpleRecommendation = PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation;

                        _floorPlanner.FloorObj.DehumidifierList = PADDataManager.DataUtil.ChamberUtil.GetActiveDehumidifiers(PADDataManager.DataUtil.LossExplorer.CurrentLoss.FranId).Table;
                        _floorPlanner.FloorObj.AirScrubberList = PADDataManager.DataUtil.ChamberUtil.GetActiveAirScrubbers(PADDataManager.DataUtil.LossExplorer.CurrentLoss.FranId).Table;
                        _floorPlanner.PopulateShapes();
                        PopulateOtherTypes(_floorPlanner);
                        _floorPlanner.HideMenus();
                    }
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }
                return _floorPlanner;
            }
            set
            {
                _floorPlanner = value;
            }
        }

        /// <summary>
        /// The name list and the OtherTypesTable are both filled for the loss's FranId and the
        /// user's primary account before AddOtherImages runs on them. Names are appended to an
        /// existing list without clearing it first.
        /// </summary>
        private void PopulateOtherTypes(ZenveToFloorPlanner floorplanner)
        {
            string fanId = this.Loss.FranId;
            string primaryaccount = UserData.PrimaryAccount;

            IEnumerable<string> otherTypes = PADDataManager.DataUtil.CommonDataUtils.GetOtherEquipmentTypes(fanId, primaryaccount);

            if (floorplanner.OtherTypes == null) floorplanner.OtherTypes = new List<string>();
            floorplanner.FloorObj.OtherTypesTable = PADDataManager.DataUtil.CommonDataUtils.GetOtherTypes(fanId, primaryaccount);

            foreach (string key in otherTypes)
            {
                floorplanner.OtherTypes.Add(key);
            }

            floorplanner.AddOtherImages();
        }

        /// <summary>
        /// Creates the planner's floor object under the current level id with "_VO" appended, so it
        /// is separate from the level's own id, and tells the user that changes made there do not
        /// alter the stored areas.
        /// </summary>
        private void OnFloorPlannerTabSelected()
        {
            if (Model.CurrentLevel != null)
            {
                string levelId = string.Format("{0}_VO", Model.CurrentLevel.LevelId);

                FloorPlannerControl.FloorObj.Create(levelId);
            }

            OnInvokeMessage("No actual alterations in area will be made if you create or edit any area from here. It is for viewing purpose", MessageSensitivity.Confirmation);
        }

        private byte[] BackgroundImage { get; set; }

        /// <summary>
        /// The chosen image is shown as the canvas background at once, but its bytes are only kept
        /// in BackgroundImage until a save passes them to the model.
        /// </summary>
        private void BtnChangeBackground_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Filter = "Image Files|*.jpg;*.png;*.bmp|All Files|*.*";
            op.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            bool? result = op.ShowDialog();

            if (result.HasValue && result.Value)
            {
                ImageSource source = new BitmapImage(new Uri(op.FileName));
                ImageBrush mb = new ImageBrush(source);
                this.icMainImage.Background = mb;

                byte[] bv = this.ReadFile(op.FileName);

                this.BackgroundImage = bv;
            }
        }

        /// <summary>
        /// Reads the whole file in one call, with its length cast to int for ReadBytes.
        /// </summary>
        private byte[] ReadFile(string sPath)
        {
            byte[] data = null;

            FileInfo fileInfo = new FileInfo(sPath);

            long numBytes = fileInfo.Length;

            using (FileStream fStream = new FileStream(sPath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fStream);

                data = br.ReadBytes((int)numBytes);
            }

            return data;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Clears resources, disposes the model and the manager, then detaches and disposes the
        /// planner host. The model and the manager are read through their properties, which create
        /// new instances if none exist yet.
        /// </summary>
        public void Dispose()
        {
            this.Resources.Clear();

            Model.Dispose();

            this.cboItem.ItemsSource = null;
            this.FloorPlanManager.Dispose();
            this.floorPlannerContainer.Child = null;
            this.floorPlannerContainer.Style = null;
            this.floorPlannerContainer.Dispose();
        }

        #endregion IDisposable Members

        private void lv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Creates any missing moisture areas and resets the recommendation mode, restoring the
        /// loss's Dirty flag afterwards. Any failure is swallowed.
        /// </summary>
        private void UserControl_Unloaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isDirty = PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Dirty;

                CreateMoistureAreas();

                PADDataManager.DataUtil.CommonDataUtils.SetLossRecommendationMode();
                PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(isDirty);
            }
            catch { }
        }
    }
}
