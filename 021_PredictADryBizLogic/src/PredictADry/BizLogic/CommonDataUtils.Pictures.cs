using System;
using System.Data;
using System.IO;
using System.Linq;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The picture settings (options, TYPE OPT): the S3 picture store, the video and download limits, the checks of
    /// the files' paths, and the picture tags (table PICTURE_TAGS) with their guideline queries.
    /// </summary>
    public partial class CommonDataUtils
    {
        #region Fields
        private static readonly string[] PictureExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".mp4", ".avi", ".mpeg", ".flv" };
        #endregion

        #region Properties
        /// <summary>
        /// The home window's status line (a TextBlock), where the uploads show their progress; kept untyped so that the
        /// settings load where WPF does not.
        /// </summary>
        public object HomeDisplay { get; set; }

        /// <summary>
        /// The largest file (in MB) that may be added as a picture or video.
        /// </summary>
        public int MaxVideoSizeLimit
        {
            get { return GetNumber("MaxVideoSize", 100); }
        }

        /// <summary>
        /// How many videos a loss may have when the loss sets no limit of its own.
        /// </summary>
        public int MaxVideoLimit
        {
            get { return GetNumber("MaxVideoCount", 5); }
        }
        #endregion

        #region Methods
        private int GetNumber(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetConfigValue(key, CON_OPTION_TYPE, defaultValue.ToString(), Bridge.DBFactory), out value) ? value : defaultValue;
        }

        /// <summary>
        /// The number of videos of the loss.
        /// </summary>
        public int GetVideoCount(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT COUNT(*) FROM CAMERA_IMAGES WHERE LOSS_GUID = @LossId AND MEDIA_TYPE = @Video");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            Bridge.DBFactory.AddParameter(command, "@Video", DbType.Int32, ImageUtils.CON_VIDEO);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command));
        }

        /// <summary>
        /// True when the path holds no character that a path may not hold.
        /// </summary>
        public bool ValidateCharacter(string path)
        {
            return !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        /// <summary>
        /// True when the path is a full path to a picture or video file that does not climb out of its folder.
        /// </summary>
        public bool Whitelist_Path_Validation(string path)
        {
            return ValidateCharacter(path) && Path.IsPathRooted(path) && !path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Contains("..")
                && PictureExtensions.Contains(Path.GetExtension(path).ToLower());
        }

        /// <summary>
        /// True when picture tags are defined, so that the loss's pictures may be checked against their guidelines.
        /// </summary>
        public bool IsPictureTagsPresent(string lossId)
        {
            return GetPictureTags().Rows.Count > 0;
        }

        /// <summary>
        /// The picture tags in their order: code, name, the type of entity their guideline is about and its query.
        /// </summary>
        public DataTable GetPictureTags()
        {
            return Bridge.DBFactory.ExecuteTable(Bridge.DBFactory.GetCommand("SELECT TAG_CD, TAG_NM, ENTITY_TYPE, ENTITY_QUERY FROM PICTURE_TAGS ORDER BY SORT_NB"));
        }

        /// <summary>
        /// The result of a tag's guideline query: the ids (first column) of the loss's entities that the guideline asks
        /// pictures of. The query reads the loss, the entity type and the tag as @LossId, @Type and @Code.
        /// </summary>
        public DataTable EntityQueryResult(string query, string lossId, string type, string code)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand(query);
                Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
                Bridge.DBFactory.AddParameter(command, "@Type", DbType.String, type ?? string.Empty);
                Bridge.DBFactory.AddParameter(command, "@Code", DbType.String, code ?? string.Empty);
                return Bridge.DBFactory.ExecuteTable(command);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new DataTable();
            }
        }
        #endregion
    }
}
