using System;
using System.Data;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A moisture reading of a point as the reading lists show it: the reading and its values as entered (text), its
    /// goal and the exceptions of the point. A new entry (IsNewEntry) is the empty row a reading is typed into.
    /// </summary>
    public class MoistureReadingItem : PropertyBase
    {
        private bool _isChecked;
        private string _readingValue;

        #region Properties
        public DataManager PADDataManager { get; set; }
        public MoistureReading MoistureReading { get; set; }
        public MoistureTripItem ParentTripItem { get; set; }
        public MoistureMeter Meter { get; set; }
        public string ParentId { get { return MoistureReading == null ? string.Empty : MoistureReading.ParentId; } }
        public string UniqueId { get; set; }
        public string ContentID { get; set; }
        public string NewItemString { get; set; }
        public string Timestamp { get; set; }
        /// <summary>The time of the reading (Timestamp is its text).</summary>
        public DateTime TS { get; set; }
        public string Temperature { get; set; }
        /// <summary>The reading as typed; typing one makes the reading active again, clearing it removes it.</summary>
        public string ReadingValue
        {
            get { return _readingValue; }
            set { _readingValue = value; Active = !string.IsNullOrEmpty(value); }
        }
        public string EMC { get; set; }
        public string StandardEMC { get; set; }
        public string GOALEMC { get; set; }
        public object MoistureGoalEMC { get; set; }
        public string ToGo { get; set; }
        public double Height { get; set; }
        public string Height_Tx { get; set; }
        public double SlNo { get; set; }
        public bool Active { get; set; }
        public bool IsNewEntry { get; set; }
        public bool IsCopyWallAvailable { get; set; }
        public DataTable ExceptionTable { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }
        #endregion
    }
}
