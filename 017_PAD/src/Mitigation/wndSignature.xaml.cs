/*
 * Hosts a WinForms panel inside a WPF window, where a signature is drawn on a freehand control
 * and, when requested, stored as a work authorization signature with its sketch lines. On load,
 * the window replays a stored signature read-only when SaveSignGuid is non-empty. Otherwise it
 * leaves the pad editable with Clear and Save shown. Saving goes through the shared
 * WorkAuthorizationUtils object in a fixed order: a template, a signature record, a sketch name,
 * then one sketch detail per drawn stroke, each step using the GUID returned by the one before.
 * Results are left in the public properties IsSignatureAdded, SaveSignGuid and WorkAuthStoreId.
 */
using System;
using System.Drawing;
using System.Windows;
using PAD.DataAccessors;
using PredictADry.BizLogic;
using System.Windows.Controls;
using Panel = System.Windows.Forms.Panel;
using Pen = System.Drawing.Pen;
using System.Windows.Forms;
using DataAccessors = PAD.DataAccessors;

namespace PAD.Mitigation
{
    using Loss = PredictADry.BizLogic.Loss;

    public partial class wndSignature 
    {

      
        /// <summary>
        /// WinForms panel hosted in wfhSignature. Its size must be set before SketchFreehandDraw is
        /// first read, because the drawing control copies the panel's size only once, when it is
        /// created.
        /// </summary>
        private readonly Panel pnlsignature = new Panel();
        /// <summary>
        /// Shared pen: LoadSavedSignature sets it from each stored stroke's color, while
        /// SaveSignatureData resets it to black, so every saved stroke is recorded with the color
        /// "0,0,0".
        /// </summary>
        private Pen oColorPen = new Pen(System.Drawing.Color.Black);

        /// <summary>
        /// Read through the data manager on every access, so every method here acts on the state
        /// held by PADDataManager.DataUtil, including the rows selected by SetCurrentRow.
        /// </summary>
        private static WorkAuthorizationUtils WorkAuthorizationUtils
        {
            get { return DataAccessors.PADDataManager.DataUtil.WorkAuthorizationUtils; }
        }

        public wndSignature()
        {
            InitializeComponent();
            // The style dictionary is merged only when one is returned; a null result leaves the
            // window's own resources as they are.
            var dictionary = DataAccessors.Utils.GetStyleResource();
            if (dictionary != null)
                Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// Each GUID string is trimmed, so a null argument throws here. An empty saveSignGuid marks
        /// a window with no stored signature to replay, and status decides whether Save writes
        /// anything at all.
        /// </summary>
        public wndSignature(string signId, string relGuid, string saveSignGuid, string wathGuid, bool status, Loss loss,string workauthDetail)
            : this()
        {
            SignId = signId.Trim();
            RelGuid = relGuid.Trim();
            WathGuid = wathGuid.Trim();
            SaveSignGuid = saveSignGuid.Trim();
            IsSignatureSave = status;
            WorkAuthDetails = workauthDetail;
            CurrentLoss = loss;
            IsSignatureAdded = false;
            WorkAuthUserName = string.Empty;
        }

        public string SignId { get; set; }

        public string RelGuid { get; set; }
        public string WathGuid { get; set; }
        public string WorkAuthDetails { get; set; }

        public string SaveSignGuid { get; set; }

        public bool IsSignatureSave { get; set; }
        public bool IsSignatureAdded { get; set; }

        public Loss CurrentLoss { get; set; }

        public string WorkAuthId { get; set; }

        public string WorkAuthUserName { get; set; }
        public bool IsRejectionPanel { get; set; }


        
        /// <summary>
        /// Sizes and hosts the panel before SaveSignatureLoad, so the drawing control created
        /// during loading gets the 440 by 158 size. Any exception here is swallowed without
        /// logging.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowsFormHostWebBrowser();
                pnlsignature.Focus();
                this.SaveSignatureLoad(this.RelGuid);
                // The signatory name box is shown only for a rejection; its text is read in
                // btnSave_Click.
                if (IsRejectionPanel) spSignatory.Visibility = System.Windows.Visibility.Visible;
            }
            catch
            {
                //ignored
            }
        }

        private void WindowsFormHostWebBrowser()
        {
            this.pnlsignature.Height = 158;
            this.pnlsignature.Width = 440;
            this.wfhSignature.Child = pnlsignature;
        }

        /// <summary>
        /// Selects relGuid as the current signature relation. With a stored signature GUID, it
        /// selects that signature, grays the pad, replays its strokes and locks it; with an empty
        /// GUID, the pad stays editable.
        /// </summary>
        private void SaveSignatureLoad(string relGuid)
        {
            try
            {
                ClearSignature();
                ClearFreehandSignature();
                WorkAuthorizationUtils.WorkSigRelations.SetCurrentRow(relGuid);
                if (!SaveSignGuid.Equals(""))
                {
                    WorkAuthorizationUtils.WorkAuthSignatures.SetCurrentRow(SaveSignGuid);
                    WorkAuthorizationUtils.SketchName = null;
                    WorkAuthorizationUtils.SavedSketchDetail = null;
                    SketchFreehandDraw.setBackgroundColor(System.Drawing.Color.LightGray);
                    LoadSavedSignature();
                    ControlsEnabeling(false);
                }
                else
                {
                    ControlsEnabeling(true);
                }
                pnlsignature.Refresh();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void ClearSignature()
        {
            try
            {

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        public string WorkAuthStoreId { get; set; }

        /// <summary>
        /// true enables drawing and shows Clear and Save; false disables the panel and collapses
        /// both buttons, so they take no layout space.
        /// </summary>
        private void ControlsEnabeling(bool status)
        {
            try
            {
                if (status)
                {
                    pnlsignature.Enabled = status;
                    btnClear.Visibility = System.Windows.Visibility.Visible;
                    btnSave.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    pnlsignature.Enabled = status;
                    btnClear.Visibility = System.Windows.Visibility.Collapsed;
                    btnSave.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Replays each saved sketch detail: COLOR holds "R,G,B", and POINTS holds "x,y" pairs
        /// separated by '$', drawn as consecutive line segments. A parse failure stops the replay
        /// and is logged, leaving the strokes drawn so far on the pad.
        /// </summary>
        private void LoadSavedSignature()
        {
            try
            {
                try
                {
                    String strSketchName = WorkAuthorizationUtils.SketchName.Row.SKETCH_NM;

                    for (int i=0; i < WorkAuthorizationUtils.SavedSketchDetail.Count; i++)
                    {
                        SketchDetail thisSketchDetail = WorkAuthorizationUtils.SavedSketchDetail[i];

                        String[] strColor = thisSketchDetail.Row.COLOR.Split(Convert.ToChar(','));

                        oColorPen.Color = System.Drawing.Color.FromArgb(Convert.ToInt32(strColor[0]), Convert.ToInt32(strColor[1]), Convert.ToInt32(strColor[2]));
                        SketchFreehandDraw.ColorofPen(oColorPen);

                        String[] strSketchPoints = thisSketchDetail.Row.POINTS.Split(Convert.ToChar("$"));

                        // The last split element is never used as an endpoint. For "10,20$30,40$",
                        // the split gives three elements, the third empty, so x runs only at 1 and
                        // draws one line from (10,20) to (30,40).
                        for (int x = 1; x < strSketchPoints.Length - 1; x++)
                        {

                            SketchFreehandDraw.DrawLine(Convert.ToInt32(strSketchPoints[x - 1].Split(Convert.ToChar(','))[0]),
                                                        Convert.ToInt32(strSketchPoints[x - 1].Split(Convert.ToChar(','))[1]),
                                                        Convert.ToInt32(strSketchPoints[x].Split(Convert.ToChar(','))[0]),
                                                        Convert.ToInt32(strSketchPoints[x].Split(Convert.ToChar(','))[1]));
                        }
                    }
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
        }
        /// <summary>
        /// Stores the drawn signature. If SaveWorkAuthSignature fails, its message is shown and
        /// nothing further is written; any exception is logged and shown as a message box.
        /// </summary>
        private void SaveSignatureData()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                
                // The loss rows used below come from LossExplorer's current row, while the
                // template is keyed by the CurrentLoss passed to the constructor.
                Loss currentLoss = DataAccessors.PADDataManager.DataUtil.LossExplorer.Losses.CurrentRow;
                WorkAuthorizationUtils.WorkAuthDetails = null;
                WorkAuthorizationUtils.WorkSigRelations = null;
                WorkAuthorizationUtils.SetCurrentWorkAuthType(this.WathGuid);
                // WorkSigRelations is used right after being set to null, so the
                // WorkAuthorizationUtils getter must supply it again for this call to succeed.
                WorkAuthorizationUtils.WorkSigRelations.SetCurrentRow(RelGuid);
                var currentRow = WorkAuthorizationUtils.WorkSigRelations.CurrentRow;
                var dRow = WorkAuthorizationUtils.SignatureDetails.CurrentRow;
                string strWorkAuthData = WorkAuthDetails;
                string strSaveWorkAuthTemplateGUID = WorkAuthorizationUtils.SaveWorkAuthTemplate(CurrentLoss.GlobalId, WathGuid, strWorkAuthData);
                string relGuid = string.Empty;
                string signTypeGuid = string.Empty;
                // With no current relation row, empty relation and sign type GUIDs are passed on
                // to SaveWorkAuthSignature.
                if (currentRow != null)
                {
                    relGuid = currentRow.Row.GUID_TX;
                    signTypeGuid = currentRow.Row.SIGN_TYPE_GUID;
                }
                WorkAuthStoreId = strSaveWorkAuthTemplateGUID;
                var saveSketchName = WorkAuthorizationUtils.SaveWorkAuthSignature(currentLoss.Row.GUID_TX, relGuid, signTypeGuid, currentLoss.Row.FRANID, currentLoss.Row.PRI_ACCT_CD, strSaveWorkAuthTemplateGUID);
                if (saveSketchName.Status)
                {
                    var signName = dRow.SIG_NM;
                    var noteType = "WORKAUTH";
                    var saveWorkAuthSignatureGUID = saveSketchName.ReturnValue;
                    // A rejection names the sketch after the work authorization type with
                    // "-Rejected" appended, so "X" becomes "X-Rejected". It uses the cancelled
                    // note type and does not select the new signature row.
                    if (IsRejectionPanel)
                    {
                        signName = WorkAuthorizationUtils.CurrentWorkAuthType.WorkAuthorizationName;
                        signName += "-Rejected";
                        noteType = "CANCELLED-WORKAUTH";

                    }
                    else
                    {
                    WorkAuthorizationUtils.WorkAuthSignatures = null;
                        WorkAuthorizationUtils.WorkAuthSignatures.SetCurrentRow(saveWorkAuthSignatureGUID);
                    }
                    var saveSketchName1 = WorkAuthorizationUtils.SaveSketchName(currentLoss.Row.GUID_TX, saveWorkAuthSignatureGUID, noteType, signName, WorkAuthUserName);
                    // SaveSignGuid now holds the new signature GUID, the value SaveSignatureLoad
                    // tests to decide on a read-only replay.
                    SaveSignGuid = saveSketchName.ReturnValue;
                    if (saveSketchName1.Status)
                    {
                        WorkAuthorizationUtils.SketchNames.SetCurrentRow(saveSketchName1.ReturnValue);

                        String[] strPoints = null;
                        String[] strDetails = null;

                        // DrawingsDetails is read as strokes separated by '*', each "id#points".
                        // The element after the last '*' is never saved, so for "1#10,20$30,40$*"
                        // only one detail, with id 1, is written.
                        strPoints = SketchFreehandDraw.DrawingsDetails.Split(Convert.ToChar('*'));

                        for (int i = 0; i <= strPoints.Length - 2; i++)
                        {
                            strDetails = strPoints[i].Split(Convert.ToChar('#'));
                            try
                            {
                                oColorPen.Color = System.Drawing.Color.Black;
                            }
                            catch
                            {
                                // ignored
                            }
                            // strDetails[0] must parse as Int64 and strDetails[1] must exist. A
                            // malformed stroke throws into the outer catch, which logs and shows
                            // it, while strokes already saved stay saved.
                            WorkAuthorizationUtils.SaveSketchDetail(currentLoss.Row.GUID_TX, saveSketchName1.ReturnValue, Convert.ToInt64(strDetails[0]),
                                                                   oColorPen.Color.R.ToString() + "," + oColorPen.Color.G.ToString() + "," + oColorPen.Color.B.ToString(),
                                                                   strDetails[1].ToString());

                        }

                    }

                    // Reached whenever the signature record was saved, even if SaveSketchName
                    // failed, since that status only guards the stroke details; the pad is then
                    // locked and IsSignatureAdded set.
                    AfterSave(saveSketchName.ReturnValue);
                    IsSignatureAdded = true;
                    System.Windows.Forms.Cursor.Current = Cursors.Default;

                }
                else
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                    System.Windows.Forms.MessageBox.Show(saveSketchName.TextMessage, "TORRERIO ERROR MESSAGE");

                }

            }
            catch (Exception ex)
            {
                ex.LogThis();
                System.Windows.Forms.MessageBox.Show(ex.Message, "TORRERIO ERROR MESSAGE");
            }
            finally
            {
                // Restores the cursor on every path, including exceptions.
                System.Windows.Forms.Cursor.Current = Cursors.Default;   
            }

        }


        private void AfterSave(string workauthSignatureGuid)
        {
            try
            {
                ControlsEnabeling(false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// An empty DrawingsDetails keeps the window open with a prompt. Otherwise, the window
        /// closes whether or not saving was requested or succeeded, because SaveSignatureData
        /// handles its own errors.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(SketchFreehandDraw.DrawingsDetails))
                {
                    System.Windows.MessageBox.Show("Please sign before you save");
                }
                else
                {
                    // An empty signatory box leaves WorkAuthUserName as it was, an empty string
                    // when set by the constructor.
                    if (IsRejectionPanel && !string.IsNullOrEmpty(txtSignatory.Text))
                    {
                        WorkAuthUserName = txtSignatory.Text;
                    }
                    if (IsSignatureSave)
                    {
                        SaveSignatureData();
                    }
                    Close();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            ClearSignature();
            ClearFreehandSignature();
        }

        /// <summary>
        /// Clearing IsSignatureSave before closing leaves the flag false after the window is
        /// dismissed this way.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            IsSignatureSave = false;
            Close();
        }




        #region SketchArea
        private BFSignatureControls.ImageUtils.CImageControl _signature;

        /// <summary>
        /// Created on first access, added to the panel, sized to it and given a black pen of width
        /// 3; later reads return the same instance. On load, the first access comes from
        /// ClearFreehandSignature.
        /// </summary>
        private BFSignatureControls.ImageUtils.CImageControl SketchFreehandDraw
        {
            get
            {
                if (_signature == null)
                {

                    _signature = new BFSignatureControls.ImageUtils.CImageControl();
                    this.pnlsignature.Controls.Add(_signature);
                    _signature.Size = pnlsignature.Size;
                    _signature.SignatureUpdate += _signature_SignatureUpdate;
                    var col = new Pen(System.Drawing.Color.Black);

                    col.Width = 3;
                    _signature.ColorofPen(col);

                }
                return _signature;
            }
        }

        void _signature_SignatureUpdate(object sender, EventArgs e)
        {
            try
            {
                UpdateSignatureDetails();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Every SignatureUpdate event empties the control's Lines collection; DrawingsDetails is
        /// not touched here.
        /// </summary>
        private void UpdateSignatureDetails()
        {
            try
            {
                SketchFreehandDraw.Lines.Clear();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }


        /// <summary>
        /// Resets the line count and DrawingsDetails to empty, the state btnSave_Click treats as
        /// unsigned, then clears the drawing.
        /// </summary>
        private void ClearFreehandSignature()
        {
            try
            {
                SketchFreehandDraw.TotalLineCount = 0;
                SketchFreehandDraw.DrawingsDetails = "";
                SketchFreehandDraw.Clear();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

        }
        #endregion

        #region SignDialog events

        /// <summary>
        /// Same effect as btnClose_Click: IsSignatureSave reads false after closing.
        /// </summary>
        private void actx_OnCancelClick(object sender)
        {
            IsSignatureSave = false;
            Close();
        }

        /// <summary>
        /// Unlike btnSave_Click, this saves without checking for an empty signature and leaves the
        /// window open.
        /// </summary>
        private void actx_OnOkClick(object sender)
        {
            try
            {
                SaveSignatureData();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion


    }
}
