using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using CommentsDataTable = PredictADry.BizLogic.PredictADryDataModel.COMMENTSDataTable;
using CommentsRow = PredictADry.BizLogic.PredictADryDataModel.COMMENTSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A comment (table COMMENTS) on a parent of some type: a note of a loss in a category, the note of a trip, of an
    /// action item or of a drying chamber. ProjectId is the loss it belongs to.
    /// </summary>
    public partial class Comment : BFTableRow<CommentsRow, CommentsDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Comment() { }

        /// <summary>
        /// The stored comment of this id; a new one (with a new id) when none is stored.
        /// </summary>
        public Comment(string id, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM COMMENTS WHERE GUID_TX = @Id");
            DBFactory.AddParameter(command, "@Id", DbType.String, id ?? string.Empty);
            SetRow(command);
        }

        /// <summary>
        /// The comment of a parent of this type (e.g. a trip's note); a new one for that parent when none is stored.
        /// </summary>
        public Comment(string parentId, string parentType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM COMMENTS WHERE PARENT_ID_TX = @ParentId AND PARENT_TYPE = @ParentType");
            DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId);
            DBFactory.AddParameter(command, "@ParentType", DbType.String, parentType);
            SetRow(command);
            if (NewRow)
            {
                Row.ParentId = parentId;
                Row.ParentType = parentType;
            }
        }

        #region Properties
        public string Id
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }

        public string CommentText
        {
            get { return Row.COMMENT_TX; }
            set { Row.COMMENT_TX = value; }
        }

        public string ParentId
        {
            get { return Row.ParentId; }
            set { Row.ParentId = value; }
        }

        public string ParentType
        {
            get { return Row.ParentType; }
            set { Row.ParentType = value; }
        }

        public string ProjectId
        {
            get { return Row.ProjectId; }
            set { Row.ProjectId = value; }
        }

        public DateTime Timestamp
        {
            get { return Row.TIMESTAMP_DT; }
            set { Row.TIMESTAMP_DT = value; }
        }
        #endregion

        /// <summary>
        /// Stores the comment, giving a new one its id and time; a changed comment is to be uploaded again.
        /// </summary>
        public override void Save()
        {
            if (string.IsNullOrEmpty(Id))
                Row.GUID_TX = Guid.NewGuid().ToString();
            if (Row.IsNull("TIMESTAMP_DT"))
                Row.TIMESTAMP_DT = DateTime.Now;
            Row.UPLOADED = false;
            base.Save();
        }
    }
}
