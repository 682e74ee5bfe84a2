using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A level of the loss as the floor-plan screens list it, with its sketch.
    /// </summary>
    public class LevelItem : PropertyBase
    {
        private string _levelName;

        public string LevelId { get; set; }

        public string LevelName
        {
            get { return _levelName; }
            set { _levelName = value; OnPropertyChanged("LevelName"); }
        }

        public string LevelDescription { get; set; }

        public Loss CurrentLoss { get; set; }

        public LevelStroke Stroke { get; set; }
    }

    /// <summary>
    /// The sketch of a level: its strokes, serialized and as XAML, and its background image.
    /// </summary>
    public class LevelStroke
    {
        public string Data { get; set; }

        public string DataXml { get; set; }

        public byte[] BackgroundImage { get; set; }
    }
}
