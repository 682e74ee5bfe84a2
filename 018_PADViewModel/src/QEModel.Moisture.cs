using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using PADViewModel.Pictures;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;

namespace PADViewModel
{
    /// <summary>
    /// The quick entry's moisture readings: the loss's moisture points, and per point the readings of each trip of
    /// the page shown.
    /// </summary>
    public partial class QEModel
    {
        #region Fields
        private MoistureMapModel _mmModel;
        private PictureModel _picModel;
        private List<MaterialItem> _matList;
        private ObservableCollection<MoistureAreaRow> _walls;
        private bool _isMMDirty;
        private TripDataItem _mmSourceTrip;
        private MoistureMeter _currentAddedMMeter;
        private MaterialItem _currentMat;
        private MMPDetailsItem _currentPointReading;
        #endregion

        #region Properties
        public MoistureMapModel MMModel
        {
            get
            {
                return _mmModel ?? (_mmModel = new MoistureMapModel(CurrentLoss, PADDataManager, UIDispatcher, null,
                    GetDefaultDateTime == null ? DateTime.Now : GetDefaultDateTime(CurrentLoss.GlobalId), MessageInvoker));
            }
        }

        public PictureModel PicModel
        {
            get { return _picModel ?? (_picModel = new PictureModel(CurrentLoss, PADDataManager, AppDomain.CurrentDomain.BaseDirectory)); }
        }

        /// <summary>
        /// The materials of the franchise, with their EMC.
        /// </summary>
        public List<MaterialItem> MatList
        {
            get { return _matList ?? (_matList = LoadMaterials()); }
        }

        public MaterialItem CurrentMat
        {
            get { return _currentMat; }
            set { _currentMat = value; OnPropertyChanged("CurrentMat"); }
        }
        public string CurrentUnit { get; set; }
        public MoistureAreaRow CurrentWall { get; set; }

        /// <summary>
        /// The walls, floor and ceiling of the room a point is added to.
        /// </summary>
        public ObservableCollection<MoistureAreaRow> Walls
        {
            get { return _walls; }
            set { _walls = value; OnPropertyChanged("Walls"); }
        }

        public ICollectionView AllMWallsView
        {
            get { return CollectionViewSource.GetDefaultView(Walls); }
        }

        public bool IsWall
        {
            get { return CurrentWall != null && CurrentWall.AreaIndex > 0; }
        }

        public MoistureMeter CurrentMMeter { get; set; }
        public MoistureMeter CurrentAddedMMeter
        {
            get { return _currentAddedMMeter; }
            set { _currentAddedMMeter = MMModel.ListedMeter(value); OnPropertyChanged("CurrentAddedMMeter"); }
        }
        public MoistureReadingItem CurrentMMReadingitem { get; set; }
        public MMPDetailsItem CurrentMMPoint { get; set; }
        /// <summary>
        /// The point chosen; its newest reading cell of the latest trip (a trip's readings come newest first) becomes the current reading, whose meter it keeps;
        /// before the first trip, a reading that carries the point's own meter.
        /// </summary>
        public MMPDetailsItem CurrentPointReading
        {
            get { return _currentPointReading; }
            set
            {
                _currentPointReading = value;
                CurrentMMReadingitem = value.MTripList.Select(t => t.MRList.FirstOrDefault()).LastOrDefault()
                    ?? new MoistureReadingItem { Meter = string.IsNullOrEmpty(value.MeterId) ? null : new MoistureMeter(value.MeterId, PADDataManager.DBFactory) };
            }
        }
        public bool IsBigMapMode { get; set; }

        public bool IsMMDirty
        {
            get { return _isMMDirty; }
            set { _isMMDirty = value; OnPropertyChanged("IsMMDirty"); }
        }

        /// <summary>
        /// The moisture points of the loss.
        /// </summary>
        public List<MMPDetailsItem> AllMMPoints { get; private set; }

        /// <summary>
        /// The moisture points with their readings in the trips of the page shown.
        /// </summary>
        public ObservableCollection<MMPDetailsItem> AllMMPReadingDetails { get; } = new ObservableCollection<MMPDetailsItem>();

        /// <summary>
        /// The readings to copy or move to another trip.
        /// </summary>
        public List<MoistureReadingItem> MovedItemMMList { get; } = new List<MoistureReadingItem>();

        public bool IsUnsavedRecordPresent
        {
            get { return MMReadings().Any(IsChanged); }
        }
        #endregion

        private List<MaterialItem> LoadMaterials()
        {
            List<MaterialItem> items = new List<MaterialItem>();
            try
            {
                foreach (MoistureContent content in PADDataManager.MoistureMappingUtil.GetContents(CurrentLoss.FranId, string.Empty, CurrentLoss.PrimaryAccount))
                    items.Add(new MaterialItem
                    {
                        MaterialId = content.Row.CONTENT_ID_NB.ToString(),
                        Name = content.Row.GetDataRowColumnValue("MAT_NM", string.Empty),
                        Unit = content.Row.GetDataRowColumnValue("MAT_UNIT", string.Empty),
                        Quantity = (float)content.Row.GetDataRowColumnValue("EMC_VAL_DC", 0d)
                    });
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }

        /// <summary>
        /// The walls, floor and ceiling of a room.
        /// </summary>
        public ObservableCollection<MoistureAreaRow> LoadFloorObjects(string areaId, string parentId)
        {
            ObservableCollection<MoistureAreaRow> walls = new ObservableCollection<MoistureAreaRow>();
            try
            {
                foreach (MoistureAreaRow row in new MoistureAreaTable(parentId, areaId, PADDataManager.DBFactory))
                    walls.Add(row);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return walls;
        }

        #region Display
        /// <summary>
        /// Shows the points and their readings in the trips of the page.
        /// </summary>
        public void DisplayAllMMPRData()
        {
            _isLogView = false;
            WaitCursor = true;
            RefreshPoints();
            RefreshReadings();
            IsLoadComplete = true;
            WaitCursor = false;
        }

        /// <summary>
        /// Reads the loss's moisture points again: those of the room chosen on the map model, else all.
        /// </summary>
        public void RefreshPoints()
        {
            List<MMPDetailsItem> points = new List<MMPDetailsItem>();
            try
            {
                DataTable rows = PADDataManager.LossExplorer.GetMoisturePoints(CurrentLoss.GlobalId);
                Dictionary<string, Area> areas = new Dictionary<string, Area>();
                string filterAreaId = _mmModel == null ? string.Empty : MMFilterAreaId();
                foreach (DataRow row in rows.Rows)
                {
                    string areaId = row["AreaId"].ToString();
                    if (filterAreaId.Length > 0 && filterAreaId != areaId)
                        continue;
                    if (!areas.ContainsKey(areaId))
                        areas[areaId] = new Area(areaId, PADDataManager.DBFactory);
                    Area area = areas[areaId];
                    MoistureMappingPoint point = new MoistureMappingPoint(row["PointId"].ToString(), PADDataManager.DBFactory, CurrentLoss.GlobalId);
                    points.Add(new MMPDetailsItem
                    {
                        MMPItem = new MoisturePointDataItem
                        {
                            Id = point.UniqueId,
                            PointName = point.PointText,
                            CurrentArea = new AreaItem { AreaId = area.AreaId, AreaName = area.AreaName, LevelId = area.ParentId, LevelName = area.LevelName },
                            LevelName = area.LevelName,
                            MaterialId = point.ContentId.ToString(),
                            MaterialName = point.ContentName,
                            MaterialUnit = point.MaterialUnit,
                            HeightValue = point.Height.ToString(),
                            HeightText = point.HeightText,
                            WallName = WallName(point),
                            EMC = point.PEMC,
                            GOALEMC = point.PEMC,
                            StandardEMC = point.STANDARD_EMC.ToString()
                        },
                        MeterId = point.PMETERID
                    });
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            AllMMPoints = points;
            OnPropertyChanged("AllMMPoints");
        }

        private string MMFilterAreaId()
        {
            return MMModel.CurrentArea == null ? string.Empty : MMModel.CurrentArea.AreaId;
        }

        /// <summary>
        /// The name of the point's wall; when it has none, Floor, Ceiling or Wall n by its place.
        /// </summary>
        private static string WallName(MoistureMappingPoint point)
        {
            string name = point.MoistureArea.Row.GetDataRowColumnValue("Name", string.Empty);
            int index;
            int.TryParse(point.ParentType, out index);
            return !string.IsNullOrEmpty(name) ? name : index == 0 ? "Floor" : index < 0 ? "Ceiling" : "Wall" + index;
        }

        /// <summary>
        /// Reads the readings of the points in the trips of the page again; a point without a reading in a trip gets
        /// an empty one to type into.
        /// </summary>
        public void RefreshReadings()
        {
            AllMMPReadingDetails.Clear();
            if (AllMMPoints == null)
                RefreshPoints();
            try
            {
                List<MoistureTripItem> trips = AllTripList.Select(t => new MoistureTripItem { Id = t.Id, TripDay = t.TripDay, TripNo = t.TripNo, MinDate = t.MinDate }).ToList();
                Dictionary<long, List<MoistureReading>> readings = trips.ToDictionary(t => t.Id,
                    t => new MoistureReadings(PADDataManager.DBFactory, CurrentLoss.GlobalId, t.Id.ToString()).ToList());
                foreach (MMPDetailsItem point in AllMMPoints)
                {
                    List<MoistureTripItem> pointTrips = new List<MoistureTripItem>();
                    foreach (MoistureTripItem trip in trips)
                    {
                        MoistureTripItem pointTrip = new MoistureTripItem { Id = trip.Id, TripDay = trip.TripDay, TripNo = trip.TripNo, MinDate = trip.MinDate };
                        ObservableCollection<MoistureReadingItem> list = new ObservableCollection<MoistureReadingItem>(
                            readings[trip.Id].Where(r => r.ParentId == point.MMPItem.Id).Select(r => NewReadingItem(r, point, pointTrip, false)));
                        if (list.Count == 0)
                        {
                            MoistureReading reading = new MoistureReading(string.Empty, PADDataManager.DBFactory);
                            reading.ParentId = point.MMPItem.Id;
                            reading.EMC = point.MMPItem.EMC;
                            reading.StandardEMC = ToDouble(point.MMPItem.StandardEMC);
                            reading.MeterID = point.MeterId;
                            list.Add(NewReadingItem(reading, point, pointTrip, true));
                        }
                        pointTrip.MRList = list;
                        pointTrips.Add(pointTrip);
                    }
                    AllMMPReadingDetails.Add(new MMPDetailsItem { MMPItem = point.MMPItem, MeterId = point.MeterId, MTripList = pointTrips, IsMMCurrentPoint = point.IsMMCurrentPoint });
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private MoistureReadingItem NewReadingItem(MoistureReading reading, MMPDetailsItem point, MoistureTripItem trip, bool isNew)
        {
            DateTime time = isNew ? trip.MinDate : Convert.ToDateTime(reading.TimeStamp);
            return new MoistureReadingItem
            {
                PADDataManager = PADDataManager,
                MoistureReading = reading,
                ParentTripItem = trip,
                UniqueId = reading.Id,
                ContentID = point.MMPItem.MaterialId,
                Meter = string.IsNullOrEmpty(reading.MeterID) ? null : new MoistureMeter(reading.MeterID, PADDataManager.DBFactory),
                Timestamp = time.ToString(),
                TS = time,
                ReadingValue = isNew ? string.Empty : reading.Reading.ToString(),
                EMC = reading.EMC.ToString(),
                GOALEMC = reading.EMC.ToString(),
                StandardEMC = reading.StandardEMC.ToString(),
                ToGo = isNew ? string.Empty : reading.ToGo.ToString(),
                Height = reading.Height,
                Height_Tx = reading.HeightText,
                Active = reading.Active,
                IsNewEntry = isNew
            };
        }

        private IEnumerable<MoistureReadingItem> MMReadings()
        {
            return AllMMPReadingDetails.SelectMany(p => p.MTripList).SelectMany(t => t.MRList);
        }
        #endregion

        #region Saving
        /// <summary>
        /// Saves the changed readings of one point and trip.
        /// </summary>
        public void SaveMMReadingData(ObservableCollection<MoistureReadingItem> readings)
        {
            foreach (MoistureReadingItem item in readings.Where(IsChanged).ToList())
                SaveMMReading(item);
            RefreshReadings();
        }

        /// <summary>
        /// Saves every changed reading; false when one of them could not be saved (see SaveMsg).
        /// </summary>
        public bool SaveAllMMReadingData()
        {
            bool isSaved = true;
            foreach (MoistureReadingItem item in MMReadings().Where(IsChanged).ToList())
                isSaved &= SaveMMReading(item);
            return isSaved;
        }

        /// <summary>
        /// True when the reading was marked changed, or its value or EMC differ from the stored ones, or it was removed.
        /// </summary>
        private static bool IsChanged(MoistureReadingItem item)
        {
            MoistureReading reading = item.MoistureReading;
            return item.IsChecked || (!item.Active && !item.IsNewEntry)
                || item.ReadingValue != (item.IsNewEntry ? string.Empty : reading.Reading.ToString()) || item.EMC != reading.EMC.ToString();
        }

        private bool SaveMMReading(MoistureReadingItem item)
        {
            double value;
            MoistureReading reading = item.MoistureReading;
            if (!item.Active)
            {
                if (!item.IsNewEntry)
                {
                    reading.Active = false;
                    reading.Save();
                }
            }
            else if (!double.TryParse(item.ReadingValue, out value))
            {
                SaveMsg += string.Format("{0}: the reading '{1}' is not a number.", item.ParentTripItem, item.ReadingValue) + Environment.NewLine;
                return false;
            }
            else
            {
                reading.Reading = value;
                reading.EMC = ToDouble(item.EMC);
                reading.StandardEMC = ToDouble(item.StandardEMC);
                reading.TimeStamp = (item.IsNewEntry ? item.ParentTripItem.MinDate : Convert.ToDateTime(item.Timestamp)).ToString();
                reading.Row.TRIPID = item.ParentTripItem.Id;
                reading.Active = true;
                if (item.Meter != null)
                    reading.MeterID = item.Meter.MeterID;
                reading.Save();
            }
            item.IsChecked = false;
            IsMoistureDirty = true;
            OnReadingsSaved();
            return true;
        }

        /// <summary>
        /// Removes the point's readings in a trip (before others are pasted there).
        /// </summary>
        public void DeactivateExistingMMData(long tripId, string pointId)
        {
            foreach (MoistureReading reading in new MoistureReadings(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId.ToString()).Where(r => r.ParentId == pointId))
            {
                reading.Active = false;
                reading.Save();
            }
        }

        /// <summary>
        /// Takes a typed EMC as the reading's goal and how far the reading is from it.
        /// </summary>
        public void SetNewGoalEMC(MoistureReadingItem item, string emc)
        {
            item.EMC = emc;
            item.GOALEMC = emc;
            item.ToGo = Math.Max(0, ToDouble(item.ReadingValue) - ToDouble(emc)).ToString();
            item.IsChecked = true;
        }

        /// <summary>
        /// Works out the loss's moisture alerts again after points changed.
        /// </summary>
        public void ReSetMMAlerts()
        {
            PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(CurrentLoss.GlobalId, false);
            OnReadingsSaved();
        }
        #endregion

        #region Copy, move and delete
        /// <summary>
        /// Takes the current trip as the one whose readings are copied or moved (on), or none (off).
        /// </summary>
        public void SetMoveMMMode(bool isMove, bool? isOn)
        {
            _mmSourceTrip = isMove && isOn == true ? CurrentMMTrip : null;
        }

        /// <summary>
        /// Selects the readings of the current trip (on) or none.
        /// </summary>
        public void SetSelectMMMode(bool? isOn)
        {
            _mmSourceTrip = isOn == true ? CurrentMMTrip : null;
        }

        /// <summary>
        /// Takes the entered readings of the selected trip as the ones to copy or move.
        /// </summary>
        public void AddToMovedItemMMList()
        {
            MovedItemMMList.Clear();
            if (_mmSourceTrip != null)
                MovedItemMMList.AddRange(MMReadings().Where(r => !r.IsNewEntry && r.ParentTripItem.Id == _mmSourceTrip.Id));
        }

        /// <summary>
        /// Marks the entered readings of the current trip to be removed by the next save.
        /// </summary>
        public void SetValForMMDelete()
        {
            foreach (MoistureReadingItem item in MMReadings().Where(r => !r.IsNewEntry && r.ParentTripItem.Id == CurrentMMTrip.Id))
            {
                item.Active = false;
                item.IsChecked = true;
            }
        }

        public void ResetMMTripFlags()
        {
            _mmSourceTrip = null;
            foreach (TripDataItem trip in AllTripList)
                trip.IsCopyVisible = trip.IsPasteVisible = trip.IsCopyClicked = false;
        }
        #endregion

        #region Height
        /// <summary>
        /// The inches of a height typed as feet.inches.
        /// </summary>
        public float GetTotalInchesFromHeight(string height)
        {
            return new FloorObjectDimension(height ?? string.Empty, 100f).TotalInches;
        }

        /// <summary>
        /// A height as the moisture points show it, in the floor planner's feet and inches.
        /// </summary>
        public string GetHeightText(int feet, int inch)
        {
            return new FloorObjectDimension(100f) { Feet = feet, Inch = inch }.ToString();
        }
        #endregion
    }
}
