/*
 * A wizard step that builds its button and status text in code. On a click, it uploads the loss's
 * notes and then synchronizes with the server through the data manager's service handler. Each
 * outcome goes to the status text and to any listener of InvokeMessage. On loading, it reports
 * whether mitigation is installed through LicenceException when the host has set it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;

namespace PAD.Wizards
{
    /// <summary>
    /// The export step of a loss (EXPORTLOSS): sends the loss's notes and what else waits on this device to the server.
    /// The code names no service that takes a loss's own tables, so the loss itself is not sent and stays dirty.
    /// </summary>
    public class ucExportLoss : UserControl, ILoss
    {
        private readonly Button btnExport = new Button { Content = "Send the loss to the server", Margin = new Thickness(10), Padding = new Thickness(10, 4, 10, 4) };
        private readonly TextBlock tbStatus = new TextBlock { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };

        public ucExportLoss()
        {
            StackPanel panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(btnExport);
            panel.Children.Add(tbStatus);
            Content = panel;
            btnExport.Click += btnExport_Click;
            // The check runs at load rather than in the constructor, so a LicenceException set
            // after construction is still called.
            Loaded += (s, e) => { if (LicenceException != null) LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled); };
        }

        #region ILoss
        public PredictADry.BizLogic.Loss Loss { get; set; }

        public event InvokeMessageDelegate InvokeMessage;

        public Action<LicenceOptions, bool> LicenceException { get; set; }
        #endregion

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a loss the click does nothing and shows no message.
                if (Loss == null)
                    return;
                // When offline nothing is sent, and the message is marked cancelable.
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Cancelable);
                    return;
                }
                ReturnMessage<bool> notes = DownLoadDataUtil.UploadNotes(Loss.GlobalId);
                // The && means synchronization runs only after the notes upload succeeds.
                bool sent = notes.Status && PADDataManager.DataUtil.ServiceHandler.SynchronizeWithServer(false);
                // On failure the notes' TextMessage is shown, or the service handler's Message
                // when that is null.
                tbStatus.Text = sent ? "The notes of the loss and the asset moves were sent to the server." : notes.TextMessage ?? PADDataManager.DataUtil.ServiceHandler.Message;
                OnInvokeMessage(tbStatus.Text, sent ? MessageSensitivity.INFORM : MessageSensitivity.Medium);
            }
            catch (Exception ex)
            {
                // An exception is logged and its message raised at Medium, and the status text
                // keeps its old value.
                ex.LogThis();
                OnInvokeMessage(ex.Message, MessageSensitivity.Medium);
            }
        }

        /// <summary>
        /// Raises the event only when a listener is attached.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }
    }
}
