/*
 * Holds the display data for one moisture mapping point: its wall, height, material and EMC
 * values, plus checkbox, goal and reading-count state that raise change notifications for binding.
 * Several read-only properties are computed on each read: a combined material label, a wall test
 * on the wall name, a reading-present flag from TotalReadings, and an image check built with
 * DataManager.DbFactory. Setting StandardEMC also marks the item checked.
 */
using System;
using PredictADry.BizLogic;
using System.Windows;
using ZenveTo.RuleEngine;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Common;
using ZenveTo.FloorPlanner.DataUtil;
using System.Data.SqlClient;
using ZenveTo.BaseClasses;
using ZenveTo.DynamicForms;



namespace PADViewModel
{
    public class MoisturePointDataItem : PropertyBase
    {
        string _standardemc;
        int _parenttype;
        public AreaItem CurrentArea
        {
            get;
            set;
        }
        public string PointName
        {
            get;
            set;
        }
        public string Id
        {
            get;
            set;
        }
        public string HeightValue
        {
            get;
            set;
        }
        public string HeightText
        {
            get;
            set;
        }
        public string MaterialName
        {
            get;
            set;
        }
        public string MaterialId
        {
            get;
            set;
        }
        public string MaterialUnit
        {
            get;
            set;
        }
        
        public string MaterialNameUnit
        {
            get  
            {
                // Example: MaterialName "Drywall" and MaterialUnit "%" give "Drywall(%)"; null
                // parts format as empty text, so two nulls give "()".
                string s = string.Format("{0}({1})", MaterialName, MaterialUnit);
                return s;

            }
        }

        public string WallName
        {
            get;
            set;
        }

        public double EMC { get; set; }
        public double GOALEMC { get; set; }

        public string LevelName
        {
            get;
            set;
        }
        public string StandardEMC
        {
            get
            {
                return _standardemc;
            }
            set
            {
                // Any assignment, even null or an unchanged value, sets IsChecked to true, which
                // raises its own notification before StandardEMC's.
                _standardemc = value;
                IsChecked = true;
                OnPropertyChanged("StandardEMC");
            }
        }
        public int ParentType
        {
            get
            {
                return _parenttype;
            }
            set
            {
                OnPropertyChanging("ParentType");
                _parenttype = value;
                OnPropertyChanged("ParentType");
            }
        }
        public bool IsWall
        {
            get
            {
                // Case-insensitive prefix test: "Wall 3" and "inside wall A" are true, "Floor" is
                // false, and a null name is false without reaching ToUpper.
                return WallName != null && (WallName.ToUpper().StartsWith("WALL") || WallName.ToUpper().StartsWith("INSIDE WALL"));
            }
        }
        bool _isChecked = false;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        bool _isGoalMet = false;
        public bool IsGoalMet
        {
            get
            {
                return _isGoalMet;
            }
            set
            {
                _isGoalMet = value;
                OnPropertyChanged("IsGoalMet");
            }
        }

        int _totalReadings = 0;
        public int TotalReadings
        {
            get { return _totalReadings; }
            set
            {
                _totalReadings = value;
                OnPropertyChanged("TotalReadings");
            }
        }

        public bool IsReadingPresent
        {
            // Derived from TotalReadings with no notification of its own, so bindings see a change
            // only when they re-read it.
            get { return TotalReadings > 0; }
        }

        public bool IsImageAvailable
        {
            get
            {
                // A new CameraImage keyed by this point's Id and the "MMPOINT" kind is built on
                // every read, so the result is never cached.
                CameraImage cm = new CameraImage(this.Id, "MMPOINT", DataManager.DbFactory);
                if (cm != null)
                    return cm.IsExists;

                return false;
            }
        }

        public override string ToString()
        {
            // Example: wall "Wall 1" and point "P2" give "Wall 1->P2".
            return string.Format("{0}->{1}", WallName, PointName);
        }
    }
}
