using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows.Threading;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The alerts of a loss that the alert lists show: moisture readings missing in the latest trip and readings
    /// that do not decrease (the exception rules of the rule engine).
    /// </summary>
    public class AlertModel : ViewModelBase
    {
        #region Fields
        private readonly ObservableCollection<AlertDataItem> _alerts = new ObservableCollection<AlertDataItem>();
        #endregion

        public AlertModel(Loss currentLoss, DataManager manager) : base(currentLoss, manager) { }

        #region Properties
        public IEnumerable<AlertDataItem> Alerts
        {
            get { return _alerts; }
        }

        /// <summary>
        /// Called on the screen's thread once the alerts of the psychrometric logs are read.
        /// </summary>
        public Action LoadPsychometricCompleteCallback { get; set; }

        /// <summary>
        /// Called on the screen's thread once the alerts of the moisture readings are read.
        /// </summary>
        public Action LoadMoistureCompleteCallback { get; set; }

        private string LossId
        {
            get { return CurrentLoss != null ? CurrentLoss.GlobalId : PADDataManager.LossExplorer.CurrentLossId; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Forgets the readings and trips read for the exception rules, so that the next alerts are read afresh.
        /// </summary>
        public static void ResetTripDatas()
        {
            DataManager.Bridge.ExceptionUtils.MMPoints = null;
        }

        /// <summary>
        /// Shows the alerts of one drying chamber: its rooms with moisture readings missing.
        /// </summary>
        public void PopulateExceptions_Chambers(string chamberId)
        {
            List<AlertDataItem> alerts = new List<AlertDataItem>();
            AddMissingReadings(alerts, PADDataManager.ExceptionUtils.GetMissingMMAreas(string.Empty, chamberId));
            SetAlerts(alerts);
        }

        /// <summary>
        /// Reads the alerts of the loss in the background and shows them through the dispatcher of the screen.
        /// </summary>
        public void DispatchPopulateException(Dispatcher dispatcher)
        {
            string lossId = LossId;
            ThreadPool.QueueUserWorkItem(state =>
            {
                List<AlertDataItem> alerts = new List<AlertDataItem>();
                try
                {
                    AddMissingReadings(alerts, PADDataManager.ExceptionUtils.GetMissingMMAreas_Loss(lossId));
                    DataTable increasing = PADDataManager.ExceptionUtils.GetNotDecreasingMMReadingsOnLatestRecords(lossId);
                    if (increasing != null)
                        foreach (DataRow row in increasing.Rows)
                            alerts.Add(new AlertDataItem { Type = AlertType.MOISTUREMAP, ParentId = row["AreaId"].ToString(), ItemId = row["PointId"].ToString(), Text = "Moisture reading is not decreasing" });
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                dispatcher.BeginInvoke(new Action(() =>
                {
                    SetAlerts(alerts);
                    if (LoadPsychometricCompleteCallback != null)
                        LoadPsychometricCompleteCallback();
                    if (LoadMoistureCompleteCallback != null)
                        LoadMoistureCompleteCallback();
                }));
            });
        }

        private static void AddMissingReadings(List<AlertDataItem> alerts, DataTable missingAreas)
        {
            if (missingAreas == null)
                return;
            foreach (DataRow row in missingAreas.Rows)
                alerts.Add(new AlertDataItem { Type = AlertType.MOISTUREMAP, ParentId = row["AreaId"].ToString(), ItemId = row["PointId"].ToString(), Text = "Moisture readings are missing" });
        }

        private void SetAlerts(IEnumerable<AlertDataItem> alerts)
        {
            _alerts.Clear();
            foreach (AlertDataItem alert in alerts)
                _alerts.Add(alert);
            OnPropertyChanged("Alerts");
        }
        #endregion
    }
}
