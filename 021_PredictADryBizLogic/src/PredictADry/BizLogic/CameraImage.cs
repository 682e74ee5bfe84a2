using System.Data;
using System.IO;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using CameraImagesDataTable = PredictADry.BizLogic.PredictADryDataModel.CAMERA_IMAGESDataTable;
using CameraImagesRow = PredictADry.BizLogic.PredictADryDataModel.CAMERA_IMAGESRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A picture or video of a loss (table CAMERA_IMAGES): its file in the picture folder, the parent it shows (a
    /// level, an area, a piece of equipment, a moisture point), its tag, note and place, and whether the master
    /// service has it (CLOUD_UPLOAD_STATUS 1).
    /// </summary>
    public class CameraImage : BFTableRow<CameraImagesRow, CameraImagesDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public CameraImage() { }

        /// <summary>
        /// The stored picture of this id; a new one of that id when none is stored.
        /// </summary>
        public CameraImage(string id, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM CAMERA_IMAGES WHERE GUID_TX = @Id");
            DBFactory.AddParameter(command, "@Id", DbType.String, id);
            SetRow(command);
            if (NewRow)
                Row.GUID_TX = id;
        }

        /// <summary>
        /// The first picture of a parent of this type (e.g. of a moisture point, MMPOINT).
        /// </summary>
        public CameraImage(string parentId, string parentType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM CAMERA_IMAGES WHERE PARENT_ID = @ParentId AND PARENT_TYPE = @ParentType ORDER BY SEQ_NB");
            DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId);
            DBFactory.AddParameter(command, "@ParentType", DbType.String, parentType);
            SetRow(command);
        }

        /// <summary>
        /// True when the picture is stored and its file is on this machine.
        /// </summary>
        public bool IsSavedImage
        {
            get { return IsExists && File.Exists(Row.FILE_PATH); }
        }

        /// <summary>
        /// True when the master service holds the picture as it is here.
        /// </summary>
        public bool IsUploaded
        {
            get { return Row.CLOUD_UPLOAD_STATUS == 1; }
        }
    }
}
