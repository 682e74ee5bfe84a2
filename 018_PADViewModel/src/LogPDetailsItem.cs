using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A psychrometric log in the quick-entry grid: the log and its trips with their readings.
    /// </summary>
    public class LogPDetailsItem : PropertyBase
    {
        public LogPDetailsItem()
        {
            LogTripList = new List<LogTripItem>();
        }

        public ILog Log { get; set; }
        public string LogName { get; set; }
        public List<LogTripItem> LogTripList { get; set; }
    }

    /// <summary>
    /// A trip of a log in the quick-entry grid: its readings (or the empty one a reading is typed into).
    /// </summary>
    public class LogTripItem
    {
        public LogTripItem()
        {
            LogList = new ObservableCollection<LogDetailItem>();
        }

        public long Id { get; set; }
        public int TripDay { get; set; }
        public int TripNo { get; set; }
        public DateTime MinDate { get; set; }
        public ObservableCollection<LogDetailItem> LogList { get; set; }
    }
}
