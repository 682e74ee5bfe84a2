using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel.Pictures
{
    /// <summary>
    /// The pictures of a loss as the picture screens show them: the places that have pictures (the loss, its levels
    /// and rooms, a moisture point or a piece of equipment), the pictures of the current place and tag page by page,
    /// the tags and their guidelines, and the picture store's jobs (add, annotate, move, remove, upload, download).
    /// </summary>
    public class PictureModel : ViewModelBase
    {
        #region Constants
        public const string CON_LOSS = "LOSS";
        public const string CON_LEVEL = "DRYLEVEL";
        public const string CON_AREA = "DRYAREA";
        public const string CON_MOISTURE_POINT = "MMPOINT";
        #endregion

        #region Fields
        private readonly string _path;
        /// <summary>
        /// The pictures of the current place and tag (ImageList), null until they are read.
        /// </summary>
        public ObservableCollection<ImageItem> _imageList;
        public PhotoTree _currentTreeItem;
        public ImageTagItem selectedTag;
        private ObservableCollection<PhotoTree> _photoTreeList;
        private List<ImageTagItem> _tags;
        private List<ImageTagItem> _tagGuidelineList;
        private ICollectionView _tagGuidelineListCollection;
        private ImageItem _currentImage;
        private ImageTagItem _currentTagGuideline;
        private string _moisturePointId;
        private int _pageNo = 1;
        private double _totalPageNo = 1;
        private int _videoMode;
        private bool _toolbarEnable;
        private bool _isTagErrorFilterOn;
        private bool _isDownloadInProgress;
        #endregion

        public PictureModel(Loss currentLoss, DataManager manager, string path) : base(currentLoss, manager)
        {
            _path = path;
            IsFirstReload = true;
        }

        #region Properties
        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// The places of the loss that pictures belong to: the loss, its levels and their rooms. Set to null to read
        /// them again.
        /// </summary>
        public ObservableCollection<PhotoTree> PhotoTreeList
        {
            get
            {
                if (_photoTreeList == null)
                {
                    _photoTreeList = new ObservableCollection<PhotoTree>(LoadPhotoTree());
                    foreach (PhotoTree place in _photoTreeList)
                        place.ImageCount = CountImages(place.Identifier, place.ItemType);
                }
                return _photoTreeList;
            }
            set
            {
                _photoTreeList = value;
                OnPropertyChanged("PhotoTreeList");
            }
        }

        /// <summary>
        /// The place whose pictures are shown; choosing one shows its first page.
        /// </summary>
        public PhotoTree CurrentTreeItem
        {
            get { return _currentTreeItem; }
            set
            {
                _currentTreeItem = value;
                if (value != null)
                {
                    PADDataManager.ImageUtils.CurrentCameraParentGuid = value.Identifier;
                    PADDataManager.ImageUtils.CurrentCameraParentType = value.ItemType;
                }
                _imageList = null;
                Tags = null;
                PageNo = 1;
                OnPropertyChanged("CurrentTreeItem");
                OnPropertyChanged("ImageList");
            }
        }

        /// <summary>
        /// The moisture point (or piece of equipment) whose pictures the moisture and equipment screens show.
        /// </summary>
        public string MoisturePointId
        {
            get { return _moisturePointId; }
            set
            {
                _moisturePointId = value;
                if (string.IsNullOrEmpty(value) || (CurrentTreeItem != null && CurrentTreeItem.Identifier == value))
                    return;
                PhotoTree point = PhotoTreeList.FirstOrDefault(item => item.Identifier == value);
                if (point == null)
                {
                    point = new PhotoTree { Identifier = value, ItemType = CON_MOISTURE_POINT, Name = "Images in point", ImageName = "MMPoint" };
                    point.ImageCount = CountImages(value, CON_MOISTURE_POINT);
                    PhotoTreeList.Add(point);
                }
                CurrentTreeItem = point;
            }
        }

        /// <summary>
        /// The pictures of the current place and tag; the pages (of PicPerPage) are the runs of them whose thumbnails
        /// are shown. Set to null to read them again.
        /// </summary>
        public ObservableCollection<ImageItem> ImageList
        {
            get
            {
                if (_imageList == null)
                    SetImageListByPage();
                return _imageList;
            }
            set
            {
                _imageList = value;
                if (value == null)
                    SetImageListByPage();
                else
                    OnPropertyChanged("ImageList");
            }
        }

        public ICollectionView ImageListview
        {
            get { return CollectionViewSource.GetDefaultView(ImageList); }
        }

        public bool HasImages
        {
            get { return ImageList.Count > 0; }
        }

        public bool IsImagelistAvailable
        {
            get { return _imageList != null && _imageList.Count > 0; }
        }

        public ImageItem CurrentImage
        {
            get { return _currentImage; }
            set
            {
                _currentImage = value;
                OnPropertyChanged("CurrentImage");
            }
        }

        public ImageItem PreviousImage { get; set; }

        public int PageNo
        {
            get { return _pageNo; }
            set
            {
                _pageNo = value;
                OnPropertyChanged("PageNo");
            }
        }

        public double TotalPageNo
        {
            get { return _totalPageNo; }
            set
            {
                _totalPageNo = value;
                OnPropertyChanged("TotalPageNo");
            }
        }

        public int PicPerPage
        {
            get { return 20; }
        }

        /// <summary>
        /// The tags to choose pictures by: all pictures first, then each tag, with the number of the place's
        /// pictures that carry it. Set to null to count again.
        /// </summary>
        public List<ImageTagItem> Tags
        {
            get
            {
                if (_tags == null)
                {
                    List<ImageTagItem> tags = new List<ImageTagItem> { new ImageTagItem { Code = "ALL", Key = string.Empty, Name = "All" } };
                    foreach (DataRow row in PADDataManager.CommonDataUtils.GetPictureTags().Rows)
                        tags.Add(new ImageTagItem { Code = row["TAG_CD"].ToString(), Key = row["TAG_CD"].ToString(), Name = row["TAG_NM"].ToString(), Type = row["ENTITY_TYPE"].ToString(), EntityQuery = row["ENTITY_QUERY"].ToString() });
                    List<DataRow> images = CurrentTreeItem == null ? new List<DataRow>() : GetImageRows(CurrentTreeItem.Identifier, CurrentTreeItem.ItemType);
                    foreach (ImageTagItem tag in tags)
                        tag.Count = images.Count(row => tag.Key.Length == 0 || row["TAG"].ToString() == tag.Key);
                    _tags = tags;
                }
                return _tags;
            }
            set
            {
                _tags = value;
                OnPropertyChanged("Tags");
            }
        }

        /// <summary>
        /// The tags that a picture may be given.
        /// </summary>
        public IEnumerable<ImageTagItem> TagsForEdit
        {
            get { return Tags.Skip(1).ToList(); }
        }

        /// <summary>
        /// The tag whose pictures are shown; choosing one shows its first page.
        /// </summary>
        public ImageTagItem SelectedTag
        {
            get { return selectedTag; }
            set
            {
                selectedTag = value;
                if (value != null)
                    PADDataManager.ImageUtils.CurrentCameraTag = value.Key;
                _imageList = null;
                PageNo = 1;
                OnPropertyChanged("SelectedTag");
                OnPropertyChanged("ImageList");
            }
        }

        /// <summary>
        /// The tags that have a guideline (a query of the entities that should have pictures of that tag). Set to null
        /// to read them again.
        /// </summary>
        public List<ImageTagItem> TagGuidelineList
        {
            get
            {
                if (_tagGuidelineList == null)
                    _tagGuidelineList = Tags.Where(tag => !string.IsNullOrEmpty(tag.EntityQuery)).ToList();
                return _tagGuidelineList;
            }
            set { _tagGuidelineList = value; }
        }

        /// <summary>
        /// The guidelines as listed: only those that the loss's pictures do not meet while the tag-error filter is on.
        /// </summary>
        public ICollectionView TagGuidelineListCollection
        {
            get
            {
                if (_tagGuidelineListCollection == null)
                {
                    _tagGuidelineListCollection = new ListCollectionView(TagGuidelineList);
                    _tagGuidelineListCollection.Filter = item => !IsTagErrorFilterOn || !IsGuidelineMet((ImageTagItem)item);
                }
                return _tagGuidelineListCollection;
            }
            set { _tagGuidelineListCollection = value; }
        }

        public ImageTagItem CurrentTagGuideline
        {
            get { return _currentTagGuideline; }
            set
            {
                _currentTagGuideline = value;
                OnPropertyChanged("CurrentTagGuideline");
            }
        }

        public bool IsTagErrorFilterOn
        {
            get { return _isTagErrorFilterOn; }
            set
            {
                _isTagErrorFilterOn = value;
                if (_tagGuidelineListCollection != null)
                    _tagGuidelineListCollection.Refresh();
                OnPropertyChanged("IsTagErrorFilterOn");
            }
        }

        /// <summary>
        /// The angle (a multiple of 90 degrees) that the video is turned by.
        /// </summary>
        public int VideoMode
        {
            get { return _videoMode; }
            set
            {
                _videoMode = value % 360;
                OnPropertyChanged("VideoMode");
            }
        }

        public bool ToolbarEnable
        {
            get { return _toolbarEnable; }
            set
            {
                _toolbarEnable = value;
                OnPropertyChanged("ToolbarEnable");
            }
        }

        public bool IsDownloadInProgress
        {
            get { return _isDownloadInProgress; }
            set
            {
                _isDownloadInProgress = value;
                OnPropertyChanged("IsDownloadInProgress");
            }
        }

        /// <summary>
        /// True when a choice of place is to reload its pictures (null while none is chosen).
        /// </summary>
        public bool? IsFirstReload { get; set; }

        public bool IsAreaSelected { get; set; }

        public bool IsMoveReload { get; set; }

        public bool IsOtherOperation { get; set; }

        public bool IsSelectedImageLoad { get; set; }

        /// <summary>
        /// What the screen says about the guidelines of the current place: the tags whose guideline is not met.
        /// </summary>
        public string ValidationMessage { get; private set; }
        #endregion

        #region Reading
        /// <summary>
        /// The folder of the loss's picture files.
        /// </summary>
        public string GetDefaultPath()
        {
            return Path.Combine(_path, "Pictures", CurrentLoss.GlobalId);
        }

        public ICollectionView GetCollectionView(IEnumerable list)
        {
            return CollectionViewSource.GetDefaultView(list);
        }

        /// <summary>
        /// Shows the current page: the thumbnails of its pictures are read.
        /// </summary>
        public void SetImageListByPage()
        {
            if (_imageList == null)
            {
                _imageList = LoadImages();
                OnPropertyChanged("ImageList");
            }
            TotalPageNo = Math.Max(1, Math.Ceiling(_imageList.Count / (double)PicPerPage));
            if (PageNo > TotalPageNo)
                PageNo = (int)TotalPageNo;
            foreach (ImageItem image in _imageList.Skip((PageNo - 1) * PicPerPage).Take(PicPerPage))
                image.LoadThumbnail();
        }

        /// <summary>
        /// The shown picture of this id.
        /// </summary>
        public ImageItem LoadImage(string imageId)
        {
            return ImageList.FirstOrDefault(image => image.ImageId == imageId);
        }

        /// <summary>
        /// Shows the pictures of the room or level chosen on the floor plan.
        /// </summary>
        public void SelectArea(FloorObject floorObject)
        {
            PhotoTree place = PhotoTreeList.FirstOrDefault(item => item.Identifier == floorObject.UniqueId);
            if (place != null)
                CurrentTreeItem = place;
        }

        public void SetValidationMessage()
        {
            List<string> unmet = TagGuidelineList.Where(tag => !IsGuidelineMet(tag)).Select(tag => tag.Name).ToList();
            ValidationMessage = unmet.Count == 0 ? string.Empty : "Pictures missing for: " + string.Join(", ", unmet);
            OnPropertyChanged("ValidationMessage");
        }

        /// <summary>
        /// Reads the guidelines again after pictures were added or removed.
        /// </summary>
        public void ResetTagErrorStatus()
        {
            TagGuidelineList = null;
            TagGuidelineListCollection = null;
            OnPropertyChanged("TagGuidelineListCollection");
        }

        /// <summary>
        /// True when each entity that the tag's guideline lists has a picture of the loss with that tag.
        /// </summary>
        public bool IsGuidelineMet(ImageTagItem tag)
        {
            DataTable entities = PADDataManager.CommonDataUtils.EntityQueryResult(tag.EntityQuery, CurrentLoss.GlobalId, tag.Type, tag.Code);
            foreach (DataRow entity in entities.Rows)
            {
                IDbCommand command = PADDataManager.DBFactory.GetCommand("SELECT COUNT(*) FROM CAMERA_IMAGES WHERE LOSS_GUID = @LossId AND PARENT_ID = @ParentId AND TAG = @Tag");
                PADDataManager.DBFactory.AddParameter(command, "@LossId", DbType.String, CurrentLoss.GlobalId);
                PADDataManager.DBFactory.AddParameter(command, "@ParentId", DbType.String, entity[0].ToString());
                PADDataManager.DBFactory.AddParameter(command, "@Tag", DbType.String, tag.Key);
                if (Convert.ToInt32(PADDataManager.DBFactory.ExecuteScalar(command)) == 0)
                    return false;
            }
            return true;
        }

        private IEnumerable<PhotoTree> LoadPhotoTree()
        {
            yield return new PhotoTree { Identifier = CurrentLoss.GlobalId, ItemType = CON_LOSS, Name = CurrentLoss.LossName, ImageName = CurrentLoss.LossName };
            IDbCommand levels = PADDataManager.DBFactory.GetCommand("SELECT GUID_TX, LEVEL_NM FROM DRY_LEVEL WHERE PARENT_ID_TX = @LossId AND ISNULL(ACTIVE, 1) = 1 ORDER BY LEVEL_NM");
            PADDataManager.DBFactory.AddParameter(levels, "@LossId", DbType.String, CurrentLoss.GlobalId);
            foreach (DataRow level in PADDataManager.DBFactory.ExecuteTable(levels).Rows)
            {
                string levelName = level["LEVEL_NM"].ToString();
                yield return new PhotoTree { Identifier = level["GUID_TX"].ToString(), ItemType = CON_LEVEL, Name = levelName, ImageName = levelName };
                IDbCommand areas = PADDataManager.DBFactory.GetCommand("SELECT GUID_TX, AREA_NM FROM DRY_AREA WHERE PARENT_ID_TX = @LevelId AND ISNULL(ACTIVE, 1) = 1 ORDER BY AREA_NM");
                PADDataManager.DBFactory.AddParameter(areas, "@LevelId", DbType.String, level["GUID_TX"].ToString());
                foreach (DataRow area in PADDataManager.DBFactory.ExecuteTable(areas).Rows)
                    yield return new PhotoTree { Identifier = area["GUID_TX"].ToString(), ItemType = CON_AREA, Name = "    " + area["AREA_NM"], ImageName = area["AREA_NM"] + "." + levelName };
            }
        }

        private List<DataRow> GetImageRows(string parentId, string parentType)
        {
            IDbCommand command = PADDataManager.DBFactory.GetCommand("SELECT * FROM CAMERA_IMAGES WHERE PARENT_ID = @ParentId AND PARENT_TYPE = @ParentType ORDER BY SEQ_NB");
            PADDataManager.DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId ?? string.Empty);
            PADDataManager.DBFactory.AddParameter(command, "@ParentType", DbType.String, parentType ?? string.Empty);
            return PADDataManager.DBFactory.ExecuteTable(command).Rows.Cast<DataRow>().ToList();
        }

        private int CountImages(string parentId, string parentType)
        {
            return GetImageRows(parentId, parentType).Count;
        }

        /// <summary>
        /// The pictures of the current place that carry the selected tag (all of them for the first tag).
        /// </summary>
        private ObservableCollection<ImageItem> LoadImages()
        {
            if (CurrentTreeItem == null)
                return new ObservableCollection<ImageItem>();
            string key = SelectedTag == null ? string.Empty : SelectedTag.Key;
            ObservableCollection<ImageItem> images = new ObservableCollection<ImageItem>();
            foreach (DataRow row in GetImageRows(CurrentTreeItem.Identifier, CurrentTreeItem.ItemType))
            {
                string tag = row["TAG"].ToString();
                if (key.Length > 0 && tag != key)
                    continue;
                ImageItem image = new ImageItem
                {
                    ImageId = row["GUID_TX"].ToString(),
                    ImageLoc = row["FILE_PATH"].ToString(),
                    MediaType = ZenveTo.Common.Utils.DataUtil.GetDataRowColumnValue(row, "MEDIA_TYPE", 0),
                    ImageNote = row["NOTE"].ToString(),
                    Latitude = ZenveTo.Common.Utils.DataUtil.GetDataRowColumnValue(row, "LATITUDE", 0.0),
                    Longitude = ZenveTo.Common.Utils.DataUtil.GetDataRowColumnValue(row, "LONGITUDE", 0.0),
                    IsCloudUploaded = ZenveTo.Common.Utils.DataUtil.GetDataRowColumnValue(row, "CLOUD_UPLOAD_STATUS", 0) == 1
                };
                image.InitTag(Tags.Skip(1).FirstOrDefault(item => item.Key == tag));
                images.Add(image);
            }
            CurrentTreeItem.ImageCount = images.Count;
            return images;
        }

        /// <summary>
        /// Reads the pictures again after the store changed, and shows the one of this id when given.
        /// </summary>
        private void Reload(string imageId)
        {
            _imageList = null;
            Tags = null;
            if (CurrentTreeItem != null && _photoTreeList != null)
                foreach (PhotoTree place in _photoTreeList)
                    place.ImageCount = CountImages(place.Identifier, place.ItemType);
            SetImageListByPage();
            CurrentImage = imageId == null ? ImageList.FirstOrDefault() : LoadImage(imageId);
            if (CurrentImage != null)
                CurrentImage.LoadThumbnail();
        }
        #endregion

        #region Store
        /// <summary>
        /// Adds a picture or video file to the current place and tag; returns its id.
        /// </summary>
        public string SaveImage(string name, string filePath, int sequence, int mediaType, bool? keepName)
        {
            ImageUtils images = PADDataManager.ImageUtils;
            images.CurrentCameraParentGuid = CurrentTreeItem.Identifier;
            images.CurrentCameraParentType = CurrentTreeItem.ItemType;
            images.CurrentCameraTag = SelectedTag == null ? string.Empty : SelectedTag.Key;
            string id = images.SaveCameraImage(CurrentLoss.GlobalId, name, File.ReadAllBytes(filePath), mediaType, sequence, GetDefaultPath(), keepName == true);
            Reload(id);
            return id;
        }

        /// <summary>
        /// Adds a picture taken by the camera, at the given size, to the current place and tag.
        /// </summary>
        public string SaveImage(System.Drawing.Image image, int width, int height)
        {
            using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(image, width, height))
            {
                ImageUtils images = PADDataManager.ImageUtils;
                images.CurrentCameraParentGuid = CurrentTreeItem.Identifier;
                images.CurrentCameraParentType = CurrentTreeItem.ItemType;
                images.CurrentCameraTag = SelectedTag == null ? string.Empty : SelectedTag.Key;
                string name = string.Format("Camera_{0:yyyyMMddHHmmss}.jpg", DateTime.Now);
                string id = images.SaveCameraImage(CurrentLoss.GlobalId, name, images.imageToByteArray(picture, ImageFormat.Jpeg), ImageUtils.CON_PICTURE,
                    images.CameraImages.Count + 1, GetDefaultPath(), false);
                Reload(id);
                return id;
            }
        }

        /// <summary>
        /// Gives a picture the date its file was made.
        /// </summary>
        public void SetFileCreationDt(string imageId, FileInfo file)
        {
            using (CameraImage image = new CameraImage(imageId, PADDataManager.DBFactory))
            {
                if (!image.IsExists)
                    return;
                image.Row.CREATION_DT = file.CreationTime;
                image.Save();
            }
        }

        /// <summary>
        /// Records an annotated picture (its file is already written) with its note and place; it is to be uploaded
        /// again.
        /// </summary>
        public void SaveAnnotedImage(ImageItem item)
        {
            ImageUtils.UpdateImageNoteMetadata(item.ImageId, item.ImageNote, item.Latitude, item.Longitude);
            PADDataManager.ImageUtils.SaveImageEditStatusForS3(item.ImageId, "ANNOTATE");
            item.IsCloudUploaded = false;
            item.CanSave = false;
            item.ImageBitmapContent = null;
            item.LoadThumbnail();
        }

        /// <summary>
        /// Removes the current picture: its row and its file. Returns true when it is removed.
        /// </summary>
        public bool RemoveImage()
        {
            if (CurrentImage == null)
                return false;
            try
            {
                IDbCommand command = PADDataManager.DBFactory.GetCommand("DELETE FROM CAMERA_IMAGES WHERE GUID_TX = @Id");
                PADDataManager.DBFactory.AddParameter(command, "@Id", DbType.String, CurrentImage.ImageId);
                PADDataManager.DBFactory.ExecuteNonQuery(command);
                if (File.Exists(CurrentImage.ImageLoc))
                    File.Delete(CurrentImage.ImageLoc);
                PADDataManager.ImageUtils.CameraImages = null;
                Reload(null);
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }

        /// <summary>
        /// Moves the pictures to another place; they are to be uploaded again.
        /// </summary>
        public void ChangeLevel(IEnumerable<ImageItem> images, PhotoTree destination)
        {
            foreach (ImageItem item in images.ToList())
            {
                using (CameraImage image = new CameraImage(item.ImageId, PADDataManager.DBFactory))
                {
                    if (!image.IsExists)
                        continue;
                    image.Row.PARENT_ID = destination.Identifier;
                    image.Row.PARENT_TYPE = destination.ItemType;
                    image.Row.EDIT_STATUS = "MOVE";
                    image.Row.CLOUD_UPLOAD_STATUS = 0;
                    image.Save();
                }
            }
            PADDataManager.ImageUtils.CameraImages = null;
            Reload(null);
        }

        /// <summary>
        /// Uploads the pictures chosen for export to the master service.
        /// </summary>
        public void ExportLoadedImages()
        {
            List<ImageItem> items = ImageList.Where(item => item.DoMove).ToList();
            List<CameraImage> images = items.Select(item => new CameraImage(item.ImageId, PADDataManager.DBFactory)).Where(image => image.IsSavedImage).ToList();
            ReturnMessage<bool> result = PADDataManager.DownLoadDataUtil.UploadCameraImages(CurrentLoss.GlobalId, images, null).Result;
            foreach (ImageItem item in items)
                item.IsCloudUploaded = images.Any(image => image.Row.GUID_TX == item.ImageId && image.IsUploaded);
            if (!result.Status)
                LogExtensions.LogThis(result.TextMessage);
        }

        /// <summary>
        /// Stores a picture or video fetched from the cloud store (extension without its dot, as "JPG"); one that is new
        /// here goes to the loss and the current place.
        /// </summary>
        public bool SaveDownloadedImageAndVideoFromServerS3(string imageId, byte[] content, string mediaType, string extension, string folder)
        {
            int type;
            int.TryParse(mediaType, out type);
            if (!PADDataManager.ImageUtils.SaveDownloadedImage(imageId, content, type, string.IsNullOrEmpty(extension) ? string.Empty : "." + extension.ToLower(), folder))
                return false;
            using (CameraImage image = new CameraImage(imageId, PADDataManager.DBFactory))
            {
                if (string.IsNullOrEmpty(image.Row.LOSS_GUID) && CurrentTreeItem != null)
                {
                    image.Row.LOSS_GUID = CurrentLoss.GlobalId;
                    image.Row.PARENT_ID = CurrentTreeItem.Identifier;
                    image.Row.PARENT_TYPE = CurrentTreeItem.ItemType;
                    image.Save();
                }
            }
            return true;
        }

        /// <summary>
        /// Stores a picture that the master service sent with its details. Returns true when it is new here (a picture
        /// whose file is here is kept unless overwrite is set).
        /// </summary>
        public bool SaveImageFromServer(string fileName, System.Drawing.Image image, string imageId, string parentId, string parentType, string displayName,
            string note, string tag, string longitude, string latitude, string creationUserId, string creationDate, string updateUserId, string updateDate,
            bool overwrite, string folder)
        {
            ImageFormat format = Path.GetExtension(fileName).ToLower() == ".png" ? ImageFormat.Png : ImageFormat.Jpeg;
            return SaveFromServer(fileName, PADDataManager.ImageUtils.imageToByteArray(image, format), ImageUtils.CON_PICTURE, imageId, parentId, parentType,
                displayName, note, tag, longitude, latitude, creationDate, overwrite, folder);
        }

        /// <summary>
        /// Stores a video that the master service sent with its details, as SaveImageFromServer does.
        /// </summary>
        public bool SaveVideoFromServer(string fileName, byte[] content, string imageId, string parentId, string parentType, string displayName,
            string note, string tag, string longitude, string latitude, string creationUserId, string creationDate, string updateUserId, string updateDate,
            bool overwrite, string folder)
        {
            return SaveFromServer(fileName, content, ImageUtils.CON_VIDEO, imageId, parentId, parentType, displayName, note, tag, longitude, latitude,
                creationDate, overwrite, folder);
        }

        private bool SaveFromServer(string fileName, byte[] content, int mediaType, string imageId, string parentId, string parentType, string displayName,
            string note, string tag, string longitude, string latitude, string creationDate, bool overwrite, string folder)
        {
            using (CameraImage stored = new CameraImage(imageId, PADDataManager.DBFactory))
            {
                if (stored.IsSavedImage && !overwrite)
                    return false;
            }
            string extension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
                extension = mediaType == ImageUtils.CON_VIDEO ? ".mp4" : ".jpg";
            if (!PADDataManager.ImageUtils.SaveDownloadedImage(imageId, content, mediaType, extension, folder))
                return false;
            using (CameraImage image = new CameraImage(imageId, PADDataManager.DBFactory))
            {
                double value;
                DateTime date;
                image.Row.LOSS_GUID = CurrentLoss.GlobalId;
                image.Row.PARENT_ID = parentId;
                image.Row.PARENT_TYPE = parentType;
                image.Row.IMAGE_NM = string.IsNullOrEmpty(displayName) ? fileName : displayName;
                image.Row.NOTE = note;
                image.Row.TAG = tag;
                if (double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    image.Row.LATITUDE = value;
                if (double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    image.Row.LONGITUDE = value;
                if (DateTime.TryParse(creationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    image.Row.CREATION_DT = date;
                image.Save();
            }
            return true;
        }
        #endregion
    }
}
