using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using PAD.Mitigation;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The drying chambers of a loss (step DRYCHAMBER): the chambers and their rooms, the rooms in no chamber, a new or
    /// edited chamber, its deletion and the confirmation of its dry-out; and the factors of the dehumidifier
    /// calculation that the drying environment (step DRYINGENV) sets for the loss and its chambers.
    /// </summary>
    public partial class DryingChamberModel : ViewModelBase
    {
        #region Constants
        /// <summary>
        /// The colours given to new chambers in turn, to tell them apart on the floor plan.
        /// </summary>
        private static readonly Color[] CON_CHAMBER_COLORS = { Color.SteelBlue, Color.SeaGreen, Color.Goldenrod, Color.IndianRed, Color.MediumPurple, Color.Teal };
        #endregion

        /// <summary>
        /// The panels of the screen: the chambers, the rooms of a chamber, the rooms that can be added to it.
        /// </summary>
        public enum PanelType
        {
            DCDetails,
            DCAreasList,
            DCAvailableAreasList
        }

        #region Fields
        private Chamber _currentDC;
        private PanelType _currentPanel;
        private string _chamberName;
        private string _chamberDescription;
        private bool _isDryoutConfirm;
        private bool _isDirty;
        private ICommand _confirmDryout;
        private DehuCalcFactorItem _currentDFBuildOutDensity;
        private DehuCalcFactorItem _currentDFBuildingConstruction;
        private DehuCalcFactorItem _currentDFHVAC;
        private DehuCalcFactorItem _currentDFBuildingTightness;
        private DehuCalcFactorItem _currentDFWeather;
        #endregion

        public DryingChamberModel(Loss currentLoss, DataManager manager) : base(currentLoss, manager)
        {
            DCList = new ObservableCollection<Chamber>();
            DCOtherList = new ObservableCollection<dynamic>();
            AllChamberAreas = new ObservableCollection<ChamberAreaItem>();
            DCAvailableArea = new ObservableCollection<ChamberAreaItem>();
            DFBuildOutDensity = GetFactors("BOD");
            DFBuildingConstruction = GetFactors("BC");
            DFHVAC = GetFactors("HVAC");
            DFBuildingTightness = GetFactors("TBE");
            DFWeather = GetFactors("WC");
            InitializeChamber();
        }

        #region Properties
        public Action<string, MessageSensitivity> MethodInvoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// The active chambers of the loss.
        /// </summary>
        public ObservableCollection<Chamber> DCList { get; private set; }

        public ObservableCollection<Chamber> DryChambers
        {
            get { return DCList; }
        }

        /// <summary>
        /// The chambers other than the current one: where its rooms can be moved.
        /// </summary>
        public ObservableCollection<dynamic> DCOtherList { get; private set; }

        /// <summary>
        /// The rooms of every chamber.
        /// </summary>
        public ObservableCollection<ChamberAreaItem> AllChamberAreas { get; private set; }

        /// <summary>
        /// The rooms of the loss in no chamber.
        /// </summary>
        public ObservableCollection<ChamberAreaItem> DCAvailableArea { get; private set; }

        /// <summary>
        /// The chamber being edited; its name and description are shown.
        /// </summary>
        public Chamber CurrentDC
        {
            get { return _currentDC; }
            set
            {
                _currentDC = value;
                ChamberName = value == null ? string.Empty : value.ChamberName;
                ChamberDescription = value == null ? string.Empty : value.ChamberDescription;
                IsDryoutConfirm = value != null && value.IsDryoutConfirmed;
                SetOtherChambers();
                OnPropertyChanged("CurrentDC");
            }
        }

        /// <summary>
        /// The chamber whose dry-out is being confirmed.
        /// </summary>
        public Chamber CurrentDryingChamber { get; set; }

        public PanelType CurrentPanel
        {
            get { return _currentPanel; }
            set
            {
                _currentPanel = value;
                OnPropertyChanged("CurrentPanel");
            }
        }

        public string ChamberName
        {
            get { return _chamberName; }
            set
            {
                _chamberName = value;
                OnPropertyChanged("ChamberName");
            }
        }

        public string ChamberDescription
        {
            get { return _chamberDescription; }
            set
            {
                _chamberDescription = value;
                OnPropertyChanged("ChamberDescription");
            }
        }

        public bool IsDryoutConfirm
        {
            get { return _isDryoutConfirm; }
            set
            {
                _isDryoutConfirm = value;
                OnPropertyChanged("IsDryoutConfirm");
            }
        }

        /// <summary>
        /// When the dry-out being confirmed took place.
        /// </summary>
        public DateTime InitialConfirmDateTime { get; set; }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                OnPropertyChanged("IsDirty");
            }
        }

        public bool IsOldDCSelected { get; set; }

        public bool IsOldDryChamberSelected { get; set; }

        public bool IsNewDrychamberSelected { get; set; }

        /// <summary>
        /// True when the loss has rooms (a floor plan).
        /// </summary>
        public bool IsFloorPlanCreated
        {
            get { return AllChamberAreas.Count + DCAvailableArea.Count > 0; }
        }

        /// <summary>
        /// Confirms the dry-out of the chamber at InitialConfirmDateTime, or withdraws it.
        /// </summary>
        public ICommand ConfirmDryout
        {
            get { return _confirmDryout ?? (_confirmDryout = new DelegateCommand(OnConfirmDryout)); }
        }
        #endregion

        #region Drying environment factors
        public ObservableCollection<DehuCalcFactorItem> DFBuildOutDensity { get; private set; }

        public ObservableCollection<DehuCalcFactorItem> DFBuildingConstruction { get; private set; }

        public ObservableCollection<DehuCalcFactorItem> DFHVAC { get; private set; }

        public ObservableCollection<DehuCalcFactorItem> DFBuildingTightness { get; private set; }

        public ObservableCollection<DehuCalcFactorItem> DFWeather { get; private set; }

        public DehuCalcFactorItem CurrentDFBuildOutDensity
        {
            get { return _currentDFBuildOutDensity; }
            set { _currentDFBuildOutDensity = value; IsDirty = true; OnPropertyChanged("CurrentDFBuildOutDensity"); }
        }

        public DehuCalcFactorItem CurrentDFBuildingConstruction
        {
            get { return _currentDFBuildingConstruction; }
            set { _currentDFBuildingConstruction = value; IsDirty = true; OnPropertyChanged("CurrentDFBuildingConstruction"); }
        }

        public DehuCalcFactorItem CurrentDFHVAC
        {
            get { return _currentDFHVAC; }
            set { _currentDFHVAC = value; IsDirty = true; OnPropertyChanged("CurrentDFHVAC"); }
        }

        public DehuCalcFactorItem CurrentDFBuildingTightness
        {
            get { return _currentDFBuildingTightness; }
            set { _currentDFBuildingTightness = value; IsDirty = true; OnPropertyChanged("CurrentDFBuildingTightness"); }
        }

        public DehuCalcFactorItem CurrentDFWeather
        {
            get { return _currentDFWeather; }
            set { _currentDFWeather = value; IsDirty = true; OnPropertyChanged("CurrentDFWeather"); }
        }

        /// <summary>
        /// The active choices of a factor, by id.
        /// </summary>
        private ObservableCollection<DehuCalcFactorItem> GetFactors(string factor)
        {
            ObservableCollection<DehuCalcFactorItem> items = new ObservableCollection<DehuCalcFactorItem>();
            try
            {
                IDbCommand command = PADDataManager.DBFactory.GetCommand("SELECT FACTOR_ITEM_ID, FACTOR_ITEM_NM, FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS " +
                    "WHERE DEHU_FACTOR = @Factor AND ACTIVE = 1 ORDER BY FACTOR_ITEM_ID");
                PADDataManager.DBFactory.AddParameter(command, "@Factor", DbType.String, factor);
                foreach (DataRow row in PADDataManager.DBFactory.ExecuteTable(command).Rows)
                    items.Add(new DehuCalcFactorItem() { FactorItemId = row["FACTOR_ITEM_ID"].ToString(), FactorItemName = row["FACTOR_ITEM_NM"].ToString(), FactorItemValue = row["FACTOR_ITEM_VALUE"].ToString() });
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the chambers of the loss, their rooms and the rooms in none.
        /// </summary>
        public void InitializeChamber()
        {
            DCList.Clear();
            AllChamberAreas.Clear();
            foreach (Chamber chamber in PADDataManager.ChamberUtil.GetChambers(CurrentLoss.GlobalId))
            {
                DCList.Add(chamber);
                foreach (ChamberArea area in chamber.ChamberAreas)
                    AllChamberAreas.Add(new ChamberAreaItem() { AreaId = area.AreaId, AreaName = area.AreaName, ChamberId = chamber.ChamberId, ChamberName = chamber.ChamberName });
            }
            DCAvailableArea.Clear();
            foreach (DataRow row in PADDataManager.ChamberUtil.AvailableAreasforDC(string.Empty, CurrentLoss.GlobalId).Rows)
                DCAvailableArea.Add(new ChamberAreaItem() { AreaId = row["GUID_TX"].ToString(), AreaName = row["AREA_NM"].ToString() });
            SetOtherChambers();
            OnPropertyChanged("DCList");
        }

        public void RefreshData()
        {
            string chamberId = CurrentDC == null ? null : CurrentDC.ChamberId;
            InitializeChamber();
            if (chamberId != null)
                CurrentDC = DCList.FirstOrDefault(c => c.ChamberId == chamberId);
        }

        /// <summary>
        /// Reads the chambers and selects the one that holds the room chosen on the floor plan (none when no chamber does).
        /// </summary>
        public void SetCurrentChamber(FloorObject floorObject)
        {
            InitializeChamber();
            ChamberAreaItem area = AllChamberAreas.FirstOrDefault(a => floorObject != null && a.AreaId == floorObject.UniqueId);
            CurrentDC = CurrentDryingChamber = area == null ? null : DCList.FirstOrDefault(c => c.ChamberId == area.ChamberId);
            OnPropertyChanged("CurrentDryingChamber");
        }

        /// <summary>
        /// Back to the list of chambers, with none selected.
        /// </summary>
        public void SetInitialScreen()
        {
            InitializeChamber();
            CurrentDC = null;
            CurrentDryingChamber = null;
            IsOldDCSelected = false;
            CurrentPanel = PanelType.DCDetails;
        }

        private void SetOtherChambers()
        {
            DCOtherList.Clear();
            foreach (Chamber chamber in DCList.Where(c => CurrentDC == null || c.ChamberId != CurrentDC.ChamberId))
                DCOtherList.Add(chamber);
        }

        /// <summary>
        /// A new chamber of ChamberName and ChamberDescription, with the rooms checked in DCAvailableArea.
        /// </summary>
        public void OnSaveNewDryingChamber()
        {
            SaveChamber(string.Empty, CON_CHAMBER_COLORS[DCList.Count % CON_CHAMBER_COLORS.Length]);
        }

        /// <summary>
        /// Saves the current chamber's name and description, and adds the rooms checked in DCAvailableArea.
        /// </summary>
        public void OnEditDryingChamber()
        {
            if (CurrentDC != null)
                SaveChamber(CurrentDC.ChamberId, CurrentDC.DryingChamberColor);
        }

        private void SaveChamber(string chamberId, Color color)
        {
            ReturnMessage<string> saved = PADDataManager.ChamberUtil.SaveDryChamber(chamberId, 0, CurrentLoss.GlobalId, ChamberName, ChamberDescription, color);
            if (!saved.Status)
            {
                OnInvokeMessage(saved.TextMessage ?? saved.ExceptionMessage, MessageSensitivity.Warning);
                return;
            }
            foreach (ChamberAreaItem area in DCAvailableArea.Where(a => a.IsChecked).ToList())
                PADDataManager.ChamberUtil.AddChamberArea(saved.ReturnValue, area.AreaId);
            InitializeChamber();
            CurrentDC = DCList.FirstOrDefault(c => c.ChamberId == saved.ReturnValue);
            IsDirty = false;
            OnUpdateWorkflowStatus();
            OnInvokeMessage("Drying chamber saved", MessageSensitivity.Success);
        }

        /// <summary>
        /// Deletes the current chamber: its rooms go back to no chamber.
        /// </summary>
        public void OnDeleteDC()
        {
            if (CurrentDC == null)
                return;
            PADDataManager.ChamberUtil.DeleteDryChamberAreas(CurrentDC.ChamberId, string.Join(",", CurrentDC.ChamberAreas.Select(a => a.AreaId)));
            CurrentDC.Row.ACTIVE = false;
            CurrentDC.Save();
            SetInitialScreen();
            OnUpdateWorkflowStatus();
            OnInvokeMessage("Drying chamber deleted", MessageSensitivity.Success);
        }

        private void OnConfirmDryout()
        {
            Chamber chamber = CurrentDryingChamber ?? CurrentDC;
            if (chamber == null)
                return;
            chamber.IsDryoutConfirmed = !chamber.IsDryoutConfirmed;
            chamber.DryoutTimestamp = InitialConfirmDateTime.ToString();
            chamber.Save();
            IsDryoutConfirm = chamber.IsDryoutConfirmed;
            OnUpdateWorkflowStatus();
        }

        private void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (MethodInvoker != null)
                MethodInvoker(message, sensitivity);
        }
        #endregion
    }
}
