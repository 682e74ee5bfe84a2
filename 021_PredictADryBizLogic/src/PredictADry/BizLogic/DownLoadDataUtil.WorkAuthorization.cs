using System;
using System.Data;
using System.Linq;
using PredictADry.BizLogic.Services;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// Work authorizations with the master service: the franchise's templates and signatures down (GETWAUTH), the
    /// signed templates up with the e-mail that the server sends (UPWAUTH).
    /// </summary>
    public partial class DownLoadDataUtil
    {
        #region Constants
        private const string CON_DOWNLOAD_WORKAUTH = "GETWAUTH";
        private const string CON_UPLOAD_WORKAUTH = "UPWAUTH";
        #endregion

        /// <summary>
        /// Downloads the franchise's templates (watypes: id, nm, desc), the kinds of signature (sigtypes: id, nm) and
        /// the signatures each template asks for (warels: id, waid, sid); they replace the ones stored.
        /// </summary>
        public ReturnMessage<bool> DownloadWorkAuthDetail()
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(CON_DOWNLOAD_WORKAUTH);
                handler.Body = string.Empty;
                if (!handler.ProcessService())
                {
                    result.TextMessage = handler.Message;
                    return result;
                }
                DataSet data = handler.ReturnDataset;
                GenericDataFactory db = Bridge.DBFactory;
                db.ExecuteNonQuery("DELETE FROM WORKTYPE_SIGNTYPE_REL");
                db.ExecuteNonQuery("DELETE FROM SIGNATURE_DETAILS");
                db.ExecuteNonQuery("DELETE FROM WORKAUTH_TYPE");
                foreach (DataRow row in Rows(data, "watypes"))
                    Insert(db, "INSERT INTO WORKAUTH_TYPE (GUID_TX, FRANID, PRI_ACCT_CD, WORK_NM, WA_TEMPLATE_DESCRIPTION) VALUES (@p0, @p1, @p2, @p3, @p4)",
                        row["id"], handler.Header.FranId, handler.Header.PrimaryAccount, row["nm"], row["desc"]);
                foreach (DataRow row in Rows(data, "sigtypes"))
                    Insert(db, "INSERT INTO SIGNATURE_DETAILS (GUID_TX, SIG_NM) VALUES (@p0, @p1)", row["id"], row["nm"]);
                foreach (DataRow row in Rows(data, "warels"))
                    Insert(db, "INSERT INTO WORKTYPE_SIGNTYPE_REL (GUID_TX, WORK_TYPE_GUID, SIGN_TYPE_GUID) VALUES (@p0, @p1, @p2)", row["id"], row["waid"], row["sid"]);
                Bridge.WorkAuthorizationUtils.WorkAuthDetails = null;
                Bridge.WorkAuthorizationUtils.SignatureDetails = null;
                result.Status = result.ReturnValue = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Uploads the loss's signed templates (templateIds, comma separated: each as signed, with its manual data and
        /// its signatures' strokes) with the e-mail that the server sends. A new e-mail is kept as sent, or queued when
        /// the upload fails (the queued e-mail is the result's Tag); a queued one that is sent again leaves the queue.
        /// </summary>
        public ReturnMessage<bool> UploadWorkAuthorization(string lossId, string emailFrom, string emailTo, string cc, string bcc, string subject,
            string body, string templateIds, bool requiresResend)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            WorkAuthorizationUtils utils = Bridge.WorkAuthorizationUtils;
            try
            {
                DataSet upload = new DataSet("WorkAuthorization");
                DataTable email = upload.Tables.Add("email");
                foreach (string column in new[] { "lid", "from", "to", "cc", "bcc", "sub", "body", "waids" })
                    email.Columns.Add(column, typeof(string));
                email.Rows.Add(lossId, emailFrom, emailTo, cc, bcc, subject, body, templateIds);
                GenericDataFactory db = Bridge.DBFactory;
                string[] ids = (templateIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                AddTable(upload, "templates", db, "SELECT * FROM WORKAUTH_TEMPLATE_STORE WHERE LOSS_GUID = @p0", ids, "TEMPLATE_GUID", lossId);
                AddTable(upload, "manualdata", db, "SELECT M.* FROM WORKAUTH_MANUALDATA M INNER JOIN LOSS L ON M.JOB_NO = L.LOSS_NM AND M.FRANID = L.FRANID WHERE L.GUID_TX = @p0",
                    ids, "TEMPLATE_ID", lossId);
                AddTable(upload, "signatures", db, "SELECT S.*, T.TEMPLATE_GUID FROM WORKAUTH_SIGNATURE S INNER JOIN WORKAUTH_TEMPLATE_STORE T ON S.TEMPLATE_STORE_GUID = T.GUID_TX WHERE S.LOSS_GUID = @p0",
                    ids, "TEMPLATE_GUID", lossId);
                AddTable(upload, "strokes", db, "SELECT D.*, N.PARENT_GUID FROM SKETCH_DETAIL D INNER JOIN SKETCH_NAME N ON D.SKETCH_GUID = N.GUID_TX WHERE D.LOSS_GUID = @p0",
                    null, null, lossId);

                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(CON_UPLOAD_WORKAUTH);
                handler.Body = new DataString(upload, XmlWriteMode.IgnoreSchema);
                result.Status = result.ReturnValue = handler.ProcessService();
                result.TextMessage = handler.Message;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }

            if (requiresResend)
                result.Tag = utils.SaveEmails(lossId, templateIds, emailFrom, emailTo, subject, cc, bcc, body, result.Status);
            else if (result.Status)
                foreach (WorkAuthEmail queued in utils.GetEmails(lossId, null).Where(e => !e.Row.SEND_STATUS && e.Row.TemplateIds == (templateIds ?? string.Empty)
                    && e.Row.EMAIL_TO == (emailTo ?? string.Empty) && e.Row.EMAIL_SUB_TX == (subject ?? string.Empty) && e.Row.EMAIL_BODY == (body ?? string.Empty)))
                {
                    queued.Row.SEND_STATUS = true;
                    queued.Save();
                }
            return result;
        }

        #region Helpers
        private static DataRow[] Rows(DataSet data, string table)
        {
            return data.Tables.Contains(table) ? data.Tables[table].Rows.Cast<DataRow>().ToArray() : new DataRow[0];
        }

        private static void Insert(GenericDataFactory db, string sql, params object[] values)
        {
            IDbCommand command = db.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                db.AddParameter(command, "@p" + i, DbType.String, values[i] == null || values[i] == DBNull.Value ? string.Empty : values[i].ToString().Trim());
            db.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Adds the rows of the loss's query to the upload, those of the given templates only when a column names them.
        /// </summary>
        private static void AddTable(DataSet upload, string name, GenericDataFactory db, string sql, string[] templateIds, string templateColumn, string lossId)
        {
            DataTable table = db.ExecuteTable(WorkAuthorizations.Command(db, sql, lossId));
            table.TableName = name;
            if (templateColumn != null)
                foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
                    if (!templateIds.Contains(row[templateColumn].ToString()))
                        table.Rows.Remove(row);
            upload.Tables.Add(table);
        }
        #endregion
    }
}
