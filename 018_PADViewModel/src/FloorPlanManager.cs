using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The host of the floor planner (004's ZenveToFloorPlanner) for a loss: loads a level's floor plan, hands on
    /// what the planner's tools ask the program for, and tells the screen what the user opened from the plan
    /// (a room's class-and-category helper, its moisture map, its equipment, another module).
    /// </summary>
    public class FloorPlanManager : ViewModelBase, IDisposable
    {
        #region Fields
        private ZenveToFloorPlanner _floorPlanner;
        private bool _doOpenPulloutPopup;
        private string _doPulloutWarningMessage;
        private readonly List<string> _pendingPulloutIds = new List<string>();
        private DataTable _equipmentDetails;
        #endregion

        public FloorPlanManager(Loss currentLoss, DataManager manager, System.Drawing.Color backColor, Dispatcher dispatcher)
            : base(currentLoss, manager)
        {
            BackColor = backColor;
            UIDispatcher = dispatcher;
        }

        #region Events
        public event EventHandler BeforeLoading;

        public event EventHandler AfterLoaded;

        public event EventHandler ErrorOccurred;

        /// <summary>Equipment of a room was opened from the plan.</summary>
        public event EventHandler<EQEventArgs> FloorEquipmentsSelected;

        /// <summary>Another module was opened for a floor object.</summary>
        public event EventHandler<FloorEventArgs> OpenLossModule;
        #endregion

        #region Properties
        public System.Drawing.Color BackColor { get; set; }

        public Dispatcher UIDispatcher { get; set; }

        public InvokeMessageDelegate Invoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>Opens the pull-out popup of the screen.</summary>
        public Action OpenMessage { get; set; }

        /// <summary>Tells the screen an air mover's room needs min to max air movers and has actual (active) ones.</summary>
        public Action<double, double, double, double, bool> OnAddAirMover { get; set; }

        /// <summary>The default time of a franchise (for pull-out times).</summary>
        public Func<string, DateTime> GetDefaultDateTime { get; set; }

        public string LevelId { get; set; }

        public string LastError { get; private set; }

        /// <summary>The room whose class-and-category helper was opened from the plan.</summary>
        public ClassCategoryItem AreaHelper { get; private set; }

        /// <summary>The room whose moisture map was opened from the plan.</summary>
        public FloorObject MoistureReadingModel { get; private set; }

        public bool DoOpenPulloutPopup
        {
            get { return _doOpenPulloutPopup; }
            set
            {
                _doOpenPulloutPopup = value;
                if (!value) _pendingPulloutIds.Clear();
                OnPropertyChanged("DoOpenPulloutPopup");
            }
        }

        public string DoPulloutWarningMessage
        {
            get { return _doPulloutWarningMessage; }
            set { _doPulloutWarningMessage = value; OnPropertyChanged("DoPulloutWarningMessage"); }
        }

        /// <summary>
        /// The pull-out time chosen for the equipment being pulled out (all pieces scanned out at once); setting it
        /// stores it as their stop time, until the popup closes (DoOpenPulloutPopup false).
        /// </summary>
        public DateTime CurrentSelectedDateTime
        {
            set
            {
                if (_pendingPulloutIds.Count == 0) return;
                foreach (string pulloutId in _pendingPulloutIds)
                    PADDataManager.LossExplorer.AreaUtils.SaveEquipmentProperty(pulloutId, "StoppedAt", value.ToString());
                RefreshFloorPlan();
            }
        }

        /// <summary>The planner, made on first use, working on the program's database.</summary>
        public ZenveToFloorPlanner FloorPlannerControl
        {
            get
            {
                if (_floorPlanner == null)
                {
                    _floorPlanner = new ZenveToFloorPlanner();
                    _floorPlanner.BackColor = BackColor;
                    FloorControl floor = _floorPlanner.FloorObj;
                    floor.DbFactory = PADDataManager.DBFactory;
                    floor.GetEquipment = GetEquipment;
                    floor.GetEquipmentMaster = GetEquipmentMaster;
                    floor.SaveEquipmentMaster = SaveEquipmentMaster;
                    floor.OnAreaDetails += Floor_OnAreaDetails;
                    floor.OnOtherMenuItemClicked += Floor_OnOtherMenuItemClicked;
                    floor.OnCreating += Floor_OnCreating;
                    floor.OnEditing += Floor_OnEditing;
                    floor.OnDeleting += Floor_OnDeleting;
                    floor.OnObjectSelected += Floor_OnObjectSelected;
                    _floorPlanner.PopulateShapes();
                    PopulateEquipmentTypes(floor);
                }
                return _floorPlanner;
            }
        }
        #endregion

        #region Loading
        /// <summary>
        /// Shows the floor plan of the level.
        /// </summary>
        public void Load(string levelId)
        {
            try
            {
                if (BeforeLoading != null) BeforeLoading(this, EventArgs.Empty);
                LevelId = levelId;
                List<Equipment> scanned = GetScannedEquipment(_equipmentDetails = PADDataManager.CommonDataUtils.GetEquipmentDetails(CurrentLoss.FranId));
                FloorPlannerControl.FloorObj.AllScannedEquipmentList = scanned;
                SetEquipmentTypes(FloorPlannerControl.FloorObj, scanned);
                FloorPlannerControl.FloorObj.Create(levelId);
                if (AfterLoaded != null) AfterLoaded(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        /// <summary>
        /// Shows the floor plan of the level once the screen has drawn itself.
        /// </summary>
        public void LoadAsync(string levelId)
        {
            if (UIDispatcher == null) Load(levelId);
            else UIDispatcher.BeginInvoke(new Action<string>(Load), DispatcherPriority.Background, levelId);
        }

        public void RefreshFloorPlan()
        {
            if (_floorPlanner != null) _floorPlanner.FloorObj.Refresh();
        }

        public void ResetAirmovers()
        {
            RefreshFloorPlan();
        }

        public void ResetDehumidifiers()
        {
            RefreshFloorPlan();
        }

        /// <summary>
        /// Checks or unchecks every room of the loss's drying chambers.
        /// </summary>
        public void CheckAllDryChamberAreas(bool isChecked)
        {
            foreach (Chamber chamber in PADDataManager.ChamberUtil.GetChambers(CurrentLoss.GlobalId))
                foreach (ChamberArea area in chamber.ChamberAreas)
                    PADDataManager.LossExplorer.AreaUtils.GetArea(area.AreaId).IsChecked = isChecked;
            RefreshFloorPlan();
        }

        /// <summary>
        /// Checks or unchecks the rooms of the level's floor plan.
        /// </summary>
        public void CheckCurrentDryChamberAreas(bool isChecked)
        {
            foreach (Area area in PADDataManager.LossExplorer.AreaUtils.GetAreas(LevelId ?? string.Empty))
                area.IsChecked = isChecked;
            RefreshFloorPlan();
        }
        #endregion

        #region The planner's requests
        /// <summary>
        /// The planner's settings and lists of the franchise, as the floor-plan screen has them: the recommendation
        /// mode, the active dehumidifiers and air scrubbers, and the other equipment that the Other tool offers.
        /// </summary>
        private void PopulateEquipmentTypes(FloorControl floor)
        {
            CommonDataUtils common = PADDataManager.CommonDataUtils;
            string franId = CurrentLoss.FranId;
            floor.IsSLASimpleRecommendation = common.GetSLARecommendation(CurrentLoss.GlobalId);
            floor.IsSimpleRecommendation = common.IsSimpleRecommendation;
            floor.DehumidifierList = PADDataManager.ChamberUtil.GetActiveDehumidifiers(franId).Table;
            floor.AirScrubberList = PADDataManager.ChamberUtil.GetActiveAirScrubbers(franId).Table;
            floor.OtherTypesTable = common.GetOtherTypes(franId, UserData.PrimaryAccount);
            _floorPlanner.OtherTypes = common.GetOtherEquipmentTypes(franId, UserData.PrimaryAccount).ToList();
            _floorPlanner.AddOtherImages();
        }

        /// <summary>
        /// The types of the franchise's equipment that the scan-in dialog offers, and the sub-types of a type: the kinds
        /// of air mover, else the names of the franchise's equipment of that type.
        /// </summary>
        public static void SetEquipmentTypes(FloorControl floor, List<Equipment> scannedEquipment)
        {
            floor.AllEquipmentTypes = scannedEquipment.Select(e => e.EquipmentType).Distinct().ToList();
            floor.SelectedEquipSubTypes = type => "AIRMOVER".Equals(type) ? Enum.GetNames(typeof(AirMoverTypes)).ToList()
                : scannedEquipment.Where(e => e.EquipmentType == type).Select(e => e.Text).Distinct().ToList();
        }

        /// <summary>
        /// The franchise's equipment (CommonDataUtils.GetEquipmentDetails) as the scan-in dialog lists and finds it,
        /// each of its kind, with the sub-type that SetEquipmentTypes offers for it.
        /// </summary>
        public static List<Equipment> GetScannedEquipment(DataTable equipmentDetails)
        {
            return equipmentDetails.Rows.Cast<DataRow>().Select(row =>
            {
                Equipment equipment = FloorPlannerDataUtil.CreateEquipment(row["EQUIPMENT_TYPE"].ToString(), row["EQUIPMENT_NM"].ToString());
                equipment.EquipmentCode = equipment.SubType = equipment is AirMover ? ((AirMover)equipment).AirMoverType.ToString() : equipment.Text;
                equipment.Barcode = row["BARCODE_TX"].ToString();
                return equipment;
            }).ToList();
        }

        /// <summary>
        /// A new equipment of the franchise's row with this barcode (read when the level loaded) at each lookup, so a
        /// scan-in is a new placement.
        /// </summary>
        private Equipment GetEquipment(string barcode)
        {
            return GetScannedEquipment(_equipmentDetails).FirstOrDefault(e => barcode.Equals(e.Barcode));
        }

        /// <summary>
        /// The equipment of the loss last placed with this barcode, as the scan-in dialog's master record.
        /// </summary>
        private EquipmentMaster GetEquipmentMaster(string barcode)
        {
            DataRow row = PADDataManager.LossExplorer.AreaUtils.GetEquipments(CurrentLoss.GlobalId, string.Empty).Rows.Cast<DataRow>()
                .LastOrDefault(r => barcode.Equals(r["Barcode"].ToString()));
            return row == null ? null : new EquipmentMaster
            {
                GuidTx = row["UniqueId"].ToString(), Barcode = barcode, EquipmentName = row["Name"].ToString(),
                EquipmentType = row["EquipmentType"].ToString(), SubType = row["SubType"].ToString(),
                Label = row["Label"].ToString(), Note = row["Description"].ToString()
            };
        }

        /// <summary>
        /// Stores what the scan-in dialog says about a barcode's equipment on the equipment it names.
        /// </summary>
        private void SaveEquipmentMaster(EquipmentMaster master)
        {
            if (master == null || string.IsNullOrEmpty(master.GuidTx)) return;
            AreaUtils areaUtils = PADDataManager.LossExplorer.AreaUtils;
            areaUtils.SaveEquipmentProperty(master.GuidTx, "Barcode", master.Barcode);
            areaUtils.SaveEquipmentProperty(master.GuidTx, "Label", master.Label);
            areaUtils.SaveEquipmentProperty(master.GuidTx, "Description", master.Note);
        }

        private void Floor_OnAreaDetails(object sender, FloorPlannerEventArgs<FloorObject> e)
        {
            DataTable table = PADDataManager.AreaUtil.GetAreaForClassCategory(CurrentLoss.GlobalId, e.AddedObject.UniqueId);
            if (table.Rows.Count == 0) return;
            AreaHelper = ClassCategoryModel.GetClassCategoryItem(table.Rows[0]);
            OnPropertyChanged("AreaHelper");
        }

        private void Floor_OnOtherMenuItemClicked(object sender, FloorPlannerEventArgs<FloorObject> e)
        {
            var args = e as MoistureMenuEventArgs<FloorObject>;
            if (args != null && args.MenuType == MoistureMenuType.MM)
            {
                MoistureReadingModel = e.AddedObject;
                OnPropertyChanged("MoistureReadingModel");
            }
            else if (OpenLossModule != null)
            {
                OpenLossModule(this, new FloorEventArgs
                {
                    ModuleName = "DAMAGEINFO",
                    CurrentFloorData = new CurrentFloorSelection { LevelId = LevelId, CurrentFloorObject = e.AddedObject }
                });
            }
        }

        /// <summary>
        /// A room drawn on the plan becomes an area of the level; equipment placed: the scan dialog's available list
        /// gets new pieces, so a later placement from it is a new one; a dehumidifier placed in a chamber's room gets a
        /// dehumidifier log there; an air mover placed in a room: tells the screen how many the room needs and has.
        /// </summary>
        private void Floor_OnCreating(object sender, FloorPlannerEventArgs<FloorObject> e)
        {
            SaveArea(e.AddedObject);
            if (e.AddedObject is Equipment)
                FloorPlannerControl.FloorObj.AllScannedEquipmentList = GetScannedEquipment(_equipmentDetails);
            if (e.AddedObject is Dehumidifier)
                EquipmentsModel.AddDehuLog(PADDataManager, CurrentLoss.GlobalId, e.AddedObject.ParentId, null);
            if (!(e.AddedObject is AirMover) || OnAddAirMover == null) return;
            Area area = PADDataManager.LossExplorer.AreaUtils.GetArea(e.AddedObject.ParentId);
            if (area == null || area.NewRow) return;
            double affected = area.Row.GetDataRowColumnValue("AREA_AFFECTED_LN_FEET", 0d);
            var range = PADDataManager.LossExplorer.AreaUtils.GetAirMoverRange(CurrentLoss.GlobalId, affected);
            int active = PADDataManager.LossExplorer.AreaUtils.GetAirMoverCount(area.AreaId);
            OnAddAirMover(range.Key, range.Value, active, active, active < range.Key || active > range.Value);
        }

        private void Floor_OnEditing(object sender, FloorPlannerEventArgs<FloorObject> e)
        {
            SaveArea(e.AddedObject);
        }

        /// <summary>
        /// Stores a room of the plan as the area of the level with the same global id: its name, square and linear
        /// feet, active; a new area has class 0 and category 0.
        /// </summary>
        private void SaveArea(FloorObject floorObject)
        {
            IrregularShape room = floorObject as IrregularShape;
            if (room == null || room.ObjectType != FloorObjectType.IrregularShape) return;
            Area area = PADDataManager.LossExplorer.AreaUtils.GetArea(room.UniqueId);
            if (area.NewRow) area.ClassId = area.CategoryId = 0;
            area.ParentId = LevelId;
            area.AreaName = room.Name;
            area.Row.AREA_SQ_FEET_DC = room.Area.Dimension;
            area.Row.AREA_LN_FEET_DC = room.LinearFeet.Dimension;
            area.Row.ACTIVE = true;
            area.Save();
        }

        /// <summary>
        /// A room removed from the plan leaves its area inactive; equipment removed from the plan is pulled out: the
        /// screen asks for its pull-out time.
        /// </summary>
        private void Floor_OnDeleting(object sender, FloorPlannerEventArgs<FloorObject> e)
        {
            if (e.AddedObject.ObjectType == FloorObjectType.IrregularShape)
            {
                Area area = PADDataManager.LossExplorer.AreaUtils.GetArea(e.AddedObject.UniqueId);
                if (area.NewRow) return;
                area.Row.ACTIVE = false;
                area.Save();
            }
            if (!(e.AddedObject is Equipment)) return;
            _pendingPulloutIds.Add(e.AddedObject.UniqueId);
            DoPulloutWarningMessage = string.Format("{0} is pulled out. When was it pulled out?", e.AddedObject.Text);
            DoOpenPulloutPopup = true;
            if (OpenMessage != null) OpenMessage();
        }

        private void Floor_OnObjectSelected(object sender, FloorPlannerEventArgs<FloorObject> e)
        {
            if (!(e.AddedObject is Equipment) || FloorEquipmentsSelected == null) return;
            FloorEquipmentsSelected(this, new EQEventArgs { FloorObject = e.AddedObject });
        }

        private void OnError(Exception ex)
        {
            ex.LogThis();
            LastError = ex.Message;
            if (ErrorOccurred != null) ErrorOccurred(this, EventArgs.Empty);
        }
        #endregion

        public void Dispose()
        {
            if (_floorPlanner != null) _floorPlanner.Dispose();
            _floorPlanner = null;
        }
    }
}
