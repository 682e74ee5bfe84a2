/*
 * Typed table and row for CAMERA_IMAGES. Its fifteen columns tie an image or media file to a loss
 * and a parent, with a sequence number, tag, note, coordinates and statuses. Every getter except
 * GUID_TX reads through GetDataRowColumnValue with a fallback of the property's type. GUID_TX is a
 * bare cast, so it throws InvalidCastException when that column holds DBNull.
 */
using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region CAMERA_IMAGES
        public class CAMERA_IMAGESDataTable : ModelTable<CAMERA_IMAGESRow>
        {
            /// <summary>
            /// Fifteen columns as name/type pairs. MEDIA_TYPE, SEQ_NB and CLOUD_UPLOAD_STATUS are
            /// int, the coordinates double, CREATION_DT DateTime, and the rest strings.
            /// </summary>
            public CAMERA_IMAGESDataTable() : base("CAMERA_IMAGES", "GUID_TX", typeof(string), "LOSS_GUID", typeof(string),
                "PARENT_ID", typeof(string), "PARENT_TYPE", typeof(string), "IMAGE_NM", typeof(string), "FILE_PATH", typeof(string),
                "MEDIA_TYPE", typeof(int), "SEQ_NB", typeof(int), "TAG", typeof(string), "NOTE", typeof(string),
                "LATITUDE", typeof(double), "LONGITUDE", typeof(double), "EDIT_STATUS", typeof(string),
                "CLOUD_UPLOAD_STATUS", typeof(int), "CREATION_DT", typeof(DateTime)) { }

            /// <summary>
            /// Makes every row this table builds a CAMERA_IMAGESRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CAMERA_IMAGESRow(builder);
            }
        }

        public class CAMERA_IMAGESRow : DataRow
        {
            internal CAMERA_IMAGESRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Unlike the other getters, this one has no fallback.
            /// </summary>
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID { get { return this.GetDataRowColumnValue("LOSS_GUID", string.Empty); } set { this["LOSS_GUID"] = value; } }
            public string PARENT_ID { get { return this.GetDataRowColumnValue("PARENT_ID", string.Empty); } set { this["PARENT_ID"] = value; } }
            public string PARENT_TYPE { get { return this.GetDataRowColumnValue("PARENT_TYPE", string.Empty); } set { this["PARENT_TYPE"] = value; } }
            public string IMAGE_NM { get { return this.GetDataRowColumnValue("IMAGE_NM", string.Empty); } set { this["IMAGE_NM"] = value; } }
            public string FILE_PATH { get { return this.GetDataRowColumnValue("FILE_PATH", string.Empty); } set { this["FILE_PATH"] = value; } }
            /// <summary>
            /// The literal 0 is an int, so the helper reads an int, matching the MEDIA_TYPE column.
            /// </summary>
            public int MEDIA_TYPE { get { return this.GetDataRowColumnValue("MEDIA_TYPE", 0); } set { this["MEDIA_TYPE"] = value; } }
            public int SEQ_NB { get { return this.GetDataRowColumnValue("SEQ_NB", 0); } set { this["SEQ_NB"] = value; } }
            public string TAG { get { return this.GetDataRowColumnValue("TAG", string.Empty); } set { this["TAG"] = value; } }
            public string NOTE { get { return this.GetDataRowColumnValue("NOTE", string.Empty); } set { this["NOTE"] = value; } }
            /// <summary>
            /// 0.0 is a double literal, so the helper's type argument is double like the column; 0
            /// would have made it int.
            /// </summary>
            public double LATITUDE { get { return this.GetDataRowColumnValue("LATITUDE", 0.0); } set { this["LATITUDE"] = value; } }
            public double LONGITUDE { get { return this.GetDataRowColumnValue("LONGITUDE", 0.0); } set { this["LONGITUDE"] = value; } }
            public string EDIT_STATUS { get { return this.GetDataRowColumnValue("EDIT_STATUS", string.Empty); } set { this["EDIT_STATUS"] = value; } }
            /// <summary>
            /// The int fallback matches the int upload-status column.
            /// </summary>
            public int CLOUD_UPLOAD_STATUS { get { return this.GetDataRowColumnValue("CLOUD_UPLOAD_STATUS", 0); } set { this["CLOUD_UPLOAD_STATUS"] = value; } }
            /// <summary>
            /// DateTime.MinValue makes the helper read a DateTime, matching CREATION_DT.
            /// </summary>
            public DateTime CREATION_DT { get { return this.GetDataRowColumnValue("CREATION_DT", DateTime.MinValue); } set { this["CREATION_DT"] = value; } }
        }
        #endregion
    }
}
