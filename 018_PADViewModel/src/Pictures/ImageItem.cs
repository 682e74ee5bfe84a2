using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PredictADry.BizLogic;

namespace PADViewModel.Pictures
{
    /// <summary>
    /// A picture or video of a loss as the picture screens show it: its file, note, tag and place, its thumbnail, and
    /// the marks of the screen (chosen to move or export, changed and to be saved).
    /// </summary>
    public class ImageItem : PropertyBase
    {
        #region Fields
        private ImageSource _imageBitmapContent;
        private bool _doMove;
        private bool _isCloudUploaded;
        private ImageTagItem _tag;
        #endregion

        #region Properties
        public string ImageId { get; set; }

        /// <summary>
        /// The path of the picture's file.
        /// </summary>
        public string ImageLoc { get; set; }

        /// <summary>
        /// The extension of the file, with its dot, in lower case (".jpg", ".mp4").
        /// </summary>
        public string ImageExtension
        {
            get { return Path.GetExtension(ImageLoc ?? string.Empty).ToLower(); }
        }

        /// <summary>
        /// 0 for a picture, 1 for a video (ImageUtils.CON_PICTURE, CON_VIDEO).
        /// </summary>
        public int MediaType { get; set; }

        public string ImageNote { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// The picture as shown: its thumbnail once its page was shown, the picture itself once the screen set it.
        /// </summary>
        public ImageSource ImageBitmapContent
        {
            get { return _imageBitmapContent; }
            set
            {
                _imageBitmapContent = value;
                OnPropertyChanged("ImageBitmapContent");
                OnPropertyChanged("BigImageBrush");
            }
        }

        /// <summary>
        /// The picture as a brush, to paint the drawing pane with.
        /// </summary>
        public ImageBrush BigImageBrush
        {
            get { return new ImageBrush(ImageBitmapContent); }
        }

        /// <summary>
        /// The tag of the picture; changing it stores it, and the picture is to be uploaded again.
        /// </summary>
        public ImageTagItem Tag
        {
            get { return _tag; }
            set
            {
                if (value != null && (_tag == null || !string.Equals(_tag.Key, value.Key)))
                {
                    using (CameraImage image = new CameraImage(ImageId, DataManager.DbFactory))
                    {
                        image.Row.TAG = value.Key;
                        image.Save();
                    }
                    DataManager.Bridge.ImageUtils.SaveImageEditStatusForS3(ImageId, "TAG");
                    IsCloudUploaded = false;
                }
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// True when the master service has the picture as it is here.
        /// </summary>
        public bool IsCloudUploaded
        {
            get { return _isCloudUploaded; }
            set
            {
                _isCloudUploaded = value;
                OnPropertyChanged("IsCloudUploaded");
                OnPropertyChanged("ISUPLOADED");
            }
        }

        public bool ISUPLOADED
        {
            get { return IsCloudUploaded; }
        }

        /// <summary>
        /// True when the picture is chosen to be moved or exported.
        /// </summary>
        public bool DoMove
        {
            get { return _doMove; }
            set
            {
                _doMove = value;
                OnPropertyChanged("DoMove");
            }
        }

        public bool IsChecked { get; set; }

        /// <summary>
        /// True when the picture has changes on the screen that are to be saved.
        /// </summary>
        public bool CanSave { get; set; }

        /// <summary>
        /// True when the picture's last changes were saved.
        /// </summary>
        public bool LastStatus { get; set; }
        #endregion

        /// <summary>
        /// Reads the thumbnail of a picture that has none yet.
        /// </summary>
        public void LoadThumbnail()
        {
            if (_imageBitmapContent != null || MediaType != ImageUtils.CON_PICTURE || !File.Exists(ImageLoc))
                return;
            try
            {
                BitmapImage thumbnail = new BitmapImage();
                thumbnail.BeginInit();
                thumbnail.CacheOption = BitmapCacheOption.OnLoad;
                thumbnail.DecodePixelWidth = 90;
                thumbnail.StreamSource = new MemoryStream(File.ReadAllBytes(ImageLoc));
                thumbnail.EndInit();
                ImageBitmapContent = thumbnail;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Gives the picture the tag it is stored with.
        /// </summary>
        internal void InitTag(ImageTagItem tag)
        {
            _tag = tag;
        }
    }
}
