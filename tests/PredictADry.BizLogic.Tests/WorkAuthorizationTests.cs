using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Work authorizations as the work-authorization screen and the signature window run them: templates downloaded
    /// from the stand-in master service, filled in, signed, made a PDF, and e-mailed through the upload or queued.
    /// </summary>
    public class WorkAuthorizationTests : IClassFixture<MasterServiceStandIn>
    {
        private const string CON_LOSS = "L-1";
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;
        private readonly WorkAuthorizationUtils _utils;

        public WorkAuthorizationTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            UserData.Username = "jdoe";
            UserData.UserChabikathi = string.Empty;
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
            _utils = _data.WorkAuthorizationUtils;
        }

        /// <summary>
        /// Signs the template's customer signature with one stroke, as wndSignature's save does; returns the signature's id.
        /// </summary>
        private string Sign(string points)
        {
            _utils.SetCurrentWorkAuthType("WA-1");
            _utils.WorkSigRelations.SetCurrentRow("REL-1");
            Assert.Equal("Customer", _utils.SignatureDetails.CurrentRow.SIG_NM);
            string storeId = _utils.SaveWorkAuthTemplate(CON_LOSS, "WA-1", new WorkAuthType("WA-1", _db).Row.WA_TEMPLATE_DESCRIPTION);
            ReturnMessage<string> signature = _utils.SaveWorkAuthSignature(CON_LOSS, "REL-1", _utils.WorkSigRelations.CurrentRow.Row.SIGN_TYPE_GUID, "1001", "PA01", storeId);
            Assert.True(signature.Status);
            ReturnMessage<string> sketch = _utils.SaveSketchName(CON_LOSS, signature.ReturnValue, "WORKAUTH", "Customer", string.Empty);
            _utils.SaveSketchDetail(CON_LOSS, sketch.ReturnValue, 0, "0,0,0", points);
            return signature.ReturnValue;
        }

        [Fact]
        public void TemplateIsFilledSignedAndUploadedWithItsEmail()
        {
            Assert.True(_data.DownLoadDataUtil.DownloadWorkAuthDetail().Status);
            // Only the franchise's template is stored; the list of the page offers it.
            Assert.Equal(new[] { "WA-1" }, _utils.WorkAuthDetails.Select(t => t.Row.GUID_TX));
            Assert.Contains("lblWa_WA-1", _utils.MainAppendHtmlWorkAuthorizationTemplate(_utils.IntialWorkAuthorization()));

            // The loss's values, the manual data and the check boxes are filled in.
            _utils.CurrentTemplateId = "WA-1";
            _utils.CurrentLossId = CON_LOSS;
            string body = _utils.TemplateWithReplaceValue(_utils.GetPickListItems(30), new WorkAuthType("WA-1", _db).Row.WA_TEMPLATE_DESCRIPTION, "Smith flood", "1001", CON_LOSS);
            Assert.Contains("Owner of Smith flood authorizes", body);
            // An encrypted loss's owner is written as the screens show it, not as it is stored.
            _db.ExecuteNonQuery("UPDATE LOSS SET CONTACT_NM = 'T2xnYSBPd25lcg==', ISDATAENCRYPTED = 1 WHERE GUID_TX = 'L-1'");
            Assert.Equal("Olga Owner", _utils.TemplateWithReplaceValue(_utils.GetPickListItems(30), "@@CONTACT_NM@@", "Smith flood", "1001", CON_LOSS));
            DataTable manual = new DataTable();
            foreach (string column in new[] { "Id", "TemplateId", "JobNo", "Franchise", "KEY", "VALUE" })
                manual.Columns.Add(column);
            manual.Rows.Add("txtId1", "WA-1", "Smith flood", "1001", "START DATE", "May 4");
            Assert.True(_utils.SaveIntialManualData(manual).Status);
            _utils.SaveCheckBoxValues("WA-1", CON_LOSS, "Water extraction,true");
            DataTable saved = _utils.GetManualDataSaved("WA-1", "1001", "Smith flood");
            Assert.Equal("May 4", saved.Select("KEYCODE = 'START DATE'")[0]["VALUE"]);
            Assert.Contains("id=\"Water extraction\" name=\"dynamicChkBox\" CHECKED", _utils.SetCheckBoxItemInHTML(body, false));

            // Signed: the strokes are stored and read back for the signature window, and drawn for the page.
            string signatureId = Sign("10,10$100,10$");
            _utils.WorkAuthSignatures = null;
            _utils.WorkAuthSignatures.SetCurrentRow(signatureId);
            _utils.SketchName = null;
            _utils.SavedSketchDetail = null;
            Assert.Equal("Customer", _utils.SketchName.Row.SKETCH_NM);
            Assert.Equal("10,10$100,10$", _utils.SavedSketchDetail[0].Row.POINTS);
            DataRow signed = _utils.GetSignatureNameList("Smith flood", "1001", "PA01", "WA-1", "NotReport").Rows[0];
            Assert.Equal("**Customer**", signed["SignatureName"]);
            using (Bitmap image = new Bitmap(Path.Combine(_utils.OutputFolder, "Images", signatureId + ".png")))
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(98, 10).ToArgb());

            string pdf = _utils.MainCreatePDFDynamically(body.Replace((string)signed["SignatureName"], (string)signed["Path"]));
            Assert.Equal("%PDF", File.ReadAllText(pdf).Substring(0, 4));

            // Queued while offline, then sent again: the upload carries the e-mail and the signed template.
            _utils.SaveEmails(CON_LOSS, "WA-1", string.Empty, "owner@example.com", "Smith flood", string.Empty, string.Empty, "Signed", false);
            Assert.True(_data.DownLoadDataUtil.UploadWorkAuthorization(CON_LOSS, string.Empty, "owner@example.com", string.Empty, string.Empty, "Smith flood", "Signed", "WA-1", false).Status);
            Assert.True(_utils.GetEmails(CON_LOSS, "WA-1").Single().Row.SEND_STATUS);
            string upload = _server.LastReceived("UPWAUTH")["Body"].ToString();
            Assert.Contains("owner@example.com", upload);
            Assert.Contains("10,10$100,10$", upload);
            Assert.Contains("May 4", upload);
        }

        [Fact]
        public void FailedUploadIsQueuedAndResigningReplacesTheStrokes()
        {
            Assert.True(_data.DownLoadDataUtil.DownloadWorkAuthDetail().Status);
            // A signature that the template does not ask for is refused.
            Assert.False(_utils.SaveWorkAuthSignature(CON_LOSS, string.Empty, "SIG-1", "1001", "PA01", string.Empty).Status);

            Sign("1,1$2,2$");
            string signatureId = Sign("5,5$6,6$");
            Assert.Equal(1, Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM WORKAUTH_SIGNATURE")));
            _utils.WorkAuthSignatures.SetCurrentRow(signatureId);
            Assert.Equal(new[] { "5,5$6,6$" }, _utils.SavedSketchDetail.Select(d => d.Row.POINTS));
            // Unsigned signatures are listed for the report only.
            Assert.Equal(0, _utils.GetSignatureNameList("Smith flood", "1001", "PA01", "WA-2", "NotReport").Rows.Count);

            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", "http://127.0.0.1:" + MasterServiceStandIn.FreePort() + "/service.asmx");
            ReturnMessage<bool> result = new DataManager(_db).DownLoadDataUtil.UploadWorkAuthorization(CON_LOSS, string.Empty, "owner@example.com", string.Empty, string.Empty, "Smith flood", "Signed", "WA-1", true);
            Assert.False(result.Status);
            WorkAuthEmail queued = (WorkAuthEmail)result.Tag;
            Assert.False(_utils.GetEmails(CON_LOSS, null).Single().Row.SEND_STATUS);
            queued.Deactivate();
            Assert.Empty(_utils.GetEmails(CON_LOSS, null));
        }
    }
}
