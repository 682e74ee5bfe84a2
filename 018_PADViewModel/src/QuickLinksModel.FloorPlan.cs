using System.Windows.Media;

namespace PADViewModel
{
    public partial class QuickLinksModel
    {
        private AreaItem _currentArea;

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
