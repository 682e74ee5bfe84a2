/*
 * Represents one psychrometric log row in a view model, tying an ILog to its chamber, its alerts
 * and, for dehumidifier-style logs, a label from the latest dehumidifier record. LogName is built
 * on read through GetLogName and GetDehuName, which look up that record via
 * PADDataManager.ChamberUtil, and ToString combines chamber and log name by log type. DehuLabel is
 * cached in a field. SaveDehuLabel writes that field back and then reassigns Log to refresh the
 * derived values. PADDataManager must be set before any lookup.
 */
using System;
using System.Collections.Generic;
using PredictADry.BizLogic;
using System.Windows;
using ZenveTo.RuleEngine;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Common;
using System.Data.SqlClient;

using ZenveTo.BaseClasses;
using ZenveTo.DynamicForms;

namespace PADViewModel
{
    public class PsychrometricDataItem : PropertyBase
    {
        ILog log;
        public DataManager PADDataManager { get; set; }
        public ILog Log
        {
            get
            {
                return log;
            }
            set
            {
                log = value;
                // Clearing the cache makes the next DehuLabel read reload from the new log's
                // dehumidifier; LogName and DehuLabel depend on Log, so their notifications are
                // raised here too.
                _dehuLabel = null;
                OnPropertyChanged("Log");
                OnPropertyChanged("LogName");
                OnPropertyChanged("DehuLabel");
            }
        }

        bool _isRemoved;
        public bool IsRemoved
        {
            get
            {
                return _isRemoved;
            }
            set
            {
                _isRemoved = value;
                OnPropertyChanged("IsRemoved");
            }
        }

        public LogType Type
        {
            get;
            set;
        }

        Chamber _currentChamber;
        public Chamber CurrentChamber
        {
            get
            {
                return _currentChamber;
            }
            set
            {
                _currentChamber = value;
                OnPropertyChanged("CurrentChamber");  //dont move down
                OnPropertyChanged("ChamberName");
            }
        }

        bool hasPsychrometricAlert;
        public bool HasPsychrometricAlert
        {
            get
            {
                return hasPsychrometricAlert;
            }
            set
            {
                hasPsychrometricAlert = value;
                OnPropertyChanged("HasPsychrometricAlert");
            }
        }

        List<AlertDataItem> _alerts = null;
        public List<AlertDataItem> Alerts
        {
            get
            {
                return _alerts;
            }
            set
            {
                _alerts = value;
                OnPropertyChanged("Alerts");
            }
        }

        public string ChamberName
        {
            get
            {
                if (CurrentChamber != null)
                    return CurrentChamber.ChamberName;
                else
                    return string.Empty;
            }
        }

        public string GetDehuName(ILog log)
        {
            Dehu dehu = PADDataManager.ChamberUtil.GetLatestDehu(log.LogId);
            string logname = string.Empty;
            try
            {
                logname = log.LogName;
                // Only types D, C or S, compared after trimming and upper-casing, get the
                // dehumidifier suffix, so " d " qualifies. Label "Dehu 1" and name "Unit A" give
                // "Dehu 1 [Unit A]"; an empty label gives the log name plus " [Unit A]".
                if (log.LogType.Trim().ToUpper().Equals("D") || log.LogType.Trim().ToUpper().Equals("C") || log.LogType.Trim().ToUpper().Equals("S"))
                {
                    if (dehu != null)
                    {
                        if (!string.IsNullOrEmpty(dehu.DehuLabel))
                            logname = dehu.DehuLabel;

                        logname = logname + " [" + dehu.DehumidifierName + "]";
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            return logname;
        }

        public string GetLogName(ILog log)
        {
            string logname = GetDehuName(log);
            // Falls back to the raw log name when GetDehuName produced an empty result.
            if (string.IsNullOrEmpty(logname))
                logname = log.LogName;

            return logname;
        }

        public void SaveDehuLabel()
        {
            if (Log != null)
            {
                Dehu dehu = PADDataManager.ChamberUtil.GetLatestDehu(log.LogId);
                // Without a dehumidifier record nothing is saved, and the label stays pending in
                // _dehuLabel.
                if (dehu == null)
                    return;
                dehu.DehuLabel = _dehuLabel;
                dehu.Save();
                // The label is stored on the dehumidifier and mirrored to the floor plan equipment
                // entry for the same log id.
                ZenveTo.FloorPlanner.ObjectClasses.FloorPlannerDataUtil.UpdateEquipmentLabel(Log.LogId, _dehuLabel, PADDataManager.DBFactory);
                // Reassigning the same log clears the cached label and raises LogName and
                // DehuLabel changes, so the view re-reads both from storage.
                this.Log = log;
            }
        }

        public string LogName
        {
            get
            {
                if (Log != null)
                    return GetLogName(Log);
                else
                    return string.Empty;
            }
        }

        string _dehuLabel;
        public string DehuLabel
        {
            get
            {
                // An empty cache is filled from the latest dehumidifier; if none exists it stays
                // empty and the lookup repeats on the next read.
                if (string.IsNullOrEmpty(_dehuLabel))
                {
                    if (Log != null)
                    {
                        Dehu dehu = PADDataManager.ChamberUtil.GetLatestDehu(Log.LogId);
                        if (dehu != null)
                            _dehuLabel = dehu.DehuLabel;
                    }
                }
                return _dehuLabel;
            }
            set
            {
                _dehuLabel = value;
                OnPropertyChanged("DehuLabel");
            }
        }

        public override string ToString()
        {
            string str = string.Empty;

            switch (Type)
            {
                case LogType.Outside:
                    {
                        str = "Outside";
                        break;
                    }
                case LogType.Unaffected:
                    {
                        str = "Unaffected";
                        break;
                    }
                // Log-bound types show "chamber --> name" when a chamber is set, otherwise the raw
                // log name; any type not listed yields an empty string.
                case LogType.Inside:
                case LogType.HVAC:
                case LogType.Dehumidifier:
                    {
                        if (CurrentChamber != null)
                            str = string.Format("{0} --> {1}", ChamberName, LogName);
                        else
                            str = Log != null ? Log.LogName : string.Empty;
                        break;
                    }
            }
            return str;
        }
    }
}
