using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The air movers of one room: the range its affected wall needs (AirMin..AirMax, plus one per obstacle), the
    /// air movers placed in it (Actual) and the note that explains an Actual out of range.
    /// </summary>
    public class AirMoverDataItem : PropertyBase
    {
        #region Fields
        private int _actual;
        private int _obstacle;
        private int _airMin;
        private int _airMax;
        private bool _isChecked;
        private bool _isFloorWet;
        private string _note;
        private string _affectedLinearFeetVal;
        #endregion

        #region Properties
        /// <summary>
        /// The area the room stands for; null for an item that only holds values (the helper's copy).
        /// </summary>
        public Area Area { get; set; }

        public string AreaId { get; set; }

        public string AreaName { get; set; }

        public string LevelName { get; set; }

        /// <summary>
        /// The length of the room's walls, in feet.
        /// </summary>
        public double LenearFeet { get; set; }

        /// <summary>
        /// The length of the affected walls, in feet.
        /// </summary>
        public float AffectedLinearFeet { get; set; }

        public string AffectedLinearFeetVal
        {
            get { return _affectedLinearFeetVal; }
            set { _affectedLinearFeetVal = value; OnPropertyChanged("AffectedLinearFeetVal"); }
        }

        /// <summary>
        /// The fewest and most air movers the affected wall alone needs.
        /// </summary>
        public int AirMinOrg { get; set; }

        public int AirMaxOrg { get; set; }

        public int AirMin
        {
            get { return _airMin; }
            set { _airMin = value; OnPropertyChanged("AirMin"); }
        }

        public int AirMax
        {
            get { return _airMax; }
            set { _airMax = value; OnPropertyChanged("AirMax"); }
        }

        /// <summary>
        /// The offsets and insets of the room, each of which needs one more air mover.
        /// </summary>
        public int Obstacle
        {
            get { return _obstacle; }
            set { _obstacle = value; IsDirty = true; OnPropertyChanged("Obstacle"); }
        }

        public int Actual
        {
            get { return _actual; }
            set { _actual = value; IsDirty = true; OnPropertyChanged("Actual"); }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; IsDirty = true; OnPropertyChanged("Note"); }
        }

        public bool IsFloorWet
        {
            get { return _isFloorWet; }
            set { _isFloorWet = value; OnPropertyChanged("IsFloorWet"); }
        }

        /// <summary>
        /// Checked by the user to have the room's values saved.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public bool IsDirty { get; set; }

        /// <summary>
        /// Whether Actual lies in the range the room needs, its obstacles included.
        /// </summary>
        public bool IsInRange
        {
            get { return Actual >= AirMin + Obstacle && Actual <= AirMax + Obstacle; }
        }
        #endregion
    }
}
