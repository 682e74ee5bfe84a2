using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using PAD.Mitigation;
using PADViewModel.Pictures;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The equipment of a loss on its floor plan: what is placed per room, adding, moving and pulling out equipment,
    /// and the air-mover and dehumidifier checks of the rooms.
    /// </summary>
    public partial class EquipmentsModel : ViewModelBase
    {
        #region Fields
        private ObservableCollection<EquipmentDataItem> _equipments;
        private ObservableCollection<AreaItem> _availableAreas;
        private ObservableCollection<ExternalEquipmentItem> _externalEquipmentList;
        private ObservableCollection<LossLinkedJobs> _externalJobList;
        private ObservableCollection<string> _otherTypes;
        private AirMoverDataModel _amModel;
        private DryingChamberModel _dcModel;
        private PictureModel _picModel;
        private AreaItem _currentArea;
        private string _levelId = string.Empty;
        private string _addDescription;
        private string _addedEquipBarcode;
        private bool _waitMe;
        private bool _isLoadingfromBarcode;
        #endregion

        public EquipmentsModel(Loss currentLoss, Dispatcher dispatcher, DataManager manager) : base(currentLoss, manager)
        {
            UIDispatcher = dispatcher;
        }

        #region Properties
        public Dispatcher UIDispatcher { get; set; }

        public Action<string, MessageSensitivity> MethodInvoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>The equipment type that LoadEquipments lists ("All" for every type).</summary>
        public string CurrentEquipmentType { get; set; }

        /// <summary>The room that LoadEquipments lists (null for every room).</summary>
        public AreaItem CurrentAreaFilterItem { get; set; }

        /// <summary>The equipment of the current level (of the loss when no level is chosen); read again after null.</summary>
        public ObservableCollection<EquipmentDataItem> Equipments
        {
            get { return _equipments ?? (_equipments = LoadEquipments(new ObservableCollection<EquipmentDataItem>(), _levelId)); }
            set { _equipments = value; OnPropertyChanged("Equipments"); }
        }

        /// <summary>Set to null to read the equipment again.</summary>
        public ObservableCollection<EquipmentDataItem> AreaEquipments
        {
            get { return Equipments; }
            set { Equipments = value; }
        }

        /// <summary>The rooms of the current level (of the loss when no level is chosen).</summary>
        public ObservableCollection<AreaItem> AvailableAreas
        {
            get
            {
                if (_availableAreas == null)
                {
                    _availableAreas = new ObservableCollection<AreaItem>();
                    foreach (Level level in PADDataManager.LossExplorer.LevelUtils.GetLevels(CurrentLoss.GlobalId))
                        if (string.IsNullOrEmpty(_levelId) || _levelId.Equals(level.Id))
                            foreach (Area area in PADDataManager.LossExplorer.AreaUtils.GetAreas(level.Id))
                                _availableAreas.Add(new AreaItem { AreaId = area.AreaId, AreaName = area.AreaName, LevelId = level.Id });
                }
                return _availableAreas;
            }
        }

        /// <summary>The room that new equipment goes into.</summary>
        public AreaItem CurrentArea
        {
            get { return _currentArea; }
            set { _currentArea = value; OnPropertyChanged("CurrentArea"); }
        }

        public string EquipmentId { get; set; }

        /// <summary>The equipment that a move replaces.</summary>
        public string PrevEquipmentId { get; set; }

        public string EquipmentName { get; set; }

        public string AddLabel { get; set; }

        public string AddBarcode { get; set; }

        /// <summary>
        /// A barcode entered to add equipment: the franchise's equipment of that barcode (EQUIPMENT_DETAIL) is placed
        /// in CurrentArea, without the label and subtype of a move before.
        /// </summary>
        public string AddedEquipBarcode
        {
            get { return _addedEquipBarcode; }
            set
            {
                _addedEquipBarcode = value;
                DataRow row = PADDataManager.CommonDataUtils.GetEquipmentDetails(CurrentLoss.FranId ?? UserData.FranId).Rows.Cast<DataRow>()
                    .FirstOrDefault(r => r["BARCODE_TX"].ToString().Equals(value));
                if (row == null)
                {
                    if (MethodInvoker != null) MethodInvoker("Equipment not found locally.", MessageSensitivity.Warning);
                    return;
                }
                ClearMovedValues();
                AddBarcode = value;
                EquipmentName = row["EQUIPMENT_NM"].ToString();
                CurrentLoadedEquipmentType = row["EQUIPMENT_TYPE"].ToString();
                OnSaveEquipment();
            }
        }

        public string AddDescription
        {
            get { return _addDescription; }
            set { _addDescription = value; OnPropertyChanged("AddDescription"); }
        }

        /// <summary>The type of the equipment being added (EquipmentAllowed).</summary>
        public string CurrentLoadedEquipmentType { get; set; }

        public string CurrentLoadedExternalEquipmentType { get; set; }

        public ExternalEquipmentItem CurrentLoadedExternalEquipment { get; set; }

        public string CurrentAddAirMoversType { get; set; }

        public string CurrentOtherType { get; set; }

        public DehuItem CurrentLgrType { get; set; }

        public LossLinkedJobs SelectedJob { get; set; }

        public string SearchString { get; set; }

        public bool IsEquipAdd { get; set; }

        public bool IsExternalAdd { get; set; }

        /// <summary>
        /// True while an outside equipment's values are loaded (a move's values are cleared first); when the load ends
        /// with CurrentLoadedExternalEquipment set, that equipment is placed in CurrentArea.
        /// </summary>
        public bool IsLoadingfromBarcode
        {
            get { return _isLoadingfromBarcode; }
            set
            {
                _isLoadingfromBarcode = value;
                if (value)
                    ClearMovedValues();
                else if (CurrentLoadedExternalEquipment != null)
                {
                    EquipmentName = CurrentLoadedExternalEquipment.EquipmentType;
                    OnSaveEquipment();
                }
            }
        }

        /// <summary>Equipment dates may be set before the first on-site date only when validations are on.</summary>
        public bool DisableValidations
        {
            get { return CurrentLoss.FirstOnsiteDate != null; }
        }

        /// <summary>Some equipment is checked.</summary>
        public bool CheckAll
        {
            get { return Equipments.Any(e => e.IsChecked); }
        }

        public bool WaitMe
        {
            get { return _waitMe; }
            set { _waitMe = value; OnPropertyChanged("WaitMe"); }
        }

        /// <summary>The types of equipment that can be added.</summary>
        public List<string> EquipmentAllowed
        {
            get { return new List<string> { "AIRMOVER", "DEHUMIDIFIER", "DESICCANT", "AIRSCRUBBER", "OTHER" }; }
        }

        public List<string> AirMoversTypes
        {
            get { return Enum.GetNames(typeof(AirMoverTypes)).ToList(); }
        }

        /// <summary>The franchise's other equipment (OTHER_EQUIPMENT).</summary>
        public ObservableCollection<string> OtherTypes
        {
            get
            {
                return _otherTypes ?? (_otherTypes = new ObservableCollection<string>(
                    PADDataManager.CommonDataUtils.GetOtherEquipmentTypes(CurrentLoss.FranId ?? UserData.FranId, CurrentLoss.PrimaryAccount ?? UserData.PrimaryAccount)));
            }
        }

        /// <summary>The outside trackers' equipment on the device (EXTERNAL_EQUIPMENT); read again after null.</summary>
        public ObservableCollection<ExternalEquipmentItem> ExternalEquipmentList
        {
            get
            {
                if (_externalEquipmentList == null)
                {
                    CommonDataUtils common = PADDataManager.CommonDataUtils;
                    _externalEquipmentList = new ObservableCollection<ExternalEquipmentItem>();
                    foreach (DataRow row in common.GetExternalEquipments(CurrentLoss.FranId ?? UserData.FranId).Rows)
                        _externalEquipmentList.Add(new ExternalEquipmentItem
                        {
                            EquipmentUniqueId = row["EQUIPMENT_ID"].ToString(), BarCodeText = row["BARCODE_TX"].ToString(),
                            EquipmentType = row["EQUIPMENT_TYPE"].ToString(),
                            TORRERIOEquipmentType = common.GetMappingTORRERIOEqpType(row["EQUIPMENT_TYPE"].ToString()),
                            TORRERIOEquipmentSubType = row["SUB_TYPE"].ToString().ToUpper(),
                            SiteUniqueId = row["SITE_ID"].ToString(), SiteText = row["SITE_NM"].ToString()
                        });
                }
                return _externalEquipmentList;
            }
            set { _externalEquipmentList = value; OnPropertyChanged("ExternalEquipmentList"); }
        }

        public ObservableCollection<LossLinkedJobs> ExternalJobList
        {
            get { return _externalJobList ?? (_externalJobList = new ObservableCollection<LossLinkedJobs>()); }
        }

        public AirMoverDataModel AMModel
        {
            get { return _amModel ?? (_amModel = new AirMoverDataModel(CurrentLoss, PADDataManager)); }
        }

        public DryingChamberModel DCModel
        {
            get { return _dcModel ?? (_dcModel = new DryingChamberModel(CurrentLoss, PADDataManager)); }
        }

        public PictureModel PicModel
        {
            get { return _picModel ?? (_picModel = new PictureModel(CurrentLoss, PADDataManager, AppDomain.CurrentDomain.BaseDirectory)); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds to the list the equipment of the level (every level when empty), of CurrentEquipmentType and
        /// CurrentAreaFilterItem where they are set.
        /// </summary>
        public ObservableCollection<EquipmentDataItem> LoadEquipments(ObservableCollection<EquipmentDataItem> list, string levelId = "")
        {
            try
            {
                foreach (DataRow row in PADDataManager.LossExplorer.AreaUtils.GetEquipments(CurrentLoss.GlobalId, levelId).Rows)
                {
                    var item = new EquipmentDataItem
                    {
                        EquipmentId = row["UniqueId"].ToString(),
                        EquipmentName = row["Name"].ToString(),
                        AreaId = row["AreaId"].ToString(),
                        AreaName = row["AREA_NM"].ToString(),
                        LevelName = row["LEVEL_NM"].ToString(),
                        EquipmentType = row["EquipmentType"].ToString(),
                        CurrentAirmoverType = row["SubType"].ToString(),
                        Label = row["Label"].ToString(),
                        BarCode = row["Barcode"].ToString(),
                        ErrorDescription = row["Description"].ToString(),
                        StoppedAt = row["StoppedAt"].ToString()
                    };
                    if (!string.IsNullOrEmpty(CurrentEquipmentType) && !"All".Equals(CurrentEquipmentType)
                        && !CurrentEquipmentType.Equals(item.EquipmentType, StringComparison.OrdinalIgnoreCase)) continue;
                    if (CurrentAreaFilterItem != null && !CurrentAreaFilterItem.AreaId.Equals(item.AreaId)) continue;
                    list.Add(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return list;
        }

        /// <summary>
        /// The room of the selected floor object (or the room it sits in) becomes the current one, on its level.
        /// </summary>
        public void SetCurrentFloorObject(FloorObject floorObject)
        {
            Area area = PADDataManager.LossExplorer.AreaUtils.GetArea(floorObject.UniqueId);
            if (area == null || area.NewRow) area = PADDataManager.LossExplorer.AreaUtils.GetArea(floorObject.ParentId);
            if (area == null || area.NewRow) return;
            SetCurrentLevelId(area.ParentId);
            CurrentArea = AvailableAreas.FirstOrDefault(a => a.AreaId.Equals(area.AreaId));
        }

        /// <summary>
        /// Lists the rooms and equipment of this level.
        /// </summary>
        public void SetCurrentLevelId(string levelId)
        {
            _levelId = levelId ?? string.Empty;
            _availableAreas = null;
            Equipments = null;
            OnPropertyChanged("AvailableAreas");
        }

        /// <summary>
        /// Saves the equipment being edited: a new piece in CurrentArea when EquipmentId is empty (a move puts the
        /// pulled-out piece there again), else the changed properties of EquipmentId.
        /// </summary>
        public void OnSaveEquipment()
        {
            try
            {
                AreaUtils areaUtils = PADDataManager.LossExplorer.AreaUtils;
                string type = (CurrentLoadedEquipmentType ?? string.Empty).ToUpper();
                string id = EquipmentId;
                if (string.IsNullOrEmpty(id))
                {
                    if (CurrentArea == null)
                    {
                        if (MethodInvoker != null) MethodInvoker("Please select the room of the equipment.", MessageSensitivity.Warning);
                        return;
                    }
                    id = areaUtils.AddEquipment(CurrentArea.AreaId, string.IsNullOrEmpty(EquipmentName) ? type : EquipmentName);
                    if (string.IsNullOrEmpty(id)) return;
                    areaUtils.SaveEquipmentProperty(id, "StartedAt", DateTime.Now.ToString());
                    if (type == "DEHUMIDIFIER" || type == "DESICCANT")
                        AddDehuLog(PADDataManager, CurrentLoss.GlobalId, CurrentArea.AreaId, CurrentLgrType);
                }
                string subType = type == "AIRMOVER" ? CurrentAddAirMoversType
                    : (type == "DEHUMIDIFIER" || type == "DESICCANT") && CurrentLgrType != null ? CurrentLgrType.DehuName
                    : type == "OTHER" ? CurrentOtherType : string.Empty;
                areaUtils.SaveEquipmentProperty(id, "EquipmentType", type);
                areaUtils.SaveEquipmentProperty(id, "SubType", subType);
                areaUtils.SaveEquipmentProperty(id, "Label", AddLabel);
                areaUtils.SaveEquipmentProperty(id, "Barcode", string.IsNullOrEmpty(AddBarcode) ? AddedEquipBarcode : AddBarcode);
                areaUtils.SaveEquipmentProperty(id, "Description", AddDescription);
                Equipments = null;
                if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
                if (MethodInvoker != null) MethodInvoker("Equipment saved successfully", MessageSensitivity.Success);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                if (MethodInvoker != null) MethodInvoker(ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Saves the descriptions of the checked equipment.
        /// </summary>
        public void OnSaveEquipmentData()
        {
            foreach (EquipmentDataItem item in Equipments.Where(e => e.IsChecked))
                PADDataManager.LossExplorer.AreaUtils.SaveEquipmentProperty(item.EquipmentId, "Description", item.ErrorDescription);
        }

        /// <summary>
        /// Pulls out the checked equipment that still runs: its stop time is now.
        /// </summary>
        public void OnDeactivateSelected()
        {
            try
            {
                foreach (EquipmentDataItem item in Equipments.Where(e => e.IsChecked && !e.HasStoppedTime))
                    PADDataManager.LossExplorer.AreaUtils.SaveEquipmentProperty(item.EquipmentId, "StoppedAt", DateTime.Now.ToString());
                Equipments = null;
                if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Shows the dehumidifier recommendation of the current room's chamber for the type being added.
        /// </summary>
        public void GetTemporaryDehuMessages(string equipmentType)
        {
            DCModel.IsDesiccant = "DESICCANT".Equals((equipmentType ?? string.Empty).ToUpper());
            DCModel.GetDehumessage();
        }

        /// <summary>
        /// Downloads the third-party equipment (GETTHIRDPARTYEQP) with the outside trackers' equipment; the list is
        /// read again when it is next used.
        /// </summary>
        public ReturnMessage<bool> RefreshExternalEquipmentList()
        {
            ReturnMessage<bool> result = PADDataManager.DownLoadDataUtil.DownloadThirdPartyEquipments();
            _externalEquipmentList = null;
            return result;
        }

        /// <summary>
        /// A new piece is saved, not the moved one, and without its label and subtype.
        /// </summary>
        private void ClearMovedValues()
        {
            EquipmentId = string.Empty;
            AddLabel = null;
            CurrentAddAirMoversType = null;
            CurrentLgrType = null;
        }

        /// <summary>
        /// A dehumidifier placed in a chamber's room (here or on the floor plan) gets a dehumidifier log in that chamber,
        /// of its model where one is chosen.
        /// </summary>
        internal static void AddDehuLog(DataManager manager, string lossId, string areaId, DehuItem lgrType)
        {
            Chamber chamber = manager.ChamberUtil.GetChamberOfArea(lossId, areaId);
            if (chamber == null)
                return;
            if (lgrType != null && lgrType.Dehumidifier != null)
                manager.ChamberUtil.AddDehu(chamber.ChamberId, lgrType.Dehumidifier, 1);
            else
                manager.ChamberUtil.AddDehu(chamber.ChamberId);
        }
        #endregion
    }
}
