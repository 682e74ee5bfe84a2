using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Model = PredictADry.BizLogic.PredictADryDataModel;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The signatures of work authorizations (the template as signed, the signature, its strokes and their image)
    /// and the queue of their e-mails.
    /// </summary>
    public partial class WorkAuthorizationUtils
    {
        #region Constants
        /// <summary>
        /// The size of the signature pad, which the image of a signature keeps.
        /// </summary>
        private const int CON_SIGNATURE_WIDTH = 440;
        private const int CON_SIGNATURE_HEIGHT = 158;
        #endregion

        #region Fields
        private WorkTypeSignTypeRelationships _workSigRelations;
        private WorkAuthorizations<SignatureDetail, Model.SIGNATURE_DETAILSDataTable, Model.SIGNATURE_DETAILSRow> _signatureDetails;
        private WorkAuthorizations<WorkAuthSignature, Model.WORKAUTH_SIGNATUREDataTable, Model.WORKAUTH_SIGNATURERow> _workAuthSignatures;
        private WorkAuthorizations<SketchName, Model.SKETCH_NAMEDataTable, Model.SKETCH_NAMERow> _sketchNames;
        private SketchName _sketchName;
        private WorkAuthorizations<SketchDetail, Model.SKETCH_DETAILDataTable, Model.SKETCH_DETAILRow> _savedSketchDetail;
        #endregion

        #region Properties
        /// <summary>
        /// The signatures that the current template asks for; set to null to read them again.
        /// </summary>
        public WorkTypeSignTypeRelationships WorkSigRelations
        {
            get
            {
                return _workSigRelations ?? (_workSigRelations = new WorkTypeSignTypeRelationships(
                    CurrentWorkAuthType == null ? CurrentTemplateId : CurrentWorkAuthType.Row.GUID_TX, this));
            }
            set { _workSigRelations = value; }
        }

        /// <summary>
        /// The kinds of signature; set to null to read them again.
        /// </summary>
        public WorkAuthorizations<SignatureDetail, Model.SIGNATURE_DETAILSDataTable, Model.SIGNATURE_DETAILSRow> SignatureDetails
        {
            get
            {
                return _signatureDetails ?? (_signatureDetails = new WorkAuthorizations<SignatureDetail, Model.SIGNATURE_DETAILSDataTable, Model.SIGNATURE_DETAILSRow>(
                    Bridge.DBFactory, "SELECT * FROM SIGNATURE_DETAILS"));
            }
            set { _signatureDetails = value; }
        }

        /// <summary>
        /// The signatures given; set to null to read them again.
        /// </summary>
        public WorkAuthorizations<WorkAuthSignature, Model.WORKAUTH_SIGNATUREDataTable, Model.WORKAUTH_SIGNATURERow> WorkAuthSignatures
        {
            get
            {
                return _workAuthSignatures ?? (_workAuthSignatures = new WorkAuthorizations<WorkAuthSignature, Model.WORKAUTH_SIGNATUREDataTable, Model.WORKAUTH_SIGNATURERow>(
                    Bridge.DBFactory, "SELECT * FROM WORKAUTH_SIGNATURE"));
            }
            set { _workAuthSignatures = value; }
        }

        /// <summary>
        /// The drawings of signatures; set to null to read them again.
        /// </summary>
        public WorkAuthorizations<SketchName, Model.SKETCH_NAMEDataTable, Model.SKETCH_NAMERow> SketchNames
        {
            get
            {
                return _sketchNames ?? (_sketchNames = new WorkAuthorizations<SketchName, Model.SKETCH_NAMEDataTable, Model.SKETCH_NAMERow>(
                    Bridge.DBFactory, "SELECT * FROM SKETCH_NAME"));
            }
            set { _sketchNames = value; }
        }

        /// <summary>
        /// The drawing of the current signature (WorkAuthSignatures.CurrentRow); set to null to read it again.
        /// </summary>
        public SketchName SketchName
        {
            get { return _sketchName ?? (_sketchName = new SketchName(CurrentSignatureId, Bridge.DBFactory)); }
            set { _sketchName = value; }
        }

        /// <summary>
        /// The strokes of the current signature's drawing, in their order; set to null to read them again.
        /// </summary>
        public WorkAuthorizations<SketchDetail, Model.SKETCH_DETAILDataTable, Model.SKETCH_DETAILRow> SavedSketchDetail
        {
            get { return _savedSketchDetail ?? (_savedSketchDetail = GetSketchDetails(SketchName.Row.GUID_TX)); }
            set { _savedSketchDetail = value; }
        }

        private string CurrentSignatureId
        {
            get { return WorkAuthSignatures.CurrentRow == null ? string.Empty : WorkAuthSignatures.CurrentRow.Row.GUID_TX; }
        }
        #endregion

        #region Signatures
        /// <summary>
        /// Stores the template as it is signed for the loss (once per loss and template); returns its id.
        /// </summary>
        public string SaveWorkAuthTemplate(string lossId, string workAuthId, string templateBody)
        {
            WorkAuthorizationSaveTemplateStore store = new WorkAuthorizationSaveTemplateStore(lossId, workAuthId, Bridge.DBFactory);
            store.Row.TEMPLATE_DESC = templateBody;
            store.Save();
            return store.Row.GUID_TX;
        }

        /// <summary>
        /// The templates signed for the loss (TEMPLATE_GUID, WORK_NM), which an e-mail can carry.
        /// </summary>
        public DataTable GetSignedTemplates(string lossId)
        {
            return Bridge.DBFactory.ExecuteTable(WorkAuthorizations.Command(Bridge.DBFactory, "SELECT S.TEMPLATE_GUID, T.WORK_NM FROM WORKAUTH_TEMPLATE_STORE S "
                + "INNER JOIN WORKAUTH_TYPE T ON S.TEMPLATE_GUID = T.GUID_TX WHERE S.LOSS_GUID = @p0 ORDER BY T.WORK_NM", lossId));
        }

        /// <summary>
        /// Stores the signature of the loss for a signature of a template (a new signature replaces the earlier
        /// one); its id is the returned value.
        /// </summary>
        public ReturnMessage<string> SaveWorkAuthSignature(string lossId, string relGuid, string signTypeGuid, string franId, string primaryAccount, string templateStoreId)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                if (string.IsNullOrEmpty(relGuid))
                {
                    result.TextMessage = "The template does not ask for this signature.";
                    return result;
                }
                WorkAuthSignature signature = new WorkAuthSignature(lossId, relGuid, Bridge.DBFactory);
                signature.Row.SIGN_TYPE_GUID = signTypeGuid;
                signature.Row.FRANID = franId;
                signature.Row.PRI_ACCT_CD = primaryAccount;
                signature.Row.TEMPLATE_STORE_GUID = templateStoreId;
                signature.Row.SIG_DT = DateTime.Now;
                signature.Save();
                WorkAuthSignatures = null;
                result.ReturnValue = signature.Row.GUID_TX;
                result.Status = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Stores the drawing of a signature (parentId), replacing its earlier strokes; its id is the returned value.
        /// </summary>
        public ReturnMessage<string> SaveSketchName(string lossId, string parentId, string noteType, string sketchName, string userName)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                SketchName sketch = new SketchName(parentId, Bridge.DBFactory);
                foreach (SketchDetail stroke in GetSketchDetails(sketch.Row.GUID_TX))
                    stroke.Remove();
                sketch.Row.LOSS_GUID = lossId;
                sketch.Row.NOTE_TYPE = noteType;
                sketch.Row.SKETCH_NM = sketchName;
                sketch.Row.USER_NM = userName;
                sketch.Save();
                SketchNames = null;
                SketchName = null;
                SavedSketchDetail = null;
                result.ReturnValue = sketch.Row.GUID_TX;
                result.Status = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Stores a stroke of a drawing: its number, colour ("R,G,B") and points ("x,y$x,y$...").
        /// </summary>
        public void SaveSketchDetail(string lossId, string sketchId, long lineNo, string color, string points)
        {
            SketchDetail stroke = new SketchDetail(Bridge.DBFactory);
            stroke.Row.GUID_TX = Guid.NewGuid().ToString();
            stroke.Row.LOSS_GUID = lossId;
            stroke.Row.SKETCH_GUID = sketchId;
            stroke.Row.LINE_NO = lineNo;
            stroke.Row.COLOR = color;
            stroke.Row.POINTS = points;
            stroke.Save();
            SavedSketchDetail = null;
        }

        private WorkAuthorizations<SketchDetail, Model.SKETCH_DETAILDataTable, Model.SKETCH_DETAILRow> GetSketchDetails(string sketchId)
        {
            return new WorkAuthorizations<SketchDetail, Model.SKETCH_DETAILDataTable, Model.SKETCH_DETAILRow>(
                Bridge.DBFactory, "SELECT * FROM SKETCH_DETAIL WHERE SKETCH_GUID = @p0 ORDER BY LINE_NO", sketchId);
        }

        /// <summary>
        /// The signatures of a template on a loss (found by its name, franchise and primary account), as the template
        /// writes them: SignatureName (**name**), replaced by Path (the image of the signature, empty while unsigned),
        /// and SigDate (**name Date**), replaced by SigDateValue. For the report every signature is listed, else the
        /// signed ones only.
        /// </summary>
        public DataTable GetSignatureNameList(string lossNo, string franId, string primaryAccount, string workAuthId, string type)
        {
            DataTable list = new DataTable("Signatures");
            foreach (string column in new[] { "SignatureName", "Path", "SigDate", "SigDateValue" })
                list.Columns.Add(column, typeof(string));

            object lossId = Bridge.DBFactory.ExecuteScalar(WorkAuthorizations.Command(Bridge.DBFactory,
                "SELECT GUID_TX FROM LOSS WHERE LOSS_NM = @p0 AND FRANID = @p1 AND PRI_ACCT_CD = @p2", lossNo, franId, primaryAccount));
            WorkTypeSignTypeRelationships relations = new WorkTypeSignTypeRelationships(workAuthId, this);
            foreach (WorkTypeSignTypeRelationship relation in relations)
            {
                relations.SetCurrentRow(relation.Row.GUID_TX);
                SignatureDetail kind = SignatureDetails.CurrentRow;
                if (kind == null)
                    continue;
                WorkAuthSignature signature = new WorkAuthSignature(Convert.ToString(lossId), relation.Row.GUID_TX, Bridge.DBFactory);
                if (!signature.IsExists && type != "Report")
                    continue;
                list.Rows.Add("**" + kind.SIG_NM + "**",
                    signature.IsExists ? string.Format("<img src=\"{0}\" alt=\"{1}\"/>", new Uri(SaveSignatureImage(signature.Row.GUID_TX)).AbsoluteUri, kind.SIG_NM) : string.Empty,
                    "**" + kind.SIG_NM + " Date**",
                    signature.IsExists ? signature.Row.SIG_DT.ToString("g") : string.Empty);
            }
            return list;
        }

        /// <summary>
        /// Draws the strokes of a signature as an image of the signature pad's size; returns the image file's path.
        /// </summary>
        public string SaveSignatureImage(string signatureId)
        {
            string folder = Path.Combine(OutputFolder, "Images");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, signatureId + ".png");
            using (Bitmap image = new Bitmap(CON_SIGNATURE_WIDTH, CON_SIGNATURE_HEIGHT))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                foreach (SketchDetail stroke in GetSketchDetails(new SketchName(signatureId, Bridge.DBFactory).Row.GUID_TX))
                {
                    int[] rgb = stroke.Row.COLOR.Split(',').Select(c => Convert.ToInt32(c)).ToArray();
                    Point[] points = stroke.Row.POINTS.Split('$').Where(p => p.Contains(","))
                        .Select(p => new Point(Convert.ToInt32(p.Split(',')[0]), Convert.ToInt32(p.Split(',')[1]))).ToArray();
                    using (Pen pen = new Pen(Color.FromArgb(rgb[0], rgb[1], rgb[2]), 3))
                        for (int i = 1; i < points.Length; i++)
                            graphics.DrawLine(pen, points[i - 1], points[i]);
                }
                image.Save(path, ImageFormat.Png);
            }
            return path;
        }
        #endregion

        #region E-mail queue
        /// <summary>
        /// Stores an e-mail of work authorizations (templateIds: the signed templates, comma separated): sent, or queued.
        /// </summary>
        public WorkAuthEmail SaveEmails(string lossId, string templateIds, string emailFrom, string emailTo, string subject, string cc, string bcc, string body, bool sendStatus)
        {
            WorkAuthEmail email = new WorkAuthEmail(Bridge.DBFactory);
            email.Row.GUID_TX = Guid.NewGuid().ToString();
            email.Row.LOSS_GUID = lossId;
            email.Row.TemplateIds = templateIds;
            email.Row.EMAIL_FROM = emailFrom;
            email.Row.EMAIL_TO = emailTo;
            email.Row.EMAIL_CC = cc;
            email.Row.EMAIL_BCC = bcc;
            email.Row.EMAIL_SUB_TX = subject;
            email.Row.EMAIL_BODY = body;
            email.Row.EMAIL_TS = DateTime.Now;
            email.Row.SEND_STATUS = sendStatus;
            email.Row.ACTIVE = true;
            email.Save();
            return email;
        }

        /// <summary>
        /// The loss's e-mails still listed, newest first: all of them, or those that carry the given template.
        /// </summary>
        public IEnumerable<WorkAuthEmail> GetEmails(string lossId, string templateId)
        {
            return new WorkAuthorizations<WorkAuthEmail, Model.WORKAUTH_EMAILDataTable, Model.WORKAUTH_EMAILRow>(Bridge.DBFactory,
                "SELECT * FROM WORKAUTH_EMAIL WHERE LOSS_GUID = @p0 AND ACTIVE = 1 ORDER BY EMAIL_TS DESC", lossId)
                .Where(email => string.IsNullOrEmpty(templateId) || email.Row.TemplateIds.Split(',').Contains(templateId)).ToList();
        }
        #endregion
    }
}
