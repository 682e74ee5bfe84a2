/*
 * Sends a loss's unsent notes and its pictures to the master service, and downloads the document
 * library into a folder with a row per document. Each request uses the DataManager's
 * ServiceHandlerUtil in the same order: SetServiceHeader, then the header values and Body, then
 * ProcessService. After that call, Message and ReturnDataset hold the reply. Local rows are marked
 * as uploaded only after the service accepts them, so a later call sends only what is still
 * pending. Failures are logged and come back in the ReturnMessage rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Controls;
using PredictADry.BizLogic.Services;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The uploads of notes and pictures to the master service, and the download of the document library.
    /// </summary>
    public partial class DownLoadDataUtil
    {
        /// <summary>
        /// The master service, as the data manager reaches it.
        /// </summary>
        public ServiceHandlerUtil ServiceHandler
        {
            get { return Bridge.ServiceHandler; }
        }

        #region Notes
        /// <summary>
        /// Sends the loss's notes that the service does not have yet (UPLOADNOTES); they are marked as sent.
        /// </summary>
        public static ReturnMessage<bool> UploadNotes(string lossId)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                // The method is static, so it reaches the data manager through DataManager.Bridge
                // instead of an instance's Bridge.
                DataManager bridge = DataManager.Bridge;
                // ISNULL makes a note whose UPLOADED is null count as unsent, the same as 0.
                IDbCommand command = bridge.DBFactory.GetCommand("SELECT GUID_TX, PROJECT_ID_TX, COMMENT_TX, CATEGORY_CD, CATEGORY_NM, VISIBILITY_CD, SENDTOXACT, " +
                    "CREATED_BY, TIMESTAMP_DT FROM COMMENTS WHERE PROJECT_ID_TX = @LossId AND PARENT_TYPE = @Notes AND ISNULL(UPLOADED, 0) = 0");
                bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
                bridge.DBFactory.AddParameter(command, "@Notes", DbType.String, PadNotesUtils.CON_NOTES);
                DataTable notes = bridge.DBFactory.ExecuteTable(command);
                // Names the table in the serialized body; the schema is written along with the
                // rows.
                notes.TableName = "NOTES";

                ServiceHandlerUtil service = bridge.ServiceHandler;
                // Sets the request kind first, before the LS header and the body are added to it.
                service.SetServiceHeader("UPLOADNOTES");
                service.Header.AddHeader("LS", lossId);
                service.Body = new DataString(notes, XmlWriteMode.WriteSchema);
                result.Status = service.ProcessService();
                result.TextMessage = service.Message;
                // Notes are marked only after the service accepts them. If one update throws, the
                // catch sets Status false, although the service already has every note and the
                // earlier rows stay marked.
                if (result.Status)
                {
                    foreach (DataRow note in notes.Rows)
                    {
                        IDbCommand update = bridge.DBFactory.GetCommand("UPDATE COMMENTS SET UPLOADED = 1 WHERE GUID_TX = @Id");
                        bridge.DBFactory.AddParameter(update, "@Id", DbType.String, note["GUID_TX"].ToString());
                        bridge.DBFactory.ExecuteNonQuery(update);
                    }
                }
                // With no pending notes, an empty table is still sent, and the result follows the
                // service's reply.
                result.ReturnValue = result.Status;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.Status = false;
                result.TextMessage = ex.Message;
            }
            return result;
        }
        #endregion

        #region Pictures
        /// <summary>
        /// Sends the pictures and videos to the master service; the text block, when given, shows the progress.
        /// </summary>
        public Task<ReturnMessage<bool>> UploadOnlyCameraImagesS3(string lossId, IEnumerable<CameraImage> images, TextBlock progress)
        {
            // The upload runs on a worker thread, so each progress text is passed to the TextBlock
            // through its Dispatcher. A null TextBlock gives a null action, and no progress is
            // reported.
            return UploadCameraImages(lossId, images, progress == null ? null : new Action<string>(text => progress.Dispatcher.Invoke(new Action(() => progress.Text = text))));
        }

        /// <summary>
        /// Sends the pictures and videos to the master service (UPLOADIMAGE), one request each with the file in the
        /// body; each one it takes is marked as uploaded. The progress, when given, is told how many are sent.
        /// </summary>
        public async Task<ReturnMessage<bool>> UploadCameraImages(string lossId, IEnumerable<CameraImage> images, Action<string> progress)
        {
            // Materialises the sequence once, so it is not enumerated again and its Count can
            // appear in the progress text.
            List<CameraImage> pending = images.ToList();
            // Runs the blocking service calls and file reads off the caller's thread.
            ReturnMessage<bool> result = await Task.Run(() =>
            {
                // Starts as a success. Each failure sets Status false and replaces TextMessage, so
                // only the last failure's message remains.
                ReturnMessage<bool> sent = new ReturnMessage<bool> { Status = true, TextMessage = string.Empty };
                int count = 0;
                foreach (CameraImage image in pending)
                {
                    try
                    {
                        // The same handler is set up again for every image, with the image's own
                        // row values as headers.
                        ServiceHandlerUtil service = Bridge.ServiceHandler;
                        service.SetServiceHeader("UPLOADIMAGE");
                        service.Header.AddHeader("LS", lossId);
                        service.Header.AddHeader("ID", image.Row.GUID_TX);
                        service.Header.AddHeader("PID", image.Row.PARENT_ID);
                        service.Header.AddHeader("PT", image.Row.PARENT_TYPE);
                        service.Header.AddHeader("MT", image.Row.MEDIA_TYPE.ToString());
                        service.Header.AddHeader("NM", image.Row.IMAGE_NM);
                        service.Header.AddHeader("TAG", image.Row.TAG);
                        service.Header.AddHeader("NOTE", image.Row.NOTE);
                        // The whole file is read into memory and sent as one base64 string.
                        service.Body = Convert.ToBase64String(File.ReadAllBytes(image.Row.FILE_PATH));
                        if (service.ProcessService())
                        {
                            // Upload status 1 and an empty EDIT_STATUS undo what ImageUtils sets
                            // when a picture's note or annotation changes.
                            image.Row.CLOUD_UPLOAD_STATUS = 1;
                            image.Row.EDIT_STATUS = string.Empty;
                            image.Save();
                            count++;
                        }
                        else
                        {
                            sent.Status = false;
                            sent.TextMessage = service.Message;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                        sent.Status = false;
                        sent.TextMessage = ex.Message;
                    }
                    // Progress is reported after every image, failed ones included. For three
                    // images where the second fails, it reads "1 of 3", "1 of 3", "2 of 3".
                    if (progress != null)
                        progress(string.Format("{0} of {1} uploaded...", count, pending.Count));
                }
                // ReturnValue is true only when every image was sent. An empty list gives 0 == 0,
                // which is true.
                sent.ReturnValue = count == pending.Count;
                return sent;
            });
            return result;
        }
        #endregion

        #region Documents
        /// <summary>
        /// Fetches the document library that the master service lists (GETDOCUMENTS: ID, NAME, URL of each) into the
        /// folder, and keeps the list in table DOCUMENTS.
        /// </summary>
        public ReturnMessage<bool> DownloadDocuments(string folder)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                ServiceHandlerUtil service = Bridge.ServiceHandler;
                service.SetServiceHeader("GETDOCUMENTS");
                service.Body = string.Empty;
                // On failure this returns early with ReturnValue still false, and the folder and
                // table are untouched.
                result.Status = service.ProcessService();
                result.TextMessage = service.Message;
                if (!result.Status)
                    return result;

                Directory.CreateDirectory(folder);
                GenericDataFactory dbFactory = Bridge.DBFactory;
                using (WebClient client = new WebClient())
                {
                    foreach (DataRow document in service.ReturnDataset.Tables[0].Rows)
                    {
                        string id = document["ID"].ToString();
                        // GetFileName keeps only the file name from NAME, so the file lands inside
                        // the folder. Two documents with the same name share one path, and the
                        // later one overwrites the earlier.
                        string path = Path.Combine(folder, Path.GetFileName(document["NAME"].ToString()));
                        // The download blocks and overwrites any existing file. If it throws, the
                        // loop stops and the documents handled before it stay stored.
                        client.DownloadFile(document["URL"].ToString(), path);

                        // Deleting by id before inserting keeps one row per document id across
                        // repeated downloads.
                        IDbCommand delete = dbFactory.GetCommand("DELETE FROM DOCUMENTS WHERE GUID_TX = @Id");
                        dbFactory.AddParameter(delete, "@Id", DbType.String, id);
                        dbFactory.ExecuteNonQuery(delete);
                        IDbCommand insert = dbFactory.GetCommand("INSERT INTO DOCUMENTS (GUID_TX, DOCUMENT_NM, DOCUMENT_URL, FILE_PATH, ACTIVE) VALUES (@Id, @Name, @Url, @Path, 1)");
                        dbFactory.AddParameter(insert, "@Id", DbType.String, id);
                        dbFactory.AddParameter(insert, "@Name", DbType.String, document["NAME"].ToString());
                        dbFactory.AddParameter(insert, "@Url", DbType.String, document["URL"].ToString());
                        dbFactory.AddParameter(insert, "@Path", DbType.String, path);
                        dbFactory.ExecuteNonQuery(insert);
                    }
                }
                result.ReturnValue = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.Status = false;
                result.TextMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// The documents of the library on this machine: id, name and file.
        /// </summary>
        public DataTable GetDocuments()
        {
            // A row with a null ACTIVE counts as active; the rows are sorted by name.
            return Bridge.DBFactory.ExecuteTable("SELECT GUID_TX, DOCUMENT_NM, FILE_PATH FROM DOCUMENTS WHERE ISNULL(ACTIVE, 1) = 1 ORDER BY DOCUMENT_NM");
        }
        #endregion
    }
}
