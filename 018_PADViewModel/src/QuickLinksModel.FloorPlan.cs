using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PredictADry.BizLogic;

namespace PADViewModel
{
    public partial class QuickLinksModel
    {
        private const int CON_MAP_WIDTH = 400;
        private const int CON_MAP_HEIGHT = 300;
        private AreaItem _currentArea;
        private object _currentMoistureMap;

        /// <summary>The room whose moisture map is shown; setting it draws the map into CurrentMoistureMap.</summary>
        public AreaItem CurrentArea
        {
            get { return _currentArea; }
            set
            {
                _currentArea = value;
                CurrentMoistureMap = value == null || value.Area == null ? null : DrawMoistureMap(value.Area);
                OnPropertyChanged("CurrentArea");
            }
        }

        /// <summary>The picture of the current room's moisture map (kept as an object, so that the model loads where
        /// WPF does not).</summary>
        public ImageSource CurrentMoistureMap
        {
            get { return (ImageSource)_currentMoistureMap; }
            set { _currentMoistureMap = value; }
        }

        /// <summary>
        /// The moisture map of the room (floor and ceiling, walls in this model's colours) drawn as a picture, frozen so
        /// that any thread may show it.
        /// </summary>
        private ImageSource DrawMoistureMap(Area area)
        {
            MoistureMappingManager map = new MoistureMappingManager(PADDataManager, FloorNCeilingColor, FloorNCeilingColor, WallColor) { LossId = CurrentLoss.GlobalId };
            using (map.MoistureMapControl)
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(CON_MAP_WIDTH, CON_MAP_HEIGHT))
            using (MemoryStream stream = new MemoryStream())
            {
                map.MoistureMapControl.Size = bitmap.Size;
                map.ShowMoistureMapping(area);
                map.MoistureMapControl.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, CON_MAP_WIDTH, CON_MAP_HEIGHT));
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
