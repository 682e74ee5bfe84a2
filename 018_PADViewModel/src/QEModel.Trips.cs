using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;

namespace PADViewModel
{
    /// <summary>
    /// The quick entry of a loss: its trips (visits), and per trip the moisture readings of its points and the
    /// readings of its psychrometric logs.
    /// </summary>
    public partial class QEModel : ViewModelBase
    {
        private const int CON_TRIPS_PER_PAGE = 5;

        #region Fields
        private bool _isManualDSChange;
        private bool _waitCursor;
        private bool _isPsychrometricDirty;
        private bool _isMoistureDirty;
        private int _pageNo = 1;
        private bool _isLogView;
        private List<TripDataItem> _trips;
        private List<TripDataItem> _allTripList;
        #endregion

        public QEModel(Loss currentLoss, DataManager manager, Color floorBackground, Color floorNCeilingColor, Color wallColor,
            Func<string, DateTime> getDefaultDateTime) : base(currentLoss, manager)
        {
            FloorBackground = floorBackground;
            FloorNCeilingColor = floorNCeilingColor;
            WallColor = wallColor;
            GetDefaultDateTime = getDefaultDateTime;
            SaveMsg = string.Empty;
        }

        #region Properties
        public Color FloorBackground { get; private set; }
        public Color FloorNCeilingColor { get; private set; }
        public Color WallColor { get; private set; }
        public Func<string, DateTime> GetDefaultDateTime { get; private set; }
        public Dispatcher UIDispatcher { get; set; }
        public Action<string, MessageSensitivity> MessageInvoker { get; set; }
        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// The readings that could not be saved, one line each.
        /// </summary>
        public string SaveMsg { get; set; }

        public bool WaitCursor
        {
            get { return _waitCursor; }
            set { _waitCursor = value; OnPropertyChanged("WaitCursor"); }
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

        public bool IsLoadComplete { get; set; }

        public bool IsInTripCreateMode { get; set; }

        /// <summary>
        /// The trip last added.
        /// </summary>
        public TripTable NewAddedtrip { get; set; }

        /// <summary>
        /// The trip whose column or settings were chosen.
        /// </summary>
        public TripDataItem CurrentMMTrip { get; set; }

        /// <summary>
        /// The active trips of the loss, in time order.
        /// </summary>
        public List<TripDataItem> Trips
        {
            get { return _trips ?? (_trips = LoadTrips()); }
        }

        public int TotalTrips
        {
            get { return Trips.Count; }
        }

        public int TotalPage
        {
            get { return Math.Max(1, (int)Math.Ceiling(TotalTrips / (double)CON_TRIPS_PER_PAGE)); }
        }

        /// <summary>
        /// The page of trips shown; setting it shows that page's trips and readings.
        /// </summary>
        public int PageNo
        {
            get { return _pageNo; }
            set
            {
                _pageNo = Math.Max(1, Math.Min(value, TotalPage));
                AllTripList = null;
                OnPropertyChanged("PageNo");
                if (IsLoadComplete)
                {
                    if (_isLogView)
                        DisplayAllLogPRData();
                    else
                        DisplayAllMMPRData();
                }
            }
        }

        /// <summary>
        /// The trips of the page shown; set to null, the trips are read again.
        /// </summary>
        public List<TripDataItem> AllTripList
        {
            get { return _allTripList ?? (_allTripList = Trips.Skip((PageNo - 1) * CON_TRIPS_PER_PAGE).Take(CON_TRIPS_PER_PAGE).ToList()); }
            set
            {
                _allTripList = value;
                if (value == null)
                {
                    _trips = null;
                    if (_mmModel != null)
                        _mmModel.Trips = null;
                }
                OnPropertyChanged("AllTripList");
            }
        }
        #endregion

        #region Trips
        private List<TripDataItem> LoadTrips()
        {
            List<TripDataItem> trips = new List<TripDataItem>();
            try
            {
                foreach (TripTable trip in new TripTables(CurrentLoss.GlobalId, PADDataManager.DBFactory))
                    trips.Add(new TripDataItem
                    {
                        Id = trip.Id,
                        TripDay = trip.Trip,
                        TripNo = trip.Row.TRIP_NB,
                        MinDate = trip.Row.GetDataRowColumnValue("MIN_DT", DateTime.MinValue)
                    });
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return trips;
        }

        /// <summary>
        /// Reads the trips again and shows the page.
        /// </summary>
        public void ResetTrips()
        {
            AllTripList = null;
            OnPropertyChanged("TotalTrips");
        }

        public void RefreshTrips()
        {
            AllTripList = null;
        }

        /// <summary>
        /// Adds a trip of the loss at the given time and numbers the trips again.
        /// </summary>
        public TripTable AddTrip(DateTime tripTime)
        {
            TripTable trip = new TripTable(0, PADDataManager.DBFactory);
            trip.Row["LOSS_GUID_TX"] = CurrentLoss.GlobalId;
            trip.Row["MIN_DT"] = tripTime;
            trip.Row.TRIP_DAY = 0;
            trip.Row.TRIP_NB = 0;
            trip.Row.Active = true;
            trip.Save();
            TripTable added = new TripTables(CurrentLoss.GlobalId, PADDataManager.DBFactory).LastOrDefault(t => t.Trip == 0);
            NumberTrips();
            ResetTrips();
            return added == null ? trip : new TripTable(added.Id, PADDataManager.DBFactory);
        }

        /// <summary>
        /// Numbers the trips by their time: the day of drying from the first trip's day, and the visit on that day.
        /// </summary>
        private void NumberTrips()
        {
            List<TripTable> trips = new TripTables(CurrentLoss.GlobalId, PADDataManager.DBFactory)
                .OrderBy(t => t.Row.GetDataRowColumnValue("MIN_DT", DateTime.MinValue)).ToList();
            if (trips.Count == 0)
                return;
            DateTime first = trips[0].Row.GetDataRowColumnValue("MIN_DT", DateTime.MinValue).Date;
            int day = 0, visit = 0;
            foreach (TripTable trip in trips)
            {
                int tripDay = (trip.Row.GetDataRowColumnValue("MIN_DT", DateTime.MinValue).Date - first).Days + 1;
                visit = tripDay == day ? visit + 1 : 1;
                day = tripDay;
                trip.Row.TRIP_DAY = day;
                trip.Row.TRIP_NB = visit;
                trip.Save();
            }
        }

        /// <summary>
        /// The time of another trip on the same day as the given time; empty when none.
        /// </summary>
        public string CheckIfTripIsOverlapping(string tripTime)
        {
            DateTime time = Convert.ToDateTime(tripTime);
            TripDataItem trip = Trips.FirstOrDefault(t => t.MinDate.Date == time.Date);
            return trip == null ? string.Empty : trip.MinDate.ToString();
        }

        /// <summary>
        /// True when no trip is at the given time.
        /// </summary>
        public bool CheckTripTimeValidityForNewTrip(DateTime tripTime)
        {
            return !Trips.Any(t => t.MinDate == tripTime);
        }

        /// <summary>
        /// True when the current trip may move to the given time: it stays between the trips before and after it.
        /// </summary>
        public bool CheckTripTimeValidity(DateTime tripTime)
        {
            int index = Trips.FindIndex(t => t.Id == CurrentMMTrip.Id);
            bool valid = (index <= 0 || Trips[index - 1].MinDate < tripTime) && (index < 0 || index == Trips.Count - 1 || Trips[index + 1].MinDate > tripTime);
            if (!valid && MessageInvoker != null)
                MessageInvoker("The selected time is overlapping with other trips", MessageSensitivity.Alert);
            return valid;
        }

        /// <summary>
        /// Moves the current trip and its readings to the given time.
        /// </summary>
        public void ChangeTripDateTime(string tripTime)
        {
            try
            {
                DateTime time = Convert.ToDateTime(tripTime);
                TripTable trip = new TripTable(CurrentMMTrip.Id, PADDataManager.DBFactory);
                trip.Row["MIN_DT"] = time;
                trip.Save();
                string tripId = CurrentMMTrip.Id.ToString();
                foreach (MoistureReading reading in new MoistureReadings(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId))
                {
                    reading.TimeStamp = time.ToString();
                    reading.Save();
                }
                foreach (LogDetail detail in new LogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId))
                {
                    detail.TimeStamp = time.ToString();
                    detail.Save();
                }
                foreach (OutsideLogDetail detail in new OutsideLogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId))
                {
                    detail.TimeStamp = time.ToString();
                    detail.Save();
                }
                NumberTrips();
                ResetTrips();
                PageNo = PageNo;
            }
            catch (Exception ex)
            {
                OnSaveFailed(ex);
            }
        }

        /// <summary>
        /// True when the current trip has no readings.
        /// </summary>
        public bool CheckIfTripIsEmpty()
        {
            string tripId = CurrentMMTrip.Id.ToString();
            return !new MoistureReadings(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId).Any()
                && !new LogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId).Any()
                && !new OutsideLogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId).Any();
        }

        /// <summary>
        /// Whether a trip may be taken at the given time: not before the date of loss.
        /// </summary>
        public ReturnMessage<string> GetResultAfterStatusValidation(DateTime tripTime, string parentType, bool isNew)
        {
            DateTime lossDate;
            bool valid = !DateTime.TryParse(CurrentLoss.LossDate, out lossDate) || tripTime >= lossDate.Date;
            if (!valid && MessageInvoker != null)
                MessageInvoker("The trip can not be before the date of loss.", MessageSensitivity.Alert);
            return new ReturnMessage<string> { Status = valid, TextMessage = string.Empty };
        }

        public void DeleteAllReadingsByTrip(long tripId)
        {
            DeleteAllReadingsByTrip(tripId.ToString());
        }

        public void ResetTripPasteVisibility()
        {
            foreach (TripDataItem trip in AllTripList)
            {
                trip.IsPasteVisible = false;
                trip.IsCopyClicked = false;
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
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private static double ToDouble(string value)
        {
            double result;
            double.TryParse(value, out result);
            return result;
        }
    }
}
