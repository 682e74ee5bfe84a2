using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The picture store of the losses: pictures and videos (CameraImage rows) with their files in a picture folder,
    /// by parent (level, area, equipment, moisture point) and tag; their notes and annotations, which make them due
    /// for upload again; and the conversions between images and bytes.
    /// </summary>
    public class ImageUtils
    {
        #region Constants
        /// <summary>
        /// The media type of a picture and of a video (MEDIA_TYPE).
        /// </summary>
        public const int CON_PICTURE = 0;
        public const int CON_VIDEO = 1;
        #endregion

        #region Fields
        private List<CameraImage> _cameraImages;
        #endregion

        /// <summary>
        /// The kinds of file the store tells apart by their first bytes.
        /// </summary>
        public enum BFSupportedFileFormat
        {
            GIF,
            JPEG,
            MP4,
            OLE,
            PACKAGE,
            PDF,
            PNG,
            UNKNOWN
        }

        public ImageUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        #region Properties
        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The parent that new pictures belong to, its type, and their tag.
        /// </summary>
        public string CurrentCameraParentGuid { get; set; }

        public string CurrentCameraParentType { get; set; }

        public string CurrentCameraTag { get; set; }

        /// <summary>
        /// The stored pictures of the current parent, in their order; set to null to read them again.
        /// </summary>
        public List<CameraImage> CameraImages
        {
            get
            {
                if (_cameraImages == null)
                {
                    IDbCommand command = Bridge.DBFactory.GetCommand("SELECT GUID_TX FROM CAMERA_IMAGES WHERE PARENT_ID = @ParentId AND PARENT_TYPE = @ParentType ORDER BY SEQ_NB");
                    Bridge.DBFactory.AddParameter(command, "@ParentId", DbType.String, CurrentCameraParentGuid ?? string.Empty);
                    Bridge.DBFactory.AddParameter(command, "@ParentType", DbType.String, CurrentCameraParentType ?? string.Empty);
                    _cameraImages = Bridge.DBFactory.ExecuteTable(command).Rows.Cast<DataRow>()
                        .Select(row => new CameraImage(row["GUID_TX"].ToString(), Bridge.DBFactory)).ToList();
                }
                return _cameraImages;
            }
            set { _cameraImages = value; }
        }
        #endregion

        #region Conversions
        /// <summary>
        /// The image that the bytes of an image file hold.
        /// </summary>
        public Image byteArrayToImage(byte[] byteArrayIn)
        {
            using (MemoryStream stream = new MemoryStream(byteArrayIn))
                return new Bitmap(Image.FromStream(stream));
        }

        /// <summary>
        /// The bytes of the image in a file of the given format.
        /// </summary>
        public byte[] imageToByteArray(Image imageIn, ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                imageIn.Save(stream, format);
                return stream.ToArray();
            }
        }
        #endregion

        #region Store
        /// <summary>
        /// Stores a picture or video of the loss for the current parent and tag: its file in the folder (under its
        /// own name when keepName is set, else under its new id) and its row. Returns the new id.
        /// </summary>
        public string SaveCameraImage(string lossGuid, string name, byte[] content, int mediaType, int sequence, string folder, bool keepName)
        {
            string id = Guid.NewGuid().ToString();
            string fileName = keepName ? name : id + Path.GetExtension(name);
            string path = Path.Combine(folder, fileName);
            if (keepName && File.Exists(path))
                path = Path.Combine(folder, id + "_" + fileName);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, content);

            using (CameraImage image = new CameraImage(id, Bridge.DBFactory))
            {
                image.Row.LOSS_GUID = lossGuid;
                image.Row.PARENT_ID = CurrentCameraParentGuid ?? string.Empty;
                image.Row.PARENT_TYPE = CurrentCameraParentType ?? string.Empty;
                image.Row.TAG = CurrentCameraTag ?? string.Empty;
                image.Row.IMAGE_NM = name;
                image.Row.FILE_PATH = path;
                image.Row.MEDIA_TYPE = mediaType;
                image.Row.SEQ_NB = sequence;
                image.Row.CLOUD_UPLOAD_STATUS = 0;
                image.Row.CREATION_DT = DateTime.Now;
                image.Save();
            }
            _cameraImages = null;
            return id;
        }

        /// <summary>
        /// Writes an annotated picture over the picture's file; it is to be uploaded again.
        /// </summary>
        public void SaveAnnotatedImage(string imageId, byte[] content)
        {
            using (CameraImage image = new CameraImage(imageId, Bridge.DBFactory))
                File.WriteAllBytes(image.Row.FILE_PATH, content);
            SaveImageEditStatusForS3(imageId, "ANNOTATE");
        }

        /// <summary>
        /// Records what was changed on a picture (ANNOTATE, NOTE); the master service's copy is then out of date.
        /// </summary>
        public void SaveImageEditStatusForS3(string imageId, string editStatus)
        {
            using (CameraImage image = new CameraImage(imageId, Bridge.DBFactory))
            {
                if (!image.IsExists)
                    return;
                image.Row.EDIT_STATUS = editStatus;
                image.Row.CLOUD_UPLOAD_STATUS = 0;
                image.Save();
            }
        }

        /// <summary>
        /// Stores a picture or video that came from the master service: its file in the folder, and its row (a new
        /// one when the picture is not known here). Returns true when it is stored.
        /// </summary>
        public bool SaveDownloadedImage(string imageId, byte[] content, int mediaType, string extension, string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, imageId + extension);
                File.WriteAllBytes(path, content);
                using (CameraImage image = new CameraImage(imageId, Bridge.DBFactory))
                {
                    if (image.NewRow)
                    {
                        image.Row.IMAGE_NM = imageId + extension;
                        image.Row.CREATION_DT = DateTime.Now;
                    }
                    image.Row.FILE_PATH = path;
                    image.Row.MEDIA_TYPE = mediaType;
                    image.Row.CLOUD_UPLOAD_STATUS = 1;
                    image.Save();
                }
                _cameraImages = null;
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }

        /// <summary>
        /// The ids (separated by commas) of the loss's pictures, of one parent when given, whose file is not on this
        /// machine: those whose download failed.
        /// </summary>
        public string GetAbsentImageIDs(string parentId, string lossGuid)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT GUID_TX, FILE_PATH FROM CAMERA_IMAGES WHERE LOSS_GUID = @LossGuid AND (@ParentId = '' OR PARENT_ID = @ParentId)");
            Bridge.DBFactory.AddParameter(command, "@LossGuid", DbType.String, lossGuid);
            Bridge.DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId ?? string.Empty);
            return string.Join(",", Bridge.DBFactory.ExecuteTable(command).Rows.Cast<DataRow>()
                .Where(row => !File.Exists(row["FILE_PATH"].ToString())).Select(row => row["GUID_TX"].ToString()));
        }

        /// <summary>
        /// The note of a picture.
        /// </summary>
        public static string GetImageNote(string imageId)
        {
            using (CameraImage image = new CameraImage(imageId, DataManager.DbFactory))
                return image.Row.NOTE;
        }

        /// <summary>
        /// Changes the note and place of a picture; it is to be uploaded again.
        /// </summary>
        public static void UpdateImageNoteMetadata(string imageId, string note, double latitude, double longitude)
        {
            using (CameraImage image = new CameraImage(imageId, DataManager.DbFactory))
            {
                if (!image.IsExists)
                    return;
                image.Row.NOTE = note;
                image.Row.LATITUDE = latitude;
                image.Row.LONGITUDE = longitude;
                image.Row.EDIT_STATUS = "NOTE";
                image.Row.CLOUD_UPLOAD_STATUS = 0;
                image.Save();
            }
        }
        #endregion
    }
}
