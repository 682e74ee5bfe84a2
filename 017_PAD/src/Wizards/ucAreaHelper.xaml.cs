/*
 * A WPF user control for reviewing and setting class, category, affected-area and equipment values
 * for each room of one loss, and the class and category of the loss itself. Every constructor sets
 * Loss first and then builds a ClassCategoryItem for one area. That item becomes the DataContext,
 * while the class and category panels bind to the separate ClassCatHelperModel. The room list
 * comes from GetAreas, whose first entry is a synthetic "LOSS" area; choosing a room runs
 * lstAreas_SelectionChanged, which offers to save pending edits before SetAreaDamage, SetAMValues
 * and SetCurentTempClass reload the item, its matching equipment and a recommended class.
 * SaveAreaValues confirms warnings, writes class and category, copies temporary equipment values
 * back and reloads the list, and IsDirty is cleared after each programmatic load so reloads do not
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.MoistureMapping.Utils;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PADViewModel;
using PADViewModel.Estimates;
using WPFWindow;
using MoistureMappingManager = ZenveTo.MoistureMapping.Utils.MoistureMappingManager;

namespace PAD.Wizards
{
    using Loss = PredictADry.BizLogic.Loss;

    /// <summary>
    ///     Interaction logic for ucAreaHelper.xaml
    /// </summary>
    public partial class ucAreaHelper : UserControl, ILoss, IUpdateStatus
    {
        /// <summary>
        /// Cache behind omodel; it stays null until omodel is first read.
        /// </summary>
        private QuickLinksModel _omodel = null;
        /// <summary>
        /// Mode the helper was opened in; constructors parse it from a string and SetAreaDamage
        /// resets it to CLASSCAT on every room change.
        /// </summary>
        private HELPERTYPE _currentmode = HELPERTYPE.CLASSCAT;
        private FloorObject _currentFO = null;
        private ClassCategoryModel _classcategorymodel = null;
        private ClassCategoryModel _clscathelpermodel = null;
        private AirMoverDataModel _amModel = null;
        private ClassCategoryItem _clscatitemhelpermodel = null;
        private bool _ismodeclasscat = false;
        private bool _ismodeairmover = false;
        private bool IsAreaGroupAdded = false;
        /// <summary>
        /// Cache behind AllAreas. Null means the next read calls GetAreas again, which is why the
        /// save paths set AllAreas to null before repopulating.
        /// </summary>
        private ObservableCollection<Area> _AllAreas = null;
        /// <summary>
        /// Index to reselect in lstAreas on the next PopulateAreas. -1 selects index 0, which is
        /// the synthetic "LOSS" row that GetAreas adds first.
        /// </summary>
        private int selectedareapos = -1;
        private Area _currentarea = null;
        /// <summary>
        /// Backing field of IsDirty; true means edits exist that SavedirtyData will offer to save
        /// before the selected room changes.
        /// </summary>
        public bool _isDirty = false;

        /// <summary>
        /// Parameterless constructor: opens on the loss that LossExplorer currently holds, starting
        /// on the room list rather than a given area.
        /// </summary>
        public ucAreaHelper()
        {
            InitializeComponent();
            // The shared style dictionary is merged only when Utils finds one; otherwise the
            // control keeps its own resources.
            var styleResource = Utils.GetStyleResource();
            if (styleResource != null) this.Resources.MergedDictionaries.Add(styleResource);
            // Loss has to be set before PopulateAreas, because GetAreas and the lazily built
            // models all read Loss.GlobalId.
            Loss = PADDataManager.DataUtil.LossExplorer.CurrentLoss;
            PopulateAreas();
            // The loss-level service-call panel binds to ClassCategoryAreasModel, whose ClassList
            // and CategoryList feed the two loss combos below.
            spServiceCall.DataContext = ClassCategoryAreasModel;
            try
            {
                // FirstOrDefault yields null when no class id equals the loss row's value, leaving
                // the combo empty; any exception here is caught so the control still opens.
                Cb_ClassQ1.SelectedItem = ClassCategoryAreasModel.ClassList.FirstOrDefault(i => i.Id.Equals(Loss.Row.CLS_ID_NB));
            }
            catch
            {
            }
            try
            {
                Cb_CategoryQ1.SelectedItem = ClassCategoryAreasModel.CategoryList.FirstOrDefault(ii => ii.Id.Equals(Loss.Row.CAT_ID_NB));
            }
            catch (Exception)
            {
            }
            // The control starts with no unsaved edits, so the first room change does not ask to
            // save.
            IsDirty = false;
        }

        public QuickLinksModel omodel
        {
            get
            {
                // Built on first read from Loss, the three colour properties and the default-date
                // function, so Loss must already be set when omodel is first used.
                _omodel = _omodel ?? new QuickLinksModel(Loss, PADDataManager.DataUtil, FloorBackground, FloorNCeilingColor, WallColor, PADDataManager.GetDefaultDateTime);
                return _omodel;
            }
            set { _omodel = value; }
        }

        /// <summary>
        /// Opens on a ClassCategoryItem supplied by the caller. The type string must match a
        /// HELPERTYPE name exactly, since Enum.Parse is case-sensitive here; any exception ends the
        /// remaining setup inside the catch.
        /// </summary>
        public ucAreaHelper(Loss loss, ClassCategoryItem classCatItemHelperModel, string type)
        {
            InitializeComponent();

            try
            {
                Loss = loss;
                CurrentMode = (HELPERTYPE)Enum.Parse(typeof(HELPERTYPE), type);
                ClassCatItemHelperModel = classCatItemHelperModel;
                this.DataContext = ClassCatItemHelperModel;
                // AreaId takes the GUID loaded from the database, and SetAMValues later uses it to
                // match equipment to this area.
                ClassCatItemHelperModel.AreaId = ClassCatItemHelperModel.AreaGuID;
                spClassCat1.DataContext = ClassCatHelperModel;
                spClassCat2.DataContext = ClassCatHelperModel;
                spClassCat3.DataContext = ClassCatHelperModel;

                // The stored class string is recorded as the previous class before the display
                // mapping below turns "0" into "-".
                ClassCatHelperModel.PrevClassItemVal = ClassCatItemHelperModel.RoomClass;
                // Category and RoomClass are numeric strings used as list indexes: Category "2"
                // selects CategoryList[2], and a RoomClass of "-" is read as "0" and selects
                // ClassList[0].
                ClassCatHelperModel.CurrentCategoryItem = ClassCatHelperModel.CategoryList[Convert.ToInt32(ClassCatItemHelperModel.Category)];
                ClassCatHelperModel.CurrentClassItem = ClassCatHelperModel.ClassList[Convert.ToInt32(ClassCatItemHelperModel.RoomClass == "-" ? "0" : ClassCatItemHelperModel.RoomClass)];
                // Reverse mapping for display: a stored class of "0" is shown as "-".
                ClassCatItemHelperModel.RoomClass = ClassCatItemHelperModel.RoomClass == "0" ? "-" : ClassCatItemHelperModel.RoomClass;
                ClassCatItemHelperModel.UncheckAllUnaffectedWallItems();
                SetAMValues();
                SetDisplayMode();
                // The moisture-map image binds to omodel; reading it here creates the
                // QuickLinksModel with the Loss set above.
                bmpMMAP.DataContext = omodel;
                // Reading AllAreas here triggers GetAreas. If no area matches, FirstOrDefault
                // gives null, IndexOf(null) gives -1, and PopulateAreas falls back to row 0.
                selectedareapos = AllAreas.IndexOf(AllAreas.FirstOrDefault(a => a.AreaId == ClassCatItemHelperModel.AreaId));
                PopulateAreas();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds this area's equipment in a freshly built AirMoverDataModel and loads its values
        /// into the temporary item that the spAM panels edit.
        /// </summary>
        private void SetAMValues()
        {
            try
            {
                var amModel = new AirMoverDataModel(CurrentLoss, PADDataManager.DataUtil);
                try
                {
                    // The seed's key becomes AMMaxFactor and its value AMMinFactor, each parsed as
                    // an integer; an empty part leaves that factor as it was. A failure in this
                    // inner block does not stop the equipment search below.
                    var seed = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreaSeed(CurrentLoss.GlobalId, "axial");
                    if (!string.IsNullOrEmpty(seed.Key)) ClassCatItemHelperModel.AMMaxFactor = Convert.ToInt32(seed.Key);
                    if (!string.IsNullOrEmpty(seed.Value)) ClassCatItemHelperModel.AMMinFactor = Convert.ToInt32(seed.Value);
                }
                catch
                {
                }
                // Only the first equipment whose AreaId equals the item's AreaId is taken. AMModel
                // is replaced only on a match; otherwise it keeps its earlier value or is created
                // lazily by its getter.
                foreach (var item in amModel.Equipments)
                {
                    if (item.AreaId == ClassCatItemHelperModel.AreaId)
                    {
                        AMModel = amModel;
                        ClassCatItemHelperModel.AMOrgItem = item;
                        ClassCatItemHelperModel.AMTempItem.IsFloorWet = ClassCatItemHelperModel.IsFloorWet;
                        spAM1.DataContext = ClassCatItemHelperModel.AMTempItem;
                        spAM3.DataContext = ClassCatItemHelperModel.AMTempItem;
                        // Obstacle and Actual are copied into the temporary item, so edits stay
                        // there until RefreshAMList writes them back to AMOrgItem on save.
                        txtObst.Text = ClassCatItemHelperModel.AMOrgItem.Obstacle.ToString();
                        ClassCatItemHelperModel.AMTempItem.Obstacle = ClassCatItemHelperModel.AMOrgItem.Obstacle;
                        ClassCatItemHelperModel.AMTempItem.Actual = ClassCatItemHelperModel.AMOrgItem.Actual;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens on one equipment item and its AirMoverDataModel, and loads that item's area so its
        /// class and category panels show as well.
        /// </summary>
        public ucAreaHelper(Loss loss, AirMoverDataModel amModel, AirMoverDataItem amItemHelperModel, string type)
        {
            InitializeComponent();
            try
            {
                Loss = loss;
                // The room list first: the air mover's values below replace those that selecting its room loads.
                selectedareapos = AllAreas.IndexOf(AllAreas.FirstOrDefault(a => a.AreaId == amItemHelperModel.AreaId));
                PopulateAreas();
                CurrentMode = (HELPERTYPE)Enum.Parse(typeof(HELPERTYPE), type);
                AMModel = amModel;
                // LoadClassCategoryAreas returns null when no row loads; the dereference that
                // follows then throws, and the catch skips the rest of this setup.
                ClassCategoryItem _ClassCatItemHelperModel = LoadClassCategoryAreas(loss.GlobalId, amItemHelperModel.AreaId);
                ClassCatItemHelperModel = _ClassCatItemHelperModel;
                ClassCatItemHelperModel.AMOrgItem = amItemHelperModel;
                ClassCatItemHelperModel.AreaId = ClassCatItemHelperModel.AMOrgItem.AreaId;

                this.DataContext = ClassCatItemHelperModel;
                ClassCatItemHelperModel.AMTempItem.IsFloorWet = ClassCatItemHelperModel.IsFloorWet;
                spAM1.DataContext = ClassCatItemHelperModel.AMTempItem;
                spAM3.DataContext = ClassCatItemHelperModel.AMTempItem;

                // Same seed parsing as in SetAMValues, but without an inner try here, so a
                // non-numeric seed ends setup at this point.
                var seed = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreaSeed(CurrentLoss.GlobalId, "axial");
                if (!string.IsNullOrEmpty(seed.Key)) ClassCatItemHelperModel.AMMaxFactor = Convert.ToInt32(seed.Key);
                if (!string.IsNullOrEmpty(seed.Value)) ClassCatItemHelperModel.AMMinFactor = Convert.ToInt32(seed.Value);

                // The temporary maximum and minimum include the obstacle count: an Obstacle of 1
                // and an AirMax of 4 give an AirMax of 5.
                ClassCatItemHelperModel.AMTempItem.AirMax = ClassCatItemHelperModel.AMOrgItem.Obstacle + ClassCatItemHelperModel.AMOrgItem.AirMax;
                ClassCatItemHelperModel.AMTempItem.AirMin = ClassCatItemHelperModel.AMOrgItem.Obstacle + ClassCatItemHelperModel.AMOrgItem.AirMin;
                ClassCatItemHelperModel.AMTempItem.AirMaxOrg = ClassCatItemHelperModel.AMOrgItem.AirMaxOrg;
                ClassCatItemHelperModel.AMTempItem.AirMinOrg = ClassCatItemHelperModel.AMOrgItem.AirMinOrg;

                ClassCatItemHelperModel.AMTempItem.Obstacle = ClassCatItemHelperModel.AMOrgItem.Obstacle;
                ClassCatItemHelperModel.AMTempItem.Actual = ClassCatItemHelperModel.AMOrgItem.Actual;
                // AffectedLinearFeet reads as 0 when it holds DBNull, through GetItemData, and is
                // then turned into feet-and-inches text.
                ClassCatItemHelperModel.AMTempItem.AffectedLinearFeetVal =
                    ClassCategoryModel.GetFeetInchesFromDimension(GetItemData<float>(ClassCatItemHelperModel.AMOrgItem.AffectedLinearFeet)).ToString();
                ClassCatItemHelperModel.AMTempItem.LenearFeet = ClassCatItemHelperModel.AMOrgItem.LenearFeet;

                spClassCat1.DataContext = ClassCatHelperModel;
                spClassCat2.DataContext = ClassCatHelperModel;
                spClassCat3.DataContext = ClassCatHelperModel;
                ClassCatHelperModel.CurrentCategoryItem = ClassCatHelperModel.CategoryList[Convert.ToInt32(ClassCatItemHelperModel.Category)];
                ClassCatHelperModel.CurrentClassItem = ClassCatHelperModel.ClassList[Convert.ToInt32(ClassCatItemHelperModel.RoomClass == "-"
                    ? "0"
                    : ClassCatItemHelperModel.RoomClass)];
                ClassCatItemHelperModel.RoomClass = ClassCatItemHelperModel.RoomClass == "0" ? "-" : ClassCatItemHelperModel.RoomClass;
                ClassCatItemHelperModel.UncheckAllUnaffectedWallItems();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens on a floor-plan object, using its UniqueId as the area id for loading class and
        /// category values.
        /// </summary>
        public ucAreaHelper(Loss loss, FloorObject currentfo, string type)
        {
            InitializeComponent();

            try
            {
                Loss = loss;
                CurrentMode = (HELPERTYPE)Enum.Parse(typeof(HELPERTYPE), type);
                CurrentFO = currentfo;

                var areaid = currentfo.UniqueId;
                var item = LoadClassCategoryAreas(loss.GlobalId, areaid);
                ClassCatItemHelperModel = item;
                ClassCatItemHelperModel.AreaId = areaid;
                this.DataContext = ClassCatItemHelperModel;
                spClassCat1.DataContext = ClassCatHelperModel;
                spClassCat2.DataContext = ClassCatHelperModel;
                spClassCat3.DataContext = ClassCatHelperModel;
                ClassCatHelperModel.CurrentCategoryItem = ClassCatHelperModel.CategoryList[Convert.ToInt32(ClassCatItemHelperModel.Category)];
                ClassCatHelperModel.CurrentClassItem = ClassCatHelperModel.ClassList[Convert.ToInt32(ClassCatItemHelperModel.RoomClass == "-"
                    ? "0"
                    : ClassCatItemHelperModel.RoomClass)];
                ClassCatItemHelperModel.RoomClass = ClassCatItemHelperModel.RoomClass == "0" ? "-" : ClassCatItemHelperModel.RoomClass;
                ClassCatItemHelperModel.UncheckAllUnaffectedWallItems();
                // Equipment values load last because SetAMValues matches equipment on the AreaId
                // set above.
                SetAMValues();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Set by the constructors from the parsed type string; UserControl_Loaded reads it to
        /// choose which mode flag to raise.
        /// </summary>
        public HELPERTYPE CurrentMode
        {
            get { return _currentmode; }
            set { _currentmode = value; }
        }
        public FloorObject CurrentFO
        {
            get { return _currentFO; }
            set { _currentFO = value; }
        }
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        private Loss _loss;

        /// <summary>
        /// The loss this control edits; most database lookups take Loss.GlobalId.
        /// </summary>
        public Loss Loss
        {
            get { return _loss; }
            set { _loss = value; }
        }

        #region ILoss Members

        /// <summary>
        /// Private delegate behind InvokeMessage. The custom accessors below add and remove
        /// handlers on it, and OnInvokeMessage raises it.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        /// <summary>
        /// Id of the loss; GetAreas and btnAreaPup_Click use it to list levels.
        /// </summary>
        public string LossId
        {
            get { return Loss.GlobalId; }
        }

        /// <summary>
        /// Each read asks LossExplorer.GetLoss for Loss.GlobalId again, so btnSetClass_Click, which
        /// reads it several times, performs a lookup each time.
        /// </summary>
        private Loss CurrentLoss
        {
            get { return PADDataManager.DataUtil.LossExplorer.GetLoss(Loss.GlobalId); }
        }

        protected DataManager DataUtil
        {
            get { return PADDataManager.DataUtil; }
        }

        protected DryArea AreaUtil
        {
            get { return DataUtil.AreaUtil; }
        }
        #endregion

        #region IUpdateStatus Members

        public Action UpdateWorkflowStatus { get; set; }

        public PAD.Loss.ucLossExplorer LossModule
        {
            get;
            set;
        }

        public Action<string> LoadContentMethod { get; set; }

        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        /// <summary>
        /// Loss-level model behind the service-call panel and the combos; SaveAreaValues also
        /// writes area class and category through it.
        /// </summary>
        public ClassCategoryModel ClassCategoryAreasModel
        {
            get
            {
                if (_classcategorymodel == null)
                {
                    _classcategorymodel = new ClassCategoryModel(Loss, OnInvokeMessage, Dispatcher, PADDataManager.DataUtil);
                    // The model receives whatever UpdateWorkflowStatus holds when the model is
                    // first created; assigning this control's property later does not reach the
                    // model.
                    _classcategorymodel.UpdateWorkflowStatus = UpdateWorkflowStatus;
                }
                return _classcategorymodel;
            }
            set { _classcategorymodel = value; }
        }

        /// <summary>
        /// Calls the workflow-status callback only when one has been assigned.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        /// <summary>
        /// Raises InvokeMessage only when there are subscribers; the code uses it for the "Data
        /// saved successfully" notices.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }
        #endregion

        /// <summary>
        /// Separate ClassCategoryModel from ClassCategoryAreasModel that backs the area panels.
        /// SaveAreaValues treats its PrevClassItem as the class to save and its CurrentClassItem as
        /// the recommendation.
        /// </summary>
        public ClassCategoryModel ClassCatHelperModel
        {
            get
            {
                _clscathelpermodel = _clscathelpermodel ?? new ClassCategoryModel(Loss, OnInvokeMessage, Dispatcher, PADDataManager.DataUtil);
                return _clscathelpermodel;
            }
            set { _clscathelpermodel = value; }
        }

        /// <summary>
        /// Created lazily from CurrentLoss when nothing set it first; SetAMValues and the equipment
        /// constructor replace it, and SaveAreaValues saves equipment through it.
        /// </summary>
        public AirMoverDataModel AMModel
        {
            get
            {
                if (_amModel == null)
                {
                    _amModel = new AirMoverDataModel(CurrentLoss, PADDataManager.DataUtil);
                }
                return _amModel;
            }
            set { _amModel = value; }
        }

        /// <summary>
        /// The area item under edit. It stays null until a constructor or SetAreaDamage sets it,
        /// and most handlers reach it inside try blocks.
        /// </summary>
        public ClassCategoryItem ClassCatItemHelperModel
        {
            get { return _clscatitemhelpermodel; }
            set { _clscatitemhelpermodel = value; }
        }

        /// <summary>
        /// Checking the class 4 box forces ClassList[4] as the current class and marks the data as
        /// changed.
        /// </summary>
        private void chkCls4_Checked(object sender, RoutedEventArgs e)
        {
            ClassCatHelperModel.IsClass4 = true;
            ClassCatHelperModel.CurrentClassItem = ClassCatHelperModel.ClassList[4];
            IsDirty = true;
        }

        /// <summary>
        /// Unchecking recomputes the recommended class from the affected percentage, which also
        /// marks the data as changed.
        /// </summary>
        private void chkCls4_Unchecked(object sender, RoutedEventArgs e)
        {
            ClassCatHelperModel.IsClass4 = false;
            SetTempHelperValue();
        }

        /// <summary>
        /// Pressing Return in a percentage box closes the popup that hosts it.
        /// </summary>
        private void txtQ_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    var txtBox = (sender as TextBox);
                    var popup = txtBox.TryFindParent<System.Windows.Controls.Primitives.Popup>();
                    popup.IsOpen = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// v starts at 100, so unparsable text is restored from the box's Tag without the cap being
        /// applied: "abc" with a Tag of 25 becomes "25". Parsed values above 100 are capped, so
        /// "150" becomes "100". The popup closes either way.
        /// </summary>
        private void txtQ_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (sender as TextBox);
            double v = 100;
            try
            {
                v = Convert.ToDouble(txt.Text);
            }
            catch
            {
                txt.Text = Convert.ToDouble(txt.Tag).ToString();
            }

            if (v > 100)
            {
                txt.Text = "100";
            }
            var popup = txt.TryFindParent<System.Windows.Controls.Primitives.Popup>();
            popup.IsOpen = false;
        }

        /// <summary>
        /// Every keystroke recomputes the recommended class and the temporary maximum and minimum,
        /// and marks the data as changed.
        /// </summary>
        private void txtQ_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTempHelperValue();
            SetFloorWetStatus();
        }

        private void SetFloorWetStatus()
        {
            try
            {
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recompute path for user edits: recommended class, then the temporary maximum and
        /// minimum, then IsDirty set to true.
        /// </summary>
        private void SetTempHelperValue()
        {
            try
            {
                SetCurentTempClass();
                ClassCatItemHelperModel.SetAMTempMaxMin();
                IsDirty = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same recompute as SetTempHelperValue but leaves IsDirty false, for use after a load
        /// rather than a user edit.
        /// </summary>
        private void SetTempHelperValueOnLoad()
        {
            try
            {
                SetCurentTempClass();
                ClassCatItemHelperModel.SetAMTempMaxMin();
                IsDirty = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chooses the recommended class from the total affected-area percentage and writes it to
        /// ClassCatHelperModel.CurrentClassItem.
        /// </summary>
        private void SetCurentTempClass()
        {
            try
            {
                // When only the floor is wet, no class is recommended and CurrentClassItem is
                // cleared.
                if (ClassCatItemHelperModel.IsFloorWet)
                {
                    ClassCatHelperModel.CurrentClassItem = null;
                    return;
                }
                double perc = 0;
                int i = -1;
                try
                {

                    // A stored percentage of zero is recomputed: TotArea is reset,
                    // SetTotalAfectedArea runs, and the backing field gets TotAffArea / TotArea *
                    // 100 rounded to 2 places, so 30 of 200 gives 15.
                    if (ClassCatItemHelperModel.TotAffAreaPercentage == 0)
                    {
                        ClassCatItemHelperModel.TotArea = "0";
                        ClassCatItemHelperModel.SetTotalAfectedArea();
                        ClassCatItemHelperModel._TotAffAreaPercentage = Math.Round((Convert.ToDouble(ClassCatItemHelperModel._TotAffArea) /
                            Convert.ToDouble(ClassCatItemHelperModel.TotArea)) * 100d, 2);
                    }
                    perc = ClassCatItemHelperModel.TotAffAreaPercentage;
                }
                catch
                {
                    // Any failure reading or computing the percentage counts as 0, which selects
                    // ClassList[0].
                    perc = 0;
                }
                // Thresholds: exactly 0 selects index 0, below 5 selects 1, below 40 selects 2,
                // anything else selects 3. For example, 4.99 gives 1, 5 gives 2 and 40 gives 3.
                if (perc == 0)
                    i = 0;
                else if (perc < 5)
                    i = 1;
                else if (perc < 40)
                    i = 2;
                else
                    i = 3;
                ClassCatHelperModel.CurrentClassItem = ClassCatHelperModel.ClassList[i];
            }
            catch
            {
            }
        }

        private void btnCloseQ_Click(object sender, RoutedEventArgs e)
        {
        }

        public bool IsModeClasscat
        {
            get { return _ismodeclasscat; }
            set { _ismodeclasscat = value; }
        }

        public bool IsModeAirmover
        {
            get { return _ismodeairmover; }
            set { _ismodeairmover = value; }
        }

        /// <summary>
        /// Raises the mode flag that matches CurrentMode, syncs the wet-floor check box, and
        /// replaces the form with an instruction when the room list is empty.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (CurrentMode)
                {
                    case HELPERTYPE.CLASSCAT:
                        IsModeClasscat = true;
                        break;

                    case HELPERTYPE.AIRMOVER:
                        IsModeAirmover = true;
                        // Only AIRMOVER mode makes spClsCat1 visible here.
                        spClsCat1.Visibility = Visibility.Visible;

                        break;
                }

                if (ClassCatItemHelperModel != null)
                {
                    // The check box follows the loaded item's IsFloorWet; its Checked and
                    // Unchecked handlers write the value back.
                    chkAM2ft.IsChecked = ClassCatItemHelperModel.IsFloorWet;
                }
                // With no entries in lstAreas, the main panel is hidden and the user is told to
                // create a room in the sketch module.
                if (lstAreas.Items.Count == 0)
                {
                    spMain.Visibility = Visibility.Hidden;
                    tbInstruction.Text = "There is no room present. Please create a room from the sketch module.";
                }
            }
            catch
            {
            }
        }
                
        /// <summary>
        /// Completion callback for an asynchronous Func&lt;Area&gt;: the delegate is recovered from
        /// AsyncResult, and the area comes from EndInvoke only when the call reports completion.
        /// </summary>
        private void OnClaimLoaded(IAsyncResult result)
        {
            AsyncResult res = result as AsyncResult;
            Func<Area> del = res.AsyncDelegate as Func<Area>;

            if (res.IsCompleted)
            {
                Area claims = del.EndInvoke(result);
                try
                {
                    // The loss's dirty flag is captured first and restored by ResetLossDirtyStatus
                    // below, so the saves made here do not leave the loss marked as changed.
                    bool current = PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;
                    // The static IsMoistureAreaPresent flag chooses the path: when set, the area
                    // is only marked as not needing moisture-map creation and saved; otherwise
                    // moisture areas are created if the area has none.
                    if (MoistureMappingManager.IsMoistureAreaPresent)
                    {
                        claims.NeedMMCreation = false;
                        claims.Save();
                    }
                    else
                    {
                        var mmanager = new MoistureMappingManager();
                        mmanager.DBFactory = PADDataManager.DataUtil.DBFactory;
                        if (!claims.HasMoistureAreas)
                        {
                            mmanager.CreateMoistureAreas(claims.ParentId, claims.AreaId);
                        }

                        // HasMoistureAreas is checked again after CreateMoistureAreas, so a
                        // successful creation leads straight to showing the map through
                        // omodel.CurrentArea.
                        if (claims.HasMoistureAreas)
                        {
                            omodel.CurrentArea = new AreaItem
                            {
                                AreaId = claims.AreaId,
                                AreaName = claims.AreaName,
                                LevelName = claims.LevelName,
                                Area = claims
                            };
                        }
                        else
                        {
                            string message = string.Format("There is no room image available.{0}" +
                                                           "Once you create room in the floor plan,{0}" +
                                                           "the room image will be available.{0}" +
                                                           "You can collect moisture readings {0}without the room though.", Environment.NewLine);
                            // With no moisture areas, a multi-line notice goes into txtNoMap in
                            // place of the map.
                            txtNoMap.Text = message;
                        }

                    }
                    // The static flag is cleared so the next load takes the creation path unless
                    // something sets it again.
                    MoistureMappingManager.IsMoistureAreaPresent = false;
                    IsDirty = false;
                    // IsDirty is cleared on both sides of the load-time recompute, and again in
                    // finally, so this load leaves no pending edits.
                    SetTempHelperValueOnLoad();
                    IsDirty = false;
                    PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(current);
                }
                catch (Exception error)
                {
                }
                finally
                {
                    IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Runs the same moisture-map steps as OnClaimLoaded for an area passed in directly, but
        /// without capturing and restoring the loss's dirty flag.
        /// </summary>
        private void Test(Area claims)
        {
            try
            {
                if (MoistureMappingManager.IsMoistureAreaPresent)
                {
                    claims.NeedMMCreation = false;
                    claims.Save();
                }
                else
                {
                    var mmanager = new MoistureMappingManager();
                    mmanager.DBFactory = PADDataManager.DataUtil.DBFactory;
                    if (!claims.HasMoistureAreas)
                    {
                        mmanager.CreateMoistureAreas(claims.ParentId, claims.AreaId);
                    }

                    if (claims.HasMoistureAreas)
                    {
                        omodel.CurrentArea = new AreaItem
                        {
                            AreaId = claims.AreaId,
                            AreaName = claims.AreaName,
                            LevelName = claims.LevelName,
                            Area = claims
                        };
                    }
                    else
                    {
                        string message = string.Format("There is no room image available.{0}" +
                                                       "Once you create room in the floor plan,{0}" +
                                                       "the room image will be available.{0}" +
                                                       "You can collect moisture readings {0}without the room though.", Environment.NewLine);
                        txtNoMap.Text = message;
                    }

                }
                MoistureMappingManager.IsMoistureAreaPresent = false;
                IsDirty = false;
                SetTempHelperValueOnLoad();
                IsDirty = false;
            }
            catch (Exception error)
            {
            }
            finally
            {
                IsDirty = false;
            }

        }

        /// <summary>
        /// Colour for the floor background in the moisture-map model, read from resources as a
        /// System.Drawing.Color. A missing key or a value of another type falls back to White.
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
        /// Floor and ceiling colour from the "FloorCeiling" resource, with Silver when the lookup
        /// or cast fails.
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
        /// Wall colour from the "FloorWall" resource, with LightBlue when the lookup or cast fails.
        /// </summary>
        public System.Drawing.Color WallColor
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
        /// A preset button's caption such as "25%" has its "%" removed and is stored in Tag as the
        /// double 25. txtQ_LostFocus restores from that Tag when typed text does not parse.
        /// </summary>
        private void ToggleButtonQ_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var txt = (sender as System.Windows.Controls.Primitives.ToggleButton);
                var v = (double)Convert.ToDouble(txt.Content.ToString().Replace("%", ""));
                txt.Tag = v;
                var popup = txt.TryFindParent<System.Windows.Controls.Primitives.Popup>();
                popup.IsOpen = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as ToggleButtonQ_Click, but Tag holds the number as a string; txtLinear_LostFocus
        /// converts it back through double to float.
        /// </summary>
        private void ToggleButtonQLnFt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var txt = (sender as System.Windows.Controls.Primitives.ToggleButton);
                var v = (double)Convert.ToDouble(txt.Content.ToString().Replace("%", ""));
                txt.Tag = v.ToString();
                var popup = txt.TryFindParent<System.Windows.Controls.Primitives.Popup>();
                popup.IsOpen = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pressing Return in a linear-feet box closes the popup that hosts it.
        /// </summary>
        private void txtLinear_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    var txtBox = (sender as TextBox);
                    var popup = txtBox.TryFindParent<System.Windows.Controls.Primitives.Popup>();
                    popup.IsOpen = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rules as txtQ_LostFocus: unparsable text is restored from Tag, formatted as a
        /// float, and parsed values above 100 become "100".
        /// </summary>
        private void txtLinear_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (sender as TextBox);
            double v = 100;
            try
            {
                v = Convert.ToDouble(txt.Text);
            }
            catch
            {
                txt.Text = ((float)Convert.ToDouble(txt.Tag)).ToString();
            }

            if (v > 100)
            {
                txt.Text = "100";
            }
            var popup = txt.TryFindParent<System.Windows.Controls.Primitives.Popup>();
            popup.IsOpen = false;
        }

        /// <summary>
        /// Builds a ClassCategoryItem from the first database row for the area that converts
        /// without error. A row that throws is logged and the next is tried, and null comes back
        /// when there are no rows or the query fails.
        /// </summary>
        private ClassCategoryItem LoadClassCategoryAreas(string lossId, string areaId)
        {
            try
            {
                var claims = PADDataManager.DataUtil.AreaUtil.GetAreaForClassCategory(lossId, areaId);
                foreach (DataRow row in claims.Rows)
                {
                    try
                    {
                        // IsLoading is true while the initializer runs and set back to false
                        // before return. The linear-feet columns read as 0 for DBNull, while
                        // Convert.ToBoolean on a DBNull wet-floor or absorb flag throws and skips
                        // the row.
                        var item = new ClassCategoryItem()
                        {
                            IsLoading = true,
                            AreaGuID = row["GUID_TX"].ToString(),
                            LevelName = row["LEVEL_NM"].ToString(),
                            Category = row["CAT_ID_NB"].ToString(),
                            RoomClass = row["CLS_ID_NB"].ToString(),
                            AreaName = row["AREA_NM"].ToString(),
                            AreaAffected = row["AREA_AFFECTED_SQ_FEET"].ToString(),
                            LinearAffected = ClassCategoryModel.GetFeetInchesFromDimension(GetItemData<float>(row["AREA_AFFECTED_LN_FEET"])).ToString(),
                            TotalSqArea = row["AREA_SQ_FEET_DC"].ToString(),
                            TotalLnArea = ClassCategoryModel.GetFeetInchesFromDimension(GetItemData<float>(row["AREA_LN_FEET_DC"])),
                            IsDirty = false,
                            IsChecked = false,
                            IsFloorWet = Convert.ToBoolean(row["FLOOR_WET_ONLY"]),
                            IsSigAbsorb = Convert.ToBoolean(row["SIG_ABSORB"])
                        };
                        item.IsLoading = false;
                        return item;
                    }
                    catch (Exception error)
                    {
                        error.LogThis();
                    }
                }
            }
            catch (Exception error)
            {
                error.LogThis();
            }
            return null;
        }

        /// <summary>
        /// Saves the current area, then recomputes the loss's class and category from its areas and
        /// copies the result into the LOSS row, the loss combos and both shared loss objects.
        /// </summary>
        private void btnSetClass_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selected index is taken before SaveAreaValues, because that method rebuilds
                // the room list and can change the selection.
                var sidx = lstAreas.SelectedIndex;
                SaveAreaValues();
                // SetLossMaxClassCatValue updates the loss, which CurrentLoss then reads; index 0
                // of AllAreas is the synthetic LOSS row, so it mirrors the new ids.
                Utils.SetLossMaxClassCatValue(CurrentLoss);
                AllAreas[0].CategoryId = CurrentLoss.Row.CAT_ID_NB;
                AllAreas[0].ClassId = CurrentLoss.Row.CLS_ID_NB;
                try
                {
                    Cb_ClassQ1.SelectedItem = ClassCategoryAreasModel.ClassList.FirstOrDefault(i => i.Id.Equals(CurrentLoss.Row.CLS_ID_NB));
                }
                catch
                {
                }

                try
                {
                    Cb_CategoryQ1.SelectedItem = ClassCategoryAreasModel.CategoryList.FirstOrDefault(ii => ii.Id.Equals(CurrentLoss.Row.CAT_ID_NB));
                }
                catch
                {
                }
                try
                {
                    // Both LossExplorer.CurrentLoss and CommonDataUtils.CurrentlySelectedLoss get
                    // the new ids, so either reference sees the same values.
                    PADDataManager.DataUtil.LossExplorer.CurrentLoss.Row.CLS_ID_NB = CurrentLoss.Row.CLS_ID_NB;
                    PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Row.CLS_ID_NB = CurrentLoss.Row.CLS_ID_NB;
                    PADDataManager.DataUtil.LossExplorer.CurrentLoss.Row.CAT_ID_NB = CurrentLoss.Row.CAT_ID_NB;
                    PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Row.CAT_ID_NB = CurrentLoss.Row.CAT_ID_NB;
                }
                catch
                {
                }
                OnUpdateWorkflowStatus();
                // When repopulating left nothing selected, the position taken before the save is
                // restored.
                if (lstAreas.SelectedIndex < 0) lstAreas.SelectedIndex = sidx;
            }
            catch
            {
            }
        }
                
        /// <summary>
        /// Validates the area's class and category with the user, writes them and the equipment
        /// values, then reloads the room list and reports success.
        /// </summary>
        private void SaveAreaValues()
        {
            try
            {

                #region "Class Category values message"

                // idxVal adds 1 when no class is chosen (PrevClassItem null or "-") and 2 when the
                // category is "-". Both missing gives 3, which selects "class and category".
                int idxVal = 0;
                string message1 = "";
                if (ClassCatHelperModel.PrevClassItem == null || ClassCatHelperModel.PrevClassItem.Name == "-")
                {
                    idxVal += 1;
                }
                if (ClassCatHelperModel.CurrentCategoryItem.Name == "-")
                {
                    idxVal += 2;
                }

                switch (idxVal)
                {
                    case 0:
                        {
                            message1 = "";
                            break;
                        }
                    case 1:
                        {
                            message1 = "class";
                            break;
                        }
                    case 2:
                        {
                            message1 = "category";
                            break;
                        }
                    case 3:
                        {
                            message1 = "class and category";
                            break;
                        }
                }
                string message = string.Empty;
                if (!string.IsNullOrEmpty(message1))
                {
                    message = "You have not provided valid " + message1 + " data.";
                    // For each missing value, a note is added when the area's stored id, from
                    // CurrentArea.Row, is above 0, saying that the existing value will be kept.
                    switch (idxVal)
                    {
                        case 1:
                            if (CurrentArea.Row.CLS_ID_NB > 0) message += " Existing class values will be retained.";
                            break;

                        case 2:
                            if (CurrentArea.Row.CAT_ID_NB > 0) message += " Existing category values will be retained.";
                            break;
                        case 3:
                            if (CurrentArea.Row.CLS_ID_NB > 0 && CurrentArea.Row.CAT_ID_NB > 0) message += " Existing class, category values will be retained.";
                            else
                            {
                                if (CurrentArea.Row.CLS_ID_NB > 0) message += " Existing class values will be retained.";
                                if (CurrentArea.Row.CAT_ID_NB > 0) message += " Existing category values will be retained.";
                            }
                            break;
                    }
                }
                // A second warning is added when both class ids are 0 or more and differ, meaning
                // the class about to be saved (PrevClassItem) is not the recommendation
                // (CurrentClassItem).
                if (ClassCatHelperModel.PrevClassItem != null && ClassCatHelperModel.CurrentClassItem != null
                && ClassCatHelperModel.PrevClassItem.Id != ClassCatHelperModel.CurrentClassItem.Id && ClassCatHelperModel.CurrentClassItem.Id > -1
                && ClassCatHelperModel.PrevClassItem.Id > -1)
                {
                    if (string.IsNullOrEmpty(message))
                    {
                        message = "The selected class differs from our class recommendation.";
                    }
                    else
                    {
                        message = message + Environment.NewLine + "The selected class differs from our class recommendation.";
                    }
                }
                // When any warning was built, the user must answer Yes to continue; No or closing
                // the dialog returns without saving anything.
                if (!string.IsNullOrEmpty(message))
                {
                    message = message + Environment.NewLine + "Do you still want to save?";
                    var res = wndMessageBox.Instance.ShowDialog(this, message,
                        WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                    if (!res.HasValue || !res.Value)
                    {
                        return;
                    }
                }
                #endregion


                // For a wet-floor-only area, a linear-feet value of 0 blocks the save with a
                // message.
                if (ClassCatItemHelperModel.IsFloorWet && Convert.ToDouble(ClassCatItemHelperModel.LinearAffected) == 0)
                {
                    wndMessageBox.Instance.ShowMessage("Affected linear feet value is required as lower wall section and limited flooring have been affected.");
                    return;
                }

                // The class the user chose goes to ClassCategoryAreasModel for writing; the
                // recommendation is stored separately below as RecRoomClassId.
                ClassCategoryAreasModel.CurrentClassItem = ClassCatHelperModel.PrevClassItem;
                try
                {
                    var catid = ClassCatHelperModel.CurrentCategoryItem.Id;
                }
                catch
                {
                    ClassCatHelperModel.CurrentCategoryItem.Id = -1;
                }
                ClassCategoryAreasModel.CurrentCategoryItem = ClassCatHelperModel.CurrentCategoryItem;
                // AreaAffected is replaced by the item's total affected area before the class and
                // category update reads the item.
                ClassCatItemHelperModel.AreaAffected = ClassCatItemHelperModel.TotAffArea;
                try
                {
                    // A false result from the update stops the save before the area values and
                    // equipment are written; an exception there does not stop it.
                    bool status = ClassCategoryAreasModel.OnUpdateClassCategoryHelper(ClassCatItemHelperModel);
                    if (!status) return;
                }
                catch
                {
                }
                try
                {
                    // The recommended class id is stored next to the chosen class, then
                    // SetAreaValues writes the item's area values.
                    ClassCatItemHelperModel.RecRoomClassId = ClassCatHelperModel.CurrentClassItem.Id;
                    ClassCatItemHelperModel.SetAreaValues();
                }
                catch
                {
                }
                // Temporary equipment values go into the original item first, so SaveEquipment
                // saves the edited obstacle, actual and air limits.
                RefreshAMList();
                AMModel.SaveEquipment();

                // The position is kept, the area cache is dropped so GetAreas runs again, and
                // IsDirty is cleared so repopulating does not ask to save what was just saved.
                selectedareapos = lstAreas.SelectedIndex;
                IsDirty = false;
                AllAreas = null;
                IsDirty = false;
                PopulateAreas();
                OnInvokeMessage("Data saved successfully", MessageSensitivity.Success);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the four values the equipment panels edit (Obstacle, Actual, AirMax, AirMin) from
        /// AMTempItem to AMOrgItem.
        /// </summary>
        private void RefreshAMList()
        {
            ClassCatItemHelperModel.AMOrgItem.Obstacle = ClassCatItemHelperModel.AMTempItem.Obstacle;
            ClassCatItemHelperModel.AMOrgItem.Actual = ClassCatItemHelperModel.AMTempItem.Actual;
            ClassCatItemHelperModel.AMOrgItem.AirMax = ClassCatItemHelperModel.AMTempItem.AirMax;
            ClassCatItemHelperModel.AMOrgItem.AirMin = ClassCatItemHelperModel.AMTempItem.AirMin;
        }
                
        /// <summary>
        /// Pushes the item's affected values onto CurrentFO, and only when it is a RoomObject.
        /// </summary>
        private void RefreshFloorPlan()
        {
            var temp = CurrentFO as RoomObject;
            if (temp != null)
            {
                temp.AffectedLinearFeet = new FloorObjectDimension(ClassCatItemHelperModel.LinearAffected, 100f);
                // The percentage is affected inches times 100 over total inches, so 120 affected
                // of 480 total gives 25.
                temp.AffectedLinearFeetPercent = ((float)temp.AffectedLinearFeet.TotalInches * 100f / (float)temp.LinearFeet.TotalInches);

                temp.AffectedSquareFeet = new FloorObjectDimension(ClassCatItemHelperModel.FloorAffSqft.ToString(), 100f);
                temp.AffectedSquareFeetPercent = ((float)temp.AffectedSquareFeet.TotalInches * 100f / (float)temp.Area.TotalInches);

                // RoomClass and Category strings are parsed as integers and cast to the floor-plan
                // enums.
                temp.Class = (Classes)Convert.ToInt32(ClassCatItemHelperModel.RoomClass.ToString());
                temp.Category = (Categories)Convert.ToInt32(ClassCatItemHelperModel.Category.ToString());
            }
        }

        /// <summary>
        /// The equipment panel's save button runs the same area save as the class panel, without
        /// the loss-level steps.
        /// </summary>
        private void btnSetAM_Click(object sender, RoutedEventArgs e)
        {
            SaveAreaValues();
        }

        /// <summary>
        /// Text that is not an integer leaves the temporary obstacle count as it was; the
        /// recommendation and limits are recomputed either way, marking the data as changed.
        /// </summary>
        private void txtObst_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    ClassCatItemHelperModel.AMTempItem.Obstacle = Convert.ToInt32(txtObst.Text);
                }
                catch
                {
                }
                SetTempHelperValue();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checking the wet-floor box sets IsFloorWet and re-reads the obstacle count, but does not
        /// recompute the recommended class itself.
        /// </summary>
        private void chkAM2ft_Checked(object sender, RoutedEventArgs e)
        {
            ClassCatItemHelperModel.IsFloorWet = true;
            try
            {
                ClassCatItemHelperModel.AMTempItem.Obstacle = Convert.ToInt32(txtObst.Text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unchecking sets IsFloorWet to false and re-reads the obstacle count in the same way.
        /// </summary>
        private void chkAM2ft_Unchecked(object sender, RoutedEventArgs e)
        {
            ClassCatItemHelperModel.IsFloorWet = false;
            try
            {
                ClassCatItemHelperModel.AMTempItem.Obstacle = Convert.ToInt32(txtObst.Text);
            }
            catch
            {
            }
        }

        private void txtCalc_MessageChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Updates from the calculator recompute the recommendation and limits only while the
        /// wet-floor box is checked.
        /// </summary>
        private void ucCalc_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (chkAM2ft.IsChecked ?? false) SetTempHelperValue();
        }

        private void ucCalc_LostFocus(object sender, RoutedEventArgs e)
        {
            if (chkAM2ft.IsChecked ?? false) SetTempHelperValue();
        }

        private void ucCalc_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (chkAM2ft.IsChecked ?? false) SetTempHelperValue();
        }

        private void tbtnMode_Click(object sender, RoutedEventArgs e)
        {
            SetDisplayMode();
        }

        /// <summary>
        /// Detail mode binds the wall list to the item's AllWalls and shows it; otherwise the
        /// summary list is shown. The recommended class is recomputed in both cases.
        /// </summary>
        private void SetDisplayMode()
        {
            if (ClassCatItemHelperModel.IsAreaDetailMode)
            {
                lstWalls.ItemsSource = ClassCatItemHelperModel.AllWalls;
                lstWalls.Visibility = Visibility.Visible;
                lstWallsSummary.Visibility = Visibility.Collapsed;

            }
            else
            {
                lstWalls.Visibility = Visibility.Collapsed;
                lstWallsSummary.Visibility = Visibility.Visible;
            }
            SetCurentTempClass();
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Default collection view of AllAreas grouped by LevelName, so rooms appear under their
        /// level. Reading it loads AllAreas first when the cache is empty.
        /// </summary>
        public ICollectionView AllAreasView
        {
            get
            {
                var view = CollectionViewSource.GetDefaultView(AllAreas);
                view.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
                IsAreaGroupAdded = true;
                return view;
            }
        }

        /// <summary>
        /// Loads areas through GetAreas when the cache is null; a failed load returns null, so the
        /// next read tries again.
        /// </summary>
        public ObservableCollection<Area> AllAreas
        {
            get
            {
                _AllAreas = _AllAreas ?? GetAreas();
                return _AllAreas;
            }
            set { _AllAreas = value; }
        }

        private ObservableCollection<Area> LoadedAreas
        {
            get;
            set;
        }

        /// <summary>
        /// Rebinds the room list to a fresh grouped view and selects selectedareapos, or row 0 when
        /// it is -1.
        /// </summary>
        private void PopulateAreas()
        {
            lstAreas.DataContext = AllAreasView;
            // IsDirty is cleared before the selection changes, so a selection handler reaching
            // SavedirtyData does not prompt.
            IsDirty = false;
            if (selectedareapos == -1)
            {
                lstAreas.SelectedIndex = 0;
            }
            else
            {
                lstAreas.SelectedIndex = selectedareapos;
            }

            lstAreas.UpdateLayout();
        }

        /// <summary>
        /// Builds the room list: a synthetic "LOSS" area that carries the loss's class and
        /// category, followed by every area of every level in the order returned.
        /// </summary>
        private ObservableCollection<Area> GetAreas()
        {
            try
            {
                var allAreas = new ObservableCollection<Area>();

                // The loss explorer's current loss id is set before any level or area lookup.
                PADDataManager.DataUtil.LossExplorer.CurrentLossId = Loss.GlobalId;
                // Constructed with the loss's own GlobalId, which SetAreaDamage uses to recognise
                // this row.
                Area logAreaRow = new Area(Loss.GlobalId, PADDataManager.DataUtil.DBFactory);
                logAreaRow.AreaName = "LOSS";

                try
                {
                    logAreaRow.ClassId = CurrentLoss.Row.CLS_ID_NB;
                    logAreaRow.CategoryId = CurrentLoss.Row.CAT_ID_NB;
                    // A loss category of 4 is reset to 0 and saved to the loss before it is shown.
                    if (logAreaRow.CategoryId == 4)
                    {
                        logAreaRow.CategoryId = 0;
                        PADDataManager.DataUtil.LossExplorer.CurrentLoss.Row.CAT_ID_NB = 0;
                        PADDataManager.DataUtil.LossExplorer.CurrentLoss.Save();
                    }
                }
                catch
                {

                }
                allAreas.Add(logAreaRow);

                Levels levels = PADDataManager.DataUtil.LossExplorer.LevelUtils.GetLevels(LossId);

                foreach (Level level in levels)
                {
                    Areas areas = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreas(level.Id);

                    foreach (Area area in areas)
                    {
                        // Areas with category 4 are likewise reset to 0 and saved as they are
                        // loaded.
                        if (area.CategoryId == 4)
                        {
                            area.CategoryId = 0;
                            area.Save();
                        }
                        allAreas.Add(area);
                    }
                }
                return allAreas;
            }
            catch (Exception error)
            {
                // On failure the error is logged and null returned, leaving the AllAreas cache
                // empty.
                error.LogThis();
                return null;
            }
        }

        public Area CurrentArea
        {
            get { return _currentarea; }
            set { _currentarea = value; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>
        /// Handles a room change: offers to save the previous room's edits, switches between loss
        /// and room panels, and loads the new room's values.
        /// </summary>
        private void lstAreas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The save offer runs before CurrentArea changes, so pending edits are saved against
            // the room being left.
            SavedirtyData();
            Area selectedArea;
            selectedArea = lstAreas.SelectedItem as Area;
            if (selectedArea == null)
            {
                return;
            }
            {
                // The LOSS row shows the service-call panel, enabled only when the loss's
                // ASSIGNMENTTYPE equals "SERVICE_CALL_NO_DRYING_CONDUCTED"; other rows show
                // grdDef.
                if (selectedArea.AreaName == "LOSS")
                {
                    spServiceCall.Visibility = Visibility.Visible;
                    grdDef.Visibility = Visibility.Collapsed;
                    spServiceCall.IsEnabled = Loss.Row.ASSIGNMENTTYPE == "SERVICE_CALL_NO_DRYING_CONDUCTED";
                }
                else
                {
                    spServiceCall.Visibility = Visibility.Collapsed;
                    grdDef.Visibility = Visibility.Visible;
                }
                try
                {
                    // The copy-to-other-rooms button appears only when the room's total affected
                    // area is above 0; a read failure leaves it hidden.
                    btnAreaPup.Visibility = Visibility.Collapsed;
                    double perdam = selectedArea.Row.TOT_AFF_SQFT_DC;
                    if (perdam > 0) btnAreaPup.Visibility = Visibility.Visible;
                }
                catch
                {
                }
                CurrentArea = selectedArea;
                SetAreaDamage(selectedArea);
                IsDirty = false;
            }
        }

        /// <summary>
        /// When IsDirty is set, asks whether to save; Yes runs SaveAreaValues, and No discards the
        /// prompt without clearing anything.
        /// </summary>
        private void SavedirtyData()
        {
            try
            {
                if (IsDirty)
                {
                    var res = wndMessageBox.Instance.ShowDialog(this, "Do you want to save the current data?",
                        WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                    if (res.HasValue && res.Value)
                    {
                        SaveAreaValues();
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Loads the selected area's values into a new ClassCategoryItem and rebinds the panels, in
        /// CLASSCAT mode.
        /// </summary>
        private void SetAreaDamage(Area area)
        {
            try
            {
                CurrentMode = (HELPERTYPE)Enum.Parse(typeof(HELPERTYPE), "CLASSCAT");
                ClassCategoryItem _ClassCatItemHelperModel = LoadClassCategoryAreas(Loss.GlobalId, area.AreaId);
                // The LOSS row has no class and category row of its own; when nothing loads and
                // the area id equals the loss id, an item is built from the loss's class and
                // category.
                if (_ClassCatItemHelperModel == null && Loss.GlobalId == area.AreaId)
                {
                    Area logAreaRow = new Area(Loss.GlobalId, PADDataManager.DataUtil.DBFactory);
                    logAreaRow.AreaName = "LOSS";

                    try
                    {
                        logAreaRow.ClassId = CurrentLoss.Row.CLS_ID_NB;
                        logAreaRow.CategoryId = CurrentLoss.Row.CAT_ID_NB;
                        _ClassCatItemHelperModel = new ClassCategoryItem();
                        _ClassCatItemHelperModel.AreaId = logAreaRow.AreaId;
                        _ClassCatItemHelperModel.AreaName = logAreaRow.AreaName;
                        _ClassCatItemHelperModel.Category = logAreaRow.CategoryId.ToString();
                        _ClassCatItemHelperModel.RoomClass = logAreaRow.ClassId.ToString();
                    }
                    catch
                    {
                    }
                }
                ClassCatItemHelperModel = _ClassCatItemHelperModel;
                this.DataContext = ClassCatItemHelperModel;
                // AreaId is replaced by the loaded AreaGuID, the id SetAMValues matches equipment
                // on.
                ClassCatItemHelperModel.AreaId = ClassCatItemHelperModel.AreaGuID;
                spClassCat1.DataContext = ClassCatHelperModel;
                spClassCat3.DataContext = ClassCatHelperModel;

                ClassCatHelperModel.PrevClassItemVal = ClassCatItemHelperModel.RoomClass;
                // A category string that does not index CategoryList falls back to
                // CategoryList[0].
                try
                {
                    ClassCatHelperModel.CurrentCategoryItem = ClassCatHelperModel.CategoryList[Convert.ToInt32(ClassCatItemHelperModel.Category)];
                }
                catch
                {
                    ClassCatHelperModel.CurrentCategoryItem = ClassCatHelperModel.CategoryList[0];
                }
                ClassCatItemHelperModel.RoomClass = ClassCatItemHelperModel.RoomClass == "0" ? "-" : ClassCatItemHelperModel.RoomClass;
                ClassCatItemHelperModel.UncheckAllUnaffectedWallItems();
                SetAMValues();
                // SetDisplayMode ends by computing the recommended class, so the room's class
                // panel is filled here.
                SetDisplayMode();
                SetFloorWetStatus();
                // The loss's dirty flag is reset and IsDirty cleared, so loading a room counts as
                // no change.
                PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(false);
                IsDirty = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switching to detail mode relabels the button and shows the current moisture map when
        /// omodel has one.
        /// </summary>
        private void tbtnMode_Checked(object sender, RoutedEventArgs e)
        {
            tbtnMode.Content = "Click  for  summary";
            SetFloorWetStatus();
            var bmp = omodel.CurrentMoistureMap;
            if (omodel.CurrentMoistureMap != null)
                bmpMMAP.Source = bmp;
        }

        /// <summary>
        /// Switching back to summary mode only relabels the button.
        /// </summary>
        private void tbtnMode_Unchecked(object sender, RoutedEventArgs e)
        {
            tbtnMode.Content = "Click  for  details";
            SetFloorWetStatus();
        }

        /// <summary>
        /// The value as T; T's default for an empty (DBNull or null) value.
        /// </summary>
        private static T GetItemData<T>(object value)
        {
            return value == null || value == DBNull.Value ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Converts a number to its text form through a FloorObjectDimension built by
        /// FloorPlannerCommonUtil.GetDimension.
        /// </summary>
        public string GetAreaText(double d)
        {
            FloorObjectDimension temp = FloorPlannerCommonUtil.GetDimension(d.ToString(), new FloorObjectDimension(100f));
            return temp.ToString();
        }

        /// <summary>
        /// Copies the current area's affected percentages, class, category and flags to each room
        /// checked in the copy list, recomputing each room's affected square feet from its own
        /// sizes.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool status = false;
                Area sourceArea = CurrentArea;
                foreach (Area item in lstAreasCopy.Items)
                {
                    if (item.IsChecked)
                    {
                        try
                        {
                            status = true;
                            double sqFt = 0;
                            // A floor size that fails to convert falls back to the area's
                            // AREA_SQ_FEET_DC, as does the ceiling size below; the lower-wall size
                            // falls back to 0.
                            try
                            {
                                sqFt = Convert.ToDouble(item.Row.FLOOR_SQFT);
                            }
                            catch
                            {
                                sqFt = Convert.ToDouble(item.Row.AREA_SQ_FEET_DC);
                            }
                            double sqFtceil = 0;
                            try
                            {
                                sqFtceil = Convert.ToDouble(item.Row.CEIL_SQFT);
                            }
                            catch
                            {
                                sqFtceil = Convert.ToDouble(item.Row.AREA_SQ_FEET_DC);
                            }

                            double FloorWall = 0;
                            try
                            {
                                FloorWall = Convert.ToDouble(item.Row.LOWER_WALL_SQFT);
                            }
                            catch
                            {

                            }
                            double WallSqFt = 0;
                            double height;
                            try
                            {
                                WallSqFt = Convert.ToDouble(item.Row.WALL_SQFT);

                                // A wall size of 0 is derived as linear feet times (height minus
                                // 2) and stored back: 40 feet at height 8 gives 240.
                                if (WallSqFt == 0)
                                {
                                    float linFt = 0;
                                    try
                                    {
                                        linFt = (float)Convert.ToDouble(item.Row.AREA_LN_FEET_DC);
                                    }
                                    catch
                                    {

                                    }
                                    double htval = 0;
                                    try
                                    {
                                        htval = (double)item.Height;
                                    }
                                    catch
                                    {
                                    }
                                    WallSqFt = linFt * ((double)htval - 2);
                                    item.Row.WALL_SQFT = WallSqFt;
                                }
                            }
                            catch
                            {
                            }
                            height = 0;
                            try
                            {
                                height = (double)item.Height;
                            }
                            catch
                            {

                            }

                            // Total comes from TOT_SQFT, then the sum of the four surface sizes,
                            // then AREA_SQ_FEET_DC, depending on which conversion succeeds.
                            double Total = 0;
                            try
                            {
                                Total = Convert.ToDouble(item.Row.TOT_SQFT);
                            }
                            catch
                            {
                                try
                                {
                                    Total = item.Row.FLOOR_SQFT + item.Row.CEIL_SQFT + item.Row.WALL_SQFT + item.Row.LOWER_WALL_SQFT;
                                }
                                catch
                                {
                                    Total = Convert.ToDouble(item.Row.AREA_SQ_FEET_DC);
                                }
                            }
                            // Each affected size is the room's own size times the source's
                            // percentage over 100, rounded to 2 places: a floor of 200 at 25
                            // percent gives 50.
                            item.Row.CEIL_AFF_SQFT_DC = Math.Round(sqFtceil * sourceArea.Row.CEIL_AFF_SQFT_PER / 100d, 2);
                            item.Row.CEIL_AFF_SQFT_PER = sourceArea.Row.CEIL_AFF_SQFT_PER;
                            item.Row.FLOOR_AFF_SQFT_DC = Math.Round(sqFt * sourceArea.Row.FLOOR_AFF_SQFT_PER / 100d, 2);
                            item.Row.FLOOR_AFF_SQFT_PER = sourceArea.Row.FLOOR_AFF_SQFT_PER;
                            try
                            {
                                item.Row.WALL_AFF_SQFT_DC = Math.Round(WallSqFt * sourceArea.Row.WALL_AFF_SQFT_PER / 100d, 2);
                                item.Row.WALL_AFF_SQFT_PER = sourceArea.Row.WALL_AFF_SQFT_PER;

                                item.Row.LOWER_WALL_AFF_SQFT_DC = Math.Round(FloorWall * sourceArea.Row.LOWER_WALL_AFF_SQFT_PER / 100d, 2);

                                item.Row.LOWER_WALL_AFF_SQFT_PER = sourceArea.Row.LOWER_WALL_AFF_SQFT_PER;
                            }
                            catch
                            {
                            }
                            if (Total == 0)
                                item.Row.TOT_SQFT = Total;
                            item.Row.TOT_AFF_SQFT_DC = Math.Round(Total * sourceArea.Row.TOT_AFF_SQFT_PER / 100d, 2);
                            item.Row.TOT_AFF_SQFT_PER = sourceArea.Row.TOT_AFF_SQFT_PER;
                            // The legacy affected-area fields take the floor value and floor
                            // percentage.
                            item.Row.AREA_AFFECTED_SQ_FEET = (float)item.Row.FLOOR_AFF_SQFT_DC;
                            item.Row.AFF_SQ_FT_PERCENT_DC = (float)sourceArea.Row.FLOOR_AFF_SQFT_PER;
                            item.Row.CAT_ID_NB = sourceArea.Row.CAT_ID_NB;
                            item.Row.FLOOR_WET_ONLY = sourceArea.Row.FLOOR_WET_ONLY;
                            item.Row.CLS_ID_NB = sourceArea.Row.CLS_ID_NB;
                            item.Row.REC_CLASS = sourceArea.Row.REC_CLASS;

                            item.Row.SIG_ABSORB = sourceArea.Row.SIG_ABSORB;
                            try
                            {
                                item.Row.AREA_OBST_NB = sourceArea.Row.AREA_OBST_NB;
                                float linfeat = 0;
                                try
                                {
                                    linfeat = (float)Convert.ToDouble(item.Row.AREA_LN_FEET_DC);
                                }
                                catch
                                {
                                }
                                // Affected linear feet is the room's linear feet times the
                                // source's linear percentage over 100, rounded to 2 places.
                                item.Row.AREA_AFFECTED_LN_FEET = (float)Math.Round(linfeat * sourceArea.Row.AFF_LN_FT_PERCENT_DC / 100f, 2);
                                item.Row.AFF_LN_FT_PERCENT_DC = sourceArea.Row.AFF_LN_FT_PERCENT_DC;
                            }
                            catch
                            {

                            }

                            // Each room is saved and the room list reloaded before the next
                            // checked room is handled.
                            item.Save();
                            IsDirty = false;
                            AllAreas = null;
                            IsDirty = false;
                            PopulateAreas();
                        }
                        catch
                        {
                        }
                    }
                }
                // After the loop the copy button is unchecked, workflow status refreshed, and the
                // success notice shown only when at least one room was checked.
                btnAreaPup.IsChecked = false;
                try
                {
                    OnUpdateWorkflowStatus();
                }
                catch
                {
                }
                if (status)
                {
                    OnInvokeMessage("Data saved successfully", MessageSensitivity.Success);
                }
                pup2.IsOpen = false;
            }
            catch
            {
            }
        }

        private void btnCopyClose_Click(object sender, RoutedEventArgs e)
        {
            pup2.IsOpen = false;
        }

        /// <summary>
        /// Lists every area on every level except the current one, grouped by level, for the copy
        /// popup; the synthetic LOSS row never appears because it does not come from level lookups.
        /// </summary>
        private void btnAreaPup_Click(object sender, RoutedEventArgs e)
        {
            List<Area> allAreas = new List<Area>();
            try
            {
                Levels levels = PADDataManager.DataUtil.LossExplorer.LevelUtils.GetLevels(LossId);

                foreach (Level level in levels)
                {
                    Areas areas = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreas(level.Id);

                    foreach (Area area in areas)
                    {
                        if (area.AreaId != CurrentArea.AreaId)
                        {
                            allAreas.Add(area);
                        }
                    }
                }
                var view = CollectionViewSource.GetDefaultView(allAreas);
                view.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
                lstAreasCopy.DataContext = view;

                // The popup opens only when at least one other room exists; otherwise a notice
                // says there is nothing to copy to.
                if (allAreas.Count > 0)
                {
                    pup2.IsOpen = true;
                }
                else
                {
                    OnInvokeMessage("No available areas to copy", MessageSensitivity.Success);
                }
            }
            catch (Exception error)
            {
                error.LogThis();
            }
        }

        /// <summary>
        /// On unload, each drying chamber's CLASS_FACTOR is recomputed and saved, and the loss's
        /// earlier dirty flag is restored afterwards.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            bool current = PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;
            DryingChamberModel model = new DryingChamberModel(CurrentLoss, PADDataManager.DataUtil);
            foreach (var item in model.DCList)
            {
                try
                {
                    // A failed factor computation leaves CLASS_FACTOR as it was, but the chamber
                    // is still saved.
                    item.Row.CLASS_FACTOR = SetClassFactorValue(item.ChamberId);
                }
                catch
                {
                }
                item.Save();
            }
            PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(current);
        }

        /// <summary>
        /// Looks up the CLASS factor value for the chamber's highest class id in
        /// DEHU_CALC_FACTOR_DETAILS; any exception during the lookup or conversion yields 1.
        /// </summary>
        private double SetClassFactorValue(string dcId)
        {
            try
            {
                int classmaxId = PADDataManager.DataUtil.ChamberUtil.GetMaxClassId(dcId);
                object val = PADDataManager.DataUtil.DBFactory.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS " +
                            " WHERE DEHU_FACTOR='CLASS' AND FACTOR_ITEM_ID=" + classmaxId + " AND ACTIVE=1");
                return Convert.ToDouble(val);
            }
            catch
            {
                return 1;
            }
        }

        private void tbtnPerQ_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Pressing the mouse on a class or category combo marks the data as changed, so leaving
        /// the room offers to save.
        /// </summary>
        private void Cb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Marking the floor as the only wet part clears the recommended class, matching
        /// SetCurentTempClass.
        /// </summary>
        private void chkIsFloorWet_Checked(object sender, RoutedEventArgs e)
        {
            ClassCatHelperModel.CurrentClassItem = null;
        }

        /// <summary>
        /// Clearing the wet-floor flag recomputes the recommendation without marking the data as
        /// changed.
        /// </summary>
        private void chkIsFloorWet_Unchecked(object sender, RoutedEventArgs e)
        {
            SetCurentTempClass();
        }

        /// <summary>
        /// Writes the loss combos' class and category ids to the loss and saves it, then mirrors
        /// them into both shared loss objects and the LOSS row at index 0.
        /// </summary>
        private void btnSetLossClassCat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loss.Row.CLS_ID_NB = (Cb_ClassQ1.SelectedItem as DryClass).Id;
                this.Loss.Row.CAT_ID_NB = (Cb_CategoryQ1.SelectedItem as Category).Id;
                this.Loss.Save();

                PADDataManager.DataUtil.LossExplorer.CurrentLoss.Row.CLS_ID_NB = this.Loss.Row.CLS_ID_NB;
                PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Row.CLS_ID_NB = this.Loss.Row.CLS_ID_NB;
                PADDataManager.DataUtil.LossExplorer.CurrentLoss.Row.CAT_ID_NB = this.Loss.Row.CAT_ID_NB;
                PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Row.CAT_ID_NB = this.Loss.Row.CAT_ID_NB;
                AllAreas[0].CategoryId = this.Loss.Row.CAT_ID_NB;
                AllAreas[0].ClassId = this.Loss.Row.CLS_ID_NB;
                OnInvokeMessage("Data saved successfully", MessageSensitivity.Success);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Helper modes; constructors receive these names as strings and parse them with
        /// Enum.Parse.
        /// </summary>
        public enum HELPERTYPE
        {
            CLASSCAT = 0,
            AIRMOVER = 1
        }
    }
}
