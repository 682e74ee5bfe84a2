using System;
using System.Windows.Media;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The quick links of a loss: only what the class-and-category helper uses (the room shown and its moisture
    /// map's picture). The loss screens' part of this model is written with them.
    /// </summary>
    public partial class QuickLinksModel : ViewModelBase
    {
        private AreaItem _currentArea;

        public QuickLinksModel(Loss currentLoss, DataManager manager, System.Drawing.Color floorColor, System.Drawing.Color ceilingColor,
            System.Drawing.Color wallColor, Func<string, DateTime> getDefaultDateTime) : base(currentLoss, manager)
        {
            FloorColor = floorColor;
            CeilingColor = ceilingColor;
            WallColor = wallColor;
            GetDefaultDateTime = getDefaultDateTime;
        }

        public System.Drawing.Color FloorColor { get; set; }

        public System.Drawing.Color CeilingColor { get; set; }

        public System.Drawing.Color WallColor { get; set; }

        public Func<string, DateTime> GetDefaultDateTime { get; set; }

        /// <summary>The room whose moisture map is shown; setting it clears the picture until it is drawn.</summary>
        public AreaItem CurrentArea
        {
            get { return _currentArea; }
            set { _currentArea = value; CurrentMoistureMap = null; OnPropertyChanged("CurrentArea"); }
        }

        /// <summary>The picture of the current room's moisture map, once the map control has drawn it.</summary>
        public ImageSource CurrentMoistureMap { get; set; }
    }
}
