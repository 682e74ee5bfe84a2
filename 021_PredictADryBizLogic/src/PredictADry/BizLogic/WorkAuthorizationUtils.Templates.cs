using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Model = PredictADry.BizLogic.PredictADryDataModel;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The work-authorization page: the list of templates, a template with the loss's values (@@COLUMN@@), the manual
    /// data (##KEY##) and check boxes ([[KEY]]) filled in, its tree of manual data and signatures, and its PDF.
    /// </summary>
    public partial class WorkAuthorizationUtils
    {
        #region Constants
        private const string CON_PICKLIST_TAG = "@@{0}@@";
        private const string CON_CHECKBOX_TAG = "[[{0}]]";
        private const string CON_PAGE_FILE = "WorkAuthorization.html";
        #endregion

        #region Fields
        private WorkAuthorizations<WorkAuthType, Model.WORKAUTH_TYPEDataTable, Model.WORKAUTH_TYPERow> _workAuthDetails;
        #endregion

        #region Properties
        /// <summary>
        /// The program's folder: the base of the page's relative links (its images).
        /// </summary>
        public string AssemblyPath { get; set; }

        /// <summary>
        /// The template shown, and the loss it is shown for.
        /// </summary>
        public string CurrentTemplateId { get; set; }

        public string CurrentLossId { get; set; }

        /// <summary>
        /// The folder of the files made for the page: the page, the signatures' images and the PDFs.
        /// </summary>
        public string OutputFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "WorkAuthorization"); }
        }

        #region Colours of the page (#RRGGBB)
        public string DefaultColorCode { get; set; }
        public string textColorNormal { get; set; }
        public string textColorHeader { get; set; }
        public string textColorSelection { get; set; }
        public string BorderColor { get; set; }
        public string FocussedTextcolor { get; set; }
        public string WOAssociateColor { get; set; }
        public string emptyBackground { get; set; }
        public string textBackgroundColor { get; set; }
        public string textHighlightColor { get; set; }
        #endregion

        /// <summary>
        /// The templates downloaded from the master service; set to null to read them again.
        /// </summary>
        public WorkAuthorizations<WorkAuthType, Model.WORKAUTH_TYPEDataTable, Model.WORKAUTH_TYPERow> WorkAuthDetails
        {
            get
            {
                return _workAuthDetails ?? (_workAuthDetails = new WorkAuthorizations<WorkAuthType, Model.WORKAUTH_TYPEDataTable, Model.WORKAUTH_TYPERow>(
                    Bridge.DBFactory, "SELECT * FROM WORKAUTH_TYPE ORDER BY WORK_NM"));
            }
            set { _workAuthDetails = value; }
        }
        #endregion

        #region Templates
        /// <summary>
        /// The values a template may take from its loss: the columns of LOSS (at most count), each written @@COLUMN@@.
        /// </summary>
        public DataTable GetPickListItems(int count)
        {
            DataTable items = new DataTable("PickList");
            items.Columns.Add("KEYCODE", typeof(string));
            try
            {
                foreach (DataColumn column in Bridge.DBFactory.ExecuteTable("SELECT * FROM LOSS WHERE 1 = 0").Columns.Cast<DataColumn>().Take(count))
                    items.Rows.Add(column.ColumnName);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }

        /// <summary>
        /// Writes the loss's values where the template names them (@@COLUMN@@ of the pick list), as the screens show them.
        /// </summary>
        public string TemplateWithReplaceValue(DataTable pickListItems, string body, string lossNo, string franId, string lossId)
        {
            if (string.IsNullOrEmpty(body) || pickListItems == null)
                return body;
            Loss loss = new Loss(lossId, Bridge.DBFactory);
            foreach (DataRow item in pickListItems.Rows)
            {
                string column = item["KEYCODE"].ToString();
                object value = loss.GetShownValue(column);
                body = body.Replace(string.Format(CON_PICKLIST_TAG, column), WebUtility.HtmlEncode(value == null ? string.Empty : value.ToString()));
            }
            return body;
        }

        /// <summary>
        /// Chooses the template of this id (its signatures follow).
        /// </summary>
        public void SetCurrentWorkAuthType(string workAuthId)
        {
            CurrentWorkAuthType = new WorkAuthType(workAuthId, Bridge.DBFactory);
            WorkSigRelations = null;
        }

        public WorkAuthType CurrentWorkAuthType { get; private set; }

        /// <summary>
        /// The list of templates: a label per template, which shows it when clicked, over the place of its tree.
        /// </summary>
        public string IntialWorkAuthorization()
        {
            StringBuilder body = new StringBuilder("<div id=\"divWorkAuthorizations\">");
            foreach (WorkAuthType template in WorkAuthDetails)
            {
                string id = template.Row.GUID_TX;
                body.AppendFormat("<div class=\"wa\"><label id=\"lblWa_{0}\" name=\"label\" onclick=\"window.external.GetWorkAuthorizationDetailsForReport('{0}','Load')\">{1}</label>", id, WebUtility.HtmlEncode(template.Row.WORK_NM));
                body.AppendFormat("<div id=\"WA_{0}\" style=\"display:none\"><div id=\"div_{0}\"></div></div></div>", id);
            }
            return body.Append("</div>").ToString();
        }

        /// <summary>
        /// The whole page around the list of templates: its colours, the scripts the screen calls and the place of the template shown.
        /// </summary>
        public string MainAppendHtmlWorkAuthorizationTemplate(string body)
        {
            StringBuilder page = new StringBuilder("<!DOCTYPE html><html><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"/>");
            if (!string.IsNullOrEmpty(AssemblyPath))
                page.AppendFormat("<base href=\"{0}\"/>", new Uri(Path.GetFullPath(AssemblyPath) + Path.DirectorySeparatorChar).AbsoluteUri);
            page.Append("<style>");
            page.AppendFormat("body{{background-color:{0};color:{1};font-family:Segoe UI,Arial;}}", DefaultColorCode, textColorNormal);
            page.AppendFormat("label{{color:{0};cursor:pointer;font-weight:bold;}} .wa{{border-bottom:1px solid {1};padding:4px;}}", textColorHeader, BorderColor);
            page.AppendFormat("#divWorkAuthorizations{{float:left;width:28%;}} #divWorkDetails{{margin-left:30%;background-color:{0};min-height:400px;}}", emptyBackground);
            page.AppendFormat("input[type=text]{{background-color:{0};}} input:focus{{color:{1};}} .tree li{{color:{2};}}", textBackgroundColor, FocussedTextcolor, WOAssociateColor);
            page.Append("</style><script type=\"text/javascript\">");
            page.Append(Scripts.Replace("{selection}", textColorSelection ?? string.Empty).Replace("{highlight}", textHighlightColor ?? string.Empty)
                .Replace("{normal}", textColorHeader ?? string.Empty));
            page.Append("</script></head><body>");
            page.Append(body);
            page.Append("<div id=\"divWorkDetails\"></div></body></html>");
            return page.ToString();
        }

        /// <summary>
        /// The page shown while no template is stored: it asks for the download.
        /// </summary>
        public string HtmlDisplayForWorkAuthorization()
        {
            return MainAppendHtmlWorkAuthorizationTemplate("<p>No work authorization is available. Download the work authorizations to fill them in.</p>");
        }

        /// <summary>
        /// Writes the page to the output folder and returns the file's path, which the browser opens.
        /// </summary>
        public string DisplayHtmlFile(string html)
        {
            Directory.CreateDirectory(OutputFolder);
            string path = Path.Combine(OutputFolder, CON_PAGE_FILE);
            File.WriteAllText(path, html, Encoding.UTF8);
            return path;
        }

        /// <summary>
        /// The template shown as a PDF in the output folder (its images included); returns the file's path.
        /// </summary>
        public string MainCreatePDFDynamically(string html)
        {
            string folder = Path.Combine(OutputFolder, "PDF");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, (string.IsNullOrEmpty(CurrentTemplateId) ? Guid.NewGuid().ToString() : CurrentTemplateId) + ".pdf");
            PdfFontResolver.Register();
            using (PdfSharp.Pdf.PdfDocument document = TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerator.GeneratePdf(html, PdfSharp.PageSize.A4))
                document.Save(path);
            return path;
        }

        /// <summary>
        /// The tree of the template shown: its manual data with their values, and its signatures with their state.
        /// </summary>
        /// <param name="inputList">the page's inputs: their ids and their tags (##KEY##)</param>
        /// <param name="manualData">the saved values (KEYCODE, VALUE)</param>
        /// <param name="signatures">the template's signatures (signame, img)</param>
        public string GetManualSigDataHtmlTree(SortedList<string, string> inputList, DataTable manualData, DataTable signatures, string workAuthId)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (manualData != null)
                foreach (DataRow row in manualData.Rows)
                    values["##" + row["KEYCODE"] + "##"] = row["VALUE"].ToString();

            StringBuilder tree = new StringBuilder("<ul class=\"tree\">");
            AppendTreeBranch(tree, "ImgManualData_", "ManualChild_", workAuthId, "Manual data");
            foreach (string tag in (inputList ?? new SortedList<string, string>()).Values.Distinct().Where(t => !t.Contains("[[")))
            {
                string value;
                values.TryGetValue(tag, out value);
                tree.AppendFormat("<li>{0}: {1}</li>", WebUtility.HtmlEncode(tag.Replace("##", string.Empty)), WebUtility.HtmlEncode(value ?? string.Empty));
            }
            tree.Append("</ul></li>");
            AppendTreeBranch(tree, "ImgSignatureData_", "SigChild_", workAuthId, "Signatures");
            if (signatures != null)
                foreach (DataRow row in signatures.Rows)
                    tree.AppendFormat("<li><img src=\"{0}\" width=\"16\" height=\"16\"/> {1}</li>", new Uri(row["img"].ToString()).AbsoluteUri, WebUtility.HtmlEncode(row["signame"].ToString()));
            return tree.Append("</ul></li></ul>").ToString();
        }

        private static void AppendTreeBranch(StringBuilder tree, string imagePrefix, string childPrefix, string workAuthId, string caption)
        {
            tree.AppendFormat("<li><span id=\"{0}{2}\" style=\"cursor:pointer\" onclick=\"Collapse('{1}{2}','{2}','{0}')\">-</span> {3}<ul id=\"{1}{2}\">",
                imagePrefix, childPrefix, workAuthId, caption);
        }
        #endregion

        #region Manual data and check boxes
        /// <summary>
        /// The values saved for a template on a job (KEYCODE, VALUE); check boxes are under [[KEY]].
        /// </summary>
        public DataTable GetManualDataSaved(string workAuthId, string franId, string lossNo)
        {
            return Bridge.DBFactory.ExecuteTable(WorkAuthorizations.Command(Bridge.DBFactory,
                "SELECT KEYCODE, VALUE FROM WORKAUTH_MANUALDATA WHERE TEMPLATE_ID = @p0 AND FRANID = @p1 AND JOB_NO = @p2 ORDER BY KEYCODE", workAuthId, franId, lossNo));
        }

        /// <summary>
        /// Saves the values filled in: rows of TemplateId, JobNo, Franchise, KEY and VALUE.
        /// </summary>
        public ReturnMessage<bool> SaveIntialManualData(DataTable manualData)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                if (manualData == null)
                {
                    result.TextMessage = "There is no manual data to save.";
                    return result;
                }
                foreach (DataRow row in manualData.Rows)
                    SaveManualValue(row["TemplateId"].ToString(), row["JobNo"].ToString(), row["Franchise"].ToString(), row["KEY"].ToString(), row["VALUE"].ToString());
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
        /// Saves the states of the template's check boxes, as the page's GetCheckBoxes gives them ("id,true|id,false").
        /// </summary>
        public void SaveCheckBoxValues(string workAuthId, string lossId, string checkBoxValues)
        {
            Loss loss = new Loss(lossId, Bridge.DBFactory);
            foreach (string item in checkBoxValues.Split('|').Where(i => i.Contains(",")))
            {
                string[] keyValue = item.Split(',');
                SaveManualValue(workAuthId, loss.LossName, loss.FranId, string.Format(CON_CHECKBOX_TAG, keyValue[0].Trim()),
                    keyValue[1].Trim().Equals("true", StringComparison.OrdinalIgnoreCase).ToString());
            }
        }

        private void SaveManualValue(string templateId, string jobNo, string franId, string key, string value)
        {
            WorkAuthManualData data = new WorkAuthManualData(templateId, jobNo, franId, key, Bridge.DBFactory);
            data.Row.VALUE = value;
            data.Save();
        }

        /// <summary>
        /// Puts the check boxes ([[KEY]]) into the template, checked as saved for the current template and loss; once
        /// the template is signed they can no longer change.
        /// </summary>
        public string SetCheckBoxItemInHTML(string body, bool isSigned)
        {
            Loss loss = new Loss(CurrentLossId, Bridge.DBFactory);
            HashSet<string> checkedKeys = new HashSet<string>(GetManualDataSaved(CurrentTemplateId, loss.FranId, loss.LossName).Rows.Cast<DataRow>()
                .Where(row => row["VALUE"].ToString() == bool.TrueString).Select(row => row["KEYCODE"].ToString()));
            int start;
            while ((start = body.IndexOf("[[", StringComparison.Ordinal)) >= 0)
            {
                int end = body.IndexOf("]]", start, StringComparison.Ordinal);
                if (end < 0)
                    break;
                string key = body.Substring(start + 2, end - start - 2);
                string tag = string.Format(CON_CHECKBOX_TAG, key);
                body = body.Replace(tag, string.Format("<INPUT type=\"checkbox\" id=\"{0}\" name=\"dynamicChkBox\"{1}{2}></INPUT>",
                    WebUtility.HtmlEncode(key), checkedKeys.Contains(tag) ? " CHECKED" : string.Empty, isSigned ? " disabled=\"disabled\"" : string.Empty));
            }
            return body;
        }

        /// <summary>
        /// The page's text inputs, as its SetVal gives them ("id=value^id=value"): the value part of each by its id.
        /// </summary>
        public SortedList<string, string> GetInputTextValues(string inputValues)
        {
            SortedList<string, string> values = new SortedList<string, string>();
            foreach (string item in (inputValues ?? string.Empty).Split('^'))
            {
                int separator = item.IndexOf('=');
                if (separator > 0 && !values.ContainsKey(item.Substring(0, separator)))
                    values.Add(item.Substring(0, separator), item.Substring(separator + 1));
            }
            return values;
        }

        /// <summary>
        /// The ids of the page's text inputs (as SetVal gives them).
        /// </summary>
        public List<string> GetInputItems(string inputValues)
        {
            return GetInputTextValues(inputValues).Keys.ToList();
        }
        #endregion

        #region Page scripts
        /// <summary>
        /// The functions that the screen calls on the page (InvokeScript) and that the page's elements call.
        /// </summary>
        private const string Scripts = @"
function el(id){return document.getElementById(id);}
function GetCheckBoxes(){var r=[],b=document.getElementsByName('dynamicChkBox');for(var i=0;i<b.length;i++)r.push(b[i].id+','+b[i].checked);return r.join('|');}
function SetInnerHtmlData(id,html){var e=el(id);if(e)e.innerHTML=html;}
function SetInnerHtmlDataForTree(id,html){SetInnerHtmlData(id,html);}
function ToggleAllBoldExceptSelected(id){var l=document.getElementsByTagName('label');for(var i=0;i<l.length;i++)l[i].style.fontWeight=(l[i].id=='lblWa_'+id)?'bold':'normal';}
function ChangeBackColorOfWA(id){var l=document.getElementsByTagName('label');for(var i=0;i<l.length;i++)l[i].style.backgroundColor=(l[i].id==id)?'{highlight}':'';}
function GetIdByName(tag,id){var l=document.getElementsByTagName(tag);for(var i=0;i<l.length;i++)l[i].style.color=(l[i].id==id)?'{selection}':'{normal}';}
function Toggle(id,divId,path){var e=el(divId);if(e)e.style.display='block';}
function Collapse(childId,id,imgPrefix){var c=el(childId),m=el(imgPrefix+id);if(!c)return;var open=c.style.display!='none';c.style.display=open?'none':'block';if(m)m.innerHTML=open?'+':'-';}
function ToggleAllWAExceptSelected(id){var d=document.getElementsByTagName('div');for(var i=0;i<d.length;i++)if(d[i].id.indexOf('WA_')==0&&d[i].id!='WA_'+id)d[i].style.display='none';}
function SetVal(){var r=[],t=document.getElementsByTagName('input');for(var i=0;i<t.length;i++)if(t[i].type=='text')r.push(t[i].id+'=""'+t[i].value+'"" name=""'+t[i].name+'""');return r.join('^');}
function OpenPopupForSignature(s){window.external.OpenPopupForSignature(s);}
function GetFocusOnTextBox(id){var e=el(id);if(e)e.focus();}
function changeValue(id){var e=el(id);if(e)e.setAttribute('value',e.value);}
";
        #endregion
    }
}
