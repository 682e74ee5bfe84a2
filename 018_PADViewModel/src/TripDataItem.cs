using System;

namespace PADViewModel
{
    /// <summary>
    /// A trip (visit) of a loss as the quick-entry screens show it: its day and visit, its time, and the copy/paste
    /// state of its column.
    /// </summary>
    public class TripDataItem : PropertyBase
    {
        private DateTime _minDate;
        private bool _isPasteVisible, _isCopyClicked, _isCopyVisible;

        public long Id { get; set; }
        public int TripDay { get; set; }
        public int TripNo { get; set; }

        /// <summary>
        /// The time before the last change of the trip's time.
        /// </summary>
        public string PrevMindate { get; set; }

        public DateTime MinDate
        {
            get { return _minDate; }
            set { _minDate = value; OnPropertyChanged("MinDate"); OnPropertyChanged("TripInfoMsgShort"); }
        }

        public string TripDayText
        {
            get { return string.Format("Day {0} - Trip {1}", TripDay, TripNo); }
        }

        public string TripInfoMsgShort
        {
            get { return string.Format("D{0} T{1} {2:MM/dd hh:mm tt}", TripDay, TripNo, MinDate); }
        }

        public bool IsPasteVisible
        {
            get { return _isPasteVisible; }
            set { _isPasteVisible = value; OnPropertyChanged("IsPasteVisible"); }
        }

        public bool IsCopyClicked
        {
            get { return _isCopyClicked; }
            set { _isCopyClicked = value; OnPropertyChanged("IsCopyClicked"); }
        }

        public bool IsCopyVisible
        {
            get { return _isCopyVisible; }
            set { _isCopyVisible = value; OnPropertyChanged("IsCopyVisible"); }
        }

        public override string ToString()
        {
            return TripDayText;
        }
    }
}
