using System;
using System.Data;
using PredictADry.GlobalShare;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The notes of a loss: comments (table COMMENTS, ParentType NOTES) of the loss, each in a category of pick
    /// list 27, with a visibility and the flag that sends it on to the estimating system.
    /// </summary>
    public static class PadNotesUtils
    {
        #region Constants
        /// <summary>
        /// The parent type of a loss's notes in COMMENTS.
        /// </summary>
        public const string CON_NOTES = "NOTES";
        private const string CON_ALL = "ALL";
        #endregion

        /// <summary>
        /// The note categories of the pick list, with the number of the loss's notes in each (COUNTER).
        /// </summary>
        public static DataTable GetLossInformation(long pickListId, string lossId)
        {
            try
            {
                GenericDataFactory dbFactory = DataManager.DbFactory;
                IDbCommand command = dbFactory.GetCommand("SELECT P.PLST_ID_NB, P.PLST_CD_TX, P.PLST_DS_TX, P.SORT_NB, P.ACTIVE, " +
                    "(SELECT COUNT(*) FROM COMMENTS C WHERE C.PROJECT_ID_TX = @LossId AND C.PARENT_TYPE = @Notes AND C.CATEGORY_CD = P.PLST_CD_TX) AS COUNTER " +
                    "FROM PICKLIST P WHERE P.PLST_ID_NB = @PickListId AND ISNULL(P.ACTIVE, 1) = 1 ORDER BY P.SORT_NB");
                dbFactory.AddParameter(command, "@LossId", DbType.String, lossId);
                dbFactory.AddParameter(command, "@Notes", DbType.String, CON_NOTES);
                dbFactory.AddParameter(command, "@PickListId", DbType.Int64, pickListId);
                return dbFactory.ExecuteTable(command);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new DataTable();
            }
        }

        /// <summary>
        /// The loss's notes of a category (all of them for ALL), the latest first; the text is DESC_TX.
        /// </summary>
        public static DataTable GetAllPadInformations(string lossId, string categoryCode)
        {
            try
            {
                GenericDataFactory dbFactory = DataManager.DbFactory;
                IDbCommand command = dbFactory.GetCommand("SELECT GUID_TX, COMMENT_TX AS DESC_TX, CATEGORY_CD, CATEGORY_NM, VISIBILITY_CD, SENDTOXACT, " +
                    "CREATED_BY, TIMESTAMP_DT FROM COMMENTS WHERE PROJECT_ID_TX = @LossId AND PARENT_TYPE = @Notes AND (@Category = @All OR CATEGORY_CD = @Category) " +
                    "ORDER BY TIMESTAMP_DT DESC");
                dbFactory.AddParameter(command, "@LossId", DbType.String, lossId);
                dbFactory.AddParameter(command, "@Notes", DbType.String, CON_NOTES);
                dbFactory.AddParameter(command, "@Category", DbType.String, categoryCode);
                dbFactory.AddParameter(command, "@All", DbType.String, CON_ALL);
                return dbFactory.ExecuteTable(command);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new DataTable();
            }
        }

        /// <summary>
        /// Adds a note to the loss (no note id) or changes the note of this id.
        /// </summary>
        public static ReturnMessage<bool> SavePadInformation(string noteId, string lossId, string category, string text, string categoryCode,
            string visibilityCode, bool sendToXact)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                using (Comment note = new Comment(noteId, DataManager.DbFactory))
                {
                    if (note.NewRow)
                        note.Row.CREATED_BY = UserData.FullName;
                    note.ParentId = lossId;
                    note.ParentType = CON_NOTES;
                    note.ProjectId = lossId;
                    note.CommentText = text;
                    note.Row.CATEGORY_NM = category;
                    note.Row.CATEGORY_CD = categoryCode;
                    note.Row.VISIBILITY_CD = visibilityCode;
                    note.Row.SENDTOXACT = sendToXact;
                    note.Timestamp = DateTime.Now;
                    note.Save();
                    result.ReturnValue = true;
                    result.Status = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes the note of this id.
        /// </summary>
        public static void DeletePadInformation(string noteId)
        {
            try
            {
                using (Comment note = new Comment(noteId, DataManager.DbFactory))
                    note.Remove();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
