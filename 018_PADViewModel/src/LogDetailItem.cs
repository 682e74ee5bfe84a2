/*
 * Holds one psychrometric reading as text the screens edit, raising a change notification on each
 * edited property so bound controls refresh. Temparature, RelativeHumidity, TimeStamp and Note go
 * through Set, which also marks IsDirty when the text differs. Grains per pound, grains depression
 * and the flags only notify. IsDirty is never set back to false in this class, so it stays true
 * until a caller clears it.
 */
using System;
using System.Windows;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A psychrometric reading as the screens edit it: temperature, relative humidity, grains per pound and depression
    /// as typed text, its date and time, its note and alert; IsDirty once a value is changed.
    /// </summary>
    public class LogDetailItem : PropertyBase
    {
        private string _temparature, _relativeHumidity, _grainsPerPound, _grainsDepression, _note, _timeStamp;
        private bool _isChecked, _isNotePending, _isNotePresent;

        /// <summary>
        /// The stored reading.
        /// </summary>
        public ILogDetail LogDetail { get; set; }

        public int LogDetailType { get; set; }

        public string LogType { get; set; }

        public string ParentLogId { get; set; }

        public LogTripItem ParentTripItem { get; set; }

        public string DetailId
        {
            // Empty string, not null, when no stored reading is attached, so bindings and
            // comparisons on DetailId do not need a null check.
            get { return LogDetail == null ? string.Empty : LogDetail.LogDetailId; }
        }

        public double SlNo { get; set; }

        /// <summary>
        /// Only Set turns this on; assigning GrainsPerPound, GrainsDepression or the flags leaves
        /// it as it was.
        /// </summary>
        public bool IsDirty { get; set; }

        public string Temparature
        {
            get { return _temparature; }
            set { Set(ref _temparature, value, "Temparature"); }
        }

        public string RelativeHumidity
        {
            get { return _relativeHumidity; }
            set { Set(ref _relativeHumidity, value, "RelativeHumidity"); }
        }

        public string GrainsPerPound
        {
            get { return _grainsPerPound; }
            // Unlike Temparature, assigning here leaves IsDirty unchanged, so a new grains value
            // alone does not count as an edit.
            set { _grainsPerPound = value; OnPropertyChanged("GrainsPerPound"); }
        }

        public string GrainsDepression
        {
            get { return _grainsDepression; }
            set { _grainsDepression = value; OnPropertyChanged("GrainsDepression"); }
        }

        public string MeterReading { get; set; }

        public string TimeStamp
        {
            get { return _timeStamp; }
            set { Set(ref _timeStamp, value, "TimeStamp"); }
        }

        public string DatePart { get; set; }

        public string TimePart { get; set; }

        public string Note
        {
            get { return _note; }
            set { Set(ref _note, value, "Note"); }
        }

        public string AlertNoteText { get; set; }

        public string AlertTypeText { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public bool IsNotePending
        {
            get { return _isNotePending; }
            set { _isNotePending = value; OnPropertyChanged("IsNotePending"); }
        }

        public bool IsNotePresent
        {
            get { return _isNotePresent; }
            set { _isNotePresent = value; OnPropertyChanged("IsNotePresent"); }
        }

        public Visibility IsGDColumnVisible { get; set; }

        public Visibility IsORColumnVisible { get; set; }

        private void Set(ref string field, string value, string name)
        {
            // Compares the strings by value: "72" over "72" keeps IsDirty as it was, while null
            // over "" counts as a change. The notification below is raised either way.
            if (field != value)
                IsDirty = true;
            field = value;
            OnPropertyChanged(name);
        }
    }
}
