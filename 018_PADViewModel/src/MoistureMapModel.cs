using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ZenveTo.DataLayer;
using PAD.Mitigation;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using Color = System.Drawing.Color;

namespace PADViewModel
{
    /// <summary>
    /// The moisture map of a loss on the map screens: the room shown (CurrentArea) on the map control of
    /// MoistureMappingUtil, its selected point, the material, meter and EMC a point is saved with, the readings of the
    /// point and the reading being entered (value, height, temperature, vapour pressure, time).
    /// </summary>
    public class MoistureMapModel : ViewModelBase, IDisposable
    {
        #region Variables
        public MoistureAreaPoints currentPoint;
        private MoistureAreaItem _currentArea;
        private MoistureContentItem _currentMoistureContentRow;
        private MoistureMeter _currentAddedMMeter;
        private ICollectionView _currentExistingPoints;
        private ObservableCollection<MoistureReading> _mmMapReadings;
        private List<MoistureContentItem> _moistureContents;
        private DateTime? _readingTimeStamp;
        private double _emc;
        private double _goalEmc;
        private double _readingValue;
        private List<MoistureAreaItem> _loadedAreasWithAll;
        private List<MoistureTripItem> _trips;
        private MoistureTripItem _currentTrip;
        private List<MoistureMeter> _meters;
        private string _emcVal;
        #endregion

        public MoistureMapModel(Loss loss, DataManager manager, Dispatcher uiDispatcher, ResourceDictionary resources,
            DateTime? defaultDateTime, Action<string, MessageSensitivity> messageInvoker) : base(loss, manager)
        {
            UIDispatcher = uiDispatcher;
            MessageInvoker = messageInvoker;
            _readingTimeStamp = defaultDateTime;
            MoistureMappingUtil = new MoistureMappingManager(manager, ResourceColor(resources, "FloorBackground", Color.White),
                ResourceColor(resources, "FloorCeiling", Color.Silver), ResourceColor(resources, "FloorWall", Color.LightBlue)) { LossId = loss.GlobalId };
            MoistureMappingUtil.AddReading += (sender, e) => OnPointSelected();
            MoistureMappingUtil.TagRemovedClicked += (sender, e) => { OnPointSelected(); IsMoistureDirty = true; OnUpdateWorkflowStatus(); };
            MMHeight = 300;
            MMWidth = 200;
            MMGridHeight = 320;
            LoadMoistureContent();
        }

        #region Properties
        public Dispatcher UIDispatcher { get; set; }

        public Action<string, MessageSensitivity> MessageInvoker { get; private set; }

        /// <summary>The selected date and time of the screen, which a new reading is taken at.</summary>
        public Func<DateTime> GetSelectedDate { get; set; }

        /// <summary>The franchise's default time for a new reading.</summary>
        public Func<string, DateTime> GetDefaultDateTime { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>The map of the room shown.</summary>
        public MoistureMappingManager MoistureMappingUtil { get; private set; }

        /// <summary>True when the loss has a room drawn.</summary>
        public bool IsFloorPlanCreated
        {
            get
            {
                try
                {
                    IDbCommand command = PADDataManager.DBFactory.GetCommand(@"SELECT COUNT(*) FROM DRY_AREA DA
                        INNER JOIN DRY_LEVEL DL ON DL.GUID_TX = DA.PARENT_ID_TX
                        INNER JOIN FloorObject FO ON FO.UniqueId = DA.GUID_TX
                        WHERE DL.PARENT_ID_TX = @LossId AND IsNull(DA.ACTIVE, 1) = 1 AND IsNull(DL.ACTIVE, 1) = 1");
                    PADDataManager.DBFactory.AddParameter(command, "@LossId", DbType.String, CurrentLoss.GlobalId);
                    return Convert.ToInt32(PADDataManager.DBFactory.ExecuteScalar(command)) > 0;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return false;
            }
        }

        /// <summary>The room shown on the map.</summary>
        public MoistureAreaItem CurrentArea
        {
            get { return _currentArea; }
            set
            {
                _currentArea = value;
                if (value != null)
                    MoistureMappingUtil.ShowMoistureMapping(value.CurrentArea);
                OnPointSelected();
                OnPropertyChanged("CurrentArea");
                OnPropertyChanged("Surfaces");
            }
        }

        /// <summary>The floor, ceiling and walls of the room shown.</summary>
        public List<string> Surfaces
        {
            get { return MoistureMappingUtil.Surfaces; }
        }

        /// <summary>The floor, ceiling or wall shown; choosing one shows it for points to be added or chosen on it.</summary>
        public string CurrentSurface
        {
            get
            {
                MoistureArea area = MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.CurrentArea;
                return area == null ? null : area.Text;
            }
            set
            {
                MoistureMappingUtil.ShowSurface(value);
                OnPointSelected();
                OnPropertyChanged("CurrentSurface");
            }
        }

        /// <summary>Shows the room first selected when the screen opens.</summary>
        public string InvokerAreaId
        {
            set { SelectArea(value); }
        }

        /// <summary>Selects the point first selected when the screen opens.</summary>
        public string InvokerPointId
        {
            set
            {
                MoistureMappingUtil.SetCurrentMoisturePoint(value);
                OnPointSelected();
            }
        }

        /// <summary>The selected point, with the name of its area (Floor, Ceiling, Wall n).</summary>
        public MoistureAreaPoints CurrentPoint
        {
            get { return currentPoint; }
        }

        /// <summary>Whether a point is selected; set false, no point is.</summary>
        public bool IsPointSelected
        {
            get { return currentPoint != null; }
            set
            {
                if (!value)
                    currentPoint = null;
                OnPropertyChanged("CurrentPoint");
            }
        }

        /// <summary>The rooms of the loss, after an entry "All" that stands for every room.</summary>
        public List<MoistureAreaItem> LoadedAreasWithAll
        {
            get
            {
                if (_loadedAreasWithAll == null)
                {
                    _loadedAreasWithAll = new List<MoistureAreaItem> { new MoistureAreaItem(new Area { AreaName = "All" }, CurrentLoss.GlobalId, UIDispatcher, PADDataManager) };
                    foreach (Level level in PADDataManager.LossExplorer.LevelUtils.GetLevels(CurrentLoss.GlobalId))
                        foreach (Area area in PADDataManager.LossExplorer.AreaUtils.GetAreas(level.Id))
                            _loadedAreasWithAll.Add(new MoistureAreaItem(area, CurrentLoss.GlobalId, UIDispatcher, PADDataManager));
                }
                return _loadedAreasWithAll;
            }
        }

        /// <summary>Whether a point has just been placed and waits for its material and reading.</summary>
        public bool IsNewPointSelected { get; set; }

        /// <summary>The points on the map are shown large (the map fills the screen).</summary>
        public bool IsBigMapMode { get; set; }

        /// <summary>A point on a wall needs its height.</summary>
        public bool IsHeightEnabled
        {
            get { return currentPoint != null && currentPoint.Header.ToUpper().Contains("WALL"); }
        }

        /// <summary>The points of the area shown (set to null to read them again).</summary>
        public ICollectionView CurrentExistingPoints
        {
            get
            {
                if (_currentExistingPoints == null)
                    _currentExistingPoints = CollectionViewSource.GetDefaultView(AreaPoints.ToList());
                return _currentExistingPoints;
            }
            set { _currentExistingPoints = value; OnPropertyChanged("CurrentExistingPoints"); }
        }

        public bool HasExistingPoints
        {
            get { return !CurrentExistingPoints.IsEmpty; }
        }

        /// <summary>The points of the area shown on the map.</summary>
        public IEnumerable<MoistureAreaPoints> AreaPoints
        {
            get
            {
                MoistureArea area = MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.CurrentArea;
                if (area == null) yield break;
                foreach (MoistureMappingPoint point in area.MoisturePoints)
                    yield return new MoistureAreaPoints(CurrentLoss.GlobalId) { Point = point, PointName = point.PointText, Header = area.Text, AreaId = CurrentArea == null ? string.Empty : CurrentArea.AreaId };
            }
        }

        /// <summary>The materials of the franchise.</summary>
        public IEnumerable<MoistureContentItem> MoistureContents
        {
            get { return _moistureContents; }
        }

        /// <summary>The material of the point.</summary>
        public MoistureContentItem CurrentMoistureContentRow
        {
            get { return _currentMoistureContentRow; }
            set { _currentMoistureContentRow = value; OnPropertyChanged("CurrentMoistureContentRow"); }
        }

        /// <summary>The units the materials are measured in.</summary>
        public IEnumerable MaterialUnits
        {
            get { return _moistureContents.Select(c => c.MaterialUnit).Where(u => !string.IsNullOrEmpty(u)).Distinct().ToList(); }
        }

        public string CurrentMaterialUnit { get; set; }

        /// <summary>The meter the point is read with.</summary>
        public MoistureMeter CurrentAddedMMeter
        {
            get { return _currentAddedMMeter; }
            set
            {
                _currentAddedMMeter = ListedMeter(value);
                OnPropertyChanged("CurrentAddedMMeter");
            }
        }

        /// <summary>The EMC of the point (on the meter's scale).</summary>
        public double EMC
        {
            get { return _emc; }
            set { _emc = value; OnPropertyChanged("EMC"); }
        }

        /// <summary>The EMC as typed.</summary>
        public string EMCVAL
        {
            get { return _emcVal; }
            set { _emcVal = value; OnPropertyChanged("EMCVAL"); }
        }

        /// <summary>The EMC the material is dried to.</summary>
        public double GoalEMC
        {
            get { return _goalEmc; }
            set { _goalEmc = value; OnPropertyChanged("GoalEMC"); }
        }

        /// <summary>How far the reading is from the goal.</summary>
        public double Deviation { get; private set; }

        public double ReadingValue
        {
            get { return _readingValue; }
            set { _readingValue = value; SetDeviation(); }
        }

        public string ReadingHeight { get; set; }
        public double ReadingTemperature { get; set; }
        public double VapourPressure { get; set; }

        /// <summary>The time of the reading being entered.</summary>
        public DateTime? ReadingTimeStamp
        {
            get { return _readingTimeStamp; }
            set { _readingTimeStamp = value; OnPropertyChanged("ReadingTimeStamp"); }
        }

        /// <summary>The reading selected in the list of the point.</summary>
        public MoistureReading CurrentMMapReading { get; set; }

        /// <summary>The trip the reading is taken in.</summary>
        public MoistureTripItem CurrentTrip
        {
            get { return _currentTrip; }
            set { _currentTrip = value; OnPropertyChanged("CurrentTrip"); }
        }

        /// <summary>The trips of the loss that a reading may be taken in (set to null to read them again).</summary>
        public List<MoistureTripItem> Trips
        {
            get
            {
                return _trips ?? (_trips = new TripTables(CurrentLoss.GlobalId, PADDataManager.DBFactory).Select(t => new MoistureTripItem
                {
                    Id = t.Id,
                    TripDay = t.Trip,
                    TripNo = t.Row.TRIP_NB,
                    MinDate = t.Row.GetDataRowColumnValue("MIN_DT", DateTime.MinValue)
                }).ToList());
            }
            set { _trips = value; OnPropertyChanged("Trips"); }
        }

        /// <summary>The active moisture meters of the loss's franchise.</summary>
        public List<MoistureMeter> Meters
        {
            get { return _meters ?? (_meters = new MoistureMeters(CurrentLoss.FranId, CurrentLoss.PrimaryAccount, true, PADDataManager.DBFactory).ToList()); }
        }

        /// <summary>The listed meter of the meter's id (the meter itself when not listed), so a meter box shows it as picked.</summary>
        public MoistureMeter ListedMeter(MoistureMeter meter)
        {
            return meter == null ? null : Meters.FirstOrDefault(m => m.MeterID == meter.MeterID) ?? meter;
        }

        /// <summary>The readings of the selected point, the latest first (set to null to read them again).</summary>
        public ObservableCollection<MoistureReading> MMMapReadings
        {
            get
            {
                if (_mmMapReadings == null)
                {
                    _mmMapReadings = new ObservableCollection<MoistureReading>();
                    if (currentPoint != null && currentPoint.Point != null)
                        foreach (MoistureReading reading in PADDataManager.MoistureMappingUtil.GetMoistureReadingPoints(currentPoint.Point.UniqueId, CurrentLoss.FranId, string.Empty))
                            _mmMapReadings.Add(reading);
                }
                return _mmMapReadings;
            }
            set
            {
                _mmMapReadings = value;
                if (value == null)
                {
                    IsMoistureDirty = true;
                    MoistureMappingUtil.ValidateDirty();
                    OnUpdateWorkflowStatus();
                }
                OnPropertyChanged("MMMapReadings");
            }
        }

        public bool IsMoistureDirty { get; set; }

        public double MMHeight { get; set; }
        public double MMWidth { get; set; }
        public double MMGridHeight { get; set; }
        #endregion

        #region Methods
        private static Color ResourceColor(ResourceDictionary resources, string key, Color fallback)
        {
            return resources != null && resources[key] is Color ? (Color)resources[key] : fallback;
        }

        private void OnUpdateWorkflowStatus()
        {
            UpdateWorkflowStatus?.Invoke();
        }

        /// <summary>Shows the room of this id.</summary>
        public void SelectArea(string areaId)
        {
            if (string.IsNullOrEmpty(areaId)) return;
            CurrentArea = LoadedAreasWithAll.FirstOrDefault(a => a.AreaId == areaId)
                ?? new MoistureAreaItem(new Area(areaId, PADDataManager.DBFactory), CurrentLoss.GlobalId, UIDispatcher, PADDataManager);
        }

        /// <summary>Takes the point selected on the map: its material, meter, EMC and readings.</summary>
        private void OnPointSelected()
        {
            MoistureMappingPoint point = MoistureMappingUtil.CurrentPoint;
            MoistureArea area = MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.CurrentArea;
            currentPoint = point == null ? null : new MoistureAreaPoints(CurrentLoss.GlobalId) { Point = point, PointName = point.PointText, Header = area.Text, AreaId = CurrentArea == null ? string.Empty : CurrentArea.AreaId };
            _currentExistingPoints = null;
            _mmMapReadings = null;
            CurrentMMapReading = null;
            if (point != null)
            {
                CurrentMoistureContentRow = _moistureContents.FirstOrDefault(c => c.ContentId == point.ContentId);
                CurrentMaterialUnit = point.MaterialUnit;
                CurrentAddedMMeter = string.IsNullOrEmpty(point.PMETERID) ? null : new MoistureMeter(point.PMETERID, PADDataManager.DBFactory);
                EMC = point.STANDARD_EMC;
                GoalEMC = point.PEMC;
                ReadingHeight = new FloorObjectDimension((float)point.Height, 100f).ToActualString();
                ReadingTimeStamp = GetDefaultDateTime != null ? GetDefaultDateTime(CurrentLoss.FranId) : DateTime.Now;
            }
            OnPropertyChanged("CurrentPoint");
            OnPropertyChanged("MMMapReadings");
        }

        /// <summary>
        /// Saves the reading entered for the selected point, with the point's material, meter, EMC and height: in the
        /// trip chosen (at its time), else at the time selected. False when no point or material is chosen.
        /// </summary>
        public bool SaveReading()
        {
            if (currentPoint == null || currentPoint.Point == null || CurrentMoistureContentRow == null)
                return false;
            try
            {
                FloorObjectDimension height = new FloorObjectDimension(ReadingHeight ?? string.Empty, 100f);
                MoistureMappingPoint point = new MoistureMappingPoint(currentPoint.Point.UniqueId, PADDataManager.DBFactory, CurrentLoss.GlobalId);
                point.Active = true;
                point.ContentId = CurrentMoistureContentRow.ContentId;
                point.ContentName = CurrentMoistureContentRow.MaterialName;
                point.MaterialUnit = CurrentMaterialUnit;
                point.Height = height.Dimension;
                point.HeightText = height.ToString();
                point.PEMC = GoalEMC;
                point.STANDARD_EMC = EMC;
                if (CurrentAddedMMeter != null)
                    point.PMETERID = CurrentAddedMMeter.MeterID;
                point.Save();

                MoistureReading reading = new MoistureReading(string.Empty, PADDataManager.DBFactory);
                reading.ParentId = point.UniqueId;
                reading.Reading = ReadingValue;
                reading.EMC = GoalEMC;
                reading.StandardEMC = EMC;
                reading.Height = height.Dimension;
                reading.HeightText = height.ToString();
                reading.Temperature = ReadingTemperature;
                reading.VapourPressure = VapourPressure;
                reading.MeterID = point.PMETERID;
                reading.TimeStamp = (CurrentTrip != null ? CurrentTrip.MinDate : GetSelectedDate != null ? GetSelectedDate() : DateTime.Now).ToString();
                if (CurrentTrip != null)
                    reading.Row.TRIPID = CurrentTrip.Id;
                reading.Active = true;
                reading.Save();
                PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(CurrentLoss.GlobalId, false);
                MMMapReadings = null;
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>Reads the materials of the franchise again (after they were downloaded).</summary>
        public void LoadMoistureContent()
        {
            _moistureContents = new List<MoistureContentItem>();
            try
            {
                PADDataManager.MoistureMappingUtil.Contents = null;
                MoistureContents contents = PADDataManager.MoistureMappingUtil.GetContents(CurrentLoss.FranId, string.Empty, CurrentLoss.PrimaryAccount);
                foreach (MoistureContent content in contents)
                {
                    long id = content.Row.CONTENT_ID_NB;
                    _moistureContents.Add(new MoistureContentItem
                    {
                        ContentId = id,
                        MaterialName = content.Row.GetDataRowColumnValue("MAT_NM", string.Empty),
                        MaterialUnit = content.Row.GetDataRowColumnValue("MAT_UNIT", string.Empty),
                        EMC = content.Row.GetDataRowColumnValue("EMC_VAL_DC", 0d),
                        GoalEmc = PADDataManager.MoistureMappingUtil.GetGoalEMC(CurrentLoss.GlobalId, id)
                    });
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            OnPropertyChanged("MoistureContents");
        }

        /// <summary>How far the reading is from the goal EMC.</summary>
        public void SetDeviation()
        {
            Deviation = ReadingValue - GoalEMC;
            OnPropertyChanged("Deviation");
        }

        /// <summary>The meter and EMCs that a new point of this material in the loss starts with.</summary>
        public DataTable GetDefaultMeterDSForNewPoint(string lossId, long materialId)
        {
            return PADDataManager.MoistureMappingUtil.GetDefaultMeterDSForNewPoint(lossId, materialId);
        }

        /// <summary>A new point starts with the meter and EMCs of the point just saved.</summary>
        public void SetDefaultMeterDSForNewPoint(string lossId, string pointId)
        {
            try
            {
                MoistureMappingPoint point = new MoistureMappingPoint(pointId, PADDataManager.DBFactory, lossId);
                CurrentAddedMMeter = string.IsNullOrEmpty(point.PMETERID) ? null : new MoistureMeter(point.PMETERID, PADDataManager.DBFactory);
                EMC = point.STANDARD_EMC;
                GoalEMC = point.PEMC;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Every point of the material in the loss gets this goal EMC.</summary>
        public void SetEMCValueForMaterialInLoss(string lossId, long materialId, double emc)
        {
            PADDataManager.MoistureMappingUtil.SetEMCValueForMaterialInLoss(lossId, materialId, emc);
        }

        /// <summary>As above; with <paramref name="isCascade"/> the loss's readings take the new goal too.</summary>
        public void SetEMCValueForMaterialInLoss(string lossId, long materialId, double emc, bool isCascade)
        {
            SetEMCValueForMaterialInLoss(lossId, materialId, emc);
            if (isCascade)
                PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(lossId, false);
        }

        /// <summary>Removes the points of the room shown that were placed and never given a material or a reading.</summary>
        public void RemoveOrphanPoints()
        {
            MoistureMappingUtil.RemoveOrphanPoints(CurrentLoss.FranId, CurrentLoss.InsuranceCompany);
        }

        /// <summary>
        /// The goal (EMC) and the meter's EMC (StandardEMC) of a reading of the material with the meter: the goal of
        /// the material in the loss; the meter's EMC is the last one saved with it for the material, else the goal.
        /// </summary>
        public MoistureReadingItem SetGoalEMCAndStandardEMC(string contentId, string meterId, string lossId)
        {
            return SetGoalEMCAndStandardEMC(contentId, meterId, lossId, null);
        }

        /// <summary>As SetGoalEMCAndStandardEMC, the meter's EMC given (<paramref name="newEmc"/>).</summary>
        public MoistureReadingItem SetGoalEMCAndStandardEMC(string contentId, string meterId, string lossId, string newEmc)
        {
            MoistureReadingItem item = new MoistureReadingItem { PADDataManager = PADDataManager };
            long materialId = Convert.ToInt64(contentId);
            double goal = PADDataManager.MoistureMappingUtil.GetGoalEMC(lossId, materialId);
            double standard = goal;
            double given;
            if (double.TryParse(newEmc, out given) && given > 0)
                standard = given;
            else
            {
                DataTable meter = GetDefaultMeterDSForNewPoint(lossId, materialId);
                DataRow row = meter.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["PMETERID"]) == meterId);
                if (row != null && row["STANDARD_EMC"] != DBNull.Value)
                    standard = Convert.ToDouble(row["STANDARD_EMC"]);
            }
            item.EMC = goal.ToString();
            item.GOALEMC = goal.ToString();
            item.StandardEMC = standard.ToString();
            return item;
        }

        public void Dispose()
        {
            try
            {
                MoistureMappingUtil.MoistureMapControl.Dispose();
                _mmMapReadings = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion
    }
}
