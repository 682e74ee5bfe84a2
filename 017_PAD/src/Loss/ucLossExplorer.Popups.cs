/*
 * Code-behind for the loss explorer control, handling the filter radio buttons, the
 * driving-directions map, downloads of one or several losses from the server, mold notes and the
 * contact popups. A filter change stores a numeric tag in FilterTag and reloads the list, and the
 * action buttons are then shown or hidden by whether MyLosses is empty. Downloads start in the
 * options popup, whose OK button fetches either the current loss or, when IsDownloadAll is set,
 * every checked loss. Each fetch runs GetLosses on a background thread and reports to
 * OnSyncCallback. Map routing also runs off the UI thread and hands its coordinates back to the
 * page script through the dispatcher, while contact saves write the contact row and copy owner or
 * insurer details onto the parent loss.
 */
using ZenveTo.BaseClasses;
using ZenveTo.Common.Utils;
using ZenveTo.CommonUtils;
using ZenveTo.ServiceUtils;
using PAD.DataAccessors;
using PAD.Mitigation;
using PAD.Properties;
using PADViewModel;
using PredictADry.BizLogic;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;
using static PredictADry.BizLogic.PredictADryDataModel;
using System.Windows.Media;
using WPFWindow;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucLossExplorer
    /// </summary>
    public partial class ucLossExplorer : UserControl
    {
        /// <summary>
        /// Runs when a filter radio button is checked, and the button's Tag holds the filter
        /// number. All highlights are first reset to the unselected colors and only the chosen
        /// filter's label or border is then recolored, so exactly one highlight remains at the end.
        /// A null Tag converts to 0.
        /// </summary>
        private void rball_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            ResetPage();
            if (rb != null)
            {
                // Clears both search boxes so the new filter is not narrowed by an earlier search
                // text.
                this.txtSearchLoss.Text = string.Empty;
                this.txtSearchLoss1.Text = string.Empty;
                this.tbIEF.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9bcbe");
                this.tbSAS.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9bcbe");
                this.tbDC.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9bcbe");
                this.tbNYE.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9bcbe");
                this.brdexpfailed.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#3c4146");
                this.brdserverupdates.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#3c4146");
                // Tags 5 and 6 belong to the two bordered filters (export failed and server
                // updates), and tags 13 to 16 belong to the four text-block filters that are
                // recolored in the switch below.
                int tag = Convert.ToInt32(rb.Tag);
                try
                {
                    if (tag != 5)
                    {
                        if (grdexpfailed != null)
                        {
                            this.brdexpfailed.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#3c4146");
                            this.tbexpfailed.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9bcbe");
                        }
                    }
                    if (tag != 6)
                    {
                        if (grdexpfailed != null)
                        {
                            this.brdserverupdates.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#3c4146");
                            this.tbserverupdates.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#b9bcbe");
                        }
                    }
                }
                catch { }
                // FilterTag must be set and NeedContentLoading raised before ReloadContent,
                // because the reload reads them to build MyLosses. The visibility checks below
                // depend on the reloaded list.
                this.FilterTag = tag;
                this.NeedContentLoading = true;
                ReloadContent();
                // LossRange is read only after the reload, so the page label matches the filtered
                // result.
                this.tbLossPage.Text = this.LossRange;
                if (btnDownloadAll != null)
                {
                    // Download all is offered only under filter 6, and only when that filter
                    // returned at least one loss.
                    if (tag == 6 && MyLosses.Count() > 0)
                        btnDownloadAll.Visibility = Visibility.Visible;
                    else
                        btnDownloadAll.Visibility = Visibility.Collapsed;
                }
                // With an empty result there is nothing to act on, so the workflow panel and the
                // delete and download buttons are hidden.
                if (MyLosses.Count() == 0)
                {
                    spWorkFlow.Visibility = System.Windows.Visibility.Collapsed;
                    btnDeleteAll.Visibility = System.Windows.Visibility.Collapsed;
                    tbtnDelete.Visibility=System.Windows.Visibility.Collapsed;
                    btnDownloadSelected.Visibility = System.Windows.Visibility.Collapsed;
                    btnDownloadAssignedLoss.Visibility = Visibility.Collapsed;
                }
                else
                {
                    spWorkFlow.Visibility = System.Windows.Visibility.Visible;
                    btnDeleteAll.Visibility = System.Windows.Visibility.Visible;
                    tbtnDelete.Visibility = System.Windows.Visibility.Visible;
                    btnDownloadAssignedLoss.Visibility = Visibility.Visible;
                }
                // Tags 0 to 12 take the caption from the radio button's own text. Tags 13 to 16
                // use fixed captions and turn their label black. Any other tag leaves the caption
                // unchanged and the filter popup open.
                switch (tag)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                        this.btnFilterLoss.Content = "Filtered by - " + rb.Content?.ToString();
                        pupFilterLoss.IsOpen = false;
                        break;
                    case 13:
                        this.btnFilterLoss.Content = "Filtered by - Img export failed";
                        pupFilterLoss.IsOpen = false;
                        this.tbIEF.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
                        break;
                    case 14:
                        this.btnFilterLoss.Content = "Filtered by - Same as server";
                        pupFilterLoss.IsOpen = false;
                        this.tbSAS.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
                        break;
                    case 15:
                        this.btnFilterLoss.Content = "Filtered by - Device changes";
                        pupFilterLoss.IsOpen = false;
                        this.tbDC.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
                        break;
                    case 16:
                        this.btnFilterLoss.Content = "Filtered by - Not yet exported";
                        pupFilterLoss.IsOpen = false;
                        this.tbNYE.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
                        break;
                }
                // The border of filter 5 or 6 is recolored last, after every reset above, so the
                // highlight is not overwritten.
                if (tag == 5)
                    this.brdexpfailed.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff7c48");
                if (tag == 6)
                    this.brdserverupdates.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff7c48");
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the lstSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lstSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// Loads the supplied losses into the list, then lets ShowNoLossMsg react to the result,
        /// for example to an empty list.
        /// </summary>
        internal void AddLossToList(List<PredictADry.BizLogic.Loss> list)
        {
            LoadContent(list);
            ShowNoLossMsg();
        }

        /// <summary>
        /// Gets the server URL.
        /// </summary>
        /// <value>
        /// The server URL.
        /// </value>
        private string ServerUri
        {
            // Caches the service URL on first use, then returns it cut just after its last slash,
            // keeping the trailing slash. For example, "a/b/Service.svc" yields "a/b/". A URL
            // without any slash yields an empty string, because LastIndexOf gives -1 and the cut
            // length becomes 0.
            get
            {
                if (string.IsNullOrEmpty(_serverurl))
                    _serverurl = PADDataManager.DataUtil.ServiceHandler.Url;
                return _serverurl.Substring(0, _serverurl.LastIndexOf("/") + 1);
            }
        }



        /// <summary>
        /// Gets the Assembly Version.
        /// </summary>
        /// <value>
        /// The Assembly Version.
        /// </value>
        public string AssemblyVersion
        {
            get
            {
                // Reports the version of the assembly that contains this control, formatted as
                // major.minor.build.revision.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }



        /// <summary>
        /// Opens the map popup and loads the directions page from the application's resources into
        /// the browser, but only when a resource stream is returned. Routing starts only when the
        /// page reports LoadCompleted, since its scripts cannot be invoked before then.
        /// </summary>
        private void OnDirectionLoadClick()
        {
            System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(new Uri("StaticFile/DirectionMap.htm", UriKind.Relative));
            if (info != null)
            {
                pupMap.IsOpen = true;
                wbGmap.NavigateToStream(info.Stream);
            }
        }


        private void wbGmap_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Draws a first route with mode 0 as soon as the page is ready, before the user picks
            // a mode.
            CallRoute(0);
        }

        /// <summary>
        /// Runs on a background thread started by CallRoute. It tries the Windows location sensor
        /// first and falls back to GeoLocation only when no sensor report was obtained. Any failure
        /// is swallowed, in which case the page's loading indicator stays on and no route is drawn.
        /// </summary>
        private void LoadMapDirections(object mode)
        {
            try
            {
                if (_currentloss != null)
                {
                    bool isSuccess = false;
                    double latitude = 30.3369;
                    double longitude = -81.6614;
                    string lorg = string.Empty;
                    try
                    {
                        // Only a report from a provider whose status is Running is used. Any
                        // exception from the sensor is ignored so that the fallback can still run.
                        Windows7.Location.LatLongLocationProvider llp = new Windows7.Location.LatLongLocationProvider(1000u);
                        if (llp.ReportStatus == Windows7.Location.ReportStatus.Running)
                        {
                            Windows7.Location.LatLongLocationReport id = llp.GetReport() as Windows7.Location.LatLongLocationReport;
                            if (id != null)
                            {
                                latitude = id.Latitude;
                                longitude = id.Longitude;
                                isSuccess = true;
                            }
                        }
                    }
                    catch { }
                    if (!isSuccess)
                    {
                        GeoLocation geoloc = new GeoLocation();
                        GeoLoc2 loc = geoloc.GetAlternativeGeoLocation();
                        latitude = Convert.ToDouble(loc.Latitude);
                        longitude = Convert.ToDouble(loc.Longitude);
                        lorg = loc.org;
                    }
                    // Script calls on the browser must run on the UI thread, so the result is sent
                    // back through Dispatch. isSuccess tells the page whether the device sensor
                    // supplied the origin, and mode is passed on unchanged from the selected
                    // travel mode.
                    this.Dispatch(() =>
                    {
                        string address = _currentloss.GetFullAddress();
                        this.wbGmap.InvokeScript("showLoading", new object[] { false });
                        this.wbGmap.InvokeScript("calcRoute", new object[] { latitude, longitude, address, mode, isSuccess });
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The travel-mode radio button's Tag is handed to the page as the route mode.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            CallRoute(rb.Tag);
        }

        /// <summary>
        /// Shows the page's loading indicator, then runs LoadMapDirections through the delegate's
        /// BeginInvoke on a thread-pool thread, so the location lookup does not block the UI. Does
        /// nothing while the browser control does not exist.
        /// </summary>
        private void CallRoute(object tag)
        {
            if (this.wbGmap != null)
            {
                this.wbGmap.InvokeScript("showLoading", new object[] { true });
                Action<object> invoker = new Action<object>(LoadMapDirections);
                invoker.BeginInvoke(tag, null, null);
            }
        }

        #region Download Code

        /// <summary>
        /// Handles OK in the download options popup. Overwrite and delete-then-download both need
        /// the loss to exist on the server, which is tested by a nonzero VERSION_ID_NB on the
        /// currently selected loss. A zero stops the download with a message. These checks and the
        /// delete run only while online.
        /// </summary>
        private void btnDownloadOk_Click(object sender, RoutedEventArgs e)
        {
            pupDownload.IsOpen = false;
            if (Utils.IsConnectedToInternet)
            {
                if (chkOverwriteData.IsChecked.Value || chkDeleteDownloadData.IsChecked.Value)
                {
                    if (PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.VERSION_ID_NB == 0)
                    {
                        wndMessageBox.Instance.ShowMessage("This loss is not present in the server.");
                        cpb.Visibility = Visibility.Collapsed;
                        return;
                    }
                }
                if (chkDeleteDownloadData.IsChecked.Value)
                {
                    // DeleteSelectedLossNoMsg can change LossId, so the value is saved and
                    // restored to keep the following download aimed at the same loss.
                    string lossid = LossId;
                    DeleteSelectedLossNoMsg();
                    LossId = lossid;
                }
            }
            // Set for both branches and even when offline. Either checkbox means server data
            // replaces local changes during the download.
            CommonDataUtils.OverwriteLocalChanges = chkOverwriteData.IsChecked.Value || chkDeleteDownloadData.IsChecked.Value;
            if (IsDownloadAll)
            {
                IsDownloadAll = false;
                cpb.Visibility = Visibility.Visible;
                DownloadSelectedLosses();
            }
            else
            {
                cpb.Visibility = Visibility.Visible;
                // Single-loss path: orphan rows are removed and the list is reloaded before the
                // background fetch of LossId for the current loss's franchise. That fetch's
                // completion is handled in OnSyncCallback.
                DataManager.DeleteOrphanRows(PADDataManager.DataUtil.DBFactory);
                LoadContent();
                List<string> list = new List<string>();
                list.Add(LossId);
                string streamLossID = LossId;
                Func<string, IEnumerable<string>, string, ReturnMessage<string, List<System.Exception>>> invoker = PADDataManager.DataUtil.LossExplorer.GetLosses;
                invoker.BeginInvoke(_currentloss.FranId, list, "G", new AsyncCallback(OnSyncCallback), null);
                OnInvokeMessage(string.Format("Getting {0} from server - Please wait...", _currentloss.OwnerName), MessageSensitivity.UserInfo);
                pupDownload.IsOpen = false;
            }
        }

        private void btnDownloadCancel_Click(object sender, RoutedEventArgs e)
        {
            cpb.Visibility = Visibility.Collapsed;
            pupDownload.IsOpen = false;
        }

        /// <summary>
        /// Requires at least one checked loss. It then marks the next OK as a multi-loss download
        /// and, after confirmation, opens the download options popup. Declining the confirmation
        /// hides the progress bar.
        /// </summary>
        private void btnDownloadSelected_Click(object sender, RoutedEventArgs e)
        {
            bool isSelected = false;
            foreach (PredictADry.BizLogic.Loss l in lstMyLosses.Items)
            {
                if (l.IsChecked)
                {
                    isSelected = true;
                    break;
                }
            }
            if (!isSelected)
            {
                OnInvokeMessage("You should select at least one item from the list before downloading any loss.", MessageSensitivity.UserInfo);
            }
            else
            {
                IsDownloadAll = true;
                bool? dr = wndMessageBox.Instance.ShowConfirm(PADResources.GetItem("rKeyretrieveloss"));
                if (dr.HasValue && dr.Value)
                {
                    pupDownload.IsOpen = true;
                }
                else
                {
                    cpb.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Fetches every checked loss with one background GetLosses call per loss, each reporting
        /// to OnSyncCallback. _currentloss is moved to each loss in turn so the progress message
        /// names its owner, and it is left on the last one. If one call fails to start, it is
        /// skipped and the remaining losses are still requested.
        /// </summary>
        private void DownloadSelectedLosses()
        {
            bool isSelected = false;
            foreach (PredictADry.BizLogic.Loss l in lstMyLosses.Items)
            {
                if (l.IsChecked)
                {
                    isSelected = true;
                    break;
                }
            }
            if (isSelected)
            {
                bool? dr = wndMessageBox.Instance.ShowConfirm(PADResources.GetItem("rKeyretrieveloss"));
                if (dr.HasValue && dr.Value)
                {
                    try
                    {
                        cpb.Visibility = Visibility.Visible;
                        IEnumerable<PredictADry.BizLogic.Loss> enumerableSelected = GetCheckedLosses();
                        List<string> franchiseId = new List<string>();
                        foreach (PredictADry.BizLogic.Loss l in enumerableSelected)
                        {
                            try
                            {
                                _currentloss = l;
                                List<string> list = new List<string>();
                                list.Add(l.GlobalId);
                                franchiseId.Add(l.FranId);
                                Func<string, IEnumerable<string>, string, ReturnMessage<string, List<System.Exception>>> invoker = PADDataManager.DataUtil.LossExplorer.GetLosses;
                                invoker.BeginInvoke(l.FranId, list, "G", new AsyncCallback(OnSyncCallback), null);
                                OnInvokeMessage(string.Format("Getting {0} from server - Please wait...", _currentloss.OwnerName), MessageSensitivity.UserInfo);
                            }
                            catch { }
                        }
                    }
                    finally
                    {
                    }
                }
                else
                {
                    // Declining the confirmation hides the progress bar that the OK handler
                    // showed.
                    cpb.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                OnInvokeMessage("You should select at least one item from the list before downloading any loss.", MessageSensitivity.UserInfo);
                cpb.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Chooses between the single-loss branch and the checked-losses branch in
        /// btnDownloadOk_Click. Both download buttons set it to true; the OK resets it.
        /// </summary>
        public bool IsDownloadAll { get => _isDownloadAll; set => _isDownloadAll = value; }

        /// <summary>
        /// Checks every loss currently in the list and opens the download options directly, without
        /// the confirmation used by btnDownloadSelected_Click. The OK handler then downloads all of
        /// them through DownloadSelectedLosses.
        /// </summary>
        private void btnDownloadAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (PredictADry.BizLogic.Loss l in lstMyLosses.Items)
                {
                    l.IsChecked = true;
                }
                IsDownloadAll = true;
                pupDownload.IsOpen = true;
            }
            catch { }
        }


        #region Mold
        /// <summary>
        /// Loads a fresh copy of the current loss from the database by GlobalId and saves the mold
        /// flag on it. It then copies the flag onto the in-memory _currentloss so the display
        /// refresh shows the saved value. Errors are swallowed, and in that case no message is
        /// shown.
        /// </summary>
        private void SaveLossMoldValue(bool ismoldpresent)
        {
            try
            {
                PredictADry.BizLogic.Loss l = new PredictADry.BizLogic.Loss(_currentloss.GlobalId, PADDataManager.DataUtil.DBFactory);
                l.IsMoldPresent = ismoldpresent;
                l.Save();
                _currentloss.IsMoldPresent = ismoldpresent;
                SetIsMoldPresentDisplay();
                this.OnInvokeMessage("Loss mold status saved successfully.", MessageSensitivity.UserInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the mold note text as a comment keyed by the loss id and the LOSSMOLDMSG type,
        /// stamped with local time. An empty note also clears the loss's MOLD_PRESENT flag. Any
        /// failure returns silently, including when no loss is selected in the list.
        /// </summary>
        private void btnMolNote_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PredictADry.BizLogic.Comment c = new PredictADry.BizLogic.Comment(_currentloss.GlobalId, "LOSSMOLDMSG", PADDataManager.DataUtil.DBFactory);
                c.CommentText = txtMoldNote.Text.Trim();
                c.ParentType = "LOSSMOLDMSG";
                c.ParentId = _currentloss.GlobalId;
                c.ProjectId = _currentloss.GlobalId;
                c.Timestamp = System.DateTime.Now;
                c.Save();
                this.pupMold.IsOpen = false;
                var text = this.txtMoldNote.Text;
                try
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        // Clearing the flag has its own try, so a failed save here still lets the
                        // block refresh and the display update run.
                        _currentloss.Row.MOLD_PRESENT = false;
                        _currentloss.Save();
                    }
                }
                catch
                {
                }
                RefreshLossBlock();
                this.OnInvokeMessage("Loss mold note saved successfully.", MessageSensitivity.UserInfo);
                (this.lstMyLosses.SelectedItem as PredictADry.BizLogic.Loss).MoldNoteDisplay = text;
                this.txtMoldNote.Text = text;
            }
            catch
            {
                return;
            }
        }

        private void btnMoldCancel_Click(object sender, RoutedEventArgs e)
        {
            this.pupMold.IsOpen = false;
        }

        #endregion

        #region Contact

        /// <summary>
        /// Handles the Click event of the btnpupContactClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnpupContactClose_Click(object sender, RoutedEventArgs e)
        {
            // Reloading after the contacts popup closes lets the list pick up the owner and
            // insurer details that SaveContact copied onto the loss.
            pupContacts.IsOpen = false;
            ReloadContent();
        }

        /// <summary>
        /// Handles the Click event of the tbtnContactAdd control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void tbtnContactAdd_Click(object sender, RoutedEventArgs e)
        {
            // Add mode: the type is chosen from an editable combo box. The selection and the type
            // list are cleared so the form opens blank, and IsContactSelected is raised so
            // bindings read it again.
            tbContactType.Visibility = System.Windows.Visibility.Collapsed;
            cmbContactType.Visibility = System.Windows.Visibility.Visible;
            ConModel.ContactTypes = null;
            ConModel.SelectedItem = null;
            lvContacts.SelectedIndex = -1;
            ConModel.OnPropertyChanged("IsContactSelected");
            pupContact.IsOpen = true;
            cmbContactType.IsEnabled = true;
            SetContactNameSource();
        }

        /// <summary>
        /// Handles the Click event of the tbtnContactEdit control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void tbtnContactEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edit mode shows the type as read-only text, since SaveContact builds the contact
            // from its parent and type. The form keeps the current selection.
            tbContactType.Visibility = Visibility.Visible;
            cmbContactType.Visibility = Visibility.Collapsed;
            pupContact.IsOpen = true;
            SetContactNameSource();
        }

        /// <summary>
        /// Handles the Click event of the btnContactSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnContactSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty id marks a new contact for SaveContact. It also stays empty when no contact
            // is selected, because reading ContactID then throws and the exception is caught.
            string id = string.Empty;
            try
            {
                id = ConModel.SelectedItem.ContactID;
            }
            catch
            { }
            SaveContact(id);
        }

        /// <summary>
        /// Handles the Click event of the btnContactCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnContactCancel_Click(object sender, RoutedEventArgs e)
        {
            pupContact.IsOpen = false;
        }

        /// <summary>
        /// Saves the contact.
        /// </summary>
        /// <param name="id">The id.</param>
        private void SaveContact(string id)
        {
            // Requires a type and a name, and checks the email format only when an email was
            // entered. A failed check shows a message and saves nothing. Any other exception is
            // swallowed without a message.
            try
            {
                if (string.IsNullOrEmpty(ConModel.SelectedItem.ContactType) || string.IsNullOrEmpty(ConModel.SelectedItem.ContactName))
                {
                    wndMessageBox.Instance.ShowMessage("Record has not been saved. Required fields cannot be left blank.");
                    return;
                }
                if (!string.IsNullOrEmpty(ConModel.SelectedItem.ContactEMail))
                {
                    if (!ZenveTo.Common.Utils.Validation.IsEmail(ConModel.SelectedItem.ContactEMail))
                    {
                        wndMessageBox.Instance.ShowMessage("Record has not been saved. Email is not in valid format.");
                        return;
                    }
                }
                // The contact is built from the parent id and contact type, then every edited
                // field is copied onto its row. The contact row is always stored unencrypted.
                PredictADry.BizLogic.Contact ct = new PredictADry.BizLogic.Contact(ConModel.SelectedItem.ContactParentId, ConModel.SelectedItem.ContactType, PADDataManager.DataUtil.DBFactory);
                ct.Row.CONTACT_NM = ConModel.SelectedItem.ContactName;
                ct.Row.CONTACT_EMAIL_TX = ConModel.SelectedItem.ContactEMail;
                ct.Row.CONTACT_TYPE = ConModel.SelectedItem.ContactType;
                ct.Row.PARENT_ID_TX = ConModel.SelectedItem.ContactParentId;
                ct.Row.CONTACT_REF_TYPE = ConModel.SelectedItem.ContactRefType;
                ct.Row.CONTACT_PRI_IN = ConModel.SelectedItem.IsPrimary;
                ct.Row.ISDATAENCRYPTED = false;
                ct.Save();
                // A new contact gets the GUID assigned on save, plus empty address and phone
                // lists, before it joins ContactList. This lets the view bind to it like a loaded
                // contact.
                if (string.IsNullOrEmpty(id))
                {
                    ConModel.SelectedItem.ContactID = ct.Row.GUID_TX;
                    ConModel.SelectedItem.AddressList = new System.Collections.ObjectModel.ObservableCollection<PADViewModel.ContactAddress>();
                    ConModel.SelectedItem.PhoneList = new System.Collections.ObjectModel.ObservableCollection<PADViewModel.ContactPhone>();
                    ConModel.ContactList.Add(ConModel.SelectedItem);
                }
                PredictADry.BizLogic.Loss l;
                // Owner and insurer details are also kept on the parent loss row. The owner's name
                // and email are Base64-encoded when that loss stores encrypted data, while for an
                // insurer only the name is copied. Other contact types update no loss.
                switch (ConModel.SelectedItem.ContactType.ToUpper())
                {
                    case "PROPERTY OWNER":
                        l = new PredictADry.BizLogic.Loss(ct.ParentId, PADDataManager.DataUtil.DBFactory);
                        if (l != null)
                        {
                            if (l.IsDataEncrypted)
                            {
                                l.Row.CONTACT_NM = Encodings.EncodeToBase64(ConModel.SelectedItem.ContactName);
                                l.Row.CONTACT_EMAIL_TX = Encodings.EncodeToBase64(ConModel.SelectedItem.ContactEMail);
                            }
                            else
                            {
                                l.Row.CONTACT_NM = ConModel.SelectedItem.ContactName;
                                l.Row.CONTACT_EMAIL_TX = ConModel.SelectedItem.ContactEMail;
                            }
                            l.Save();
                        }
                        break;
                    case "INSURANCE COMPANY":
                        l = new PredictADry.BizLogic.Loss(ct.ParentId, PADDataManager.DataUtil.DBFactory);
                        if (l != null)
                        {
                            l.Row.INSURANCE_NM = ConModel.SelectedItem.ContactName;
                            l.Save();
                        }
                        break;
                }
                // Selects the saved contact, the one just added when the contact is new.
                lvContacts.SelectedItem = ConModel.SelectedItem;
                pupContact.IsOpen = false;
                OnInvokeMessage("Contact saved successfully", MessageSensitivity.UserInfo);
            }
            catch { }
        }

        /// <summary>
        /// Determines whether [is zip valid] [the specified ziptext].
        /// </summary>
        /// <param name="ziptext">The ziptext.</param>
        /// <returns>
        ///   <c>true</c> if [is zip valid] [the specified ziptext]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsZipValid(string ziptext)
        {
            // US addresses (country "US" or "UNITED STATES", in any case) must match five digits
            // with an optional four-digit suffix after a space or hyphen, so "12345" and
            // "12345-6789" pass. Every other country uses a letter-digit-letter, optional space,
            // digit-letter-digit pattern, so "A1B 2C3" and "A1B2C3" pass.
            string expression = (PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country.ToUpper().Equals("US") || PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country.ToUpper().Equals("UNITED STATES")) ? @"^\d{5}(?:[ \-]\d{4})??$" : @"^[a-zA-Z]\d[a-zA-Z][ ]??\d[a-zA-Z]\d$";
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(expression);
            // The emptiness test reads txtAddrZip.Text, not ziptext, so a blank zip box passes
            // whatever the argument is.
            if (!string.IsNullOrEmpty(txtAddrZip.Text) && !regex.IsMatch(ziptext))
                return false;
            return true;
        }
        #endregion
    }
}
