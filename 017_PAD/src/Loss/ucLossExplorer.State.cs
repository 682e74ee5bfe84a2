using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using PAD.DataAccessors;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.BizLogic;

namespace PAD.Loss
{
    /// <summary>
    /// The loss explorer's state and what the home window uses of it: its events, the losses it lists and the alerts
    /// of the current loss.
    /// </summary>
    public partial class ucLossExplorer : UserControl
    {
        #region Fields
        private int ctr;
        private DispatcherTimer animationTimer;
        private int addedtimeinms;
        private int addedtimeulimitinms;
        private PredictADry.BizLogic.Loss _currentloss;
        private string _serverurl;
        private bool _isDownloadAll;
        #endregion

        #region Events
        internal event SelectedLossDelegate SelectedLoss;
        public event InvokeMessageDelegate InvokeMessage;
        public event StepSelectionDelegate SelectionChanged;
        public event EventHandler<PADEventArgs> NextClicked;
        public event EventHandler LossEdited;
        public event EventHandler LogOff;
        public event EventHandler ProfileUpdated;

        internal void OnSelectedLoss(string selectedSection, SelectedLossEventArgs e)
        {
            if (SelectedLoss != null)
                SelectedLoss(selectedSection, e);
        }

        internal void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Asks the home window to open a module of its own (assets, contents ...) with the loss's setting.
        /// </summary>
        internal void OnLoadModuleClicked(string moduleName, int setting)
        {
            if (LoadContentMethod != null)
                LoadContentMethod(moduleName, setting);
        }

        internal void OnLossEdited()
        {
            if (LossEdited != null)
                LossEdited(this, EventArgs.Empty);
        }

        internal void OnLogOff()
        {
            if (LogOff != null)
                LogOff(this, EventArgs.Empty);
        }

        internal void OnProfileUpdated()
        {
            if (ProfileUpdated != null)
                ProfileUpdated(this, EventArgs.Empty);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Opens a module of the home window by its name, with the loss's setting.
        /// </summary>
        public Action<string, int> LoadContentMethod { get; set; }

        /// <summary>
        /// The alerts of the current loss, which the readings and floor-plan screens show too.
        /// </summary>
        public AlertModel Alerts { get; set; }

        /// <summary>
        /// True when the list must be read again before it is shown.
        /// </summary>
        public bool NeedContentLoading { get; set; }

        /// <summary>
        /// The global id of the loss to select when the list is shown.
        /// </summary>
        public string LossId { get; set; }

        /// <summary>
        /// The losses found by the last search.
        /// </summary>
        public List<PredictADry.BizLogic.Loss> SearchList { get; set; }

        public int StartLossNum { get; set; }

        public int EndLossNum { get; set; }

        /// <summary>
        /// The page shown, as "first - last".
        /// </summary>
        public string LossRange
        {
            get { return string.Format("{0} - {1}", StartLossNum, EndLossNum); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The losses stored on this device.
        /// </summary>
        public Losses GetLosses()
        {
            return new Losses(PADDataManager.DataUtil.DBFactory);
        }
        #endregion
    }
}
