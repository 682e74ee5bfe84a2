/*
 * Builds and saves the quick entry's psychrometric reading grid. DisplayAllLogPRData gathers the
 * loss's active chamber and outside logs, loads each trip's inside and outside log details once,
 * and builds one LogPDetailsItem per log with a LogTripItem per trip holding its reading items.
 * LogReadings flattens that grid, and the save, copy, move and delete members all walk it. Saving
 * writes only dirty items, and clearing both temperature and humidity deactivates a stored
 * reading. The Set...Mode methods fix _logSourceTrip from CurrentMMTrip, which AddToMovedItemList
 * reads later, so a mode must be set before the list is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The quick entry's psychrometric readings: the loss's logs, and per log the readings of each trip of the page
    /// shown, saved with the grains per pound and depression worked out from them.
    /// </summary>
    public partial class QEModel
    {
        #region Fields
        private bool _isLogDirty;
        /// <summary>
        /// The trip chosen by a Set...Mode call; while it is null, AddToMovedItemList leaves the
        /// list empty.
        /// </summary>
        private TripDataItem _logSourceTrip;
        private List<LogDetailItem> _movedItemList;
        #endregion

        #region Properties
        public bool IsLogDirty
        {
            get { return _isLogDirty; }
            set { _isLogDirty = value; OnPropertyChanged("IsLogDirty"); }
        }

        /// <summary>
        /// The logs of the loss's drying chambers and its outside logs.
        /// </summary>
        public List<LogPDetailsItem> AllLOGPoints { get; private set; }

        /// <summary>
        /// The logs with their readings in the trips of the page shown.
        /// </summary>
        public ObservableCollection<LogPDetailsItem> AllLogPReadingDetails { get; } = new ObservableCollection<LogPDetailsItem>();

        /// <summary>
        /// The readings to copy or move to another trip.
        /// </summary>
        public List<LogDetailItem> MovedItemList
        {
            // Created on first read so it is never null; AddToMovedItemList clears and refills
            // this same instance.
            get { return _movedItemList ?? (_movedItemList = new List<LogDetailItem>()); }
        }

        public bool IsUnsavedLogRecordPresent
        {
            // Walks every log, trip and reading of the grid each time it is read.
            get { return LogReadings().Any(r => r.IsDirty); }
        }
        #endregion

        #region Display
        /// <summary>
        /// Shows the logs and their readings in the trips of the page.
        /// </summary>
        public void DisplayAllLogPRData()
        {
            // Marks the log grid as the view shown; DisplayAllMMPRData sets it back to false.
            _isLogView = true;
            WaitCursor = true;
            // Cleared before the try, so a failure part way leaves only the logs added so far.
            AllLogPReadingDetails.Clear();
            try
            {
                AllLOGPoints = LoadLogs();
                List<TripDataItem> trips = AllTripList;
                // One pair of queries per trip, keyed by trip id; a duplicate trip id makes
                // ToDictionary throw, and the catch logs it.
                Dictionary<long, List<ILogDetail>> details = trips.ToDictionary(t => t.Id, t =>
                    new LogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, t.Id.ToString()).Cast<ILogDetail>()
                        .Concat(new OutsideLogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, t.Id.ToString())).ToList());
                // The serial number runs across all logs and trips, so two logs over three trips
                // with one reading each are numbered 1 to 6.
                double slNo = 0;
                foreach (LogPDetailsItem log in AllLOGPoints)
                {
                    LogPDetailsItem item = new LogPDetailsItem { Log = log.Log, LogName = log.LogName };
                    foreach (TripDataItem trip in trips)
                    {
                        LogTripItem logTrip = new LogTripItem { Id = trip.Id, TripDay = trip.TripDay, TripNo = trip.TripNo, MinDate = trip.MinDate };
                        // Inside and outside details are matched to the log by ParentId.
                        foreach (ILogDetail detail in details[trip.Id].Where(d => d.ParentId == log.Log.LogId))
                            logTrip.LogList.Add(NewLogItem(detail, log.Log, logTrip, ++slNo, false));
                        // A trip with no reading gets a blank item from GetNewLogDetail, flagged
                        // new, so the grid has a cell to type into.
                        if (logTrip.LogList.Count == 0)
                            logTrip.LogList.Add(NewLogItem(PADDataManager.ChamberUtil.GetNewLogDetail(log.Log), log.Log, logTrip, ++slNo, true));
                        item.LogTripList.Add(logTrip);
                    }
                    AllLogPReadingDetails.Add(item);
                }
                // Skipped when an exception is thrown, though WaitCursor is still reset after the
                // catch.
                IsLoadComplete = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            WaitCursor = false;
        }

        private List<LogPDetailsItem> LoadLogs()
        {
            List<ILog> logs = new List<ILog>();
            foreach (Chamber chamber in PADDataManager.ChamberUtil.GetChambers(CurrentLoss.GlobalId))
                logs.AddRange(PADDataManager.ChamberUtil.GetChamberLogs(chamber.ChamberId).Cast<ILog>());
            logs.AddRange(PADDataManager.ChamberUtil.GetOutsideLogs(CurrentLoss.GlobalId).Cast<ILog>());
            // Inactive logs are dropped only after all are fetched; chamber logs come first in
            // chamber order, then the outside logs.
            return logs.Where(l => l.Active).Select(l => new LogPDetailsItem { Log = l, LogName = l.LogName }).ToList();
        }

        private LogDetailItem NewLogItem(ILogDetail detail, ILog log, LogTripItem trip, double slNo, bool isNew)
        {
            // New items show empty fields and take the trip's MinDate as their time; stored ones
            // show the temperature converted with GetConvertedTemp(..., true).
            LogDetailItem item = new LogDetailItem
            {
                LogDetail = detail,
                LogType = log.LogType,
                ParentLogId = log.LogId,
                ParentTripItem = trip,
                SlNo = slNo,
                Temparature = isNew ? string.Empty : PADDataManager.CommonDataUtils.GetConvertedTemp(detail.Temparature, true).ToString(),
                RelativeHumidity = isNew ? string.Empty : detail.RelativeHumidity.ToString(),
                GrainsPerPound = isNew ? string.Empty : detail.GrainsPerPound.ToString(),
                GrainsDepression = isNew ? string.Empty : detail.GrainsDepression.ToString(),
                TimeStamp = (isNew ? trip.MinDate : detail.GetTimeStamp()).ToString()
            };
            // Reset after the fields are set, so a freshly built item starts out as unchanged.
            item.IsDirty = false;
            return item;
        }

        private IEnumerable<LogDetailItem> LogReadings()
        {
            return AllLogPReadingDetails.SelectMany(l => l.LogTripList).SelectMany(t => t.LogList);
        }
        #endregion

        #region Saving
        /// <summary>
        /// Saves every changed reading; false when one of them could not be saved (see SaveMsg).
        /// </summary>
        public bool SaveAllLogReadingData()
        {
            bool isSaved = true;
            // ToList takes the dirty items before saving clears IsDirty; &= keeps the loop going
            // after a failure, so every item is tried and SaveMsg gathers every message.
            foreach (LogDetailItem item in LogReadings().Where(r => r.IsDirty).ToList())
                isSaved &= SaveLogReading(item, item.ParentTripItem.Id);
            return isSaved;
        }

        private bool SaveLogReading(LogDetailItem item, long tripId)
        {
            double temperature, relativeHumidity;
            ILogDetail detail = item.LogDetail;
            // Both fields empty means removal: a stored detail is deactivated, a blank one is not
            // saved, and either way the item counts as saved.
            if (string.IsNullOrEmpty(item.Temparature) && string.IsNullOrEmpty(item.RelativeHumidity))
            {
                if (detail.IsExists)
                {
                    detail.Active = false;
                    detail.Save();
                }
            }
            else if (!double.TryParse(item.Temparature, out temperature) || !double.TryParse(item.RelativeHumidity, out relativeHumidity))
            {
                // The item stays dirty, so a later save tries it again.
                SaveMsg += string.Format("{0}: the temperature and relative humidity must be numbers.", item.TimeStamp) + Environment.NewLine;
                return false;
            }
            else
            {
                // Convert.ToDateTime throws on a time stamp it cannot parse, and nothing in this
                // method catches that.
                DateTime timeStamp = Convert.ToDateTime(item.TimeStamp);
                detail.Active = true;
                // Converted with false, the reverse of the display conversion in NewLogItem.
                detail.Temparature = PADDataManager.CommonDataUtils.GetConvertedTemp(temperature, false);
                detail.RelativeHumidity = relativeHumidity;
                detail.TimeStamp = timeStamp.ToString();
                detail.TripId = tripId;
                // Works out grains per pound and depression on the detail, which are then copied
                // back to the item for display.
                ChamberUtil.SetPsychrometricReadingValues(CurrentLoss.GlobalId, new Log(item.ParentLogId, PADDataManager.DBFactory), detail, timeStamp, PADDataManager.DBFactory);
                item.GrainsPerPound = detail.GrainsPerPound.ToString();
                item.GrainsDepression = detail.GrainsDepression.ToString();
            }
            item.IsDirty = false;
            // Runs for each saved item, removals included.
            IsPsychrometricDirty = true;
            OnReadingsSaved();
            return true;
        }

        /// <summary>
        /// Saves a note on a reading.
        /// </summary>
        public void SaveNote(LogDetailItem item, string note)
        {
            // Needs a stored detail id, so notes on blank readings and empty notes are ignored.
            if (item == null || string.IsNullOrEmpty(note) || string.IsNullOrEmpty(item.DetailId))
                return;
            PADDataManager.CommonDataUtils.AddComment(item.DetailId, item.AlertTypeText, CurrentLoss.GlobalId, note);
            item.Note = note;
            item.IsNotePending = false;
            item.IsNotePresent = true;
            item.IsDirty = false;
        }

        /// <summary>
        /// Removes the log's readings in a trip (before others are pasted there).
        /// </summary>
        public void DeactivateExistingLogData(long tripId, string logId)
        {
            // Same inside-plus-outside query as the display uses, but read fresh for a single
            // trip.
            IEnumerable<ILogDetail> details = new LogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId.ToString()).Cast<ILogDetail>()
                .Concat(new OutsideLogDetails(PADDataManager.DBFactory, CurrentLoss.GlobalId, tripId.ToString()));
            foreach (ILogDetail detail in details.Where(d => d.ParentId == logId))
            {
                detail.Active = false;
                detail.Save();
            }
        }

        /// <summary>
        /// The stored reading of an inside log's item.
        /// </summary>
        public LogDetail PopulateLogDetailData(LogDetailItem item)
        {
            return new LogDetail(item.DetailId, PADDataManager.DBFactory);
        }

        /// <summary>
        /// The stored reading of an outside log's item.
        /// </summary>
        public OutsideLogDetail PopulateOutsideLogDetailData(LogDetailItem item)
        {
            return new OutsideLogDetail(item.DetailId, PADDataManager.DBFactory);
        }
        #endregion

        #region Copy, move and delete
        public void SetMoveMode(bool isMove, bool? isOn)
        {
            // Only move mode switched on picks a source trip; copy mode or off clears it.
            _logSourceTrip = isMove && isOn == true ? CurrentMMTrip : null;
        }

        public void SetSelectMode(bool? isOn)
        {
            _logSourceTrip = isOn == true ? CurrentMMTrip : null;
        }

        public void SetDeleteMode(bool? isOn)
        {
            // Delete mode shares the source field with select and move.
            _logSourceTrip = isOn == true ? CurrentMMTrip : null;
        }

        /// <summary>
        /// Takes the stored readings of the selected trip as the ones to copy or move.
        /// </summary>
        public void AddToMovedItemList()
        {
            MovedItemList.Clear();
            if (_logSourceTrip != null)
                MovedItemList.AddRange(LogReadings().Where(r => r.LogDetail.IsExists && r.ParentTripItem.Id == _logSourceTrip.Id));
        }

        /// <summary>
        /// Marks the stored readings of the current trip to be removed by the next save.
        /// </summary>
        public void SetValForDelete()
        {
            // Emptying both fields is what SaveLogReading treats as a removal.
            foreach (LogDetailItem item in LogReadings().Where(r => r.LogDetail.IsExists && r.ParentTripItem.Id == CurrentMMTrip.Id))
            {
                item.Temparature = string.Empty;
                item.RelativeHumidity = string.Empty;
            }
        }

        public void ResetLogTripFlags()
        {
            // Clears the source trip and the copy and paste flags of every trip on the page.
            _logSourceTrip = null;
            foreach (TripDataItem trip in AllTripList)
                trip.IsCopyVisible = trip.IsPasteVisible = trip.IsCopyClicked = false;
        }
        #endregion
    }
}
