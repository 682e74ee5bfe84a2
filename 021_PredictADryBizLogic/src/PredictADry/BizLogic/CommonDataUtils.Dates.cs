using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        #region Dates of a loss

        /// <summary>
        /// The option that turns the order checks of the dates screen off (true: the dates are not validated).
        /// </summary>
        public bool DateValidation
        {
            get { return GetFlag("DisableDateValidation", false); }
            set { SaveConfig("DisableDateValidation", CON_OPTION_TYPE, value.ToString()); }
        }

        /// <summary>
        /// The date rules that apply to a loss (DATE_SLA_RULE: those of every franchise and those of the loss's
        /// franchise): Type1, Type2, Value, Message, Code, NoteRequired, RuleId, RuleType. An SLA rule limits the
        /// hours from date Type1 to date Type2; a BACKDATE rule limits how many hours date Code may lie in the past.
        /// </summary>
        public DataTable GetDateSLAForLoss(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT R.TYPE1_CD AS Type1, R.TYPE2_CD AS Type2, R.VALUE_TX AS Value,
                R.MESSAGE_TX AS Message, R.DT_CD AS Code, IsNull(R.NOTE_REQUIRED, 0) AS NoteRequired, R.RULE_ID_NB AS RuleId, R.RULE_TYPE_CD AS RuleType
                FROM DATE_SLA_RULE R
                WHERE IsNull(R.ACTIVE, 1) = 1 AND (IsNull(R.FRANID, '') = '' OR R.FRANID = (SELECT L.FRANID FROM LOSS L WHERE L.GUID_TX = @LossId))
                ORDER BY R.RULE_ID_NB");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// True when the second date lies no more than <paramref name="hours"/> hours after the first (a date before
        /// the first, or a limit that is no number, keeps the rule).
        /// </summary>
        public bool IsDateSLARuleValid(string firstDate, string secondDate, string hours)
        {
            double limit;
            if (!double.TryParse(hours, out limit))
                return true;
            return (Convert.ToDateTime(secondDate) - Convert.ToDateTime(firstDate)).TotalHours <= limit;
        }

        /// <summary>
        /// Adds the note of a parent (a trip, a date rule ...) of the loss, or replaces the one it has, and returns it.
        /// </summary>
        public Comment AddComment(long parentId, string parentType, string lossId, string text)
        {
            return AddComment(parentId.ToString(), parentType, lossId, text);
        }

        public Comment AddComment(string parentId, string parentType, string lossId, string text)
        {
            Comment comment = new Comment(parentId, parentType, Bridge.DBFactory);
            comment.Row.ParentId = parentId;
            comment.Row.ParentType = parentType;
            comment.Row.ProjectId = lossId;
            comment.CommentText = text;
            comment.Save();
            return comment;
        }

        /// <summary>
        /// The earliest start of the equipment placed on the floor plans of the loss; null when none has started.
        /// </summary>
        public DateTime? GetMinEquipmentDate(string lossId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT P.PropertyValue FROM FloorObject FO
                INNER JOIN DRY_LEVEL L ON L.GUID_TX = FO.FloorId
                INNER JOIN FloorObjectProperties P ON P.ParentId = FO.UniqueId AND P.PropertyName = 'StartedAt'
                WHERE L.PARENT_ID_TX = @LossId AND FO.[Type] = 'Equipment' AND IsNull(FO.Active, 1) = 1");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DateTime? minDate = null;
            foreach (DataRow row in Bridge.DBFactory.ExecuteTable(command).Rows)
            {
                DateTime started;
                if (DateTime.TryParse(Convert.ToString(row[0]), out started) && (!minDate.HasValue || started < minDate.Value))
                    minDate = started;
            }
            return minDate;
        }

        #endregion
    }
}
