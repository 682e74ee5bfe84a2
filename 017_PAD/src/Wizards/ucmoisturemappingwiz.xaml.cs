/*
 * Drives a two-step moisture-mapping flow in a WPF user control: the user picks an area, then
 * enters readings for the moisture points inside it. On load, a lazily built
 * MoistureMappingManager is hosted in the map container and wired to this control's event
 * handlers. An initial area is then chosen from invoker data, a floor selection or the first list
 * entry. The area and readings radio buttons switch between two dock panels. Selecting a point
 * loads its stored readings behind a leading "Add new record" placeholder, and selecting a reading
 * fills the edit fields. Saving validates those fields, writes the point and reading, then
 * reloads. Copy actions duplicate readings onto new wall points or existing points. Messages and
 * workflow changes go to the host through the InvokeMessage event and the UpdateWorkflowStatus
 * callback.
 */
#region Imports

using Microsoft.Windows.Controls;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using PredictADry.BizLogic;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

using PAD.DataAccessors;
using PAD.Mitigation;

using PADViewModel;
using WPFWindow;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Linq;

using ZenveTo.Common.Utils;
using ZenveTo.Common;

using PredictADry.BizLogic.Services;
using PAD.Loss;

#endregion

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucMoistureMappingWiz.xaml
    /// </summary>
    public partial class ucMoistureMappingWiz : UserControl, ILoss, IUpdateStatus
    {
        #region Fields

        /// <summary>
        /// Holds the save button's margin as it was when the control loaded.
        /// </summary>
        private Thickness _marginbtnSave;

        private Area _currentarea;

        /// <summary>
        /// Stays null until the MoistureMappingUtil property is first read; that getter both
        /// constructs the manager and subscribes this control to its events, so code should go
        /// through the property rather than this field.
        /// </summary>
        private MoistureMappingManager _moistureMappingUtil;

        /// <summary>
        /// Rebuilt as a fresh collection each time the map reports a tag removal, and bound to the
        /// popup list; btnSavePoints_Click later writes each entry's IsChecked back to its point.
        /// </summary>
        private ObservableCollection<MoistureAreaPoints> lpoints;

        /// <summary>
        /// Backing list for AreaPoints; the points views are default views over this one list
        /// instance, so clearing and refilling it changes what every such view shows after a
        /// refresh.
        /// </summary>
        private List<MoistureAreaPoints> _areaPoints;

        private MoistureMappingPoint _currentPoint;

        /// <summary>
        /// Material id used for saving; a value of 0 makes ValidateData refuse to save.
        /// </summary>
        private long _materialID;

        private string _materialName;

        /// <summary>
        /// Set by the text-change handlers and cleared when a point is selected; on unload a true
        /// value prompts the user to save.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Guard flags so grouping is added only once, to the areas view and to the AreaPoints
        /// default view; both views are reused between calls, so adding again would stack duplicate
        /// grouping levels.
        /// </summary>
        private bool IsGroupDescriptionAdded = false, IsAreaGroupAdded = false;
        /// <summary>
        /// Points view captured while the readings step loads; PopulateValidExistingPointsList
        /// enumerates it to build the copy-target list.
        /// </summary>
        private ICollectionView listOfAllPoints = null;
        /// <summary>
        /// Backing value for Reading; 0 fails validation, so a reading must be entered before a
        /// save goes through.
        /// </summary>
        private double reading = 0.0;
        private double temperature = 0.0;
        /// <summary>
        /// Cached material table; set back to null after a successful download so the next
        /// MoistureContent read fetches it again.
        /// </summary>
        private DataTable _moistureContent = null;
        #endregion

        #region Properties
        private Thickness marginbtnSave
        {
            get { return _marginbtnSave; }
            set { _marginbtnSave = value; }
        }

        /// <summary>
        /// Decides whether reading timestamps may be edited. It is computed on load from a
        /// security-token check and the loss lock state, and it controls both the visibility of the
        /// timestamp pickers and which time a save writes.
        /// </summary>
        public bool AllowTSChange { get; set; }

        /// <summary>
        /// Kept when the control is opened from a floor selection.
        /// </summary>
        private CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        #region ILoss Members

        /// <summary>
        /// Host callback that receives the mitigation licence result; when it is null, load skips
        /// the licence gating and leaves the grid enabled.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public PredictADry.BizLogic.Loss Loss { get; set; }

        #endregion

        #region IMessage Members

        /// <summary>
        /// Private delegate behind InvokeMessage; the public event's add and remove accessors
        /// forward to it.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        /// <summary>
        /// Raises the message only when someone has subscribed; ResetReadings passes an empty
        /// string through here to clear the host's message.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        #endregion

        /// <summary>
        /// Returns the Id of Loss
        /// </summary>
        private string LossId
        {
            // Any exception while reading Loss.GlobalId, for example when Loss is not set, is
            // swallowed and an empty string is returned instead.
            get
            {
                try
                {
                    return Loss.GlobalId;
                }
                catch
                { }
                return "";
            }
        }

        /// <summary>
        /// Host callback that switches the displayed content; btnSaveandClose_Click passes
        /// "FLOORPLANNER" to it.
        /// </summary>
        public Action<string> LoadContentMethod { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Merges the shared style dictionary when one is available; everything else is set up in
        /// UserControl_Loaded.
        /// </summary>
        public ucMoistureMappingWiz()
        {
            InitializeComponent();
            var style = DataAccessors.Utils.GetStyleResource();
            if (style != null)
                Resources.MergedDictionaries.Add(style);

        }

        /// <summary>
        /// Sets the control up in order: licence gating, then the map host, then the area step,
        /// then the choice of an initial area. Invoker data with a parent id takes priority: the
        /// area is matched case-insensitively, the given point is preselected and the readings step
        /// opens. Failing that, a current floor selection picks the area through its floor object's
        /// id.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (LicenceException != null)
            {
                // The grid is enabled only when mitigation is installed, and the map is hidden
                // otherwise; the host is told the result either way.
                MyGrid.IsEnabled = Utils.IsMitigationInstalled;
                if (!PAD.DataAccessors.Utils.IsMitigationInstalled)
                {
                    moistureMapContainer.Visibility = Visibility.Hidden;
                }
                LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled);
            }
            // This first touches MoistureMappingUtil, so the manager exists and its events are
            // wired before any area selection calls ShowMoistureMapping.
            InitializeMoistureMappingContainer();
            // Checking the area radio raises radFlowMMSelectArea_Checked, which fills lstAreas, so
            // the count check below sees the loaded areas.
            InitializeAreaContainer();
            marginbtnSave = this.btnSave.Margin;

            // With no areas, a message is shown; otherwise selecting index 0 raises
            // lstAreas_SelectionChanged, which draws that area's map.
            if (lstAreas.Items.Count == 0)
                txbAreaMessage.Visibility = Visibility.Visible;
            else
                lstAreas.SelectedIndex = 0;

            if (WindowFactory.CurrentInvokerData != null && !string.IsNullOrEmpty(WindowFactory.CurrentInvokerData.ParentId))
            {
                // FirstOrDefault returns null when no loaded area matches the parent id, and that
                // null is handed to ShowMoistureMapping as it is.
                var area = LoadedAreas.FirstOrDefault<Area>(item => item.AreaId.ToUpper().Equals(WindowFactory.CurrentInvokerData.ParentId.ToUpper()));
                MoistureMappingUtil.ShowMoistureMapping(area);
                CurrentArea = MoistureMappingUtil.CurrentArea;
                ResetFlowItems();
                SelectArea();
                // The manager's current point is set before the readings radio is checked, so the
                // readings step loads with it; SelectPoint then finds the point in AreaPoints,
                // which that step has just filled.
                MoistureMappingUtil.SetCurrentMoisturePoint(WindowFactory.CurrentInvokerData.ItemId);
                radFlowMoistureReadings.IsChecked = true;
                SelectPoint(WindowFactory.CurrentInvokerData.ItemId);
                // Cleared so that a later load of this control does not apply the same invoker
                // data again.
                WindowFactory.CurrentInvokerData = null;
            }
            else if (WindowFactory.CurrentFloorSelection != null)
            {
                var currentFloorSelectionData = WindowFactory.CurrentFloorSelection;
                if (currentFloorSelectionData.CurrentFloorObject != null)
                {
                    // Looks up the area from the floor object's UniqueId, then takes the matching
                    // instance from LoadedAreas by AreaId, so the list's own object is selected.
                    Area area = DataAccessors.PADDataManager.DataUtil.LossExplorer.AreaUtils.GetArea(currentFloorSelectionData.CurrentFloorObject.UniqueId);
                    if (LoadedAreas != null)
                    {
                        CurrentArea = LoadedAreas.FirstOrDefault(item => item.AreaId.Equals(area.AreaId));
                        SelectArea();
                        CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
                    }
                }
            }

            // The manager receives the UI dispatcher, and the map image binds to the manager.
            MoistureMappingUtil.UIDispatcher = this.Dispatcher;
            brdImage.DataContext = MoistureMappingUtil;

            // The token check uses the signed-in username and the loss's franchise id.
            AllowTSChange = DataAccessors.PADDataManager.DataUtil.UserManagement.DoesSecurityTokenExists(PredictADry.GlobalShare.UserData.Username, Loss.FranId);

            dpTimestamp.DisplayDateEnd = DateTime.Now;

            // Timestamp editing stays allowed only when the loss is locked; on an unlocked loss it
            // is turned off even if the token exists.
            if (AllowTSChange && !Loss.IsLossLock)
                AllowTSChange = false;

            // The alternate-module button is shown only when the MMAlternateLink setting is true.
            btnMordernMoisture.Visibility = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.MMAlternateLink ? Visibility.Visible : Visibility.Collapsed;
        }

        private Area CurrentArea
        {
            get { return _currentarea; }
            set { _currentarea = value; }
        }

        private string FloorId
        {
            get;
            set;
        }

        #endregion

        #region Moisture Readings Container

        /// <summary>
        /// True while the area step is active, so checking the area radio again does not repopulate
        /// areas or remove orphan points a second time; the readings step resets it to false.
        /// </summary>
        private bool IsAreaContainerSelected
        {
            get;
            set;
        }

        #region Area Container
        private void InitializeAreaContainer()
        {
            // Setting IsChecked raises radFlowMMSelectArea_Checked before ResetFlowItems runs.
            radFlowMMSelectArea.IsChecked = true;
            ResetFlowItems();
        }

        /// <summary>
        /// Switches to the area step. The franchise id defaults to the user's own and is replaced
        /// by the loss's when that can be read. Orphan points are removed for that franchise and
        /// insurer before the current area is selected again.
        /// </summary>
        private void radFlowMMSelectArea_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                string franid = PredictADry.GlobalShare.UserData.FranId;
                string insCmpny = Loss.InsuranceCompany;
                try
                {
                    franid = Loss.FranId;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }

                if (!IsAreaContainerSelected)
                {
                    VisibleBodyContainer(dpAreaContainer);
                    PopulateAreas();

                    // The current point is cleared, and MaterialId keeps its old value because the
                    // setter copies only non-null points.
                    CurrentPoint = null;

                    MoistureMappingUtil.RemoveOrphanPoints(franid, insCmpny); //To delete orphan points while updating workflow.

                    SelectArea();
                    MoistureMappingType mapType = MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.MoistureMapManager.Type;
                    MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.MoistureMapManager.Type = mapType;
                    // Set only after the whole sequence has run, so an exception partway through
                    // lets the next check retry it.
                    IsAreaContainerSelected = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Selects the current area
        /// </summary>
        private void SelectArea()
        {
            try
            {
                // Assigning null first forces a SelectionChanged even when the same area is
                // already selected, so its map is redrawn.
                var area = this.CurrentArea;
                lstAreas.SelectedItem = null;
                lstAreas.SelectedItem = area;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Resets all the flow item availability
        /// </summary>
        private void ResetFlowItems()
        {
            try
            {
                // The readings step can be entered only once an area exists.
                bool isAreaAvailable = CurrentArea != null;
                radFlowMoistureReadings.IsEnabled = isAreaAvailable;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private ObservableCollection<Area> LoadedAreas { get; set; }

        /// <summary>
        /// Builds the grouped areas view on the first call and only refreshes it afterwards;
        /// grouping is by LevelName, and the empty-list message is updated only on that first
        /// build.
        /// </summary>
        private void PopulateAreas()
        {
            try
            {
                // After the first call, DataContext already holds the view, so GetAreas runs once
                // per control instance.
                ICollectionView result = lstAreas.DataContext as ICollectionView;
                if (result == null)
                {
                    ObservableCollection<Area> areas = GetAreas();
                    LoadedAreas = areas;
                    result = CollectionViewSource.GetDefaultView(areas);
                }
                result.Refresh();

                if (!IsAreaGroupAdded)
                {
                    result.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
                    IsAreaGroupAdded = true;
                    lstAreas.DataContext = result;
                    lstAreas.UpdateLayout();
                    txbAreaMessage.Visibility = lstAreas.Items.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Collects every area of every level of the current loss, level by level in the order
        /// returned. As a side effect it sets the loss explorer's CurrentLossId. It returns null on
        /// any failure.
        /// </summary>
        private ObservableCollection<Area> GetAreas()
        {
            try
            {
                ObservableCollection<Area> AreaList = new ObservableCollection<Area>();

                DataAccessors.PADDataManager.DataUtil.LossExplorer.CurrentLossId = Loss.GlobalId;

                // Uses LossId rather than Loss.GlobalId, so a missing loss yields an empty id
                // instead of an exception here.
                PredictADry.BizLogic.Levels levels = DataAccessors.PADDataManager.DataUtil.LossExplorer.LevelUtils.GetLevels(LossId);
                foreach (var level in levels)
                {

                    PredictADry.BizLogic.Areas areas = DataAccessors.PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreas(level.Id);
                    foreach (var area in areas)
                        AreaList.Add(area);


                }


                return AreaList;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return null;
            }
        }

        /// <summary>
        /// CurrentArea is read back from the manager after ShowMoistureMapping rather than taken
        /// from the list item. Each selection also calls SetMoistureMapSetting, which saves the
        /// loss.
        /// </summary>
        private void lstAreas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstAreas.SelectedItem != null)
                {
                    MoistureMappingUtil.ShowMoistureMapping(lstAreas.SelectedItem as Area);
                    CurrentArea = MoistureMappingUtil.CurrentArea;

                    ResetFlowItems();
                    SetMoistureMapSetting();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// A missing resource key or a value that is not a System.Drawing.Color falls back to
        /// White; the two colours below follow the same pattern with Silver and LightBlue.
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
                { return System.Drawing.Color.White; }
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
                { return System.Drawing.Color.Silver; }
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
                { return System.Drawing.Color.LightBlue; }
            }
        }

        /// <summary>
        /// Builds the manager on first access, passing it the three floor colours, then applies the
        /// dragger width from settings; if that conversion fails it is logged and the manager's own
        /// width is kept. The three event subscriptions happen only here, so each handler is
        /// attached once.
        /// </summary>
        private MoistureMappingManager MoistureMappingUtil
        {
            get
            {
                if (_moistureMappingUtil == null)
                {
                    _moistureMappingUtil = new MoistureMappingManager(DataAccessors.PADDataManager.DataUtil, FloorBackground, FloorNCeilingColor, WallColor);
                    try
                    {
                        // Convert.ToInt32 rounds a fractional setting to the nearest integer, for
                        // example 7.5 becomes 8 under banker's rounding.
                        int width = Convert.ToInt32(DataAccessors.PADDataManager.DataUtil.CommonDataUtils.GetDraggerWidth());
                        _moistureMappingUtil.MoistureMappingControlDragWidth = width;
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                    _moistureMappingUtil.AddReading += new EventHandler<FloorObjectEventArgs>(OnAddReading);
                    _moistureMappingUtil.LeftClicked += new FloorPlannerHandler(OnLeftClicked);
                    _moistureMappingUtil.TagRemovedClicked += new EventHandler<FloorObjectEventArgs>(MoistureMappingUtil_TagRemovedClicked);
                }
                return _moistureMappingUtil;
            }
        }

        /// <summary>
        /// Opens the point-removal popup with a fresh lpoints list bound to lstMoisturePoints, then
        /// notifies the host that the workflow status may have changed.
        /// </summary>
        private void MoistureMappingUtil_TagRemovedClicked(object sender, FloorObjectEventArgs e)
        {
            lpoints = new System.Collections.ObjectModel.ObservableCollection<MoistureAreaPoints>();
            FloorObject areaObject = e.FloorObject;
            MoistureArea minsidewallarea = areaObject as MoistureArea;
            MoistureMappingPoints mmPoints = minsidewallarea.MoisturePoints;
            foreach (var item in mmPoints)
            {
            }

            lstMoisturePoints.DataContext = lpoints;

            puppoints.IsOpen = true;
            OnUpdateWorkflowStatus();
        }

        private void InitializeMoistureMappingContainer()
        {
            try
            {
                // The manager's map control becomes the container's child;
                // moistureMapContainer_LayoutError handles that host's layout exceptions.
                moistureMapContainer.Child = MoistureMappingUtil.MoistureMapControl;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void OnLeftClicked(object s, FloorPlannerEventArgs<FloorObject> e)
        {
            FloorObject floorObject = e.AddedObject;
        }

        /// <summary>
        /// When the map reports a new reading, the manager's current point is adopted and the
        /// readings step is opened for it.
        /// </summary>
        private void OnAddReading(object s, EventArgs e)
        {
            InitializeMoisturePoints();
        }

        private void InitializeMoisturePoints()
        {
            try
            {
                if (MoistureMappingUtil.CurrentPoint != null)
                {
                    CurrentPoint = MoistureMappingUtil.CurrentPoint;
                    // Checking the readings radio raises radFlowMoistureReadings_Checked, which
                    // loads that point's data.
                    radFlowMoistureReadings.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion

        #region Moisture Points Container
        /// <summary>
        /// Editing panels stay disabled until a point is selected, because
        /// lstPoints_SelectionChanged re-enables them. Materials load before the points list, so
        /// the default-material lookup has rows to match, and the first point is used when nothing
        /// was selected.
        /// </summary>
        private void InitializeMoistureReadingContainer()
        {
            try
            {
                ChangeState(false);
                LoadMoistureContents();
                LoadMoistureAreas();
                SelectDefaultPoint();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Entering the readings step clears the area flag, so going back re-runs the area flow.
        /// Reading CurrentArea.AreaName throws when no area is set, and that exception is logged.
        /// The material selection is cleared and then SetMaterial picks the point's default again.
        /// </summary>
        private void radFlowMoistureReadings_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsAreaContainerSelected = false;
                MoistureMappingUtil.ValidateDirty();
                tbRoomName.Text = CurrentArea.AreaName;
                IsChanged = false;
                VisibleBodyContainer(dpMoistureReadingContainer);
                InitializeMoistureReadingContainer();
                cboMoistureContents.SelectedIndex = -1;
                SetMaterial();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void lstReadings_LayoutUpdated(object sender, EventArgs e)
        {
            // The reading details show only when readings exist; the no-data message shows only
            // when a point is selected but its reading list is empty.
            brdDataElement.Visibility = lstReadings.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if ((lstPoints.SelectedIndex >= 0) && brdDataElement.Visibility == Visibility.Collapsed)
                tbMsg.Visibility = Visibility.Visible;
            else
                tbMsg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Rebuilds AreaPoints from floor areas, then ceiling areas, then each inside-wall list in
        /// key order, since SortedList keys are sorted. It returns the default view over that same
        /// list, so every call yields the same view object, and the Header grouping is added only
        /// once.
        /// </summary>
        private ICollectionView GetMoistureAreas()
        {
            AreaPoints.Clear();

            ICollectionView view;

            LoadMoistureAreas(MoistureMappingUtil.FloorAreas);
            LoadMoistureAreas(MoistureMappingUtil.CeilingAreas);

            try
            {
                // A failure while reading the wall areas is logged, and the floor and ceiling
                // entries are still returned.
                SortedList<string, List<MoistureArea>> insideWallAreas = MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.MoistureMapManager.InsideWallAreasList;
                IList<string> wallKeys = insideWallAreas.Keys;
                foreach (string wallKey in wallKeys)
                {
                    List<MoistureArea> wallAreas = insideWallAreas[wallKey];
                    LoadMoistureAreas(wallAreas);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            view = CollectionViewSource.GetDefaultView(AreaPoints);
            view.Refresh();
            if (!IsGroupDescriptionAdded)
                view.GroupDescriptions.Add(new PropertyGroupDescription("Header"));
            IsGroupDescriptionAdded = true;

            return view;
        }

        private void LoadMoistureAreas()
        {
            try
            {
                // Both calls return the default view of the same AreaPoints list, so lstPoints and
                // listOfAllPoints share one view; the second call rebuilds the list once more.
                lstPoints.DataContext = GetMoistureAreas();
                listOfAllPoints = GetMoistureAreas();
                lstPoints.SelectedItem = CurrentAreaPoint;
                // LoadFloorObjects compares rows with CurrentPointItem, so the wall list depends
                // on a point item having been set earlier.
                Walls = LoadFloorObjects(CurrentArea.AreaId, CurrentArea.ParentId);
                cmbWalls.DataContext = Walls;

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Lists the moisture-area rows for the given area and parent as targets for copying to new
        /// points, leaving out the row whose Name equals the current point's Header; it returns
        /// null on failure.
        /// </summary>
        private ObservableCollection<MoistureAreaRow> LoadFloorObjects(string AreaId, string parentid)
        {
            try
            {
                ObservableCollection<MoistureAreaRow> walls = new ObservableCollection<MoistureAreaRow>();
                MoistureAreaTable maTable = new MoistureAreaTable(parentid, AreaId, DataAccessors.PADDataManager.DataUtil.DBFactory);

                foreach (MoistureAreaRow row in maTable)
                {
                    // Do not show the current point in the wall list.
                    if (!row.Name.Equals(CurrentPointItem.Header))
                        walls.Add(row);
                }
                return walls;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the points and selects the point whose UniqueId matches exactly,
        /// case-sensitively unlike SelectPoint; a point id with no match clears the selection.
        /// </summary>
        private void LoadMoistureAreas(string pointid)
        {
            try
            {
                lstPoints.DataContext = GetMoistureAreas();
                MoistureAreaPoints item = AreaPoints.FirstOrDefault<MoistureAreaPoints>(map => map.Point.UniqueId.Equals(pointid));
                CurrentAreaPoint = item;
                lstPoints.SelectedItem = item;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private bool IsCurrentPointIsInTheWall
        {
            get
            {
                // True only when ParentType, trimmed, parses to an integer above 0; a null point
                // or non-numeric text is logged and gives false.
                try
                { return Convert.ToInt32(CurrentPoint.ParentType.Trim()) > 0; }
                catch (Exception ex)
                { ex.LogThis(); }
                return false;
            }
        }
        private int HeightInInches
        {
            // Whole height in inches from the two fields, for example 3 ft 4 in gives 36 + 4 = 40;
            // validation only checks it against zero.
            get { return (Feet * 12) + Inch; }
        }
        /// <summary>
        /// Load the MoistureAreas
        /// </summary>
        /// <param name="moistureAreas">List of MoistureArea</param>
        private void LoadMoistureAreas(List<MoistureArea> moistureAreas)
        {
            try
            {
                foreach (MoistureArea area in moistureAreas)
                    LoadMoistureArea(area);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Load a MoistureArea
        /// </summary>
        /// <param name="area">MoistureArea</param>
        private void LoadMoistureArea(MoistureArea area)
        {
            try
            {
                LoadPoints(area);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Load the points of the moisture area
        /// </summary>
        /// <param name="area">MoistureArea</param>
        private void LoadPoints(MoistureArea area)
        {
            try
            {
                MoistureMappingPoints mmPoints = area.MoisturePoints;
                foreach (MoistureMappingPoint point in mmPoints)
                {
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void SelectPoint(string PointId)
        {
            // Matches UniqueId case-insensitively; when nothing matches, null is selected and the
            // list selection clears.
            Func<MoistureAreaPoints, bool> predicateStatement = delegate (MoistureAreaPoints p)
            { return p.Point.UniqueId.ToUpper().Equals(PointId.ToUpper()); };

            var item = AreaPoints.FirstOrDefault<MoistureAreaPoints>(predicateStatement);
            CurrentAreaPoint = item;
            lstPoints.SelectedItem = item;
        }

        /// <summary>
        /// SelectDefaultPoint
        /// </summary>
        private void SelectDefaultPoint()
        {
            try
            {
                // Acts only when nothing is selected, and then takes the first item of the grouped
                // view.
                if (lstPoints.SelectedItem == null)
                    if (lstPoints.Items.Count > 0)
                        lstPoints.SelectedItem = lstPoints.Items[0];
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private MoistureAreaPoints CurrentAreaPoint
        {
            get;
            set;
        }

        internal List<MoistureAreaPoints> AreaPoints
        {
            get
            {
                // Created on first read, so callers never receive null.
                this._areaPoints = this._areaPoints ?? new List<MoistureAreaPoints>();
                return this._areaPoints;
            }
            set { this._areaPoints = value; }
        }

        public MoistureMappingPoint CurrentPoint
        {
            get { return _currentPoint; }
            // A non-null point copies its ContentId into MaterialId; assigning null leaves
            // MaterialId unchanged.
            set
            {
                _currentPoint = value;
                if (value != null)
                    MaterialId = value.ContentId;
            }
        }

        private ObservableCollection<MoistureAreaRow> Walls
        {
            get;
            set;
        }

        private MoistureReadingItem CurrentReading
        {
            get;
            set;
        }

        internal MoistureAreaPoints CurrentPointItem
        {
            get;
            set;
        }


        private long MaterialId
        {
            get { return _materialID; }
            set { _materialID = value; }
        }

        private string MaterialName
        {
            get { return _materialName; }
            set { _materialName = value; }
        }

        private double EMC
        {
            get
            {
                double emc = 0;
                try
                {
                    // Text that cannot be parsed gives 0, which ValidateData rejects as an invalid
                    // EMC.
                    double.TryParse(this.txtEMCValue.Message, out emc);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return emc;
            }
            set
            {
                this.txtEMCValue.Message = value.ToString();
            }
        }

        /// <summary>
        /// Set only when a stored reading is selected; SetGoal displays it.
        /// </summary>
        private double GoalEmc
        {
            get;
            set;
        }

        private double Reading
        {
            get { return reading; }
            set { reading = value; }
        }

        private double Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }

        private int Feet
        {
            get
            {
                int value = 0;
                // Non-numeric or empty text gives 0 feet; Inch below parses the same way.
                int.TryParse(this.txtFeet.Message, out value);
                return value;
            }
            set { this.txtFeet.Message = value.ToString(); }
        }

        private int Inch
        {
            get
            {
                int value = 0;
                int.TryParse(this.txtInch.Message, out value);

                return value;
            }
            set { this.txtInch.Message = value.ToString(); }
        }

        private float PointHeight
        {
            get
            {
                // Height in decimal feet, for example 5 ft 6 in gives 5 + 6/12 = 5.5; the setter
                // splits a decimal value back into the Feet and Inch fields through
                // FloorObjectDimension.
                float value = Feet;
                value += Convert.ToSingle(Inch) / 12;
                return value;
            }
            set
            {
                FloorObjectDimension foDim = new FloorObjectDimension();
                foDim.Dimension = value;
                Feet = foDim.Feet;
                Inch = foDim.Inch;
            }
        }

        /// <summary>
        /// The getter formats the current feet and inches through FloorObjectDimension.ToString.
        /// The setter parses a number and splits it into feet and inches; text that is not a number
        /// leaves both fields unchanged.
        /// </summary>
        private string HeightText
        {
            get
            {
                FloorObjectDimension foDim = new FloorObjectDimension();
                foDim.Feet = Feet;
                foDim.Inch = Inch;
                return foDim.ToString();
            }
            set
            {
                try
                {
                    FloorObjectDimension foDim = new FloorObjectDimension(Convert.ToSingle(value));
                    Feet = foDim.Feet;
                    Inch = foDim.Inch;
                }
                catch
                {

                }
            }
        }

        #endregion

        #endregion

        #region Methods


        /// <summary>
        /// Clears the data util's cached contents and binds the combo to the MoistureContent table,
        /// which is fetched once unless reset. The finally block runs OnMoistureContentChanged, so
        /// the EMC and unit fields match the selection even when binding fails.
        /// </summary>
        private void LoadMoistureContents()
        {
            try
            {
                DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.Contents = null;

                cboMoistureContents.DataContext = this.MoistureContent;

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                OnMoistureContentChanged();
            }

        }

        /// <summary>
        /// The combo index is used directly as a row index, which works because the combo is bound
        /// to this same table in the same order. With a selection, EMC, unit, name and id come from
        /// that row, and a latest EMC stored for this loss and material overrides the table
        /// default. With no selection, EMC and Reading are zeroed and the unit shows "---".
        /// </summary>
        private void OnMoistureContentChanged()
        {
            try
            {
                if (cboMoistureContents.SelectedIndex > -1)
                {
                    EMC = Convert.ToDouble(this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["EMC_VAL_DC"]);
                    txtMaterialUnit.Text = this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["MAT_UNIT"].ToString();
                    MaterialName = this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["MAT_NM"].ToString();
                    MaterialId = Convert.ToInt64(this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["CONTENT_ID_NB"]);

                    try
                    {
                        double? emc = PAD.DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.GetLatestEMCValue(Loss.GlobalId, MaterialId);
                        if (emc.HasValue)
                            EMC = Convert.ToDouble(emc);
                    }
                    catch (Exception ex)
                    { ex.LogThis(); }
                }
                else
                {
                    EMC = 0;
                    Reading = 0;
                    txtMaterialUnit.Text = "---";
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void SetToGo()
        {
            try
            {
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void SetGoal()
        {
            try
            {
                // GoalEmc is formatted with the current culture, for example 12.5.
                txtGoalEmc.Text = GoalEmc.ToString();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region MoistureReading Data Processing
        /// <summary>
        /// Load Data into the readings
        /// </summary>
        private void LoadReadings(MoistureAreaPoints item)
        {
            try
            {
                lstReadings.Items.Clear();
                CurrentReading = null;
                bool IsCopyWalls = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.GetCopyWalls();
                if (item != null)
                {
                    MoistureMappingPoint point = item.Point;
                    // Setting CurrentPoint also copies the point's ContentId into MaterialId.
                    CurrentPoint = point;
                    var franid = PredictADry.GlobalShare.UserData.FranId;
                    var lossid = LossId;
                    var insCmpny = Loss.InsuranceCompany;
                    try
                    {
                        // The loss's franchise id replaces the user's when it can be read; a
                        // failure keeps the user's and is logged.
                        franid = Loss.FranId;
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                    var readings = DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.GetMoistureReadingPoints(point.UniqueId, franid, insCmpny);
                    DataTable exTable = DataAccessors.PADDataManager.DataUtil.ExceptionUtils.GetMMReadingExceptions(lossid, point.UniqueId);
                    // A new blank row from the same readings collection, tied to this point, which
                    // becomes the placeholder's record.
                    var newreading = readings.GetNewRow();
                    // record for a new entry...
                    newreading.ParentId = point.UniqueId;
                    double height = DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.GetLastHeightValue(point.UniqueId);
                    MoistureReadingItem moisureItem = new MoistureReadingItem()
                    {
                        PADDataManager = DataAccessors.PADDataManager.DataUtil,
                        MoistureReading = newreading,
                        NewItemString = "Add new record",
                        Timestamp = DateTime.Now.ToString(Formats.DateTime),
                        Height = height,
                        IsCopyWallAvailable = IsCopyWalls,
                        IsNewEntry = true
                    };
                    lstReadings.Items.Add(moisureItem);

                    foreach (MoistureReading reading in readings)
                    {
                        moisureItem = new MoistureReadingItem()
                        {
                            PADDataManager = DataAccessors.PADDataManager.DataUtil,
                            MoistureReading = reading,
                            Timestamp = reading.TimeStamp,
                            Temperature = reading.Temperature.ToString(),
                            ReadingValue = reading.Reading.ToString(),
                            EMC = reading.EMC.ToString(),
                            Height = reading.Height,
                            Height_Tx = reading.HeightText,
                            ToGo = reading.ToGo.ToString(),
                            MoistureGoalEMC = reading.GoalEmc,
                            UniqueId = reading.Id,
                            ExceptionTable = exTable,
                            IsCopyWallAvailable = IsCopyWalls

                        };
                        lstReadings.Items.Add(moisureItem);
                    }
                    // Because index 0 is the placeholder, other code treats SelectedIndex 0 as
                    // entering a new reading.
                    lstReadings.SelectedItem = lstReadings.Items[0];
                    if (AllowTSChange)
                    {
                        // When timestamps are editable, both pickers start at the franchise's
                        // default date and time.
                        DateTime tm = DataAccessors.PADDataManager.GetDefaultDateTime(Loss.FranId);
                        dpTimestamp.SelectedDate = tm;
                        tpTimestamp.SelectedDateTime = tm;
                        tbTimeStamp.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private DataTable MoistureContent
        {
            get
            {
                if (_moistureContent == null)
                {
                    // Fetched by franchise, insurer and primary account. ToTable(true, ...) keeps
                    // only distinct rows across the four listed columns, so entries that differ
                    // only in other columns collapse into one. The resulting row order is the
                    // index mapping that OnMoistureContentChanged and SetMaterial rely on.
                    MoistureContents contents = DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.GetContents(Loss.FranId, Loss.InsuranceCompany, Loss.PrimaryAccount);
                    _moistureContent = contents.Table.DefaultView.ToTable(true, new string[] { "CONTENT_ID_NB", "MAT_NM", "EMC_VAL_DC", "MAT_UNIT" });
                }
                return _moistureContent;
            }
        }

        /// <summary>
        /// Prepares the form for one reading: clears the message, resets the goal text and hides
        /// delete, then sets MaterialId from the point and loads the reading's height into the feet
        /// and inch fields. A placeholder or unsaved reading only zeroes Reading. A stored one
        /// shows delete and restores its EMC, reading, temperature and goal.
        /// </summary>
        private void SelectReading(MoistureReadingItem readingItem)
        {
            try
            {
                txtGoalEmc.Text = "0";
                btnDelete.Visibility = Visibility.Hidden;
                ResetReadings();
                try
                {
                    MaterialId = CurrentPoint.ContentId;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                CurrentReading = readingItem;
                try
                {
                    PointHeight = Convert.ToSingle(CurrentReading.Height);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                // Treats a missing record or one that does not exist yet as a new entry.
                if (readingItem.MoistureReading == null || !readingItem.MoistureReading.IsExists)
                {
                    Reading = 0;
                }
                else
                {
                    btnDelete.Visibility = Visibility.Visible;
                    string po = readingItem.MoistureReading.ParentId;

                    // The combo is cleared before the values are assigned, because clearing raises
                    // OnMoistureContentChanged, which zeroes EMC and Reading; doing it afterwards
                    // would wipe the restored values.
                    cboMoistureContents.SelectedItem = null;

                    EMC = readingItem.MoistureReading.EMC;
                    Reading = readingItem.MoistureReading.Reading;
                    Temperature = readingItem.MoistureReading.Temperature;
                    GoalEmc = readingItem.MoistureReading.GoalEmc;

                    SetGoal();

                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// ValidateData for the MoistureMapping Management
        /// </summary>
        /// <returns>Success/Failure</returns>
        private bool ValidateData()
        {
            try
            {
                ResetReadings();

                if (MaterialId.Equals(0L))
                {
                    OnInvokeMessage(Application.Current.Resources["rKeyselectmaterialmsg"] as string, MessageSensitivity.Warning);
                    cboMoistureContents.Focus();
                    return false;
                }

                if (EMC.Equals(0))
                {
                    OnInvokeMessage(Application.Current.Resources["rKeyinvalidemcmsg"] as string, MessageSensitivity.Warning);
                    txtEMCValue.Focus();
                    return false;
                }

                if (Reading.Equals(0))
                {
                    OnInvokeMessage(Application.Current.Resources["rKeyinvalidreadingmsg"] as string, MessageSensitivity.Warning);
                    txtReading.Focus();
                    return false;
                }

                // Height is required only when the point is on a wall and has no earlier readings,
                // because later saves keep the height already stored on the point.
                if ((IsCurrentPointIsInTheWall && !DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.IsPrevReadingsPresent(CurrentPoint.UniqueId)) && (HeightInInches.Equals(0)))
                {
                    OnInvokeMessage(Application.Current.Resources["rKeyheightmsg"] as string, MessageSensitivity.Warning);
                    txtFeet.Focus();
                    return false;
                }

                // GetSelectedDate falls back to the franchise's default time when either picker is
                // empty.
                DateTime selectedDate = GetSelectedDate();
                if (selectedDate > DateTime.Now)
                {
                    OnInvokeMessage(Application.Current.Resources["rKeycurrentdateexmsg"] as string, MessageSensitivity.Warning);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>
        /// reset
        /// </summary>
        private void ResetReadings()
        {
            //Reset the Message
            try
            {
                // An empty warning clears whatever message the host is showing.
                OnInvokeMessage("", MessageSensitivity.Warning);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion


        /// <summary>
        /// Returns if the Reading is Changed...
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// Refuses when offline. Otherwise it shows the progress indicator, subscribes to the
        /// completion callback and runs CallServer through RunThread.
        /// </summary>
        private void btnDownloadMaterials_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);
                    return;
                }

                OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterial"] as string, MessageSensitivity.Information);
                cpb.Visibility = Visibility.Visible;
                // Subscribed on each click and removed at the start of the callback, so a
                // completed download is handled once per subscription.
                RunThread.CallBackSubmitted1Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
                RunThread.Start<bool>(CallServer, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex.Message, MessageSensitivity.Failure);
            }
        }

        /// <summary>
        /// UI work is marshalled through Dispatcher.Invoke. On success the material cache is
        /// dropped, the combo is rebound to the newly fetched table and its selection is cleared.
        /// On failure an error box shows the returned text.
        /// </summary>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
        {
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
            if (Argument.Status)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new System.Windows.Forms.MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Hidden;
                        OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterialsucces"] as string, MessageSensitivity.Information);
                        _moistureContent = null;
                        LoadMoistureContents();
                        cboMoistureContents.SelectedIndex = -1;
                    }));
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new System.Windows.Forms.MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Hidden;
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        wndMessageBox.Instance.ShowError(this, Argument.TextMessage);
                    }));
            }
        }

        /// <summary>
        /// Runs through RunThread and downloads the moisture-content data for the loss's franchise,
        /// or the user's if that cannot be read, then hands the status to the callback. An
        /// exception skips the callback; the indicator is hidden and the error is shown on the UI
        /// thread instead.
        /// </summary>
        private void CallServer(bool showSuccessMessage)
        {
            try
            {
                var franid = PredictADry.GlobalShare.UserData.FranId;
                try
                {
                    franid = Loss.FranId;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                ReturnMessage<bool> DownloadStatus = DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.DownloadDryMoistureContent(franid);
                RunThread.OnInvokeCallBack(DownloadStatus);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new System.Windows.Forms.MethodInvoker(() =>
                    {
                        cpb.Visibility = Visibility.Hidden;
                        OnInvokeMessage(ex.Message, MessageSensitivity.Failure);
                    }));
            }
        }

        /// <summary>
        /// Runs when a point is chosen. It loads the point's readings, which sets CurrentPoint and
        /// selects the placeholder, then enables the editing panels. It then picks the default
        /// material, sets the height fields and alert, rebuilds the wall targets without this point
        /// and fills the existing-point targets.
        /// </summary>
        private void lstPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.CurrentPointItem = lstPoints.SelectedItem as MoistureAreaPoints;
                LoadReadings(CurrentPointItem);
                ChangeState(true);
                SetMaterial();
                SetHeightVisibility(this.CurrentPointItem);


                Walls = LoadFloorObjects(CurrentArea.AreaId, CurrentArea.ParentId);
                cmbWalls.DataContext = Walls;

                // Cleared after loading, so values written into the fields while loading do not
                // leave the point marked as modified.
                IsDirty = false;

                PopulateValidExistingPointsList();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void PopulateValidExistingPointsList()
        {
            // A new collection each time gives a new default view, so the Header grouping added
            // below is not duplicated.
            ObservableCollection<MoistureAreaPoints> u = new ObservableCollection<MoistureAreaPoints>();
            try
            {
                foreach (MoistureAreaPoints point in listOfAllPoints)
                {
                    // Every point except the current one, compared by UniqueId, can be a copy
                    // target.
                    if (CurrentPointItem.Point.UniqueId != point.Point.UniqueId)
                        u.Add(point);
                }
                ICollectionView view = CollectionViewSource.GetDefaultView(u);
                view.Refresh();
                view.GroupDescriptions.Add(new PropertyGroupDescription("Header"));
                lstCopyToPoints.DataContext = view;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void SetHeightVisibility(MoistureAreaPoints mAreaPoints)
        {
            // Height inputs are enabled only when ParentType is neither "-1" nor "0".
            bool heightflag = !mAreaPoints.Point.ParentType.Equals("-1") && !mAreaPoints.Point.ParentType.Equals("0");
            txtFeet.IsEnabled = heightflag;
            txtInch.IsEnabled = heightflag;
            SetClass3Alert(mAreaPoints);
        }

        private void SetClass3Alert(MoistureAreaPoints mAreaPoints)
        {
            // The alert shows only for ParentType "-1" in an area whose ClassId is below 3.
            if (mAreaPoints.Point.ParentType.Equals("-1") && (CurrentArea.ClassId < 3))
                tbCat3Alert.Visibility = Visibility.Visible;
            else
                tbCat3Alert.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Selects the default material of the current point.
        /// </summary>
        private void SetMaterial()
        {
            try
            {
                if (CurrentPoint != null)
                {
                    string areaId = CurrentArea.AreaId;


                    string uniqueId = CurrentPoint.UniqueId;
                    string parentId = CurrentPoint.ParentId;
                    string materialName = MoistureMappingUtil.GetDefaultContentId(areaId, parentId, uniqueId);
                    if (!string.IsNullOrEmpty(materialName))
                    {

                        for (int i = 0; i < MoistureContent.Rows.Count; i++)
                        {
                            string s = Convert.ToString(MoistureContent.Rows[i]["MAT_NM"]);
                            if (materialName.Equals(s))
                            {
                                cboMoistureContents.SelectedIndex = i;
                                if (lstReadings.SelectedIndex == 0)
                                {
                                    try
                                    {
                                        // MaterialId here is the value just set by the selection
                                        // change that SelectedIndex raised.
                                        double? emc = PAD.DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.GetLatestEMCValue(Loss.GlobalId, MaterialId);
                                        if (emc.HasValue)
                                            EMC = Convert.ToDouble(emc);

                                    }
                                    catch (Exception ex)
                                    { ex.LogThis(); }
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void ChangeState(bool isEnabled)
        {
            // The five editing panels are always enabled or disabled together.
            brdDataElement.IsEnabled = isEnabled;
            brdFloorDimension.IsEnabled = isEnabled;
            brdMaterialPoints.IsEnabled = isEnabled;
            brdMatierial.IsEnabled = isEnabled;
            spReadings.IsEnabled = isEnabled;
        }

        private void cboMoistureContents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnMoistureContentChanged();
        }

        private void txtEMCValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetToGo();
            SetGoal();
        }

        /// <summary>
        /// Marks the control changed and forces lstPoints_SelectionChanged by deselecting and
        /// reselecting the same item, which reloads readings and resets the form for that point.
        /// </summary>
        private void ReSelectPoint()
        {
            try
            {
                this.IsChanged = true;
                MoistureAreaPoints selectedItem = lstPoints.SelectedItem as MoistureAreaPoints;
                lstPoints.SelectedItem = null;
                lstPoints.SelectedItem = selectedItem;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// On unload, asks to save when there are unsaved edits, then removes orphan points and
        /// runs the manager's ValidateDirty as the area step does.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string franid = PredictADry.GlobalShare.UserData.FranId;
                string insCmpny = Loss.InsuranceCompany;
                try
                {
                    franid = Loss.FranId;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                if (IsDirty)
                {
                    // Saving happens only when the dialog returns true; a null result counts as
                    // declined.
                    if (wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg")) == true)
                        SaveReadingData();
                }

                MoistureMappingUtil.RemoveOrphanPoints(franid, insCmpny); //To delete orphan points while updating workflow.
                MoistureMappingUtil.ValidateDirty();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveReadingData();
        }
        /// <summary>
        /// Saves only when validation passes and a reading is selected. The point receives the
        /// material, the height on its first reading only, and the material name. The reading
        /// receives EMC, reading, temperature, height and a timestamp. Afterwards the readings,
        /// point selection and container are reloaded and the host is notified.
        /// </summary>
        private void SaveReadingData()
        {
            try
            {
                if (ValidateData())
                {
                    if (CurrentReading != null)
                    {
                        string id = CurrentPoint.UniqueId;

                        CurrentPoint.ContentId = this.MaterialId;
                        // A point's height is fixed by its first reading; points that already have
                        // readings keep the height stored.
                        if (!DataAccessors.PADDataManager.DataUtil.MoistureMappingUtil.IsPrevReadingsPresent(CurrentPoint.UniqueId))
                        {
                            CurrentPoint.Height = PointHeight;
                            CurrentPoint.HeightText = HeightText;
                        }
                        CurrentPoint.ContentName = this.MaterialName;
                        CurrentPoint.Save();

                        if (CurrentReading.MoistureReading != null)
                        {
                            MoistureReading reading = CurrentReading.MoistureReading;
                            reading.EMC = EMC;
                            reading.Reading = Reading;
                            reading.Temperature = Temperature;
                            reading.Height = PointHeight;

                            // Round-trips the decimal height through the HeightText setter, for
                            // example 5.5 becomes 5 ft 6 in, so the HeightText read next is built
                            // from those normalised fields.
                            this.HeightText = PointHeight.ToString();

                            reading.HeightText = HeightText;

                            // With editable timestamps the pickers' time is stored; otherwise the
                            // franchise's default time is used.
                            if (AllowTSChange)
                            {
                                DateTime dt = GetSelectedDate();
                                reading.TimeStamp = dt.ToString(Formats.DateTime);
                            }
                            else
                            {
                                DateTime dt = DataAccessors.PADDataManager.GetDefaultDateTime(Loss.FranId);
                                reading.TimeStamp = dt.ToString(Formats.DateTime);
                            }

                            //Now Save
                            reading.Active = true;
                            // For a new reading the point is marked not removed and saved again
                            // before the reading is written.
                            if (!reading.IsExists)
                            {
                                CurrentPoint.Removed = false;
                                CurrentPoint.Save();
                            }
                            reading.Save();
                            LoadReadings(CurrentPointItem);
                            ReSelectPoint();
                        }
                        InitializeMoistureReadingContainer();
                        OnUpdateWorkflowStatus();
                        // Temperature is reset so the next reading does not carry this value over
                        // unless it is edited.
                        Temperature = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex.Message, MessageSensitivity.Failure);
            }
        }

        /// <summary>
        /// Takes the day from the date picker and the time of day from the time picker, so a picked
        /// day with 14:05:30 gives that day at 14:05:30. If either picker is empty, the exception
        /// is swallowed and the franchise's default time is returned.
        /// </summary>
        private DateTime GetSelectedDate()
        {
            try
            {
                DateTime Date = dpTimestamp.SelectedDate.Value;
                DateTime Time = tpTimestamp.SelectedDateTime.Value;
                return new DateTime(Date.Year, Date.Month, Date.Day, Time.Hour, Time.Minute, Time.Second);
            }
            catch
            {

            }
            return DataAccessors.PADDataManager.GetDefaultDateTime(Loss.FranId);
        }
        /// <summary>
        /// Deletes softly: a stored reading is marked inactive and saved after confirmation, then
        /// the same reload path as a save runs. Unsaved readings are ignored.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ResetReadings();
                if (CurrentReading.MoistureReading.IsExists)
                {
                    if (ConfirmDeletion())
                    {
                        CurrentReading.MoistureReading.Active = false;
                        CurrentReading.MoistureReading.Save();

                        LoadReadings(CurrentPointItem);
                        ReSelectPoint();
                        InitializeMoistureReadingContainer();
                        OnUpdateWorkflowStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex.Message, MessageSensitivity.Failure);
            }
        }

        private bool ConfirmDeletion()
        {
            bool? retVal = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydeletereading"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
            // A dialog closed without an answer counts as No.
            return retVal.HasValue ? retVal.Value : false;
        }

        /// <summary>
        /// Loads the chosen reading, then the material default, then fills the inputs. The
        /// placeholder at index 0 resets reading, to-go and temperature to "0" and shows the
        /// current EMC. Stored readings show their own values, and their timestamp string is parsed
        /// with the current culture.
        /// </summary>
        private void lstReadings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MoistureReadingItem item = (lstReadings.SelectedItem as MoistureReadingItem);
                SelectReading(item);
                SetMaterial();
                if (lstReadings.SelectedIndex == 0)
                {
                    // The placeholder's pickers start at the franchise default time when editing
                    // is allowed; otherwise the timestamp panel is hidden.
                    txtReading.Message = "0";
                    txtToGo.Text = "0";
                    txtTemperature.Message = "0";
                    txtEMCValue.Message = EMC.ToString();
                    if (AllowTSChange)
                    {
                        DateTime tm = DataAccessors.PADDataManager.GetDefaultDateTime(Loss.FranId);
                        dpTimestamp.SelectedDate = tm;
                        tpTimestamp.SelectedDateTime = tm;
                        tbTimeStamp.Visibility = Visibility.Visible;
                    }
                    else
                        tbTimeStamp.Visibility = Visibility.Hidden;
                }
                else
                {
                    txtReading.Message = item.ReadingValue;
                    txtTemperature.Message = item.Temperature;
                    txtToGo.Text = item.ToGo;
                    txtEMCValue.Message = item.EMC;
                    if (AllowTSChange)
                    {
                        DateTime tm = Convert.ToDateTime(item.Timestamp);
                        dpTimestamp.SelectedDate = tm;
                        tpTimestamp.SelectedDateTime = tm;
                        tbTimeStamp.Visibility = Visibility.Visible;
                    }
                    else
                        tbTimeStamp.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            radFlowMMSelectArea.IsChecked = true;
        }

        /// <summary>
        /// Hides both step panels and then shows the requested one, so only one step is visible at
        /// a time; the legend is always shown.
        /// </summary>
        private void VisibleBodyContainer(DockPanel currentDockPanel)
        {
            try
            {
                lvLegends.Visibility = Visibility.Visible;
                dpAreaContainer.Visibility = Visibility.Collapsed;
                dpMoistureReadingContainer.Visibility = Visibility.Collapsed;
                currentDockPanel.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// To-go is reading minus EMC, floored at zero: a reading of 22 with EMC 15 gives 7, and 12
        /// with 15 gives 0. Text that cannot be converted throws, is logged, and leaves the
        /// previous to-go value.
        /// </summary>
        private void txtReading_TextChanged(object sender, EventArgs e)
        {
            try
            {
                float reading = Convert.ToSingle(txtReading.Message);
                float emc = Convert.ToSingle(txtEMCValue.Message);

                float togo = reading - emc;

                txtToGo.Text = (togo <= 0) ? 0.ToString() : togo.ToString();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion
        #region Text Calc
        private void txtReading_txtChangeEvent(string textContent)
        {
            try
            {
                // Empty text keeps the previous Reading; non-numeric text throws before IsDirty is
                // set, and that exception is logged.
                if (!string.IsNullOrEmpty(textContent))
                    Reading = Convert.ToDouble(textContent);
                SetToGo();
                SetGoal();
                IsDirty = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Writes each popup entry's IsChecked into its point's Removed flag and saves it, then
        /// refreshes the map and closes the popup; when the popup was never filled there is nothing
        /// to write.
        /// </summary>
        private void btnSavePoints_Click(object sender, RoutedEventArgs e)
        {
            //Save points

            if (lpoints != null)
            {
                foreach (MoistureAreaPoints s in lpoints)
                {
                    s.Point.Removed = s.IsChecked;
                    s.Point.Save();
                }
            }


            MoistureMappingUtil.MoistureMapControl.Refresh(); puppoints.IsOpen = false;
            OnUpdateWorkflowStatus();
        }

        private void btnClosepup_Click(object sender, RoutedEventArgs e)
        {
            puppoints.IsOpen = false;
        }

        /// <summary>
        /// After confirmation, resets the whole moisture map of the current area and reselects the
        /// area to redraw it; the host is notified whether or not the reset was confirmed.
        /// </summary>
        private void DeleteMoisturePoint()
        {
            if (MoistureMappingUtil.CurrentArea != null)
            {
                if (wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyRestAllPoints")) == true)
                {
                    MoistureMappingUtil.ResetMoistureMap();
                    SelectArea();
                }
            }
            OnUpdateWorkflowStatus();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            DeleteMoisturePoint();
        }

        /// <summary>
        /// Treats Loss.Setting as a flags value and saves the loss on every call. A value of 0
        /// becomes Modern|Classic. Otherwise the Classic bit is cleared and the Modern bit set, so
        /// Classic alone becomes Modern, and Modern|Classic also becomes Modern.
        /// </summary>
        private void SetMoistureMapSetting()
        {
            if (Loss.Setting == 0)
            {
                Setting setting = Setting.MoistureModuleModern | Setting.MoistureModuleClassic;
                Loss.Setting = (int)setting;
                Loss.Save();
            }
            else
            {
                Setting select = (Setting)Loss.Setting;
                // Subtracting the flag only after HasFlag confirms it is set works the same as
                // clearing that bit.
                if (select.HasFlag(Setting.MoistureModuleClassic))
                    select -= Setting.MoistureModuleClassic;
                if (!select.HasFlag(Setting.MoistureModuleModern))
                    select |= Setting.MoistureModuleModern;
                Loss.Setting = (int)select;
                Loss.Save();
            }
        }
        #endregion

        private void btnSaveandClose_Click(object sender, RoutedEventArgs e)
        {
            // Saves nothing itself; it asks the host to show the "FLOORPLANNER" content.
            LoadContentMethod("FLOORPLANNER");
        }

        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        { }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        { }

        #region IUpdateStatus Members
        /// <summary>
        /// Host-supplied callback raised by OnUpdateWorkflowStatus after edits that can change
        /// workflow progress.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }
        #endregion

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
        /// <summary>
        /// The copy mode comes from the two radio buttons; with neither checked, nothing happens.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (rbNewPoint.IsChecked.GetValueOrDefault())
                CopyToNewPoints();
            else if (rbExistingPoint.IsChecked.GetValueOrDefault())
                CopyToExistingPoints();
        }

        /// <summary>
        /// Copies the current point onto each selected wall: a new point takes the current point's
        /// properties, the wall row's id as its parent and the row's AreaIndex as its ParentType,
        /// and X and Y are set to -99. It is saved, then labelled from the wall's point count and
        /// updated. The readings are copied next, and then both steps are reloaded so the new
        /// points appear.
        /// </summary>
        private void CopyToNewPoints()
        {
            try
            {
                if (cmbWalls.SelectedItems.Count == 0)
                {
                    OnInvokeMessage("Please select a wall before applying", MessageSensitivity.Warning);
                    return;
                }

                for (int i = 0; i < cmbWalls.SelectedItems.Count; i++)
                {
                    MoistureAreaRow row = cmbWalls.SelectedItems[i] as MoistureAreaRow;

                    MoistureMappingPoint point = new MoistureMappingPoint(string.Empty, DataAccessors.PADDataManager.DataUtil.DBFactory);

                    point.Active = CurrentPoint.Active;
                    point.ContentId = CurrentPoint.ContentId;
                    point.ContentName = CurrentPoint.ContentName;
                    point.Height = CurrentPoint.Height;
                    point.HeightText = CurrentPoint.HeightText;
                    point.IsInDrawingMode = CurrentPoint.IsInDrawingMode;
                    point.LabelColor = CurrentPoint.LabelColor;
                    point.MaterialUnit = CurrentPoint.MaterialUnit;
                    point.ParentId = row.Id;
                    point.ParentType = row.AreaIndex.ToString();
                    point.X = -99;
                    point.Y = -99;
                    point.Save();

                    MoistureMappingPoints newpoints = new MoistureMappingPoints(row.Id, row.AreaIndex, DataAccessors.PADDataManager.DataUtil.DBFactory);
                    // The label count is read after the new point has been saved.
                    point.PointText = newpoints.ShowPointCountForThisWall(row.Id).ToString();
                    point.IsExists = true;
                    point.Update();

                    // The placeholder item never sets ReadingValue, so with it selected every
                    // reading in the collection loaded for the current point is copied; a stored
                    // reading copies only itself, loaded again by id.
                    if (CurrentReading.ReadingValue == null)
                    {
                        MoistureReadings readings = new MoistureReadings(true, CurrentPoint.UniqueId, DataAccessors.PADDataManager.DataUtil.DBFactory);

                        foreach (MoistureReading reading in readings)
                            CopyReading(reading, point.UniqueId);
                    }
                    else
                    {

                        MoistureReading readings = new MoistureReading(CurrentReading.UniqueId, DataAccessors.PADDataManager.DataUtil.DBFactory);
                        CopyReading(readings, point.UniqueId);
                    }
                }
                // Checking the area radio reruns the full area flow, because the readings step had
                // cleared its flag; checking the readings radio then reloads the readings step.
                radFlowMMSelectArea.IsChecked = true;
                radFlowMoistureReadings.IsChecked = true;
                pupWallList.IsOpen = false;
                MoistureMappingUtil.MoistureMapControl.Refresh();
                string mess = string.Format("Point copied successfully");
                cmbWalls.SelectedIndex = -1;
                OnInvokeMessage(mess, MessageSensitivity.Information);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Same copy rules as CopyToNewPoints, but onto the selected existing points, so no points
        /// are created.
        /// </summary>
        private void CopyToExistingPoints()
        {
            try
            {
                if (lstCopyToPoints.SelectedItems.Count == 0)
                {
                    OnInvokeMessage("Please select a point before applying", MessageSensitivity.Warning);
                    return;
                }

                for (int i = 0; i < lstCopyToPoints.SelectedItems.Count; i++)
                {
                    MoistureAreaPoints point = lstCopyToPoints.SelectedItems[i] as MoistureAreaPoints;
                    if (CurrentReading.ReadingValue == null)
                    {
                        MoistureReadings readings = new MoistureReadings(true, CurrentPoint.UniqueId, DataAccessors.PADDataManager.DataUtil.DBFactory);

                        foreach (MoistureReading reading in readings)
                            CopyReading(reading, point.Point.UniqueId);
                    }
                    else
                    {

                        MoistureReading readings = new MoistureReading(CurrentReading.UniqueId, DataAccessors.PADDataManager.DataUtil.DBFactory);
                        CopyReading(readings, point.Point.UniqueId);
                    }
                }
                radFlowMMSelectArea.IsChecked = true;
                radFlowMoistureReadings.IsChecked = true;
                pupWallList.IsOpen = false;
                MoistureMappingUtil.MoistureMapControl.Refresh();
                string mess = string.Format("Point copied successfully");
                cmbWalls.SelectedIndex = -1;
                OnInvokeMessage(mess, MessageSensitivity.Information);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Turns the given reading into a new record under another point: the id is blanked and
        /// IsExists cleared so Save inserts rather than updates. The object is changed in place, so
        /// callers pass instances loaded just for copying.
        /// </summary>
        private void CopyReading(MoistureReading reading, string uniqueId)
        {
            try
            {
                reading.Id = "";
                reading.ParentId = uniqueId;
                reading.IsExists = false;
                reading.Save();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnwallpopupClose_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling clears the wall selection so the next copy starts empty.
            cmbWalls.SelectedIndex = -1;
            pupWallList.IsOpen = false;
        }
        public Loss.ucLossExplorer LossModule
        {
            get;
            set;
        }

        private void txtEMCValue_txtChangeEvent(string textContent)
        {
            // EMC edits only mark the form modified; the EMC property reads the text box directly
            // when needed.
            IsDirty = true;
        }

        private void txtTemperature_txtChangeEvent(string textContent)
        {
            double value;
            // Temperature changes only when the text parses, but the form is marked modified
            // either way.
            if (!string.IsNullOrEmpty(textContent) && double.TryParse(textContent, out value))
                Temperature = value;
            IsDirty = true;
        }

        /// <summary>
        /// Rewrites only a stored reading's timestamp from the two pickers and saves it directly,
        /// without running ValidateData, then reloads the readings.
        /// </summary>
        private void btnChangeTimestamp_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentReading.IsNewEntry == false)
            {
                MoistureReading reading = CurrentReading.MoistureReading;
                DateTime Date = dpTimestamp.SelectedDate.Value;
                DateTime Time = tpTimestamp.SelectedDateTime.Value;
                DateTime timestamp = new DateTime(Date.Year, Date.Month, Date.Day, Time.Hour, Time.Minute, Time.Second);
                reading.TimeStamp = timestamp.ToString(Formats.DateTime);
                reading.Save();
                LoadReadings(CurrentPointItem);
                OnInvokeMessage("Operation Successful!", MessageSensitivity.Information);
            }
        }

        /// <summary>
        /// Host callback that swaps in another module; the alternate-module button passes a new
        /// ucMoistureMapping to it.
        /// </summary>
        public System.Action<UIElement> LoadClassicModule { get; set; }

        private void btnMordernMoistureMap(object sender, RoutedEventArgs e)
        { if (LoadClassicModule != null) LoadClassicModule(new ucMoistureMapping()); }

        /// <summary>
        /// Opens the photo overlay with a picture wizard tied to this loss and the current point.
        /// </summary>
        private void btnAddPhoto_Opened(object sender, RoutedEventArgs e)
        {
            var ucPicture = new ucPictureWiz();
            ucPicture.Loss = Loss;
            ucPicture.Model.MoisturePointId = CurrentPoint.UniqueId;
            grdAddImage.Children.Add(ucPicture);
            cvAddImage.Visibility = Visibility.Visible;
        }

        private void btnCloseCanvas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the grid child at index 1; when there is no such child, the exception is
                // logged and the overlay is still hidden.
                grdAddImage.Children.RemoveAt(1);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            cvAddImage.Visibility = Visibility.Hidden;
        }

        private void moistureMapContainer_LayoutError(object sender, System.Windows.Forms.Integration.LayoutExceptionEventArgs e)
        {
            // Setting ThrowException to false stops layout exceptions from the hosted map from
            // being rethrown.
            e.ThrowException = false;
        }
    }
}
