using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;
using Timer = System.Timers.Timer;

namespace PADViewModel
{
    /// <summary>
    /// The background work of the tray program (and the rule-status download of the home window): three timers, with
    /// the periods stored in the settings (CommonDataUtils), that download the losses assigned to the user, maintain
    /// the database (reindex) and send the requests queued on this device to the master service (ServiceData).
    /// What they report goes to CurrentMessages and RecentMessages; their errors to Invoker.
    /// </summary>
    public class BackgroundServiceModel : PropertyBase
    {
        #region Fields
        private readonly List<Timer> _timers = new List<Timer>();
        private string _currentMessages;
        #endregion

        public BackgroundServiceModel(DataManager bridge)
        {
            Bridge = bridge;
            RecentMessages = new ObservableCollection<string>();
        }

        #region Properties
        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The dispatcher of the program's window: the messages list is changed on its thread.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Shows a message of the given sensitivity to the user (the tray's balloon).
        /// </summary>
        public InvokeMessageDelegate Invoker { get; set; }

        /// <summary>
        /// The last thing the timers' work reported.
        /// </summary>
        public string CurrentMessages
        {
            get { return _currentMessages; }
            set
            {
                _currentMessages = value;
                OnPropertyChanged("CurrentMessages");
            }
        }

        /// <summary>
        /// What the timers' work reported in this run, the newest first (the recent-messages window).
        /// </summary>
        public ObservableCollection<string> RecentMessages { get; private set; }

        // The periods, in milliseconds, as the settings store them.
        public double MaintainanceTimerPeriod { get { return Bridge.CommonDataUtils.GetMaintenanceCallFreqency(); } }
        public double AssignedLossTimerPeriod { get { return Bridge.CommonDataUtils.GetAssignedLossFreqency(); } }
        public double SynchAssetDbTimerPeriod { get { return Bridge.CommonDataUtils.GetSynchDataDbFreqency(); } }

        public bool IsTimerStartPossible { get { return _timers.Count == 0; } }
        public bool IsTimerStopPossible { get { return _timers.Count > 0; } }
        #endregion

        #region Timers
        /// <summary>
        /// Starts the three timers with the stored periods; each does its work first when its period has passed.
        /// </summary>
        public void StartTimers()
        {
            lock (_timers)
            {
                if (!IsTimerStartPossible)
                    return;
                StartTimer(AssignedLossTimerPeriod, DownloadAssignedLoss);
                StartTimer(MaintainanceTimerPeriod, DoMaintenance);
                StartTimer(SynchAssetDbTimerPeriod, SynchronizeDatabase);
            }
        }

        public void StopTimers()
        {
            lock (_timers)
            {
                foreach (Timer timer in _timers)
                    timer.Dispose();
                _timers.Clear();
            }
        }

        private void StartTimer(double period, Action work)
        {
            Timer timer = new Timer(period);
            int running = 0;
            // A run that takes longer than the period is not started a second time, nor one that was due when
            // the timers stopped.
            timer.Elapsed += (sender, e) =>
            {
                if (!timer.Enabled || Interlocked.Exchange(ref running, 1) == 1)
                    return;
                try { work(); }
                finally { running = 0; }
            };
            _timers.Add(timer);
            timer.Start();
        }
        #endregion

        #region Work
        /// <summary>
        /// Downloads the losses assigned to the user who last signed in on this machine (assigned-loss timer); nothing
        /// while nobody has.
        /// </summary>
        public void DownloadAssignedLoss()
        {
            if (Bridge.UserManagement.TakeOverLastUser())
                Report(Bridge.DownLoadDataUtil.DownloadAssignedLoss());
        }

        /// <summary>
        /// Rebuilds the indexes of the program's database (maintenance timer).
        /// </summary>
        public void DoMaintenance()
        {
            try
            {
                new RecoveryUtil(Bridge.GetDatabaseName(), Bridge.DBFactory).ReindexDb();
            }
            catch (Exception ex)
            {
                ex.LogThis();
                Invoke("The database maintenance failed: " + ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Sends the requests queued on this device to the master service (database synchronisation timer).
        /// </summary>
        public void SynchronizeDatabase()
        {
            List<string> errors = Bridge.TimecardBridge.SyncWithTorrerioServer();
            foreach (string error in errors)
                Invoke(error, MessageSensitivity.Error);
        }

        /// <summary>
        /// Downloads the rule statuses of the franchise.
        /// </summary>
        public void DownloadRuleStatus(string franId)
        {
            Report(Bridge.DownLoadDataUtil.DownloadStatusRules(franId));
        }

        /// <summary>
        /// A download's text becomes the current message; its failure goes to the user as an error.
        /// </summary>
        private void Report<T>(ReturnMessage<T> result)
        {
            if (!result.Status)
                Invoke(result.ExceptionMessage ?? result.TextMessage, MessageSensitivity.Error);
            else if (!string.IsNullOrEmpty(result.TextMessage))
                AddMessage(result.TextMessage);
        }

        private void AddMessage(string message)
        {
            Action add = () => RecentMessages.Insert(0, string.Format("{0:g}  {1}", DateTime.Now, message));
            if (Dispatcher == null)
                add();
            else
                Dispatcher.Invoke(DispatcherPriority.Normal, add);
            CurrentMessages = message;
        }

        private void Invoke(string message, MessageSensitivity sensitivity)
        {
            if (Invoker != null)
                Invoker(message, sensitivity);
        }
        #endregion
    }
}
