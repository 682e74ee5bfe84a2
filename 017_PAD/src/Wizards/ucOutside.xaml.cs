/*
 * Hosts the outside step of a wizard: on load it builds a QuickLinksModel around the shared Loss,
 * points the model's dispatcher, message and workflow-status callbacks back at this control, and
 * makes it the DataContext for binding. Callers are expected to set Loss, LicenceException,
 * LoadContentMethod and UpdateWorkflowStatus. On unload, unsaved edits to the selected log can be
 * saved after confirmation.
 */
#region Using Directives

using ZenveTo.Common;
using ZenveTo.Common.Utils;
using Microsoft.Windows.Controls;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.AssetTracking.BizLogic;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFWindow;
using System.Net.NetworkInformation;

#endregion

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucOutside.xaml
    /// </summary>
    public partial class ucOutside : UserControl, ILoss, IUpdateStatus
    {
        public ucOutside()
        {
            InitializeComponent();
            // The shared style is merged only when one is returned, so a null result leaves the
            // XAML resources unchanged.
            ResourceDictionary style = PAD.DataAccessors.Utils.GetStyleResource();
            if (style != null)
                Resources.MergedDictionaries.Add(style);

        }

        #region ILoss Members

        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public PredictADry.BizLogic.Loss Loss { get; set; }
        #endregion

        #region IInvokeMessage Members

        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }
        /// <summary>
        /// Raises the event only when at least one handler is subscribed; otherwise the message is
        /// dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }
        #endregion
        #region IUpdateStatus Members

        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Does nothing when no host has set UpdateWorkflowStatus.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();

        }
        #endregion

        #region Global Viewmodels
        public ucLossExplorer LossModule { get; set; }
        #endregion

        public Action<string> LoadContentMethod { get; set; }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // LoadContentMethod is called without a null check, so it must be set before the back
            // button can be clicked.
            LoadContentMethod("FLOORPLANNER");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
             "ucOutside loaded called".LogThis();

            // Reports the Add licence option together with whether mitigation is installed;
            // skipped when no handler is set.
            if (this.LicenceException != null)
                this.LicenceException(LicenceOptions.Add, PAD.DataAccessors.Utils.IsMitigationInstalled);

            // The three colours are passed as default Color values, and dates are parsed through
            // PADDataManager.GetDefaultDateTime.
            QuickLinksModel objQuickLinks = new QuickLinksModel(Loss, PADDataManager.DataUtil, default(System.Drawing.Color), default(System.Drawing.Color), default(System.Drawing.Color),
                                                           new Func<string, DateTime>(PADDataManager.GetDefaultDateTime));
            objQuickLinks.UIDispatcher = this.Dispatcher;
            // Messages from the model reach subscribers of this control's InvokeMessage event.
            objQuickLinks.MessageInvoker = OnInvokeMessage;
            objQuickLinks.UpdateWorkflowStatus = OnUpdateWorkflowStatus;

            // When WindowFactory has no selection, the previously stored selection is kept.
            if (WindowFactory.CurrentFloorSelection != null)
                CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;

            objQuickLinks.SetOutsideLog();
            this.DataContext = objQuickLinks;
            // reset tripdata info
            PADViewModel.AlertModel.ResetTripDatas();
            // When DateValidation is false, both date pickers stop their visible range at the time
            // the control was loaded.
            if (!objQuickLinks.DateValidation)
            {
                dpTimestampDate.DisplayDateEnd = dpTimestampDateDef.DisplayDateEnd = DateTime.Now;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var quickLinks = this.DataContext as QuickLinksModel;
            if (quickLinks != null)
            {
                // The prompt appears only when a selected log has unsaved changes.
                if ((quickLinks.SelectedLogDetail != null) && quickLinks.SelectedLogDetail.IsDirty)
                {
                    var result = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                    // ShowConfirm returns a nullable bool, so a dismissed dialog (null) or a "no"
                    // discards the edits; the save runs only when the command exists.
                    if (result != null && result.Value && quickLinks.SavePsychrometricLogs != null)
                    {
                        quickLinks.SavePsychrometricLogs.Execute(null);
                    }
                }
            }
        }
    }
}
