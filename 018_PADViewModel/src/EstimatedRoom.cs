namespace PADViewModel
{
    /// <summary>
    /// A room of the loss priced by the category and class prices of the loss's price list (ucPricing's areas and
    /// final estimate); LossTotal is the total of every room of the loss.
    /// </summary>
    public class EstimatedRoom : PropertyBase
    {
        private bool _isChecked;
        private float _affectedArea;

        public string AreaId { get; set; }

        public string AreaName { get; set; }

        public string LevelName { get; set; }

        public long CategoryId { get; set; }

        public long ClassId { get; set; }

        /// <summary>
        /// The room's area in square feet.
        /// </summary>
        public float AreaSquareFeet { get; set; }

        /// <summary>
        /// The affected area in square feet, as the user edits it before SaveAffectedArea.
        /// </summary>
        public float AffectedArea
        {
            get { return _affectedArea; }
            set
            {
                _affectedArea = value;
                OnPropertyChanged("AffectedArea");
            }
        }

        public float UnitPrice { get; set; }

        public float Total { get; set; }

        public float LossTotal { get; set; }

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
        /// True when the affected area is larger than the room.
        /// </summary>
        public bool IsAffectedAreaGreater
        {
            get { return AffectedArea > AreaSquareFeet; }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1} sq ft x {2} = {3}", AreaName, AffectedArea, UnitPrice, Total);
        }
    }
}
