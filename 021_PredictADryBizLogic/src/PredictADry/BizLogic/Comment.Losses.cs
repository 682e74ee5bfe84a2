using System;
using ZenveTo.DataLayer;
using CommentDataTable = PredictADry.BizLogic.PredictADryDataModel.COMMENTSDataTable;
using CommentRow = PredictADry.BizLogic.PredictADryDataModel.COMMENTSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A comment (table COMMENTS) of a parent, one of each type, such as the mold note of a loss (LOSSMOLDMSG).
    /// </summary>
    public partial class Comment : ParentTypeRow<CommentRow, CommentDataTable>
    {
        public Comment() { }

        public Comment(string parentId, string parentType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load("PARENT_TYPE", parentId, parentType);
        }

        /// <summary>
        /// The note of a trip (DRY_TRIP), by its number.
        /// </summary>
        public Comment(long parentId, string parentType, GenericDataFactory dbFactory) : this(parentId.ToString(), parentType, dbFactory) { }

        public string CommentText
        {
            get { return Row.COMMENT_TX; }
            set { Row.COMMENT_TX = value; }
        }

        public string ParentType
        {
            get { return Row.PARENT_TYPE; }
            set { Row.PARENT_TYPE = value; }
        }

        public string ParentId
        {
            get { return Row.PARENT_ID_TX; }
            set { Row.PARENT_ID_TX = value; }
        }

        public string ProjectId
        {
            get { return Row.PROJECT_ID_TX; }
            set { Row.PROJECT_ID_TX = value; }
        }

        public DateTime Timestamp
        {
            get { return Row.TIMESTAMP_DT; }
            set { Row.TIMESTAMP_DT = value; }
        }
    }
}
