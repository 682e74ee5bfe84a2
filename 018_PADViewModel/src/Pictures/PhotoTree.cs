namespace PADViewModel.Pictures
{
    /// <summary>
    /// A place of a loss that pictures belong to (the loss, a level, a room, a moisture point, a piece of equipment),
    /// as the picture screens list it.
    /// </summary>
    public class PhotoTree : PropertyBase
    {
        #region Fields
        private int _imageCount;
        private bool _isAreaEnabled = true;
        private bool _isGuidelineSelected;
        #endregion

        #region Properties
        /// <summary>
        /// The id of the place (the parent id of its pictures).
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The type of the place (the parent type of its pictures): LOSS, DRYLEVEL, DRYAREA, MMPOINT, EQP.
        /// </summary>
        public string ItemType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The name that the place's pictures are shown under (e.g. room.level).
        /// </summary>
        public string ImageName { get; set; }

        public int ImageCount
        {
            get { return _imageCount; }
            set
            {
                _imageCount = value;
                OnPropertyChanged("ImageCount");
            }
        }

        /// <summary>
        /// False while a tag guideline that does not ask for pictures of this place is selected.
        /// </summary>
        public bool IsAreaEnabled
        {
            get { return _isAreaEnabled; }
            set
            {
                _isAreaEnabled = value;
                OnPropertyChanged("IsAreaEnabled");
            }
        }

        /// <summary>
        /// True while a tag guideline that asks for pictures of this place is selected.
        /// </summary>
        public bool IsGuidelineSelected
        {
            get { return _isGuidelineSelected; }
            set
            {
                _isGuidelineSelected = value;
                OnPropertyChanged("IsGuidelineSelected");
            }
        }
        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
