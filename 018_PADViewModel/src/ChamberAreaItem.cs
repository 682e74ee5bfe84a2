namespace PADViewModel
{
    /// <summary>
    /// A room in the lists of the drying-chamber screen: the rooms of the chambers, and the rooms in none.
    /// </summary>
    public class ChamberAreaItem : PropertyBase
    {
        private bool _isChecked;

        public string AreaId { get; set; }

        public string AreaName { get; set; }

        /// <summary>
        /// The chamber of the room; empty when it is in none.
        /// </summary>
        public string ChamberId { get; set; }

        public string ChamberName { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
