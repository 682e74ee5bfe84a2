using System;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A comment by its id: a note of a loss in a category (PadNotesUtils), the note of an action item or of a drying
    /// chamber. ProjectId is the loss it belongs to.
    /// </summary>
    public partial class Comment
    {
        /// <summary>
        /// The stored comment of this id; a new one (with a new id) when none is stored.
        /// </summary>
        public Comment(string id, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load(id ?? string.Empty);
        }

        public string Id
        {
            get { return GlobalId; }
        }

        /// <summary>
        /// Stores the comment, giving a new one its time; a changed comment is to be uploaded again.
        /// </summary>
        public override void Save()
        {
            if (Row.IsNull("TIMESTAMP_DT"))
                Row.TIMESTAMP_DT = DateTime.Now;
            Row.UPLOADED = false;
            base.Save();
        }
    }
}
