using System.Collections.Generic;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A psychrometric log of a drying chamber as the quick links list it, with its alerts.
    /// </summary>
    public class PsychrometricDataItem : PropertyBase
    {
        private ILog _log;
        private Chamber _currentChamber;
        private bool _hasPsychrometricAlert;
        private List<AlertDataItem> _alerts;

        public DataManager PADDataManager { get; set; }

        public ILog Log
        {
            get { return _log; }
            set { _log = value; OnPropertyChanged("Log"); OnPropertyChanged("LogName"); }
        }

        public Chamber CurrentChamber
        {
            get { return _currentChamber; }
            set { _currentChamber = value; OnPropertyChanged("CurrentChamber"); OnPropertyChanged("ChamberName"); }
        }

        public bool HasPsychrometricAlert
        {
            get { return _hasPsychrometricAlert; }
            set { _hasPsychrometricAlert = value; OnPropertyChanged("HasPsychrometricAlert"); }
        }

        public List<AlertDataItem> Alerts
        {
            get { return _alerts; }
            set { _alerts = value; OnPropertyChanged("Alerts"); }
        }

        public string ChamberName
        {
            get { return CurrentChamber == null ? string.Empty : CurrentChamber.ChamberName; }
        }

        public string LogName
        {
            get { return Log == null ? string.Empty : Log.LogName; }
        }
    }
}
