using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The quick links of a loss: a reading for a psychrometric log of its drying chambers, and readings for the
    /// moisture points of its rooms, taken without opening the floor plan.
    /// </summary>
    public partial class QuickLinksModel : ViewModelBase
    {
        #region Fields
        private List<PsychrometricDataItem> _psychrometricLogItem;
        private PsychrometricDataItem _selectedLogItem;
        private QuickLinkLogReading _selectedLogDetail;
        private ObservableCollection<QuickLinkAreaItem> _areas;
        private QuickLinkPointReading _addNewDataItem;
        private DateTime _selectedDateTime;
        private bool _isPsychrometricDirty;
        private bool _isMoistureDirty;
        #endregion

        public QuickLinksModel(Loss currentLoss, DataManager manager, Color floorBackground, Color floorNCeilingColor, Color wallColor,
            Func<string, DateTime> getDefaultDateTime) : base(currentLoss, manager)
        {
            FloorBackground = floorBackground;
            FloorNCeilingColor = floorNCeilingColor;
            WallColor = wallColor;
            GetDefaultDateTime = getDefaultDateTime;
            _selectedDateTime = DefaultDateTime;
            SavePsychrometricLogs = new DelegateCommand(SavePsychrometricLogdDetails);
            SaveMoistureReadings = new DelegateCommand(SaveItem);
        }

        #region Properties
        public Color FloorBackground { get; private set; }
        public Color FloorNCeilingColor { get; private set; }
        public Color WallColor { get; private set; }

        /// <summary>
        /// Gives the time a new reading starts with, for the loss.
        /// </summary>
        public Func<string, DateTime> GetDefaultDateTime { get; private set; }

        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// Shows a message to the user.
        /// </summary>
        public Action<string, MessageSensitivity> MessageInvoker { get; set; }

        /// <summary>
        /// Opens the moisture mapping of a room.
        /// </summary>
        public Action<object, MMEventArgs> CurrentMoistureMappingInvoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Refreshes the alerts of the loss once readings were saved.
        /// </summary>
        public Action UpdateAlertsCallback { get; set; }

        /// <summary>
        /// The chamber and the log to select first (from an alert or the floor plan).
        /// </summary>
        public string InvokerChamberId { get; set; }
        public string InvokerLogId { get; set; }

        /// <summary>
        /// True when readings may be dated after today.
        /// </summary>
        public bool DateValidation
        {
            get { return PADDataManager.CommonDataUtils.DateValidation; }
        }

        public ICommand SavePsychrometricLogs { get; private set; }
        public ICommand SaveMoistureReadings { get; private set; }

        /// <summary>
        /// The psychrometric logs of the loss's drying chambers.
        /// </summary>
        public List<PsychrometricDataItem> PsychrometricLogItem
        {
            get { return _psychrometricLogItem ?? (_psychrometricLogItem = LoadPsychrometricLogs()); }
        }

        /// <summary>
        /// The log whose reading is entered; choosing one starts a new reading for it.
        /// </summary>
        public PsychrometricDataItem SelectedLogItem
        {
            get { return _selectedLogItem; }
            set
            {
                _selectedLogItem = value;
                SelectedLogDetail = value == null ? null : new QuickLinkLogReading { TimeStamp = DefaultDateTime };
                OnPropertyChanged("SelectedLogItem");
            }
        }

        /// <summary>
        /// The reading being entered for the selected log.
        /// </summary>
        public QuickLinkLogReading SelectedLogDetail
        {
            get { return _selectedLogDetail; }
            private set { _selectedLogDetail = value; OnPropertyChanged("SelectedLogDetail"); }
        }

        /// <summary>
        /// The rooms of the loss with their moisture points.
        /// </summary>
        public ObservableCollection<QuickLinkAreaItem> Areas
        {
            get { return _areas ?? (_areas = LoadAreas()); }
            set { _areas = value; OnPropertyChanged("Areas"); }
        }

        /// <summary>
        /// The point whose reading is being entered.
        /// </summary>
        public QuickLinkPointReading AddNewDataItem
        {
            get { return _addNewDataItem; }
            set { _addNewDataItem = value; OnPropertyChanged("AddNewDataItem"); }
        }

        /// <summary>
        /// True when readings were entered for points and not saved yet.
        /// </summary>
        public bool CheckAll
        {
            get { return Areas.SelectMany(area => area.Points).Any(point => point.NeedsSave); }
        }

        /// <summary>
        /// The time of the moisture readings to save.
        /// </summary>
        public DateTime SelectedDateTime
        {
            get { return _selectedDateTime; }
            set { _selectedDateTime = value; OnPropertyChanged("SelectedDateTime"); }
        }

        /// <summary>
        /// The day of SelectedDateTime, for the date picker: choosing a day keeps the time of day.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return _selectedDateTime.Date; }
            set { SelectedDateTime = QuickLinkLogReading.OnPickedDay(value, _selectedDateTime); }
        }

        public bool IsPsychrometricDirty
        {
            get { return _isPsychrometricDirty; }
            set { _isPsychrometricDirty = value; OnPropertyChanged("IsPsychrometricDirty"); }
        }

        public bool IsMoistureDirty
        {
            get { return _isMoistureDirty; }
            set { _isMoistureDirty = value; OnPropertyChanged("IsMoistureDirty"); }
        }

        private DateTime DefaultDateTime
        {
            get { return GetDefaultDateTime == null ? DateTime.Now : GetDefaultDateTime(CurrentLoss.GlobalId); }
        }
        #endregion

        #region Psychrometric logs
        private List<PsychrometricDataItem> LoadPsychrometricLogs()
        {
            List<PsychrometricDataItem> items = new List<PsychrometricDataItem>();
            try
            {
                foreach (Chamber chamber in PADDataManager.ChamberUtil.GetChambers(CurrentLoss.GlobalId))
                    foreach (Log log in PADDataManager.ChamberUtil.GetChamberLogs(chamber.ChamberId))
                        items.Add(new PsychrometricDataItem { PADDataManager = PADDataManager, CurrentChamber = chamber, Log = log, Type = LogType.Inside });
                SelectedLogItem = items.FirstOrDefault(item => item.Log.LogId == InvokerLogId)
                    ?? items.FirstOrDefault(item => item.CurrentChamber.ChamberId == InvokerChamberId) ?? items.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }

        /// <summary>
        /// Selects the first log of the chamber that holds the room chosen on the floor plan.
        /// </summary>
        public void SetCurrentChamber(FloorObject floorObject)
        {
            Chamber chamber = floorObject == null ? null : PADDataManager.ChamberUtil.GetChamberOfArea(CurrentLoss.GlobalId, floorObject.UniqueId);
            if (chamber == null)
                return;
            InvokerChamberId = chamber.ChamberId;
            _psychrometricLogItem = null;
            OnPropertyChanged("PsychrometricLogItem");
        }

        /// <summary>
        /// Saves the reading entered for the selected log, with its grains per pound and depression, and starts a new one.
        /// </summary>
        public void SavePsychrometricLogdDetails()
        {
            if (SelectedLogItem == null || SelectedLogDetail == null || !SelectedLogDetail.IsDirty)
                return;
            try
            {
                ILog log = SelectedLogItem.Log;
                ILogDetail detail = PADDataManager.ChamberUtil.GetNewLogDetail(log);
                detail.Active = true;
                detail.Temparature = PADDataManager.CommonDataUtils.GetConvertedTemp(SelectedLogDetail.Temperature, false);
                detail.RelativeHumidity = SelectedLogDetail.RelativeHumidity;
                detail.TimeStamp = SelectedLogDetail.TimeStamp.ToString();
                ChamberUtil.SetPsychrometricReadingValues(CurrentLoss.GlobalId, log, detail, SelectedLogDetail.TimeStamp, PADDataManager.DBFactory);
                detail.Save();
                SelectedLogDetail = new QuickLinkLogReading { TimeStamp = DefaultDateTime };
                IsPsychrometricDirty = true;
                OnPropertyChanged("OutsideReadings");
                OnReadingsSaved();
            }
            catch (Exception ex)
            {
                OnSaveFailed(ex);
            }
        }
        #endregion

        #region Moisture readings
        private ObservableCollection<QuickLinkAreaItem> LoadAreas()
        {
            ObservableCollection<QuickLinkAreaItem> items = new ObservableCollection<QuickLinkAreaItem>();
            try
            {
                DataTable points = PADDataManager.LossExplorer.GetMoisturePoints(CurrentLoss.GlobalId);
                foreach (Level level in PADDataManager.LossExplorer.LevelUtils.GetLevels(CurrentLoss.GlobalId))
                    foreach (Area area in PADDataManager.LossExplorer.AreaUtils.GetAreas(level.Id))
                    {
                        QuickLinkAreaItem item = new QuickLinkAreaItem { Area = area };
                        foreach (DataRow row in points.Rows.Cast<DataRow>().Where(r => r["AreaId"].ToString() == area.AreaId))
                            item.Points.Add(new QuickLinkPointReading
                            {
                                PointId = row["PointId"].ToString(),
                                PointName = row["Point_Tx"].ToString(),
                                MaterialName = row["ContentName"].ToString(),
                                EMC = row["PEMC"] == DBNull.Value ? 0 : Convert.ToDouble(row["PEMC"])
                            });
                        items.Add(item);
                    }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }

        /// <summary>
        /// Saves the reading entered for the current point.
        /// </summary>
        public void AddNewMoistureReading()
        {
            if (AddNewDataItem != null && AddNewDataItem.NeedsSave)
                SaveReadings(new[] { AddNewDataItem });
        }

        /// <summary>
        /// Saves the readings entered for every point.
        /// </summary>
        public void SaveItem()
        {
            SaveReadings(Areas.SelectMany(area => area.Points).Where(point => point.NeedsSave).ToList());
        }

        private void SaveReadings(IEnumerable<QuickLinkPointReading> points)
        {
            try
            {
                foreach (QuickLinkPointReading point in points)
                {
                    MoistureReading reading = new MoistureReading(Guid.NewGuid().ToString(), PADDataManager.DBFactory);
                    reading.ParentId = point.PointId;
                    reading.Reading = point.Reading.Value;
                    reading.EMC = point.EMC;
                    reading.TimeStamp = SelectedDateTime.ToString();
                    reading.Active = true;
                    reading.Save();
                    point.Reading = null;
                    IsMoistureDirty = true;
                }
                OnReadingsSaved();
            }
            catch (Exception ex)
            {
                OnSaveFailed(ex);
            }
        }
        #endregion

        private void OnSaveFailed(Exception ex)
        {
            ex.LogThis();
            if (MessageInvoker != null)
                MessageInvoker(ex.Message, MessageSensitivity.Alert);
        }

        private void OnReadingsSaved()
        {
            PADDataManager.CommonDataUtils.ResetLossDirtyStatus(CurrentLoss, true);
            if (UpdateAlertsCallback != null)
                UpdateAlertsCallback();
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
    }

    /// <summary>
    /// A psychrometric reading being entered: temperature, relative humidity and time; dirty once a value is given.
    /// </summary>
    public class QuickLinkLogReading : PropertyBase
    {
        private double _temperature;
        private double _relativeHumidity;
        private DateTime _timeStamp;

        public double Temperature
        {
            get { return _temperature; }
            set { _temperature = value; IsDirty = true; OnPropertyChanged("Temperature"); }
        }

        public double RelativeHumidity
        {
            get { return _relativeHumidity; }
            set { _relativeHumidity = value; IsDirty = true; OnPropertyChanged("RelativeHumidity"); }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; OnPropertyChanged("TimeStamp"); }
        }

        /// <summary>
        /// The day of TimeStamp, for a date picker: choosing a day keeps the time of day.
        /// </summary>
        public DateTime? TimeStampDate
        {
            get { return _timeStamp.Date; }
            set { TimeStamp = OnPickedDay(value, _timeStamp); }
        }

        /// <summary>
        /// The picked day at the time of day of the given time; the given time when no day is picked.
        /// </summary>
        internal static DateTime OnPickedDay(DateTime? day, DateTime time)
        {
            return day.HasValue ? day.Value.Date + time.TimeOfDay : time;
        }

        public bool IsDirty { get; private set; }
    }

    /// <summary>
    /// A room of the loss in the quick links, with its moisture points and alerts.
    /// </summary>
    public class QuickLinkAreaItem : PropertyBase
    {
        private bool _hasMoistureAlert;

        public QuickLinkAreaItem()
        {
            Points = new List<QuickLinkPointReading>();
        }

        public Area Area { get; set; }
        public List<QuickLinkPointReading> Points { get; private set; }
        public List<AlertDataItem> Alerts { get; set; }

        public bool HasMoistureAlert
        {
            get { return _hasMoistureAlert; }
            set { _hasMoistureAlert = value; OnPropertyChanged("HasMoistureAlert"); }
        }
    }

    /// <summary>
    /// A moisture point of a room and the reading entered for it; it needs saving while a reading is entered.
    /// </summary>
    public class QuickLinkPointReading : PropertyBase
    {
        private double? _reading;

        public string PointId { get; set; }
        public string PointName { get; set; }
        public string MaterialName { get; set; }
        public double EMC { get; set; }

        public double? Reading
        {
            get { return _reading; }
            set { _reading = value; OnPropertyChanged("Reading"); OnPropertyChanged("NeedsSave"); }
        }

        public bool NeedsSave
        {
            get { return _reading.HasValue; }
        }
    }
}
