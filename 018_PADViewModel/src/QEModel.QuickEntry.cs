using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner.DataUtil;

namespace PADViewModel
{
    /// <summary>
    /// The quick-entry list: for the chosen trip, a reading per log and a moisture reading per point, saved as they
    /// are typed when auto save is on.
    /// </summary>
    public partial class QEModel
    {
        #region Fields
        private TripDataItem _currentTrip;
        private bool _isLogReading = true;
        private string _selectedDateTime;
        private ObservableCollection<LogDetailItem> _allLogDetails;
        private ObservableCollection<MMDetailItem> _allMMDetails = new ObservableCollection<MMDetailItem>();
        private MoistureMappingManager _moistureMappingUtil;
        #endregion

        #region Properties
        public ICollectionView TripsView
        {
            get { return CollectionViewSource.GetDefaultView(Trips); }
        }

        /// <summary>
        /// The trip whose readings are listed; choosing one lists its readings.
        /// </summary>
        public TripDataItem CurrentTrip
        {
            get { return _currentTrip; }
            set
            {
                _currentTrip = value;
                OnPropertyChanged("CurrentTrip");
                if (!IsUpdatedRec)
                    LoadTripDetails();
            }
        }

        public bool IsLogReading
        {
            get { return _isLogReading; }
            set { _isLogReading = value; OnPropertyChanged("IsLogReading"); }
        }

        /// <summary>
        /// True while the current trip's time is being changed.
        /// </summary>
        public bool IsUpdatedRec { get; set; }

        public bool IsAutoSaveOn { get; set; } = true;

        /// <summary>
        /// The time of a new trip.
        /// </summary>
        public string SelectedDateTime
        {
            get { return _selectedDateTime; }
            set { _selectedDateTime = value; OnPropertyChanged("SelectedDateTime"); }
        }

        public ObservableCollection<LogDetailItem> AllLogDetails
        {
            get { return _allLogDetails ?? (_allLogDetails = new ObservableCollection<LogDetailItem>()); }
        }

        public ICollectionView AllLogDetailsView
        {
            get { return CollectionViewSource.GetDefaultView(AllLogDetails); }
        }

        public ObservableCollection<MMDetailItem> AllMMDetails
        {
            get { return _allMMDetails; }
        }

        public ICollectionView AllMMDetailsView
        {
            get { return CollectionViewSource.GetDefaultView(AllMMDetails); }
        }

        public LogDetailItem CurLogDetail { get; set; }
        public MMDetailItem CurMMDetail { get; set; }

        /// <summary>
        /// The room whose moisture map is shown.
        /// </summary>
        public Area CurrentMMArea { get; set; }

        public object Areas { get; set; }

        public Action LayoutUpdater { get; set; }

        public Action<object, MMEventArgs> CurrentMoistureMappingInvoker { get; set; }

        /// <summary>
        /// The moisture map of the current room; a point chosen on it opens the room's moisture mapping.
        /// </summary>
        public MoistureMappingManager MoistureMappingUtil
        {
            get
            {
                if (_moistureMappingUtil == null)
                {
                    _moistureMappingUtil = new MoistureMappingManager(PADDataManager, FloorBackground, FloorNCeilingColor, WallColor) { LossId = CurrentLoss.GlobalId };
                    _moistureMappingUtil.AddReading += (sender, e) =>
                    {
                        if (CurrentMoistureMappingInvoker != null)
                            CurrentMoistureMappingInvoker(this, new MMEventArgs { FloorObject = e.FloorObject });
                    };
                }
                return _moistureMappingUtil;
            }
        }
        #endregion

        /// <summary>
        /// Lists the trips and the readings of the latest one.
        /// </summary>
        public void LoadInitialData()
        {
            SelectedDateTime = (GetDefaultDateTime == null ? DateTime.Now : GetDefaultDateTime(CurrentLoss.GlobalId)).ToString();
            CurrentTrip = Trips.LastOrDefault();
        }

        private void LoadTripDetails()
        {
            AllLogDetails.Clear();
            AllMMDetails.Clear();
            if (CurrentTrip == null)
                return;
            TripDataItem page = Trips.FirstOrDefault(t => t.Id == CurrentTrip.Id);
            _pageNo = Trips.IndexOf(page) / CON_TRIPS_PER_PAGE + 1;
            _allTripList = null;
            DisplayAllLogPRData();
            foreach (LogDetailItem item in LogReadings().Where(r => r.ParentTripItem.Id == CurrentTrip.Id))
                AddLogDetail(item);
            DisplayAllMMPRData();
            foreach (MoistureReadingItem reading in MMReadings().Where(r => r.ParentTripItem.Id == CurrentTrip.Id))
                AllMMDetails.Add(NewMMDetail(reading.MoistureReading, AllMMPReadingDetails.First(p => p.MMPItem.Id == reading.MoistureReading.ParentId).MMPItem,
                    reading.IsNewEntry ? string.Empty : reading.ReadingValue));
            if (LayoutUpdater != null)
                LayoutUpdater();
        }

        private void AddLogDetail(LogDetailItem item)
        {
            item.SlNo = AllLogDetails.Count + 1;
            DateTime time = Convert.ToDateTime(item.TimeStamp);
            item.DatePart = time.ToString("MM/dd/yyyy");
            item.TimePart = time.ToString("hh:mm tt");
            item.IsDirty = false;
            item.PropertyChanged += (sender, e) => { if (e.PropertyName == "Temparature" || e.PropertyName == "RelativeHumidity") item.IsChecked = true; };
            AllLogDetails.Add(item);
        }

        private MMDetailItem NewMMDetail(MoistureReading reading, MoisturePointDataItem point, string value)
        {
            DateTime time = reading.IsExists ? Convert.ToDateTime(reading.TimeStamp) : CurrentTrip.MinDate;
            MMDetailItem item = new MMDetailItem
            {
                MoistureReading = reading,
                UniqueId = Guid.NewGuid().ToString(),
                MOISTUREPOINTID = point.Id,
                POINTNAME = point.PointName,
                AREAID = point.CurrentArea.AreaId,
                AREANAME = point.CurrentArea.AreaName,
                LEVELID = point.CurrentArea.LevelId,
                CONTENT_ID_NB = Convert.ToInt64(string.IsNullOrEmpty(point.MaterialId) ? "0" : point.MaterialId),
                MAT_NM = point.MaterialName,
                MAT_UNIT = point.MaterialUnit,
                EMC = point.EMC.ToString(),
                TripId = CurrentTrip.Id,
                DatePart = time.ToString("MM/dd/yyyy"),
                TimePart = time.ToString("hh:mm tt"),
                Reading = value
            };
            item.IsChecked = false;
            return item;
        }

        /// <summary>
        /// Adds a trip at the given time and lists it.
        /// </summary>
        public void CreateNewTrip(string tripTime)
        {
            TripTable trip = AddTrip(Convert.ToDateTime(tripTime));
            OnPropertyChanged("TripsView");
            CurrentTrip = Trips.FirstOrDefault(t => t.Id == trip.Id);
        }

        /// <summary>
        /// Gives the readings of the current trip (those of the trip day given) the time given.
        /// </summary>
        public void UpdateReadingDateTime(string time, string tripDay)
        {
            CurrentMMTrip = CurrentTrip;
            ChangeTripDateTime(time);
            OnPropertyChanged("TripsView");
        }

        /// <summary>
        /// Lists the current trip's moisture readings again with their new time.
        /// </summary>
        public void UpdateMMDateTime(string time, string tripDay)
        {
            _currentTrip = Trips.FirstOrDefault(t => t.Id == CurrentTrip.Id);
            OnPropertyChanged("CurrentTrip");
            LoadTripDetails();
        }

        /// <summary>
        /// Adds another reading of the current log in the current trip.
        /// </summary>
        public void PopulateSameTripRecord()
        {
            if (CurLogDetail == null)
                return;
            LogDetailItem item = new LogDetailItem
            {
                LogDetail = PADDataManager.ChamberUtil.GetNewLogDetail(new Log(CurLogDetail.ParentLogId, PADDataManager.DBFactory)),
                LogType = CurLogDetail.LogType,
                ParentLogId = CurLogDetail.ParentLogId,
                ParentTripItem = CurLogDetail.ParentTripItem,
                TimeStamp = CurrentTrip.MinDate.ToString()
            };
            AddLogDetail(item);
            AllLogDetailsView.Refresh();
        }

        /// <summary>
        /// Adds another reading of the point of the given reading in the current trip.
        /// </summary>
        public void PopulateSameTripRecordMM(MMDetailItem detail)
        {
            MoistureReading reading = new MoistureReading(string.Empty, PADDataManager.DBFactory);
            reading.ParentId = detail.MOISTUREPOINTID;
            AllMMDetails.Insert(AllMMDetails.IndexOf(detail) + 1, NewMMDetail(reading, AllMMPoints.First(p => p.MMPItem.Id == detail.MOISTUREPOINTID).MMPItem, string.Empty));
        }

        /// <summary>
        /// Adds a point on the chosen wall (else the room's first) of the given reading's room, of its material,
        /// and a reading of it.
        /// </summary>
        public void CreateNewPointReadingMM(MMDetailItem detail)
        {
            MoistureAreaRow wall = CurrentWall ?? (Walls ?? LoadFloorObjects(detail.AREAID, detail.LEVELID)).FirstOrDefault();
            if (wall == null)
                return;
            MoistureMappingPoint point = new MoistureMappingPoint(string.Empty, PADDataManager.DBFactory, CurrentLoss.GlobalId);
            point.Active = true;
            point.ContentId = detail.CONTENT_ID_NB;
            point.ContentName = detail.MAT_NM;
            point.MaterialUnit = detail.MAT_UNIT;
            point.PEMC = ToDouble(detail.EMC);
            point.ParentId = wall.Id;
            point.ParentType = wall.AreaIndex.ToString();
            point.PointText = (AllMMPoints.Count(p => p.MMPItem.CurrentArea.AreaId == detail.AREAID) + 1).ToString();
            point.Save();
            RefreshPoints();
            MMPDetailsItem added = AllMMPoints.FirstOrDefault(p => p.MMPItem.Id == point.UniqueId);
            if (added == null)
                return;
            MoistureReading reading = new MoistureReading(string.Empty, PADDataManager.DBFactory);
            reading.ParentId = point.UniqueId;
            AllMMDetails.Insert(AllMMDetails.IndexOf(detail) + 1, NewMMDetail(reading, added.MMPItem, string.Empty));
        }

        /// <summary>
        /// Saves a psychrometric reading of the current trip.
        /// </summary>
        public void SaveCurrentLogDetails(LogDetailItem item)
        {
            item.TimeStamp = item.DatePart + " " + item.TimePart;
            if (SaveLogReading(item, CurrentTrip.Id))
                item.IsChecked = false;
        }

        /// <summary>
        /// Saves a moisture reading of the current trip.
        /// </summary>
        public void SaveMMReadingDataQuickEntry(MMDetailItem item)
        {
            double value;
            if (!double.TryParse(item.Reading, out value))
                return;
            try
            {
                MoistureReading reading = item.MoistureReading;
                reading.Reading = value;
                reading.EMC = ToDouble(item.EMC);
                reading.TimeStamp = Convert.ToDateTime(item.DatePart + " " + item.TimePart).ToString();
                reading.Row.TRIPID = item.TripId;
                reading.Active = true;
                reading.Save();
                MoistureMappingPoint point = new MoistureMappingPoint(item.MOISTUREPOINTID, PADDataManager.DBFactory);
                if (point.ContentId != item.CONTENT_ID_NB || point.MaterialUnit != item.MAT_UNIT)
                {
                    point.ContentId = item.CONTENT_ID_NB;
                    point.ContentName = item.MAT_NM;
                    point.MaterialUnit = item.MAT_UNIT;
                    point.PEMC = ToDouble(item.EMC);
                    point.Save();
                }
                item.IsChecked = false;
                IsMoistureDirty = true;
                OnReadingsSaved();
            }
            catch (Exception ex)
            {
                OnSaveFailed(ex);
            }
        }

        /// <summary>
        /// Saves every changed reading of the list.
        /// </summary>
        public void SaveAllQuickEntryDetails()
        {
            foreach (LogDetailItem item in AllLogDetails.Where(i => i.IsChecked).ToList())
                SaveCurrentLogDetails(item);
            foreach (MMDetailItem item in AllMMDetails.Where(i => i.IsChecked).ToList())
                SaveMMReadingDataQuickEntry(item);
        }

        /// <summary>
        /// Gives the reading an alert when its grains per pound are not below the log's reading before it.
        /// </summary>
        public void PopulateExceptions(LogDetailItem item)
        {
            ILogDetail previous = PADDataManager.ChamberUtil.GetLogDetail(item.ParentLogId).FirstOrDefault(d => d.GetTimeStamp() < item.LogDetail.GetTimeStamp());
            item.AlertNoteText = previous != null && item.LogDetail.GrainsPerPound >= previous.GrainsPerPound ? "Grains per pound is not decreasing" : string.Empty;
            item.AlertTypeText = "LOG";
            item.IsNotePending = !string.IsNullOrEmpty(item.AlertNoteText) && string.IsNullOrEmpty(item.Note);
        }

        /// <summary>
        /// Works out the loss's moisture alerts again.
        /// </summary>
        public void PopulateAllMMExceptions()
        {
            PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(CurrentLoss.GlobalId, false);
        }

        /// <summary>
        /// Shows the moisture map of the current room.
        /// </summary>
        public void OnAreaChange()
        {
            MoistureMappingUtil.ShowMoistureMapping(CurrentMMArea);
        }
    }
}
