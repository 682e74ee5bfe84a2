/*
 * Shows a work authorization template in an embedded browser and turns its placeholders into live
 * controls. "##tag##" markers become saved text or input boxes, "**name**" markers become
 * signature links and "[[id]]" markers become checkboxes. Typed values and checkbox states are
 * written back through PADDataManager.DataUtil.WorkAuthorizationUtils. Page script calls public
 * methods such as GetWorkAuthorizationDetailsForReport and OpenPopupForSignature through the
 * ObjectForScripting set on load; these fill WorkAuthId, FranchiseId, LossNo, SignatureList and
 * inputList, which later save and report steps read, so a template must be displayed before
 * anything is saved. A "Signature" save redraws the same template, while the report path builds a
 * flattened copy with no inputs and hands it to the utility's PDF builder. The rest of the control
 * lists, sends, resends and deactivates e-mails for the loss, with recipients chosen through
 * ContactEmailModel.
 */
using ZenveTo.Common.Utils;
using ZenveTo.RuleEngine;
using PAD.DataAccessors;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFWindow;

namespace PAD.Mitigation
{
    using Loss = PredictADry.BizLogic.Loss;

    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]    
    public partial class ucWorkAuthorization : UserControl, ILoss, PADViewModel.IWorkAuthorizationWindow
    {
        const char CON_MANUALDATA_SEPARATOR = '^';
        #region Private Variables

        private DataTable _dtWorkAuthorization;
        private string _workId;
        private string _workDetails;
        /// <summary>
        /// The template text before any substitution; tag scans read this copy because saved tags
        /// are already gone from the working copy by then.
        /// </summary>
        private string _prevWorkDetails;
        /// <summary>
        /// Tag names joined by '|', e.g. "Name|Date", as built by
        /// GetManualDataList(List&lt;string&gt;).
        /// </summary>
        private string _manualDataList;
        private string[] _distinctManualData;
        private List<string> _distinctChkBox;
        private DataTable _manualDataAlreadySaved;
        private string _lossNo;
        private string _franId;
        private bool _status;
        private DataTable _fullManualDataList;
        private DataTable _fullChkBoxList;
        private DataTable _pickListItem;
        /// <summary>
        /// Signature rows for the current template; when it has rows, inputs are written read-only
        /// and the signature warning in OpenPopupForSignature is not shown.
        /// </summary>
        private DataTable _signatureList;
        /// <summary>
        /// True when SignatureList had rows at the last display; after the signature dialog it
        /// takes that dialog's IsSignatureSave, and its value is passed to SetCheckBoxItemInHTML.
        /// </summary>
        private bool IsSigned { get; set; }

        /// <summary>
        /// Maps each generated input id "txtId&lt;guid&gt;" to the "##tag##" it stands for.
        /// TemplateWithReplaceManualDataReport rebuilds it and ReplaceBodyForManualDataReport
        /// extends it; SaveManualDataForDisplay reads it to turn browser values back into tag/value
        /// rows.
        /// </summary>
        private SortedList<string, string> inputList;
        /// <summary>
        /// Values read back from the page by the "SetVal" script, keyed by input id, after
        /// GetManualDataInputValue cuts each one down.
        /// </summary>
        private SortedList<string, string> dataInputList;
        private string _webBrowserContent;
        /// <summary>
        /// Path of the last file written by DisplayHtmlFile or MainCreatePDFDynamically; the
        /// browsers open it with new Uri(path), which throws UriFormatException for a relative
        /// path.
        /// </summary>
        private string _pdfPath;
        #endregion

        #region Public Variables
        public DataTable WorkAuthorizationDetails
        {
            get { return _dtWorkAuthorization; }
            set { _dtWorkAuthorization = value; }
        }
        public string WorkAuthId
        {
            get { return _workId; }
            set { _workId = value; }
        }

        public string LossNo
        {
            get { return _lossNo; }
            set { _lossNo = value; }
        }
        public string FranchiseId
        {
            get { return _franId; }
            set { _franId = value; }
        }
        /// <summary>
        /// Template body picked by GetWorkAuthorizationDetailsForReport; the report buttons rebuild
        /// their output from this text.
        /// </summary>
        public string WorkAuthDetails
        {
            get { return _workDetails; }
            set { _workDetails = value; }
        }
        public string ManualDataList
        {
            get { return _manualDataList; }
            set { _manualDataList = value; }
        }

        public string[] DistinctManualData
        {
            get { return _distinctManualData; }
            set { _distinctManualData = value; }
        }

        public List<string> DistinctChkBox
        {
            get { return _distinctChkBox; }
            set { _distinctChkBox = value; }
        }

        public DataTable ManualDataAlreadySaved
        {
            get { return _manualDataAlreadySaved; }
            set { _manualDataAlreadySaved = value; }
        }
        public bool StatusOfManualData
        {
            get { return _status; }
            set { _status = value; }
        }

        public DataTable FullManualDataList
        {
            get { return _fullManualDataList; }
            set { _fullManualDataList = value; }
        }

        public DataTable FullChkBoxList
        {
            get { return _fullChkBoxList; }
            set { _fullChkBoxList = value; }
        }

        public DataTable PickListItems
        {
            get { return _pickListItem; }
            set { _pickListItem = value; }
        }

        public string PrevWorkDetails
        {
            get { return _prevWorkDetails; }
            set { _prevWorkDetails = value; }
        }
        public DataTable SignatureList
        {
            get { return _signatureList; }
            set { _signatureList = value; }
        }
        public string WebBrowserContent
        {
            get { return _webBrowserContent; }
            set { _webBrowserContent = value; }
        }

        public string PDFPath
        {
            get { return _pdfPath; }
            set { _pdfPath = value; }
        }
        #endregion

        /// <summary>
        /// ResourceDictionary lookups also search merged dictionaries, so the color keys read
        /// through Resources later can resolve from either the control's own resources or this
        /// merged style set.
        /// </summary>
        public ucWorkAuthorization()
        {
            InitializeComponent();

            ResourceDictionary res = PAD.DataAccessors.Utils.GetStyleResource();
            if (res != null)
                this.Resources.MergedDictionaries.Add(res);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The licence callback is optional; when one is set, the main grid and the browser
                // follow the mitigation install flag and the host is told the result.
                if (this.LicenceException != null)
                {
                    this.grdMain.IsEnabled = PAD.DataAccessors.Utils.IsMitigationInstalled;
                    if (!PAD.DataAccessors.Utils.IsMitigationInstalled)
                    {
                        WbWorkAuthDetails.Visibility=System.Windows.Visibility.Collapsed;
                        WbWorkAuthDetails.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    this.LicenceException(LicenceOptions.MITIGATION, PAD.DataAccessors.Utils.IsMitigationInstalled);
                }
                // Save and report buttons stay hidden until a template is opened;
                // GetWorkAuthorizationDetailsForReport makes them visible.
                btnsave.Visibility = System.Windows.Visibility.Collapsed;
                btnReport.Visibility = System.Windows.Visibility.Collapsed;
                LossNo = this.Loss.LossName;

                PADDataManager.DataUtil.WorkAuthorizationUtils.AssemblyPath = Utils.ExecutingAssemblyPath;
                // The pick list is fetched once here and reused by every TemplateWithReplaceValue
                // call in this control.
                PickListItems = PADDataManager.DataUtil.WorkAuthorizationUtils.GetPickListItems(30);

                // The temp folders are cleared before InitialLoadReport writes the first page.
                DeleteFolder();
                InitialLoadReport();

                // WebBrowser exposes ObjectForScripting to page script as window.external; this
                // helper, built around the control, is what the page's script reaches, and such an
                // object has to be COM-visible.
                PADViewModel.ObjectForScriptingHelper scriptAccess = new PADViewModel.ObjectForScriptingHelper(this);
                WbWorkAuthDetails.ObjectForScripting = scriptAccess;

                // With CurrentTemplateId cleared, btnEmail_Click sets the subject to the owner
                // name alone until a template is opened.
                PADDataManager.DataUtil.WorkAuthorizationUtils.CurrentTemplateId = null;

                // Reading EmailModel here creates _emailModel; Button_Click and AddEmail use that
                // field directly and depend on this having run.
                grdSendMail.DataContext = EmailModel;
            }
            catch (Exception ex)
            {
                // Any failure is logged and the control stays in whatever state had been reached.
                ex.LogThis();
            }
        }

        private void btndeleteWO_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Host callback that is told whether mitigation is installed; when it is unset, Loaded
        /// skips the licence step entirely.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException
        {
            get;
            set;
        }

        /// <summary>
        /// Must be set by the host before load; loading, saving and e-mail code read LossName,
        /// GlobalId, OwnerName and Email from it without null checks.
        /// </summary>
        public Loss Loss
        {
            get;
            set;
        }

        public event InvokeMessageDelegate InvokeMessage;


        /// <summary>
        /// Forwards status text to the host; with no subscriber the message is dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null) InvokeMessage(message, sensitivity);
        }


        private void InitialLoadReport()
        {
            try
            {
                PADDataManager.DataUtil.WorkAuthorizationUtils.WorkAuthDetails = null;
                WorkAuthorizationUtils util = PADDataManager.DataUtil.WorkAuthorizationUtils;

                // Color.ToString() gives "#AARRGGBB", and Remove(1, 2) drops the two alpha digits
                // to leave an HTML "#RRGGBB" value, e.g. "#FF336699" becomes "#336699". These
                // colors are handed to the utility before any html is built.
                util.DefaultColorCode = ((System.Windows.Media.Color)Resources["defWABgColor"]).ToString().Remove(1, 2);
                util.textColorNormal = ((System.Windows.Media.Color)Resources["WAtxtColor"]).ToString().Remove(1, 2);
                util.textColorHeader = ((System.Windows.Media.Color)Resources["WAtxtHeaderColor"]).ToString().Remove(1, 2);
                util.textColorSelection = ((System.Windows.Media.Color)Resources["WAtxtSelectionColor"]).ToString().Remove(1, 2);
                util.BorderColor = ((System.Windows.Media.Color)Resources["WAbrdColor"]).ToString().Remove(1, 2);
                util.FocussedTextcolor = ((System.Windows.Media.Color)Resources["WAtxtFocusColor"]).ToString().Remove(1, 2);
                util.WOAssociateColor = ((System.Windows.Media.Color)Resources["WAassociateColor"]).ToString().Remove(1, 2);
                util.emptyBackground = ((System.Windows.Media.Color)Resources["WAemptyBGColor"]).ToString().Remove(1, 2);
                util.textBackgroundColor = ((System.Windows.Media.Color)Resources["WATextBackground"]).ToString().Remove(1, 2);
                util.textHighlightColor = ((System.Windows.Media.Color)Resources["WATreeHighlightColor"]).ToString().Remove(1, 2);

                // With details present, the initial page is built, wrapped in the main template
                // and written to a file the browser opens; DeleteFolder runs before
                // DisplayHtmlFile writes that file.
                int count = util.WorkAuthDetails.Count;
                if (count > 0)
                {
                    string body = util.IntialWorkAuthorization();
                    DeleteFolder();
                    body = util.MainAppendHtmlWorkAuthorizationTemplate(body);
                    PDFPath = util.DisplayHtmlFile(body);
                    try
                    {
                        WbWorkAuthDetails.Navigate(new Uri(PDFPath));
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                }
                else
                {
                    // With no details, the utility's placeholder page is written and shown
                    // instead.
                    string OuputHtmlPath = util.HtmlDisplayForWorkAuthorization();
                    PDFPath = util.DisplayHtmlFile(OuputHtmlPath);
                    WbWorkAuthDetails.Navigate(new Uri(PDFPath));
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Entry point for opening a template, also used by SaveManualData with type "Save". The
        /// type is passed on to WorkAuthorizationReportDisplay, where any value other than "Save"
        /// also runs the tree highlighting scripts.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void GetWorkAuthorizationDetailsForReport(string waId, string type)
        {
            try
            {
                btnsave.Visibility = System.Windows.Visibility.Visible;
                btnReport.Visibility = System.Windows.Visibility.Visible;

                WorkAuthId = waId;
                
                // btnEmail_Click later reads CurrentTemplateId to find stored e-mails and the
                // subject, so it is set as soon as a template opens.
                PADDataManager.DataUtil.WorkAuthorizationUtils.CurrentTemplateId = WorkAuthId;

                PADDataManager.DataUtil.WorkAuthorizationUtils.CurrentLossId =  Loss.GlobalId;

                WorkAuthDetails = "";

                // Franchise and loss number come from the loss explorer's current loss rather than
                // from Loss; GetManualDataSaved and the saved rows are keyed by these two values.
                FranchiseId = PADDataManager.DataUtil.LossExplorer.CurrentLoss.FranId;

                LossNo = PADDataManager.DataUtil.LossExplorer.CurrentLoss.LossName;

                PADDataManager.DataUtil.WorkAuthorizationUtils.SetCurrentWorkAuthType(WorkAuthId);

                PADDataManager.DataUtil.WorkAuthorizationUtils.WorkSigRelations = null;

                GetManualDataAlreadySaved(WorkAuthId, FranchiseId, LossNo);
                
                WorkAuthorizationSaveTemplateStore wasts = new WorkAuthorizationSaveTemplateStore(this.Loss.GlobalId, WorkAuthId, PADDataManager.DataUtil.DBFactory);
                WorkAuthType WorkAuthorization = new WorkAuthType(WorkAuthId, PADDataManager.DataUtil.DBFactory);
                
                WorkAuthDetails = string.Empty;
                try
                {
                    // The base template description is the default, but a saved per-loss copy of
                    // the template replaces it when one exists.
                    string body = WorkAuthorization.Row.WA_TEMPLATE_DESCRIPTION.ToString();
                    if (wasts.IsExists)
                        body = wasts.Row.TEMPLATE_DESC;
                    WorkAuthDetails = body;
                    WorkAuthorization = null;
                }
                
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                // The finally block runs the display even after a failure, possibly with
                // WorkAuthDetails left empty, so the page is redrawn either way.
                WorkAuthorizationReportDisplay(WorkAuthDetails, type);
            }
        }

        /// <summary>
        /// Reads checkbox state from the page through the "GetCheckBoxes" script and stores it for
        /// this template and loss. A null script result fails at ToString and is logged; an empty
        /// string saves nothing.
        /// </summary>
        private void SetCheckBoxValues()
        {
            try
            {
                string strChkVal = WbWorkAuthDetails.InvokeScript("GetCheckBoxes").ToString();
                if (!string.IsNullOrEmpty(strChkVal))
                    PADDataManager.DataUtil.WorkAuthorizationUtils.SaveCheckBoxValues(WorkAuthId, Loss.GlobalId, strChkVal);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Stores previously saved tag values in ManualDataAlreadySaved; on failure the previous
        /// table stays in place.
        /// </summary>
        private void GetManualDataAlreadySaved(string waId, string franId, string lossNo)
        {
            try
            {
                ManualDataAlreadySaved = PADDataManager.DataUtil.WorkAuthorizationUtils.GetManualDataSaved(waId, franId, lossNo);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Builds the editable page in order: saved values or inputs for tags, pick list values,
        /// signatures and signature links, inputs for the remaining tags, and checkboxes. The html
        /// and the side tree are then pushed into the page by script. SignatureList has to be
        /// loaded before the two tag steps, which make inputs read-only when it has rows.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private void WorkAuthorizationReportDisplay(string workDetails, string type)
        {
            try
            {
                IntializeAll();
                // The WinForms wait cursor is reset in finally whatever happens.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                DeleteFolder();

                PrevWorkDetails = workDetails;

                FullManualDataList = PADDataManager.DataUtil.WorkAuthorizationUtils.GetManualDataSaved(WorkAuthId, FranchiseId, LossNo);
                SignatureList = PADDataManager.DataUtil.WorkAuthorizationUtils.GetSignatureNameList(LossNo, FranchiseId, UserData.PrimaryAccount, WorkAuthId, "NotReport");
                // Any signature row for this template counts as signed.
                IsSigned = SignatureList.Rows.Count > 0;

                workDetails = TemplateWithReplaceManualDataReport(workDetails, FullManualDataList);

                workDetails = PADDataManager.DataUtil.WorkAuthorizationUtils.TemplateWithReplaceValue(PickListItems, workDetails, LossNo, FranchiseId, PADDataManager.DataUtil.LossExplorer.CurrentLossId);
                // Tags are read from PrevWorkDetails, the unsubstituted template, so tags already
                // filled from saved data are still counted. The save button shows when the
                // template has at least one non-blank tag.
                List<string> manualData = GetManualDataList(PrevWorkDetails);

                if (manualData.Count > 0)
                    btnsave.Visibility = System.Windows.Visibility.Visible;
                else
                    btnsave.Visibility = System.Windows.Visibility.Collapsed;

                // These two calls fill ManualDataList and then DistinctManualData, which
                // ReplaceBodyForManualDataReport walks through.
                GetManualDataList(manualData);
                GetDistinctManualData();
                workDetails = ReplaceSignature(workDetails);

                // If LoadSignatureForReport returns null, ReplaceBodyWithSignatureLink fails
                // inside its own try and returns the body unchanged.
                DataTable dt = LoadSignatureForReport(WorkAuthId);

                workDetails = ReplaceBodyWithSignatureLink(workDetails, dt);

               
                workDetails = ReplaceBodyWithSignatureLink(workDetails, dt);

                // The tree is built from inputList as TemplateWithReplaceManualDataReport left it,
                // before ReplaceBodyForManualDataReport adds entries for unsaved tags.
                string htmlTree = PADDataManager.DataUtil.WorkAuthorizationUtils.GetManualSigDataHtmlTree(inputList, FullManualDataList, dt, WorkAuthId);

                workDetails = ReplaceBodyForManualDataReport(workDetails);

                workDetails = PADDataManager.DataUtil.WorkAuthorizationUtils.SetCheckBoxItemInHTML(workDetails, IsSigned);
                // These calls need the page from InitialLoadReport to define the named functions
                // and elements; if one is missing, InvokeScript throws and the remaining steps are
                // skipped to the catch.
                WbWorkAuthDetails.InvokeScript("SetInnerHtmlData", "divWorkDetails", workDetails);
                WbWorkAuthDetails.InvokeScript("SetInnerHtmlDataForTree", "div_" + WorkAuthId, htmlTree);
                WbWorkAuthDetails.InvokeScript("ToggleAllBoldExceptSelected", WorkAuthId);


                // A "Save" redraw keeps the tree as the user left it by skipping the highlight and
                // expand scripts.
                if (type != "Save") InvokeScript();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Calls the page's tree functions with ids built from "lblWa_", "WA_", "ManualChild_" and
        /// "SigChild_" plus WorkAuthId, so the page's element ids must follow that pattern. The
        /// Toggle call is also given the WinForms startup path.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private void InvokeScript()
        {
            try
            {
                WbWorkAuthDetails.InvokeScript("ChangeBackColorOfWA", "lblWa_" + WorkAuthId);
                WbWorkAuthDetails.InvokeScript("GetIdByName", "label", "lblWa_" + WorkAuthId);
                WbWorkAuthDetails.InvokeScript("Toggle", WorkAuthId, "WA_" + WorkAuthId, System.Windows.Forms.Application.StartupPath);
                WbWorkAuthDetails.InvokeScript("Collapse", "ManualChild_" + WorkAuthId, WorkAuthId, "ImgManualData_");
                WbWorkAuthDetails.InvokeScript("Collapse", "SigChild_" + WorkAuthId, WorkAuthId, "ImgSignatureData_");
                WbWorkAuthDetails.InvokeScript("ToggleAllWAExceptSelected", WorkAuthId);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Clears per-template state so nothing carries over before the next display or report
        /// fills it again.
        /// </summary>
        private void IntializeAll()
        {
            try
            {
                FullManualDataList = null;
                DistinctChkBox = null;
                PrevWorkDetails = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Removes the image and PDF temp folders with all their contents. Each delete has its own
        /// try, so a missing first folder, which makes Directory.Delete throw
        /// DirectoryNotFoundException, does not stop the second.
        /// </summary>
        private void DeleteFolder()
        {
            try
            {
                string sourceImgPath = "C:\\My Documents\\WorkAuthorizationImage\\";
                Directory.Delete(sourceImgPath, true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            try
            {
                string sourcePdfPath = "C:\\My Documents\\WorkAuthorizationPDF\\";

                Directory.Delete(sourcePdfPath, true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Scans left to right for "##...##" pairs and returns each non-blank inner text in order,
        /// repeats included. Example: "Hi ##Name##, on ##Date## ####" gives ["Name", "Date"]: "##"
        /// at 3 opens, the next at 9 closes with length 4, the search resumes at 11, and the empty
        /// pair at the end is skipped. An opening "##" with no partner ends the scan; a null body
        /// throws at Length, which is logged, and an empty list comes back.
        /// </summary>
        public List<string> GetManualDataList(string templateBody)
        {
            List<string> manualData = new List<string>();
            try
            {
                int startIndexPosition = 0;

                while (startIndexPosition < templateBody.Length)
                {
                    startIndexPosition = templateBody.IndexOf("##", startIndexPosition);
                    if (startIndexPosition == -1)
                    {
                        break;
                    }
                    int TempStart = startIndexPosition + 2; // 2 for "##"
                    startIndexPosition = templateBody.IndexOf("##", TempStart);
                    if (startIndexPosition == -1)
                    {
                        break;
                    }
                    int TempEnd = (startIndexPosition) - (TempStart);
                    startIndexPosition = startIndexPosition + 2;

                    try
                    {
                        string data = templateBody.Substring(TempStart, TempEnd);
						
                        if (data != null && !data.Trim().Equals(""))
                            manualData.Add(data);
                    }
                    catch (Exception ex){ex.LogThis();}
                }
                
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return manualData;
        }

        /// <summary>
        /// Joins non-empty names with '|' and drops the trailing bar: ["Name", "Date"] gives
        /// "Name|Date", and an empty list gives "". On failure ManualDataList may keep a partial
        /// value.
        /// </summary>
        private void GetManualDataList(List<string> manualData)
        {
            try
            {
                ManualDataList = "";
                foreach (string item in manualData)
                {
                    if (item == "") continue;
                    ManualDataList = ManualDataList + item + "|";
                }
                if (ManualDataList != "")
                    ManualDataList = ManualDataList.Substring(0, ManualDataList.Length - 1);
                else
                    ManualDataList = "";
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Splitting "Name|Date|Name" gives three entries, which GetDistinctValues cuts to ["Name",
        /// "Date"]. An empty ManualDataList splits to a single empty string, which the loops over
        /// DistinctManualData skip.
        /// </summary>
        private void GetDistinctManualData()
        {
            try
            {
                DistinctManualData = ManualDataList.Split('|');
                DistinctManualData = GetDistinctValues(DistinctManualData);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Keeps the first occurrence of each value in its original order, comparing through
        /// List.Contains with default equality; ["A", "B", "A"] gives ["A", "B"]. Cost grows with
        /// the square of the array length, and a null array throws.
        /// </summary>
        public T[] GetDistinctValues<T>(T[] array)
        {

            List<T> values = new List<T>();
            for (var i = 0; i < array.Length; i++)
            {
                if (values.Contains(array[i])) continue;
                values.Add(array[i]);
            }
            return values.ToArray();
        }

        /// <summary>
        /// Replaces each saved tag with its value, or with a text input when the saved value is
        /// blank, and rebuilds inputList from scratch. Keys are "##" + KEYCODE + "##";
        /// SortedList.Add throws ArgumentException when two rows share a KEYCODE, and nothing here
        /// catches it. SignatureList is read, so it must be loaded first.
        /// </summary>
        public string TemplateWithReplaceManualDataReport(string body, DataTable manualData)
        {
            SortedList<string, string> sortregisterHash = new SortedList<string, string>();
            inputList = new SortedList<string, string>();
            string inputText = null;

            foreach (DataRow dr in manualData.Rows)
            {
                    sortregisterHash.Add("##" + dr["KEYCODE"].ToString() + "##", dr["VALUE"].ToString());
            }
            foreach (string key in sortregisterHash.Keys)
            {
                // Each key gets a fresh GUID. The input's id and name are "##txtId<guid>##", and
                // inputList stores "txtId<guid>" against the tag, which is how
                // SaveManualDataForDisplay matches a browser value back to its tag.
                string guid = Guid.NewGuid().ToString();
                if (sortregisterHash[key].Trim() == "")
                {
                    // With no signatures yet the input is editable; once any signature exists the
                    // same input is written with readonly.
                    if (SignatureList.Rows.Count == 0)
                    {
                        inputText = "";
                        // The background is the WAInputBackground color with its alpha digits
                        // removed, as in InitialLoadReport.
                        inputText += "<INPUT id=\"##txtId" + guid + "##\"  type=\"text\" style=\"background-color:" + ((System.Windows.Media.Color)Resources["WAInputBackground"]).ToString().Remove(1, 2) + ";\" name=\"##txtId" + guid + "##\"";
                        inputText += " onclick=\"GetFocusOnTextBox('##txtId" + guid + "##')\"  onblur=changeValue(\"##txtId" + guid + "##\") ";
                        inputText += "></INPUT>";
                    }
                    else
                    {
                        inputText = "";
                        inputText += "<INPUT id=\"##txtId" + guid + "##\"  type=\"text\" style=\"background-color:" + ((System.Windows.Media.Color)Resources["WAInputBackground"]).ToString().Remove(1, 2) + ";\" name=\"##txtId" + guid + "##\" readonly=\"readonly\" ";
                        inputText += " onclick=\"GetFocusOnTextBox('##txtId" + guid + "##')\"  onblur=changeValue(\"##txtId" + guid + "##\") ";
                        inputText += "></INPUT>";
                    }
                    body = body.Replace(key, inputText);
                    
                    inputList.Add("txtId" + guid, key);
                }
                else
                {
                    // Non-blank saved values are HTML-encoded so text such as "<b>" shows as
                    // typed; the tag still gets an inputList entry even though no input is written
                    // for it.
                    body = body.Replace(key, System.Net.WebUtility.HtmlEncode(sortregisterHash[key]));
                    inputList.Add("txtId" + guid, key);
                }
            }
            sortregisterHash.Clear();
            return body;
        }

        /// <summary>
        /// Turns every tag still left in the body into a text input with a fresh GUID id. Tags
        /// whose upper-case form is DATE, TIMESTAMP, DAY, MONTH, YEAR or REPRESENTATIVE are
        /// prefilled with the matching part of the current time or the user's full name; all other
        /// tags start empty.
        /// </summary>
        private string ReplaceBodyForManualDataReport(string body)
        {
            string template = null;

            foreach (string item in DistinctManualData)
            {
                string guid = Guid.NewGuid().ToString();

                if (item == "") continue;

                String replaceValue = String.Empty;
                switch (item.ToUpper())
                {
                    case "DATE":
                        replaceValue = DateTime.Now.ToString(Formats.Date);
                        break;
                    case "TIMESTAMP":
                        replaceValue = DateTime.Now.ToString(Formats.DateTime);
                        break;
                    case "DAY":
                        replaceValue = DateTime.Now.DayOfWeek.ToString();
                        break;
                    case "MONTH":
                        replaceValue = DateTime.Now.ToString("MMM");
                        break;
                    case "YEAR":
                        replaceValue = DateTime.Now.Year.ToString();
                        break;
                    case "REPRESENTATIVE":
                        replaceValue = PredictADry.GlobalShare.UserData.FullName;
                        break;
                }
                string tagData = "##" + item + "##";
                // Once signed, the input is read-only and carries no prefilled value.
                if (SignatureList.Rows.Count == 0)
                {
                    template = "";
                    template += "<INPUT id=\"##txtId" + guid + "##\" type=\"text\" style=\"background-color:" + ((System.Windows.Media.Color)Resources["WAInputBackground"]).ToString().Remove(1, 2) + "\" name=\"##txtId" + guid + "##\" ";
                    template += " onclick=\"GetFocusOnTextBox('##txtId" + guid + "##')\"  onblur=changeValue(\"##txtId" + guid + "##\") ";
                    template += string.Format(" value='{0}'></INPUT>", System.Net.WebUtility.HtmlEncode(replaceValue));

                }
                else
                {
                    template = "";
                    template += "<INPUT  id=\"##txtId" + guid + "##\" type=\"text\" style=\"background-color:" + ((System.Windows.Media.Color)Resources["WAInputBackground"]).ToString().Remove(1, 2) + "\" name=\"##txtId" + guid + "##\" readonly=\"readonly\"  ";
                    template += " onclick=\"GetFocusOnTextBox('##txtId" + guid + "##')\"  onblur=changeValue(\"##txtId" + guid + "##\") ";
                    template += " ></INPUT>";
                }
                // Tags already replaced by TemplateWithReplaceManualDataReport are no longer in
                // the body, so Replace changes nothing for them.
                body = body.Replace(tagData, template);
                
                // A tag already mapped in inputList keeps its first id; otherwise the new id is
                // recorded so its typed value can be saved. Example: an unsaved "##Date##" becomes
                // an input holding today's date in Formats.Date and gains an inputList entry.
                if (inputList.ContainsValue(tagData))
                    continue;
                inputList.Add("txtId" + guid, tagData);
            }
            return body;
        }

        /// <summary>
        /// For each signature row, replaces the SignatureName text in the body with the row's Path
        /// and the SigDate text with SigDateValue. When Path is empty, the name becomes the
        /// "rKeynotavailable" resource text instead. On an error, the body as far as it got is
        /// returned.
        /// </summary>
        private string ReplaceSignature(string workAuthDetails)
        {
            try
            {
                foreach (DataRow dr in SignatureList.Rows)
                {
                    if (dr["Path"].ToString() != "")
                    {
                        workAuthDetails = workAuthDetails.Replace(dr["SignatureName"].ToString(), dr["Path"].ToString());
                        workAuthDetails = workAuthDetails.Replace(dr["SigDate"].ToString(), dr["SigDateValue"].ToString());
                    }
                    else
                        workAuthDetails = workAuthDetails.Replace(dr["SignatureName"].ToString(), Application.Current.Resources["rKeynotavailable"] as string);
                }
                return workAuthDetails;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return workAuthDetails;
            }
        }

        /// <summary>
        /// Builds one row per signature relationship of the current template: relationship id,
        /// signature id and name, an image path, and the id of a saved signature for the current
        /// loss, or "" when there is none. The image is the full path of "SignatureCaptured.bmp"
        /// when a saved signature exists and "SignatureCapture.bmp" otherwise, both resolved by
        /// Path.GetFullPath against the process's current directory.
        /// </summary>
        private DataTable LoadSignatureForReport(string woauthGuid)
        {
            string CON_WITHOUT_SIGNATURE = System.IO.Path.GetFullPath("SignatureCapture") + ".bmp";
            string CON_WITH_SIGNATURE = System.IO.Path.GetFullPath("SignatureCaptured") + ".bmp";
            DataTable dt = new DataTable();
            dt.Columns.Add("relguid", typeof(string));
            dt.Columns.Add("sigguid", typeof(string));
            dt.Columns.Add("signame", typeof(string));
            dt.Columns.Add("img", typeof(string));
            dt.Columns.Add("woauthguid", typeof(string));

            // One DataRow is filled, added and then replaced with a new one, so each relationship
            // gets its own row.
            DataRow dr = dt.NewRow();
            try
            {
                PADDataManager.DataUtil.WorkAuthorizationUtils.SetCurrentWorkAuthType(WorkAuthId);
                PADDataManager.DataUtil.WorkAuthorizationUtils.WorkSigRelations = null;
                PADDataManager.DataUtil.WorkAuthorizationUtils.SignatureDetails = null;
                if (PADDataManager.DataUtil.WorkAuthorizationUtils.WorkSigRelations.Count > 0)
                {
                    for (int i = 0; i < PADDataManager.DataUtil.WorkAuthorizationUtils.WorkSigRelations.Count; i++)
                    {
                        try
                        {
                            WorkTypeSignTypeRelationship rel = PADDataManager.DataUtil.WorkAuthorizationUtils.WorkSigRelations[i];

                            PADDataManager.DataUtil.WorkAuthorizationUtils.SignatureDetails.SetCurrentRow(rel.Row.SIGN_TYPE_GUID.ToString());

                            dr["relguid"] = rel.Row.GUID_TX.ToString();
                            dr["sigguid"] = PADDataManager.DataUtil.WorkAuthorizationUtils.SignatureDetails.CurrentRow.Row.GUID_TX;
                            dr["signame"] = PADDataManager.DataUtil.WorkAuthorizationUtils.SignatureDetails.CurrentRow.Row.SIG_NM.ToString();
                            dr["img"] = CON_WITHOUT_SIGNATURE;

                            dr["woauthguid"] = "";
                            try
                            {
                                // A failure looking up the saved signature is logged, and the row
                                // is still added as unsigned.
                                WorkAuthSignature j = new WorkAuthSignature(PADDataManager.DataUtil.LossExplorer.Losses.CurrentRow.Row.GUID_TX, rel.Row.GUID_TX.ToString(), PADDataManager.DataUtil.DBFactory);
                                if (j.IsExists)
                                {
                                    dr["woauthguid"] = j.Row.GUID_TX;
                                    dr["img"] = CON_WITH_SIGNATURE;
                                }
                                j = null;
                            }
                            catch (Exception ex)
                            {
                                ex.LogThis();
                            }
                            dt.Rows.Add(dr);
                            dr = dt.NewRow();
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                            // Any other failure inside the loop, or one outside it, makes the
                            // whole method return null; callers have to accept null.
                            return null;
                        }
                    }
                }

                return dt;
            }
            catch 
            {
                return null;
            }
        }
        

        /// <summary>
        /// Replaces each "**" + signame + "**" marker with an underlined span. Clicking the span
        /// calls the page's OpenPopupForSignature with the signature, relationship and
        /// saved-signature ids joined by 'æ', the form that OpenPopupForSignature below splits.
        /// Example: a row named "Owner" turns "**Owner**" into a clickable "Owner". The name is
        /// trimmed for the marker but shown untrimmed, and a null table fails inside the try, so
        /// the body comes back unchanged.
        /// </summary>
        public string ReplaceBodyWithSignatureLink(string body, DataTable dt)
        {
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string dynamicJScript = "<span"
                       + " id=" + "\"" + ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "sigguid") + "\""
                       + " relguid=" + "\"" + ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "relguid") + "\""
                       + " woauthguid=" + "\"" + ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "woauthguid") + "\""
                       + " align=" + "\"left\"" + " style=\"text-decoration:underline;color:blue;cursor:pointer;\""
                       + " onclick " + "= " + "\"" + "javascript:OpenPopupForSignature('" +
                       ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "sigguid") + "æ" +
                       ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "relguid") + "æ" +
                       dr["woauthguid"].ToString()
                       + "')\"" + "onMouseOver=\"this.style.color='red'\" onMouseOut=\"this.style.color='blue'\">" +
                       ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "signame") + "</span>";

                    body = body.Replace("**" + ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "signame").Trim() + "**", dynamicJScript);
                }
                return body;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return body;
            }
        }

        /// <summary>
        /// Receives the "sig æ rel æ saved" id string from page script; a string with fewer than
        /// three parts throws IndexOutOfRangeException before any dialog, and nothing here catches
        /// it.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void OpenPopupForSignature(string s)
        {
            IsSigned = false;
            string[] str = s.Split('æ');

            string sigGuid = str[0].ToString();
            string relGuid = str[1].ToString();
            string woAuthGuid = str[2].ToString();
            dataInputList = new SortedList<string, string>();

            // Reads the current input values from the page so an unfinished form can be flagged
            // before signing.
            object inputValues = WbWorkAuthDetails.InvokeScript("SetVal");

            dataInputList = PADDataManager.DataUtil.WorkAuthorizationUtils.GetInputTextValues(inputValues.ToString());

            dataInputList = GetManualDataInputValue(dataInputList);

            bool listEmpty = dataInputList.Any(item => item.Value.Length <= 0);

            bool? result = true;
            // The warning appears when some value is empty and the template has no signature yet;
            // any answer other than Yes skips the signature dialog.
            if (listEmpty && SignatureList.Rows.Count == 0)
                result = wndMessageBox.Instance.ShowDialog(this, PADResources.GetItem("rKeymanualdatawarning"), WindowPopupBoxButton.YesNo, MessageBoxImage.Question);

            if (result == true)
            {
                string body = inputValues.ToString();
                List<string> collectedValues = PADDataManager.DataUtil.WorkAuthorizationUtils.GetInputItems(body);
                // The dialog is given result.Value, which is true at this point, plus the loss and
                // the template body; its IsSignatureSave becomes IsSigned.
                wndSignature wnd = new wndSignature(sigGuid, relGuid, woAuthGuid,WorkAuthId, result.Value, Loss, WorkAuthDetails);

                wnd.ShowDialog();
                IsSigned= wnd.IsSignatureSave;

            }

            // Checkbox and typed values are saved whether or not the dialog opened, and the
            // "Signature" save redraws the template so a new signature shows.
            SetCheckBoxValues();
            SaveManualData("Signature");
        }

        private void ReplaceInputs(List<string> manuallist, string body)
        {
            foreach (string item in manuallist)
            {
                body = body.Replace(item, " ");
            }
        }

        /// <summary>
        /// Builds the report file and swaps the view, hiding the editable browser and showing
        /// wbBrowserForReport opened at PDFPath. Errors from CreateAuthDetails, which rethrows,
        /// reach the outer catch and are shown as "Template Error".
        /// </summary>
        private void DisplayWorkAuthorization(string workDetails)
        {
            try
            {
                CreateAuthDetails(workDetails);
                try
                {
                    WbWorkAuthDetails.Visibility = System.Windows.Visibility.Collapsed;
                    wbBrowserForReport.Visibility = System.Windows.Visibility.Visible;
                    wbBrowserForReport.BringIntoView();
                    wbBrowserForReport.Navigate(new Uri(PDFPath));
                }
                catch(Exception ex)
                {
                    ex.LogThis();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(string.Format("Template Error:{0}", ex.Message), MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Produces the read-only report. Saved values go in as encoded text, pick list values are
        /// filled, every remaining "##tag##" is deleted, and signature names become paths or the
        /// not-available text; the utility then turns the result into a file whose path becomes
        /// PDFPath. Unlike the display path, SignatureList is loaded here in "Report" mode, after
        /// the tags are handled. Exceptions are logged and rethrown so callers can report them.
        /// </summary>
        private string CreateAuthDetails(string workDetails)
        {
            try
            {
                IntializeAll();
                DeleteFolder();
                PrevWorkDetails = workDetails;
                FullManualDataList = PADDataManager.DataUtil.WorkAuthorizationUtils.GetManualDataSaved(WorkAuthId, FranchiseId, LossNo);
                workDetails = TemplateWithReplaceManualData(workDetails, FullManualDataList);
                workDetails = PADDataManager.DataUtil.WorkAuthorizationUtils.TemplateWithReplaceValue(PickListItems, workDetails, LossNo, FranchiseId,PADDataManager.DataUtil.LossExplorer.CurrentLossId);
                // Tags are read from the unsubstituted template so that DistinctManualData lists
                // every tag the template has.
                List<string> manualTagList = GetManualDataList(PrevWorkDetails);
                GetManualDataList(manualTagList);
                GetDistinctManualData();
                workDetails = ReplaceBodyForManualData(workDetails);
                SignatureList = PADDataManager.DataUtil.WorkAuthorizationUtils.GetSignatureNameList(LossNo, FranchiseId, PredictADry.GlobalShare.UserData.PrimaryAccount, WorkAuthId, "Report");
                workDetails = ReplaceSignature(workDetails);

                PDFPath = PADDataManager.DataUtil.WorkAuthorizationUtils.MainCreatePDFDynamically(workDetails);
                return PDFPath;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                throw;
            }
        }

        /// <summary>
        /// Uses the same keys as TemplateWithReplaceManualDataReport but writes no inputs: every
        /// saved tag, blank or not, becomes its HTML-encoded value, and inputList is left alone. A
        /// null table leaves the body unchanged; duplicate KEYCODE values make SortedList.Add
        /// throw.
        /// </summary>
        public string TemplateWithReplaceManualData(string body, DataTable manualData)
        {
            SortedList<string, string> sortregisterHash = new SortedList<string, string>();
            if (manualData != null)
            {
                foreach (DataRow dr in manualData.Rows)
                {
                    sortregisterHash.Add("##" + ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "KEYCODE") + "##", ZenveTo.CommonUtils.DataBlock.GetRowValue(dr, "VALUE"));
                }
            }
            foreach (string key in sortregisterHash.Keys)
            {
                body = body.Replace(key, System.Net.WebUtility.HtmlEncode(sortregisterHash[key]));
            }
            sortregisterHash.Clear();
            return body;
        }

        /// <summary>
        /// Deletes every remaining tag from the report body, e.g. "Signed ##Date##" becomes "Signed
        /// ".
        /// </summary>
        private string ReplaceBodyForManualData(string body)
        {

            foreach (string item in DistinctManualData)
            {
                if (item == "") continue;
                string tagData = "##" + item + "##";
                body = body.Replace(tagData, "");

            }
            return body;
        }

        /// <summary>
        /// Saves checkbox and typed values without a redraw (type "") and then builds the report
        /// file, whose path ends up in PDFPath.
        /// </summary>
        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetCheckBoxValues();
                SaveManualData("");
                ShowReportInNewWindow();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Builds the report from WorkAuthDetails without opening it in either browser; a failure
        /// is logged and shown as "Template Error".
        /// </summary>
        private void ShowReportInNewWindow()
        {
            try
            {
                CreateAuthDetails(WorkAuthDetails);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(string.Format("Template Error:{0}", ex.Message), MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Switches between report and edit views by comparing the button caption with the
        /// "rKeyreport" resource. In report view, download and save are hidden; back in edit view,
        /// download returns, and save returns when inputList has entries.
        /// </summary>
        private void ReportAndBackOption()
        {
            try
            {
                if (btnReport.Content.ToString() == Application.Current.Resources["rKeyreport"] as string)
                {
                    btnReport.Content = Application.Current.Resources["rKeyback"] as string;
                    DisplayWorkAuthorization(WorkAuthDetails);
                    btnDownLoad.Visibility = Visibility.Collapsed;
                    btnsave.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnReport.Content = Application.Current.Resources["rKeyreport"] as string;
                    BackToWebBrowser();
                    btnDownLoad.Visibility = Visibility.Visible;

                    if (inputList.Count > 0)
                        btnsave.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void BackToWebBrowser()
        {
            try
            {
                WbWorkAuthDetails.Visibility = System.Windows.Visibility.Visible;
                WbWorkAuthDetails.BringIntoView();
                wbBrowserForReport.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Saves checkbox and typed values, then redraws the template through the "Signature" save
        /// path.
        /// </summary>
        private void btnsave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetCheckBoxValues();
                SaveManualData("Signature");
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Reads the page's inputs through the "SetVal" script, cuts each value with
        /// GetManualDataInputValue, pairs them with inputList to build rows, and hands the rows to
        /// SaveIntialManualData. With type "Signature" the template is reloaded with type "Save",
        /// which skips the tree scripts. The email button is enabled once a save runs without an
        /// exception.
        /// </summary>
        private void SaveManualData(string type)
        {
            try
            {
                dataInputList = new SortedList<string, string>();
                object inputValues = WbWorkAuthDetails.InvokeScript("SetVal");
                dataInputList = PADDataManager.DataUtil.WorkAuthorizationUtils.GetInputTextValues(inputValues.ToString());

                dataInputList = GetManualDataInputValue(dataInputList);

                DataTable dt = SaveManualDataForDisplay(inputList, dataInputList);

                ReturnMessage<bool> result = PADDataManager.DataUtil.WorkAuthorizationUtils.SaveIntialManualData(dt);

                if (type == "Signature")                
                    GetWorkAuthorizationDetailsForReport(WorkAuthId, "Save");

                btnEmail.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Cuts each raw value at its first "name" and strips double quotes, returning a new list
        /// with the same keys. Example: the raw text 'Joe" name="txt' becomes 'Joe ', keeping the
        /// space before name. If any entry fails, the original list is returned unchanged.
        /// </summary>
        private SortedList<string, string> GetManualDataInputValue(SortedList<string, string> manualValue)
        {
            SortedList<string, string> temp = new SortedList<string, string>();
            try
            {
                foreach (string item in manualValue.Keys)
                {
                    string val = manualValue[item].ToString();
                    val = val.Replace("name", "æ");
                    string[] tempValue = val.Split('æ');
                    temp.Add(item, tempValue[0].Replace("\"", ""));
                }
                return temp;

            }
            catch (Exception ex)
            {
                ex.LogThis();
                return manualValue;

            }
        }

        /// <summary>
        /// Builds rows for SaveIntialManualData by matching each inputList id against the browser
        /// value keys with any "##" removed. Example: inputList {"txtIdabc": "##Name##"} and values
        /// {"##txtIdabc##": "Joe"} give one row with Id "##txtIdabc##", KEY "Name" and VALUE "Joe",
        /// plus the current template, loss number and franchise. The nested loop costs the product
        /// of both list sizes, and ids with no matching value produce no row.
        /// </summary>
        private DataTable SaveManualDataForDisplay(SortedList<string, string> inputTextId, SortedList<string, string> inputValue)
        {
            try
            {
                // With no distinct tags it clears StatusOfManualData and returns null.
                if (DistinctManualData.Length == 0)
                {
                    StatusOfManualData = false;
                    return null;
                }
                DataTable dt = new DataTable();
                dt.Columns.Add("Id", typeof(string));
                dt.Columns.Add("TemplateId", typeof(string));
                dt.Columns.Add("JobNo", typeof(string));
                dt.Columns.Add("Franchise", typeof(string));
                dt.Columns.Add("KEY", typeof(string));
                dt.Columns.Add("VALUE", typeof(string));
                DataRow dr = dt.NewRow();
                foreach (string id in inputTextId.Keys)
                {
                    if (id == "")
                    { continue; }
                    foreach (string input in inputValue.Keys)
                    {
                        if (input == "") continue;
                        if (id.Trim() == input.Replace("##", "").Trim())
                        {
                            dr["Id"] = input.Trim();
                            dr["TemplateId"] = WorkAuthId;
                            dr["JobNo"] = LossNo;
                            dr["Franchise"] = FranchiseId;
                            dr["KEY"] = inputTextId[id].Replace("##", "").Trim();
                            dr["VALUE"] = inputValue[input];

                            dt.Rows.Add(dr);
                            dr = dt.NewRow();
                        }
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return null;
            }
        }

        /// <summary>
        /// Splits a '|' separated checkbox string, e.g. "a,true|b,false", into the entries
        /// SaveDynamicChkBoxData reads.
        /// </summary>
        private string[] ReturnChkData(string str)
        {
            return str.Split('|');
        }

        /// <summary>
        /// Expects entries like "chk1,true". Id and KEY both take the part before the comma, and
        /// VALUE is 1 when the part after it is exactly "true", otherwise 0. An entry with no comma
        /// throws on keyValue[1], which makes the whole call return null; empty entries are
        /// skipped.
        /// </summary>
        private DataTable SaveDynamicChkBoxData(string[] chkVal)
        {
            try
            {
                if (chkVal.Length == 0)
                {
                    return null;
                }
                DataTable dt = new DataTable();
                dt.Columns.Add("Id", typeof(string));
                dt.Columns.Add("TemplateId", typeof(string));
                dt.Columns.Add("JobNo", typeof(string));
                dt.Columns.Add("Franchise", typeof(string));
                dt.Columns.Add("KEY", typeof(string));
                dt.Columns.Add("VALUE", typeof(string));

                DataRow dr = dt.NewRow();

                foreach (string item in chkVal)
                {
                    if (item == "") continue;

                    string[] keyValue = item.Split(',');

                    dr["Id"] = keyValue[0].ToString().Trim();
                    dr["TemplateId"] = WorkAuthId;
                    dr["JobNo"] = LossNo;
                    dr["Franchise"] = FranchiseId;
                    dr["KEY"] = keyValue[0].ToString().Trim();
                    dr["VALUE"] = (keyValue[1].ToString() == "true") ? 1 : 0;
                    dt.Rows.Add(dr);
                    dr = dt.NewRow();
                }
                return dt;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return null;
            }
        }

        /// <summary>
        /// Runs the same scan as GetManualDataList but for "[[" ... "]]": "x [[A]] y [[B]]" gives
        /// ["A", "B"]. An unmatched "[[" stops the scan, and blank names are skipped.
        /// </summary>
        public List<string> GetCheckBoxList(string templateBody)
        {
            List<string> chkList = new List<string>();
            try
            {
                int startIndexPosition = 0;

                while (startIndexPosition < templateBody.Length)
                {
                    startIndexPosition = templateBody.IndexOf("[[", startIndexPosition);
                    if (startIndexPosition == -1)
                    {
                        break;
                    }
                    int TempStart = startIndexPosition + 2; // 2 for "[["
                    startIndexPosition = templateBody.IndexOf("]]", TempStart);
                    if (startIndexPosition == -1)
                    {
                        break;
                    }
                    int TempEnd = (startIndexPosition) - (TempStart);
                    startIndexPosition = startIndexPosition + 2;
                    try
                    {
                        string data = templateBody.Substring(TempStart, TempEnd);
                        if (data != null && !data.Trim().Equals(""))
                            chkList.Add(data);
                    }
                    catch (Exception ex) {
                        ex.LogThis();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return chkList;
        }

        /// <summary>
        /// Replaces each "[[KEYCODE]]" with a checkbox whose id is the key code. It is checked only
        /// when the saved value trims to exactly "True", so "true" or "1" render unchecked.
        /// Duplicate key codes make SortedList.Add throw, and nothing here catches it.
        /// </summary>
        public string TemplateWithReplaceChkBoxFromDataBase(string body, DataTable manualData)
        {
            SortedList<string, string> sortregisterHash = new SortedList<string, string>();
            string chkBox = null;
            string valueOfChkBox = null;

            foreach (DataRow dr in manualData.Rows)
            {
                sortregisterHash.Add("[[" + dr["KEYCODE"].ToString() + "]]", dr["VALUE"].ToString());
            }
            foreach (string key in sortregisterHash.Keys)
            {
                if (sortregisterHash[key].Trim() == "True")
                {
                    valueOfChkBox = key.Replace("[[", "");
                    valueOfChkBox = valueOfChkBox.Replace("]]", "");
                    chkBox = "<INPUT type=\"checkbox\" id=\"" + valueOfChkBox + "\" name=\"dynamicChkBox\"  type=\"dynamicChkBox\" CHECKED ></INPUT>";
                    body = body.Replace(key, chkBox);
                }
                else
                {
                    valueOfChkBox = key.Replace("[[", "");
                    valueOfChkBox = valueOfChkBox.Replace("]]", "");
                    chkBox = "<INPUT type=\"checkbox\" id=\"" + valueOfChkBox + "\" name=\"dynamicChkBox\" type=\"dynamicChkBox\" ></INPUT>";
                    body = body.Replace(key, chkBox);
                }
            }
            sortregisterHash.Clear();
            return body;
        }

        /// <summary>
        /// Turns the listed "[[id]]" markers into unchecked checkboxes; an empty list returns the
        /// body as it is.
        /// </summary>
        private string ReplaceBodyForChkBox(string body, List<string> chk)
        {
            if (chk.Count <= 0)
                return body;

            string dynamicChkBox = null;

            foreach (string item in chk)
            {
                if (item == "") continue;
                string chkData = "[[" + item + "]]";
                dynamicChkBox = "<INPUT type=\"checkbox\" id=\"" + item + "\" name=\"dynamicChkBox\" type=\"dynamicChkBox\" ></INPUT>";
                body = body.Replace(chkData, dynamicChkBox);

            }
            return body;
        }

        private PADViewModel.ContactEmailModel _emailModel = null;
        /// <summary>
        /// Created on first read using the current Loss, so Loss must be set before then; later
        /// changes to Loss do not rebuild it.
        /// </summary>
        public PADViewModel.ContactEmailModel EmailModel
        {
            get
            {
                _emailModel = _emailModel ?? new PADViewModel.ContactEmailModel(Loss, PADDataManager.DataUtil);
                return _emailModel;
            }
        }

        /// <summary>
        /// Requires an internet connection. On success it reports this and reloads the initial
        /// page; otherwise the returned text is shown as info.
        /// </summary>
        private void btnDownLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);
                    return;
                }

                var result = PADDataManager.DataUtil.DownLoadDataUtil.DownloadWorkAuthDetail();

                if (result.Status)
                {
                    OnInvokeMessage(Application.Current.Resources["rKeyworkauthdownloadedsuccess"] as string, MessageSensitivity.Info);
                    InitialLoadReport();
                }
                else
                    OnInvokeMessage(result.TextMessage, MessageSensitivity.Info);


            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// E-mails the given file to the loss owner's address with a short HTML greeting; nothing
        /// is sent when Loss.Email is empty.
        /// </summary>
        private void SendNotificationMail(string pdfpath)
        {
            if (!string.IsNullOrEmpty(Loss.Email))
            {
                StringBuilder strBody = new StringBuilder();
                strBody.AppendFormat("Hi <b>{0}</b>,<br/><p>", Loss.OwnerName);
                strBody.AppendFormat("Please find the attached <b>Work Authorization</b> that you have accepted.<br/><br/></p>");
                strBody.AppendFormat("Thanks<br/>");
                strBody.Append("<b>TORRERIO Notification Service</b>");

                Utils.SendEmail(Loss.Email, strBody.ToString(), pdfpath);
            }
        }

        /// <summary>
        /// Prepares the e-mail panel. It loads stored e-mails for this loss and the current
        /// template, enables resend when any is checked, and sets the subject to the owner name,
        /// followed by " : " and the work name when the template record exists. With a template id
        /// whose record is missing, the subject keeps its previous text.
        /// </summary>
        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            string templateId = PADDataManager.DataUtil.WorkAuthorizationUtils.CurrentTemplateId;
            string lossId = Loss.GlobalId;

            WOEmails = GetEmails(lossId, templateId);
            lvEmails.DataContext = WOEmails;

            btnResend.IsEnabled = WOEmails.Any(item => item.IsChecked);

            if (!string.IsNullOrEmpty(templateId))
            {
                PredictADry.BizLogic.WorkAuthType workAuthType = new PredictADry.BizLogic.WorkAuthType(templateId, PADDataManager.DataUtil.DBFactory);

                if (workAuthType.IsExists)
                    txtSubject.Text = Loss.OwnerName + " : " + workAuthType.Row.WORK_NM;

            }
            else
                txtSubject.Text = Loss.OwnerName;

            txtBody.SetText(string.Empty);

            EmailModel.ResetSavedTemplates();
        }

        /// <summary>
        /// Null until btnEmail_Click first runs; resend and delete check for that.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<WOEmailItem> WOEmails
        {
            get;
            set;
        }

        /// <summary>
        /// Sends a new e-mail. When no signed work authorization is selected the user is asked
        /// first; only an explicit No stops, and closing the prompt (null) carries on.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!EmailModel.IsAnyEmailSelected)
                {
                    bool? confirmation = wndMessageBox.Instance.ShowConfirm("You haven't selected any Signed Work Authorization, do you want to continue?");
                    if (confirmation.HasValue && !confirmation.Value) return;
                }

                try
                {
                    string templateId = this.GetTemplateList();

                    // The checked To addresses are held in fromEmail while toEmail stays empty. By
                    // position they reach SendEmail's tTo and tFrom and GetEmailItem's emailTo and
                    // emailFrom, so the stored item's EmailTo holds the To list, which resend
                    // passes back the same way.
                    string fromEmail = SetEmailString(_emailModel.SelectedListTo);

                    string toEmail = "";

                    string ccEmail = SetEmailString(_emailModel.SelectedListCC);

                    string bccEmail = SetEmailString(_emailModel.SelectedListBCC);

                    string subText = txtSubject.Text;

                    string body = txtBody.GetText();

                    ReturnMessage<bool> result;

                    // Offline, the e-mail is saved as not sent and added to the list so it can be
                    // resent later; the body text is kept because this branch returns early.
                    if (!Utils.IsConnectedToInternet)
                    {
                        OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);

                        var workEmail = PADDataManager.DataUtil.WorkAuthorizationUtils.SaveEmails(Loss.GlobalId, templateId, toEmail, fromEmail, subText, ccEmail, bccEmail, body, false);

                        WOEmails.Add(GetEmailItem(workEmail, toEmail, fromEmail, ccEmail, bccEmail, subText, body, System.DateTime.Now, templateId, false));

                        return;
                    }

                    // Online sends are made with requiresResend true. If sending fails but the
                    // result carries a WorkAuthEmail in Tag, that e-mail is listed as not sent.
                    result = SendEmail(templateId, toEmail, fromEmail, ccEmail,bccEmail, subText, body, true);

                    if (result.Status)
                    {
                        wndMessageBox.Instance.ShowMessage(this, "Message sent successfully");
                    }
                    else
                    {
                        wndMessageBox.Instance.ShowError(this, result.TextMessage);

                        var workEmail = result.Tag as PredictADry.BizLogic.WorkAuthEmail;

                        if (workEmail != null)
                        {
                            WOEmails.Add(GetEmailItem(workEmail, toEmail, fromEmail, ccEmail, bccEmail, subText, body, System.DateTime.Now, templateId, false));

                        }

                    }

                    txtBody.SetText(string.Empty);
                }
                catch (Exception ex)
                {
                    OnInvokeMessage(string.Format("Error Sending mail {0}", ex.Message), MessageSensitivity.Error);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private string GetTemplateList()
        {
            return EmailModel.GetSelectedTemplate();
        }

        /// <summary>
        /// Joins the checked addresses with commas in list order. With [a (checked), b, c
        /// (checked)] the array holds a and c, and joining its first two slots gives "a,c"; with
        /// none checked the result is "".
        /// </summary>
        private string SetEmailString(ObservableCollection<PADViewModel.ContactEmail> elist)
        {
            var emails = new string[elist.Count];

            int index = 0;

            foreach (PADViewModel.ContactEmail email in elist)
            {
                if (email.IsChecked)
                {
                    emails[index] = email.EmailId;
                    index++;
                }
            }

            return string.Join(",", emails, 0, index);
        }

        /// <summary>
        /// The parameters run tFrom then tTo, and every caller fills them by position.
        /// </summary>
        private ReturnMessage<bool> SendEmail(string templateId, string tFrom, string tTo, string tCC,string tBCC, string tSub, string tBody, bool requiresResend)
        {
            return PADDataManager.DataUtil.DownLoadDataUtil.UploadWorkAuthorization(Loss.GlobalId, tFrom, tTo, tCC, tBCC, tSub, tBody, templateId, requiresResend);
        }

        /// <summary>
        /// Resends every checked item with requiresResend false and updates each item's SendStatus,
        /// then shows the first failure's text or a single success message. Nothing happens when
        /// the list was never loaded or nothing is checked.
        /// </summary>
        private void btnResend_Click(object sender, RoutedEventArgs e)
        {
            if (WOEmails != null)
            {
                bool anyChecked = WOEmails.Any(item => item.IsChecked);
                if (anyChecked)
                {
                    List<ReturnMessage<bool>> listResult = new List<ReturnMessage<bool>>();
                    foreach (WOEmailItem email in WOEmails.Where(item => item.IsChecked))
                    {
                        var results = SendEmail(email.TemplateIds, email.EmailFrom, email.EmailTo, email.EmailCC, email.EmailBCC, email.Subject, email.Body, false);

                        listResult.Add(results);

                        email.SendStatus = results.Status;
                        
                    }

                    var result = listResult.FirstOrDefault(item => item.Status == false);
                    if (result != null)
                        wndMessageBox.Instance.ShowError(this, result.TextMessage);
                    else
                        OnInvokeMessage("All Emails are sent successfully", MessageSensitivity.Info);
                }
            }
        }

        /// <summary>
        /// Deactivates the stored record of each checked e-mail and removes the item from the list.
        /// Removal is done in a second pass because removing from an ObservableCollection while
        /// enumerating it through Where throws InvalidOperationException. Checked items without a
        /// CurrentEmail stay in the list.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (WOEmails != null)
            {
                bool anyChecked = WOEmails.Any(item => item.IsChecked);
                if (anyChecked)
                {
                    List<WOEmailItem> items = new List<WOEmailItem>();

                    foreach (WOEmailItem email in WOEmails.Where(item => item.IsChecked))
                    {
                        var workEmail = email.CurrentEmail;
                        if (workEmail != null)
                        {
                            workEmail.Deactivate();
                            items.Add(email);
                        }

                    }

                    foreach (WOEmailItem email in items)
                    {
                        try
                        {
                            WOEmails.Remove(email);
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each stored e-mail of the loss and template in a WOEmailItem, turning a DBNull
        /// EMAIL_TS into DateTime.MinValue. Each item's PropertyChanged is hooked so that checking
        /// or unchecking updates the resend button. On error, the items gathered so far are
        /// returned.
        /// </summary>
        private ObservableCollection<WOEmailItem> GetEmails(string lossId, string templateId)
        {
            ObservableCollection<WOEmailItem> items = new ObservableCollection<WOEmailItem>();
            try
            {
                var emails = PADDataManager.DataUtil.WorkAuthorizationUtils.GetEmails(Loss.GlobalId, templateId);

                foreach (PredictADry.BizLogic.WorkAuthEmail email in emails)
                {
                    DateTime timestamp = DateTime.MinValue;
                    if (email.Row["EMAIL_TS"] != System.DBNull.Value)
                        timestamp = email.Row.EMAIL_TS;

                    var item = GetEmailItem(email, email.Row.EMAIL_FROM, email.Row.EMAIL_TO, email.Row.EMAIL_CC, email.Row.EMAIL_BCC, email.Row.EMAIL_SUB_TX, email.Row.EMAIL_BODY, timestamp, email.Row.TemplateIds, email.Row.SEND_STATUS);
                    items.Add(item);

                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
                }
                return items;
            }
            catch(Exception ex)
            {
                ex.LogThis();
                return items;
            }
        }

        /// <summary>
        /// CurrentEmail is the stored record that btnDelete_Click deactivates.
        /// </summary>
        private WOEmailItem GetEmailItem(PredictADry.BizLogic.WorkAuthEmail currentEmail, string emailFrom, string emailTo, string cc, string bcc, string subtext, string body, DateTime timestamp, string templateIds,bool sendStatus)
        {
            return new WOEmailItem { CurrentEmail = currentEmail,EmailFrom = emailFrom, EmailCC=cc, EmailBCC=bcc, EmailTo = emailTo, Subject = subtext, Body = body, TemplateIds = templateIds, TimeStamp = timestamp,  SendStatus = sendStatus};
        }

        /// <summary>
        /// Builds an item with no stored record; btnDelete_Click cannot deactivate or remove such
        /// an item.
        /// </summary>
        private WOEmailItem GetEmailItem(string emailFrom, string emailTo, string cc, string bcc, string subtext, string body, DateTime timestamp, string templateIds, bool sendStatus)
        {
            return GetEmailItem(null, emailFrom, emailTo, cc, bcc, subtext, body, timestamp, templateIds, sendStatus);
        }

        /// <summary>
        /// Any property change on any item recomputes whether resend is enabled.
        /// </summary>
        void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            btnResend.IsEnabled = WOEmails.Any(item => item.IsChecked);
        }

        /// <summary>
        /// When the typed address passes IsEmail, it is added to the given recipient list and the
        /// box is cleared; otherwise an error is raised and the text stays. Uses _emailModel
        /// directly, so EmailModel must already have been read.
        /// </summary>
        private void AddEmail(TextBox txtemail, ObservableCollection<PADViewModel.ContactEmail> SelectedList)
        {
            string strEmail = txtemail.Text;
            bool valid = ZenveTo.Common.Utils.Validation.IsEmail(strEmail);
            if (valid)
            {
                _emailModel.AddContacts(strEmail, SelectedList);
                txtemail.Text = "";
            }
            else
                OnInvokeMessage("Not a valid email ID", MessageSensitivity.Error);
        }

        /// <summary>
        /// Clears subject and body and closes the popup; the recipient lists are left as they are.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            txtSubject.Text = string.Empty;
            txtBody.SetText(string.Empty);
            pupEmail.IsOpen = false;
        }

        /// <summary>
        /// Moves contacts from the To, CC and BCC lists back to the contact list; TransferContacts
        /// decides which contacts move.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailModel.TransferContacts(EmailModel.SelectedListTo, EmailModel.Emails);

                EmailModel.TransferContacts(EmailModel.SelectedListCC, EmailModel.Emails);

                EmailModel.TransferContacts(EmailModel.SelectedListBCC, EmailModel.Emails);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// With "new mail" checked, the address typed in txtNewItemTo is validated and added to the
        /// To list; otherwise contacts are moved from Emails into it.
        /// </summary>
        private void btnTo_Click(object sender, RoutedEventArgs e)
        {
            if (rbNewMail.IsChecked == true)
                AddEmail(txtNewItemTo, EmailModel.SelectedListTo);
            else
                EmailModel.TransferContacts(EmailModel.Emails, EmailModel.SelectedListTo);
        }

        /// <summary>
        /// Same as btnTo_Click for the CC list, reading the same txtNewItemTo box.
        /// </summary>
        private void btnCC_Click(object sender, RoutedEventArgs e)
        {
            if (rbNewMail.IsChecked == true)
                AddEmail(txtNewItemTo, EmailModel.SelectedListCC);
            else
                EmailModel.TransferContacts(EmailModel.Emails, EmailModel.SelectedListCC);
        }

        /// <summary>
        /// Same as btnTo_Click for the BCC list, again reading txtNewItemTo.
        /// </summary>
        private void btnBCC_Click(object sender, RoutedEventArgs e)
        {
            if (rbNewMail.IsChecked == true)
                AddEmail(txtNewItemTo, EmailModel.SelectedListBCC);
            else
                EmailModel.TransferContacts(EmailModel.Emails, EmailModel.SelectedListBCC);
        }
    }
}
