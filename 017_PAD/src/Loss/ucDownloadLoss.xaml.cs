/*
 * Lets the user search the server's losses and download the chosen ones onto the device. A search
 * runs on the calling thread and fills the list from the DataTable that comes back. A download
 * runs on a thread-pool thread, and its result is passed back to the control's dispatcher. There
 * the progress bar is hidden, the first returned loss id is read from the local store into Loss,
 * and LossUpdated is raised. Every message for the user goes out through InvokeMessage, so a host
 * that does not subscribe sees none of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;

namespace PAD.Loss
{
    /// <summary>
    /// Get Loss: searches the franchise's losses on the server by number, owner, address or phone and downloads those
    /// chosen. When the download is done the home window is told (LossUpdated) and selects the loss.
    /// </summary>
    public partial class ucDownloadLoss : UserControl, ILoss
    {
        #region Constructor
        public ucDownloadLoss()
        {
            InitializeComponent();
            // The shared style resource is merged only when it is found; without it the control
            // keeps its default look.
            ResourceDictionary rd = Utils.GetStyleResource();
            if (rd != null)
                Resources.MergedDictionaries.Add(rd);
        }
        #endregion

        #region Events
        public event InvokeMessageDelegate InvokeMessage;
        public event EventHandler LossUpdated;

        /// <summary>
        /// Does nothing when no handler is attached, so the control can run before the home window
        /// wires it.
        /// </summary>
        internal void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The loss downloaded last.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        public Action<LicenceOptions, bool> LicenceException { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Downloads the losses of these global ids in the background, in the user's franchise.
        /// </summary>
        public void DownLoadLosses(List<string> globalIds)
        {
            // The type "G" goes with global ids. Downloads chosen from the search list pass an
            // empty type instead.
            Download(globalIds, "G");
        }

        private void Download(List<string> ids, string idType)
        {
            // An empty list neither shows the progress bar nor queues any work.
            if (ids.Count == 0)
                return;
            cpb.Visibility = Visibility.Visible;
            OnInvokeMessage("Getting the losses from the server - Please wait...", MessageSensitivity.UserInfo);
            // The server call runs off the UI thread. The captured ids list is read from that
            // thread, so callers should not change it after the call.
            ThreadPool.QueueUserWorkItem(state =>
            {
                ReturnMessage<string, List<Exception>> result = PADDataManager.DataUtil.LossExplorer.GetLosses(UserData.FranId, ids, idType);
                // The result is handled on the control's dispatcher because it touches cpb, Loss
                // and the events, which belong to the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    cpb.Visibility = Visibility.Collapsed;
                    // For example, with Status true and ReturnValue ",abc,def", the split gives
                    // "", "abc" and "def", and "abc" is taken. A true Status with a null or
                    // all-empty value gives null and the "kept" message. A false Status gives null
                    // and the server's own TextMessage.
                    string lossId = result.Status ? (result.ReturnValue ?? string.Empty).Split(',').FirstOrDefault(id => id.Length > 0) : null;
                    if (lossId == null)
                    {
                        OnInvokeMessage(result.Status ? "The loss has changes on this device; it was kept." : result.TextMessage, MessageSensitivity.Alert);
                        return;
                    }
                    // The loss is read back from the local store by its id, so Loss reflects what
                    // was saved on the device.
                    Loss = PADDataManager.DataUtil.LossExplorer.GetLoss(lossId);
                    OnInvokeMessage("The loss has been downloaded.", MessageSensitivity.UserInfo);
                    // Raised after Loss is set so that handlers read the new loss.
                    if (LossUpdated != null)
                        LossUpdated(this, EventArgs.Empty);
                }));
            });
        }
        #endregion

        #region Handlers
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The search runs on the UI thread. Empty fields are passed as they are.
            ReturnMessage<DataTable> found = PADDataManager.DataUtil.LossExplorer.SearchServerLosses(txtLossName.Text, txtOwnerName.Text, txtAddress.Text, txtPhone.Text);
            if (!found.Status)
            {
                OnInvokeMessage(found.TextMessage, MessageSensitivity.Alert);
                return;
            }
            // The view is assigned even when it has no rows, so results from an earlier search are
            // replaced.
            lstLosses.ItemsSource = found.ReturnValue.DefaultView;
            if (found.ReturnValue.Rows.Count == 0)
                OnInvokeMessage("No loss found on the server.", MessageSensitivity.UserInfo);
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Each selected row gives the text of its LOSS_ID_NB column.
            List<string> ids = lstLosses.SelectedItems.Cast<DataRowView>().Select(row => row["LOSS_ID_NB"].ToString()).ToList();
            if (ids.Count == 0)
                OnInvokeMessage("You should select at least one item from the list before downloading any loss.", MessageSensitivity.UserInfo);
            // An empty list reaches Download too, which returns at once, so only the message above
            // is seen.
            Download(ids, string.Empty);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the control. The search fields and the result list keep their contents
            // for the next time it is shown.
            Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
