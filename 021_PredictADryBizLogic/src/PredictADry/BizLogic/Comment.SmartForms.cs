using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A note on a part of a loss (the notes part, with its table, is written with the pictures and notes): the note
    /// that a smart-form field keeps with its message (IDataItem.FieldComment, ParentType SMARTITEMS).
    /// </summary>
    public partial class Comment
    {
        public Comment(string commentId, GenericDataFactory dbFactory)
        {
            CommentId = commentId;
            DBFactory = dbFactory;
        }

        public string CommentId { get; private set; }

        public GenericDataFactory DBFactory { get; private set; }

        public string ParentId { get; set; }

        public string ProjectId { get; set; }

        public string ParentType { get; set; }

        public string CommentText { get; set; }
    }
}
