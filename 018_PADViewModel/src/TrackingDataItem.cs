using System;
using System.Data;

namespace PADViewModel
{
    /// <summary>
    /// A tracking item of a room (TRACKING_ITEM): the affected and demolished amount of a material, checked when it
    /// is to be saved or deleted, and open while it is edited.
    /// </summary>
    public class TrackingDataItem : PropertyBase
    {
        private bool _isChecked;
        private bool _isOpenPopup;
        private DataRow _stored;

        public TrackingDataItem(DataRow trackingItem)
        {
            _stored = trackingItem;
            Id = trackingItem["GUID_TX"].ToString();
            MaterialId = trackingItem["MATERIAL_ID"].ToString();
            MaterialName = trackingItem["MATERIAL_NM"].ToString();
            Reset();
        }

        public string Id { get; private set; }

        public string MaterialId { get; private set; }

        public string MaterialName { get; private set; }

        public double AffectedValue { get; set; }

        public double DemolitionValue { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// True while the item's edit box is open.
        /// </summary>
        public bool IsOpenPopup
        {
            get { return _isOpenPopup; }
            set
            {
                _isOpenPopup = value;
                OnPropertyChanged("IsOpenPopup");
            }
        }

        public bool IsOpen
        {
            get { return IsOpenPopup; }
            set { IsOpenPopup = value; }
        }

        /// <summary>
        /// Gives the item its stored amounts again.
        /// </summary>
        public void Reset()
        {
            AffectedValue = _stored["AFFECTED_VAL"] == DBNull.Value ? 0 : Convert.ToDouble(_stored["AFFECTED_VAL"]);
            DemolitionValue = _stored["DEMOLITION_VAL"] == DBNull.Value ? 0 : Convert.ToDouble(_stored["DEMOLITION_VAL"]);
            OnPropertyChanged("AffectedValue");
            OnPropertyChanged("DemolitionValue");
        }

        public override string ToString()
        {
            return string.Format("{0}: {1} affected, {2} demolished", MaterialName, AffectedValue, DemolitionValue);
        }
    }
}
