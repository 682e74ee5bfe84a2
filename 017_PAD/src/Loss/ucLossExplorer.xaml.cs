/*
 * Runs the loss explorer's background and interaction logic. A one-second clock timer moves to a
 * one-minute poll. Each poll checks the server for newer versions of recent losses and pushes
 * pending external equipment changes. Typing in a search box filters the list by owner name or
 * claim number. The assigned-loss download and the server sync run on worker threads, and their
 * callbacks route every UI change back through the Dispatcher. When there are more than 20 losses,
 * a blinking hint asks the user to delete some. Alert and rule selections become module loads on
 * the parent wndHome, and the selection is stored in WindowFactory.CurrentInvokerData.
 */
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using static PredictADry.BizLogic.DataManager;
using PredictADry.BizLogic.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WPFWindow;
using System.Windows.Media.Effects;
using ZenveTo.ServiceUtils;
using System.Net;
using System.Runtime.Remoting.Messaging;

namespace PAD.Loss
{
    using Loss = PredictADry.BizLogic.Loss;

    /// <summary>
    /// Interaction for ucLossExplorer.xaml
    /// </summary>
    public partial class ucLossExplorer : UserControl
    {
        #region "Events"

        /// <summary>
        /// Tick handler for the delete hint, driven by the shared ctr counter. onblink is true when
        /// ctr is not a multiple of 5 and is at most 13. Ticks 1-4, 6-9 and 11-13 show the message
        /// and "..."; ticks 0, 5, 10, 14 and 15 blank it and show "..". After the tick where ctr is
        /// 15, it becomes 16 and the animation ends, so one run lasts 16 ticks.
        /// </summary>
        void StartMsgHighlight(object sender, EventArgs e)
        {
            int count = MyLosses.Count();
            int withinlimit = 5; //fixed blinks
            int upperlimit = 15;//15 Seconds
            bool onblink = Convert.ToBoolean((ctr % withinlimit)) && !(ctr > (upperlimit - 2));
            tbLossLimit.Text = onblink ? "Please delete unused losses that have already been exported to server for better performance." : "";
            tbtnDelete.Content = onblink ? "..." : "..";
            tbtnDelete1.Content = onblink ? "..." : "..";

            // The counter advances after it is used, so the first tick always sees ctr at 0.
            ctr++;
            // Stopping resets ctr to 0 and restores the default colours, labels and tooltips. The
            // message and "..." are left showing.
            if (ctr > upperlimit)
            {
                animationTimer.Stop();
                ctr = 0;

                tbLossLimit.Foreground = (SolidColorBrush)this.TryFindResource("defForegroundBrush");
                tbtnDelete.Foreground = (SolidColorBrush)this.TryFindResource("defForegroundBrush");
                tbtnDelete1.Foreground = (SolidColorBrush)this.TryFindResource("defForegroundBrush");
                btnDeleteAll.Content = "Delete";
                btnDeleteAll1.Content = "Delete";
                tbtnDelete.ToolTip = "Delete Options";
                tbtnDelete1.ToolTip = "Delete Options";
                tbLossLimit.Text = "Please delete unused losses that have already been exported to server for better performance.";
                tbtnDelete.Content = "...";
                tbtnDelete1.Content = "...";

                // The handler is detached so it will not fire on this timer again.
                animationTimer.Tick -= StartMsgHighlight;
            }

        }
        /// <summary>
        /// Starts the blinking hint only when the list holds more than 20 losses. Otherwise it puts
        /// back the default brush, the "Delete" labels and the tooltips. Any exception, such as a
        /// missing resource, is swallowed.
        /// </summary>
        private void ShowDeleteHint()
        {
            try
            {
                Brush animateColor = Brushes.Lime;
                int count = MyLosses.Count();
                if (count > 20)
                {
                    tbLossLimit.Foreground = animateColor;
                    tbtnDelete.Foreground = animateColor;
                    tbtnDelete1.Foreground = animateColor;
                    tbLossLimit.Text = "Please delete unused losses that have already been exported to server for better performance.";
                    // A new DispatcherTimer is built on this control's Dispatcher, so Tick runs on
                    // the UI thread and StartMsgHighlight can touch controls directly.
                    animationTimer = new DispatcherTimer(DispatcherPriority.Normal, this.Dispatcher);
                    animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                    animationTimer.Tick += StartMsgHighlight;
                    animationTimer.Start();
                    tbtnDelete.Content = "...";
                    tbtnDelete1.Content = "...";
                }
                else
                {
                    tbLossLimit.Foreground = (SolidColorBrush)this.TryFindResource("defForegroundBrush");
                    tbtnDelete.Foreground = (SolidColorBrush)this.TryFindResource("defForegroundBrush");
                    tbtnDelete1.Foreground = (SolidColorBrush)this.TryFindResource("defForegroundBrush");
                    btnDeleteAll.Content = "Delete";
                    btnDeleteAll1.Content = "Delete";
                    tbtnDelete.ToolTip = "Delete Options";
                    tbtnDelete1.ToolTip = "Delete Options";
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Clock and poll handler. The work is queued through Dispatcher.BeginInvoke. The timer
        /// starts at a 1000 ms interval, and the clock text updates on every tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                tbTime.Text = string.Format("Time: {0}", DateTime.Now.ToString("hh:mm tt"));
                var timer = sender as DispatcherTimer;
                // Server checks run only after the interval has become 60000 ms. The check comes
                // before the switch below, so the tick that changes the interval does not poll;
                // the first poll is one minute later.
                if (timer.Interval == TimeSpan.FromMilliseconds(60000))
                {
                    CheckForServerLossUpdation();
                    CompleteTransaction();
                }
                // While still at one second, the timer waits for a tick whose seconds read 0. It
                // then moves to one-minute ticks, which keeps later ticks and the hh:mm display
                // near minute boundaries.
                if (DateTime.Now.Second == 0 && timer.Interval == TimeSpan.FromMilliseconds(1000))
                {
                    timer.Interval = TimeSpan.FromMilliseconds(60000);
                }

            }));
        }

        /// <summary>
        /// Sends locally recorded external-equipment changes for the current user to the server. It
        /// needs at least one pending row and an internet connection. The user is told only when
        /// the sync reports an update. Exceptions are logged, not rethrown.
        /// </summary>
        private void CompleteTransaction()
        {
            try
            {
                ServiceDatas serviceDatatables = new ServiceDatas(PredictADry.GlobalShare.UserData.Username.ToString(), true, DataAccessors.PADDataManager.DataUtil.DBFactory);
                if (serviceDatatables.Count > 0)
                {
                    if (Utils.IsConnectedToInternet)
                    {
                        PredictADry.BizLogic.Services.ServiceHandlerUtil serviceMethods = new PredictADry.BizLogic.Services.ServiceHandlerUtil(DataAccessors.PADDataManager.DataUtil.MachineIdentification, DataAccessors.PADDataManager.DataUtil.DBFactory);
                        bool isEquipemntUpdated = serviceMethods.SynchronizeExternalEqpWithServer(serviceDatatables);

                        if (isEquipemntUpdated)
                        {
                            OnInvokeMessage("External equipment changed locations updated to server.", MessageSensitivity.InfoAlert);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Applies the mapping type to every column of every table. Any exception is swallowed.
        /// </summary>
        public void ChangeColumnMappingTypes(DataSet dataSet, MappingType mappingType)
        {
            try
            {
                foreach (DataTable table in dataSet.Tables)
                    ChangeColumnMappingTypes(table, mappingType);
            }
            catch
            {
            }

        }
        /// <summary>
        /// With MappingType.Attribute, each column is written as an XML attribute of its row
        /// element, not as a child element. This sets the XML shape the server receives.
        /// </summary>
        public void ChangeColumnMappingTypes(DataTable table, MappingType mappingType)
        {
            try
            {
                foreach (DataColumn column in table.Columns)
                    column.ColumnMapping = mappingType;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Polls the server for losses changed there. Each call adds 1 to addedtimeinms, and the
        /// request goes out only once the counter reaches addedtimeulimitinms / 60. The counter
        /// goes back to 0 after a completed poll, after a null reply, or after any exception. It is
        /// not reset when offline, so the next connected call polls at once.
        /// </summary>
        private void CheckForServerLossUpdation()
        {
            try
            {
                addedtimeinms = addedtimeinms + 1;


                string ServerUpdateVersion = string.Empty;
                string poledVersionId = string.Empty;
                int currentVersionId = 1;
                bool announceUpdates = false;

                if (addedtimeinms >= addedtimeulimitinms / 60)
                {

                    if (Utils.IsConnectedToInternetNoPING)
                    {
                        // homewindow is assumed present; if TryFindParent finds none, the
                        // exception is caught and the counter resets.
                        wndHome homewindow = Utils.TryFindParent<wndHome>(this);
                        // The workflow list's visibility is saved here and put back at the end,
                        // after any reload.
                        var tempWorkFlowVisibleState = homewindow.lstWorkflows.Visibility;
                        DataTable ds = new DataTable("LOSS");
                        ds.Columns.Add(new DataColumn("GUID_TX"));
                        ds.Columns.Add(new DataColumn("VERSION_ID_NB"));
                        foreach (Loss loss in MyLosses)
                        {
                            // Both start at 100, so a loss is sent only if its date is at most one
                            // calendar month old or cannot be parsed.
                            int month = 100;
                            int notValid = 100;
                            try
                            {
                                DateTime date = Convert.ToDateTime(loss.LossDate);
                                DateTime dtNow = DateTime.Now;
                                // Difference in whole calendar months, ignoring days. A loss dated
                                // in the previous month gives 1 and is sent. One dated two months
                                // back gives 2 and is skipped. A future date gives a negative
                                // number and is sent.
                                month = ((dtNow.Year * 12) + dtNow.Month) - ((date.Year * 12) + date.Month);
                            }
                            catch
                            {
                                // An unparsable LossDate marks the loss as not valid, and the loss
                                // is still included in the request.
                                notValid = 1;
                            }
                            if (month <= 1 || notValid == 1)
                            {
                                poledVersionId = loss.Row["VERSION_ID_NB"].ToString();
                                // An empty VERSION_ID_NB sends version 1. currentVersionId is set
                                // back to 1 after each row, so a missing version never takes the
                                // previous loss's value.
                                if (!string.IsNullOrEmpty(poledVersionId))
                                    currentVersionId = Convert.ToInt32(poledVersionId);
                                DataRow newRow = ds.NewRow();
                                newRow["GUID_TX"] = loss.GlobalId;
                                newRow["VERSION_ID_NB"] = currentVersionId;
                                ds.Rows.Add(newRow);
                                currentVersionId = 1;
                            }
                        }
                        ChangeColumnMappingTypes(ds, MappingType.Attribute);
                        // The rows are serialised without schema, as attributes, and sent to
                        // GetUpdatedLossNamesFromServer. The reply lists the losses that have a
                        // newer version.
                        DataString losses = new DataString(ds, XmlWriteMode.IgnoreSchema);
                        DataTable updatedLosses = PADDataManager.DataUtil.ServiceHandler.GetUpdatedLossNamesFromServer(losses);


                        // A null reply ends the poll without changing any loss.
                        if (updatedLosses == null)
                        {
                            addedtimeinms = 0;
                            return;
                        }

                        // Each returned GUID_TX flags and saves the first local loss with the same
                        // GlobalId. GUIDs with no local match are ignored.
                        foreach (DataRow updatedLossRow in updatedLosses.Rows)
                        {
                            string ServerUpdatedLossGuid = updatedLossRow["GUID_TX"].ToString();

                            foreach (Loss loss in MyLosses)
                            {
                                if (ServerUpdatedLossGuid.Equals(loss.GlobalId))
                                {
                                    loss.ISSERVERUPDATEAVAILABLE = true;
                                    if (!announceUpdates)
                                        announceUpdates = loss.ISSERVERUPDATEAVAILABLE;
                                    loss.Save();
                                    break;
                                }
                            }
                        }
                        addedtimeinms = 0;
                        // The list is reloaded only if the reply had rows and at least one of them
                        // matched a local loss.
                        if (updatedLosses.Rows.Count > 0 & announceUpdates)
                            ReloadContent();
                        homewindow.lstWorkflows.Visibility = tempWorkFlowVisibleState;


                    }
                }
            }
            catch
            {
                addedtimeinms = 0;


            }
        }
        /// <summary>
        /// The alert's arguments are stored in WindowFactory.CurrentInvokerData before the module
        /// loads, so the module can read which item was chosen. Alerts with an empty ItemId update
        /// the stored data but do not navigate.
        /// </summary>
        private void lossAlert_AlertSelectionChanged(object sender, AlertEventArgs e)
        {
            var wndhome = Utils.TryFindParent<wndHome>(this);
            PAD.DataAccessors.WindowFactory.CurrentInvokerData = e;
            if (!string.IsNullOrEmpty(e.ItemId))
                wndhome.LoadContent(e.ModuleName);
        }

        /// <summary>
        /// Returns the Setting of the selected loss. It returns 0 when nothing is selected, because
        /// the null access throws and is caught.
        /// </summary>
        private int GetSetting()
        {
            try
            {
                Loss currentLossData = lstMyLosses.SelectedItem as Loss;

                return currentLossData.Setting;
            }
            catch
            {
                return 0;
            }
        }

        private void btnAsset_Click(object sender, RoutedEventArgs e)
        {
            this.OnLoadModuleClicked("ASSET", GetSetting());
        }

        private void btnTimecard_Click(object sender, RoutedEventArgs e)
        {
            // Calls SaveDownloadMitigationFile with two empty strings.
            PADDataManager.DataUtil.LossExplorer.SaveDownloadMitigationFile("", "");
        }

        /// <summary>
        /// Each key release lowercases the text, goes back to the first page and runs the search
        /// again. SearchLoss compares against lowercased fields, so the search ignores case.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                var txtBox = sender as TextBox;
                int result = 0;
                string key = txtBox.Text.ToLower();
                ResetPage();
                result = SearchLoss(key);
            }
            catch
            {
            }

        }

        /// <summary>
        /// Sets the page window to losses 1 through LossPerPage and shows LossRange for it.
        /// </summary>
        private void ResetPage()
        {
            try
            {
                StartLossNum = 1;
                EndLossNum = LossPerPage;
                tbLossPage.Text = LossRange;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps losses whose OwnerName or Claim contains the key. The result goes into SearchList
        /// and the count label, and the list is redrawn. An empty key redraws the full MyLosses and
        /// leaves SearchList unchanged. The method returns the match count, or 0 for an empty key
        /// or an error.
        /// </summary>
        private int SearchLoss(string key)
        {
            int result = 0;
            try
            {
                if (!string.IsNullOrEmpty(key))
                {
                    var losses = MyLosses;
                    List<Loss> lossSearch = new List<Loss>();

                    foreach (Loss l in losses)
                        if (l.OwnerName.ToLower().Contains(key) || l.Claim.ToLower().Contains(key))
                            lossSearch.Add(l);
                    SearchList = lossSearch;
                    tbLossCount.Text = string.Format("Total Loss Count : {0}", lossSearch.Count);
                    tbLossPage.Text = LossRange;
                    ReloadLosses(lossSearch);
                    result = lossSearch.Count;
                }
                else
                    ReloadLosses(MyLosses);
                // The hint text over each search box is cleared while that box has non-blank text,
                // and restored when it does not.
                tbSearchLoss.Text = txtSearchLoss.Text.Trim().Length > 0 ? "" : "Type owner name or claim number here to search";
                tbSearchLoss1.Text = txtSearchLoss1.Text.Trim().Length > 0 ? "" : "Type owner name or claim number here to search";

                // If no loss is selected, or the selected loss's GUID_TX is not in SearchList, the
                // home window drops the selection and the workflow panel is hidden.
                if (PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss == null || !SearchList.Exists(x => x.Row.GUID_TX.Equals(PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Row.GUID_TX)))
                {
                    wndHome homewindow = Utils.TryFindParent<wndHome>(this);
                    homewindow.OnLossUnselected();
                    spWorkFlow.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
            return result;
        }

        public void ReloadLosses(IEnumerable<Loss> losses)
        {
            this.LoadContent(losses);
        }

        /// <summary>
        /// Clears both placeholder hints when an empty search box gets focus. LostFocus puts them
        /// back if the box is still empty.
        /// </summary>
        private void txtSearchLoss_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txtBox = sender as TextBox;
                if (txtBox.Text.Equals(""))
                {
                    tbSearchLoss.Text = "";
                    tbSearchLoss1.Text = "";
                }
            }
            catch
            {
            }

        }
        public Canvas CurrentModalBackground { get; set; }

        private void txtSearchLoss_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txtBox = sender as TextBox;
                if (txtBox.Text.Equals(""))
                {
                    tbSearchLoss.Text = "Type owner name or claim number here to search";
                    tbSearchLoss1.Text = "Type owner name or claim number here to search";

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the stored user against the server again. IsUserValidated is cleared before the
        /// call, so it stays false if authentication fails or throws. On success, the licence is
        /// saved, Utils.CurrentLicence is cleared, and OnProfileUpdated is raised. On failure, the
        /// service message is shown and the user is logged off. Exceptions are rethrown to the
        /// caller.
        /// </summary>
        private void DoLogin()
        {
            try
            {
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.MiniAlert);
                    return;
                }

                PADDataManager.DataUtil.UserManagement.IsUserValidated = false;
                string cLicense = PredictADry.BizLogic.CommonDataUtils.GetLicence(PADDataManager.DataUtil.DBFactory);
                // The stored UserChabikathi value is passed through DecodeFrom64 before it goes to
                // AuthenticateUserInfo.
                string cPassword = PredictADry.GlobalShare.UserData.UserChabikathi.DecodeFrom64();
                if (PADDataManager.DataUtil.UserManagement.AuthenticateUserInfo(PredictADry.GlobalShare.UserData.Username, cPassword, cLicense,true))
                {
                    PADDataManager.DataUtil.UserManagement.IsUserValidated = true;

                    PADDataManager.DataUtil.CommonDataUtils.SaveLicence(PredictADry.GlobalShare.UserData.LicenceNumber);

                    wndMessageBox.Instance.ShowMessage("Your profile has been updated");


                    PAD.DataAccessors.Utils.CurrentLicence = null;
                    this.OnProfileUpdated();
                }
                else
                {
                    wndMessageBox.Instance.ShowError(PADDataManager.DataUtil.UserManagement.ServiceHandler.Message);
                    OnLogOff();

                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Delegate BeginInvoke runs DownloadAssignedLoss on a thread-pool thread and calls
        /// OnAssignLossCallback when it finishes. The spinner and the info message are shown
        /// straight away on the UI thread.
        /// </summary>
        private void btnDownloadAssignedLoss_Click(object sender, RoutedEventArgs e)
        {
            Func<ReturnMessage<string>> del = PADDataManager.DataUtil.DownLoadDataUtil.DownloadAssignedLoss;
            del.BeginInvoke(OnAssignLossCallback, null);
            cpb.Visibility = Visibility.Visible;
            OnInvokeMessage(PADResources.GetItem("rKeyGettingAssignedLosses"), MessageSensitivity.InfoAlert);
        }

        /// <summary>
        /// Runs on the worker thread, so every control access is queued to the Dispatcher. The
        /// delegate is taken back from the AsyncResult so that EndInvoke can return the
        /// ReturnMessage. The finally block hides the spinner in every outcome, exceptions
        /// included.
        /// </summary>
        private void OnAssignLossCallback(IAsyncResult result)
        {
            if (!result.IsCompleted)
                return;

            try
            {
                var del = (result as AsyncResult).AsyncDelegate as Func<ReturnMessage<string>>;

                ReturnMessage<string> retmsg = del.EndInvoke(result);
                if (retmsg.Status)
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        // MyLosses is cleared and read back before the list is redrawn, the same
                        // steps OnSyncCallback uses after a sync.
                        MyLosses = null;
                        var losses = MyLosses;
                        ReloadLosses(losses);
                        ShowNoLossMsg();
                        // Clearing NeedMyLossReload records that the list now matches the
                        // downloaded data.
                        PADDataManager.NeedMyLossReload = false;
                        OnInvokeMessage("Assigned losses has been successfully downloaded.", MessageSensitivity.InfoAlert);
                    });
                }
                else
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        OnInvokeMessage(retmsg.TextMessage, MessageSensitivity.Alert);
                    });

                }

            }
            catch
            {
            }
            finally
            {
                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    cpb.Visibility = Visibility.Collapsed;
                });
            }
        }


        /// <summary>
        /// Asks the user to confirm. Yes opens the download options popup, and the sync is started
        /// from there. Any other answer hides the spinner.
        /// </summary>
        private void SyncLossesFromServer()
        {
            System.Nullable<bool> ret = wndMessageBox.Instance.ShowConfirm(PADResources.GetItem("rKeyretrieveloss"));
            if (ret == true)
            {
                    pupDownload.IsOpen = true;
            }
            else
            {
                cpb.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Builds a parameter string from the username, the decoded UserChabikathi value, the
        /// report type, the source, AssemblyVersion, the current loss's GlobalId, a UTC timestamp
        /// and the access token. It Base64-encodes that string into the devicelogin.event query and
        /// opens it in the embedded browser.
        /// </summary>
        private void ReportFromServer()
        {
            string path = "";
            string url = ServerUri.HttpToHttps();
            string data1 = "{ UN : \"" + PredictADry.GlobalShare.UserData.Username +
                "\", PWD : \"" + PredictADry.GlobalShare.UserData.UserChabikathi.DecodeFrom64() +
                "\", TP : \"" + "MitigationReportHome_M" +
                "\",  SRC : \"" + "TABPC" +
                "\", VN : \"" + AssemblyVersion +
                "\", LS : \"" + _currentloss.GlobalId +
                "\", TS : \"" + DateTime.UtcNow.ToString() +
                "\", AT : \"" + PredictADry.GlobalShare.UserData.AccessToken + "\" }";
            // When the server URL has no trailing slash, Path.Combine inserts a backslash. The
            // Replace turns it, and any other backslash, into forward slashes so the result is a
            // valid absolute URI.
            path = (Path.Combine(url, "devicelogin.event?params= " + Encodings.EncodeToBase64Only(data1)).Replace("\\", "/"));
            //Report Page
            pupReport.Visibility = Visibility.Collapsed;
            cpb.Visibility = Visibility.Visible;
            wbReport.Navigate(new Uri(path, UriKind.Absolute));
        }

        /// <summary>
        /// Same navigation as ReportFromServer, but to a path the caller supplies. A malformed path
        /// makes the Uri constructor throw, and that is swallowed, leaving the spinner showing.
        /// </summary>
        private void ResponseFromServer(string path)
        {
            try
            {
                //Report Page
                pupReport.Visibility = Visibility.Collapsed;
                cpb.Visibility = Visibility.Visible;
                wbReport.Navigate(new Uri(path, UriKind.Absolute));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Completion callback for the sync delegate, which takes a string, a list of strings and a
        /// string and returns a ReturnMessage with an exception list. It runs on the worker thread,
        /// so all UI work is queued to the Dispatcher. The spinner is hidden in the finally block
        /// whatever happens.
        /// </summary>
        private void OnSyncCallback(IAsyncResult result)
        {
            if (!result.IsCompleted)
                return;
            try
            {
                var del = (result as AsyncResult).AsyncDelegate as Func<string, IEnumerable<string>, string, ReturnMessage<string, List<Exception>>>;

                ReturnMessage<string, List<Exception>> retmsg = del.EndInvoke(result);
                if (retmsg.Status)
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        MyLosses = null;
                        var losses = MyLosses;
                        foreach (Loss loss in losses)
                        {
                            try
                            {
                                // Only the loss whose GUID_TX equals PADDataManager.CurrentLossId
                                // is post-processed. An exception for one loss is swallowed, so
                                // the loop goes on to the rest.
                                if (loss.Row.GUID_TX.Equals(PADDataManager.CurrentLossId))
                                {
                                    Utils.SetLossMaxClassCatValue(loss);
                                    // After an overwrite or a delete-and-download, the loss is
                                    // marked clean. Otherwise Dirty is read before Save and passed
                                    // back to ResetLossDirtyStatus, so saving does not change
                                    // whether the loss counts as having local edits.
                                    if (chkOverwriteData.IsChecked.Value || chkDeleteDownloadData.IsChecked.Value)
                                    {
                                        PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(loss, false);
                                    }
                                    else
                                    {
                                        bool bDirtyState = loss.Dirty;

                                        loss.Save();

                                        PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(loss, bDirtyState);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The list is read again after those saves, so the redraw shows them.
                        MyLosses = null;
                        losses = MyLosses;
                        ReloadLosses(losses);
                        // UpdateLayout lays the list out before SelectedIndex is set. The loop
                        // then selects the entry whose GlobalId matches LossId, using its position
                        // in the reloaded sequence.
                        lstMyLosses.UpdateLayout();
                        var counter = 0;
                        foreach (Loss loss in losses)
                        {
                            if (loss.GlobalId.Equals(LossId))
                            {
                                lstMyLosses.SelectedIndex = counter;
                                break;
                            }
                            counter++;
                        }

                        // With delete-and-download on, the no-loss message is shown when exactly
                        // one loss remains.
                        if (chkDeleteDownloadData.IsChecked.Value && MyLosses.Count() == 1)
                        {
                            ShowNoLossMsg();
                        }

                        // The badge shows how many losses still carry a pending server update.
                        tbCount.Text = MyLosses.Count(ls => ls.ISSERVERUPDATEAVAILABLE).ToString();
                        PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsSetLossDirtyModeOn = true;
                        OnInvokeMessage("Loss has been updated from server", MessageSensitivity.InfoAlert);
                    });
                }
                else
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        OnInvokeMessage(retmsg.TextMessage, MessageSensitivity.Alert);
                    });

                }


            }
            catch (Exception)
            {

            }
            finally
            {

                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    cpb.Visibility = Visibility.Collapsed;
                });


            }
        }

        /// <summary>
        /// Maps a selected rule status to a module of the home window by its TextCode. For INSM,
        /// ICDM and SVDT, the edit-loss view opens and the code is kept as the parent type. MISC
        /// and PREDEFINED navigate only when ModuleRedirect is set. Unknown codes load nothing. In
        /// every case, the status is stored as CurrentInvokerData after the load call.
        /// </summary>
        void SelectModule(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ExportRuleStatus mtp = e.AddedItems[0] as ExportRuleStatus;
                wndHome wh = Utils.TryFindParent<wndHome>(this);
                var strParentId = mtp.ParentId;
                var strParentType = mtp.ParentType;
                switch (mtp.TextCode)
                {
                    case "NTMG":
                        wh.LoadContent("NOTES");
                        break;
                    case "CTCL":
                        wh.LoadContent("DAMAGEINFO");
                        break;
                    case "MIPI":
                    case "LBPI":
                        wh.LoadContent("PICTURE");
                        break;
                    case "MMPS":
                        wh.LoadContent("MOISTUREMAP");
                        break;
                    case "NOAT":
                        wh.LoadContent("READINGS");
                        break;
                    case "INSM":
                    case "ICDM":
                    case "SVDT":
                        strParentType = mtp.TextCode;
                        wh.ShowNewLoss(ModeEnum.Edit);
                        break;
                    case "Smart Form Alert":
                    case "Work Authorization Alert":
                        wh.LoadContent("WORKAUTHORIZATION");
                        break;
                    case "MISC":
                    case "PREDEFINED":                        
                        if (!string.IsNullOrEmpty(mtp.ModuleRedirect))
                            wh.LoadContent(mtp.ModuleRedirect);
                        break;
                }
                PAD.DataAccessors.WindowFactory.CurrentInvokerData = new AlertEventArgs(mtp.TextCode, strParentId, strParentType);
            }
        }
        /// <summary>
        /// Replaces the home window's summary area with a new ucLossSummary instance on each call.
        /// </summary>
        private void LoadSummary()
        {
            var root = Utils.TryFindParent<wndHome>(this);
            root.SetSummaryModule(new ucLossSummary());
        } 
        #endregion

        #region "Grid Custom Sort"

        int FilterTag { get; set; }

        #endregion
    }
}
