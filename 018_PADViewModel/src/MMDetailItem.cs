/*
 * Holds one moisture reading row for quick entry, with material name, unit, EMC and reading as
 * bindable text. The identifiers, trip and date parts are plain properties with no notification.
 * Setting Reading also sets IsChecked, which nothing here clears, so IsChecked marks the rows
 * whose reading was assigned.
 */
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A moisture reading in the quick-entry list: its point, room, material, unit and EMC, the reading and its
    /// date and time as typed; IsChecked once changed.
    /// </summary>
    public class MMDetailItem : PropertyBase
    {
        private string _matName, _matUnit, _emc, _reading;
        private bool _isChecked;

        public MoistureReading MoistureReading { get; set; }
        public string UniqueId { get; set; }
        public string MOISTUREPOINTID { get; set; }
        public string POINTNAME { get; set; }
        public string AREAID { get; set; }
        public string AREANAME { get; set; }
        public string LEVELID { get; set; }
        public long CONTENT_ID_NB { get; set; }
        public long TripId { get; set; }
        public string DatePart { get; set; }
        public string TimePart { get; set; }

        public string MAT_NM
        {
            get { return _matName; }
            set { _matName = value; OnPropertyChanged("MAT_NM"); }
        }

        public string MAT_UNIT
        {
            get { return _matUnit; }
            set { _matUnit = value; OnPropertyChanged("MAT_UNIT"); }
        }

        public string EMC
        {
            get { return _emc; }
            set { _emc = value; OnPropertyChanged("EMC"); }
        }

        public string Reading
        {
            get { return _reading; }
            // IsChecked becomes true on every assignment, even when the same text is set again.
            // For example, assigning "12.5" over "12.5" still checks the row, and its notification
            // is raised before Reading's.
            set { _reading = value; IsChecked = true; OnPropertyChanged("Reading"); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
    }
}
