/*
 * Part of a view model that soft-deletes every moisture reading, outside log detail and inside log
 * detail recorded on one trip of the current loss. It also defines an entry-mode enum and an
 * IsManualDSChange flag that raises a property-change notification when set.
 */
using System.Windows;
using System.Windows.Controls;
using PredictADry.BizLogic;
using ZenveTo.Common;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using PredictADry.AssetTracking.BizLogic;
using ZenveTo.ServiceUtils;
using ZenveTo.CommonUtils;
using WPFWindow;
using System.IO.IsolatedStorage;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace PADViewModel
{
    public partial class QEModel : ViewModelBase
    {
        /// <summary>
        /// Values are set explicitly from 0 to 3, so their numbers stay fixed if members are
        /// reordered.
        /// </summary>
        public enum EntryOptions
        {
            AddReading = 0,
            Reading = 1,
            ChangeToReading = 2,
            Annotate = 3
        }

        /// <summary>
        /// Records are not removed: each one has Active cleared and is saved. All three sets are
        /// loaded by CurrentLoss.GlobalId plus the trip id.
        /// </summary>
        public void DeleteAllReadingsByTrip(string tripid)
        {
            try
            {
                // A null or empty trip id makes the call do nothing.
                if (!string.IsNullOrEmpty(tripid))
                {
                    //delete readings

                    MoistureReadings readings = new MoistureReadings(PADDataManager.DBFactory,
                        CurrentLoss.GlobalId,
                        tripid
                        );
                    foreach (MoistureReading reading in readings)
                    {
                        reading.Active = false;
                        // Each record is saved on its own, so a failure partway leaves earlier
                        // records already deactivated.
                        reading.Save();
                    }

                    //delete outside log details
                    OutsideLogDetails outlds = new OutsideLogDetails(PADDataManager.DBFactory,
                        CurrentLoss.GlobalId,
                        tripid
                         );
                    foreach (OutsideLogDetail outld in outlds)
                    {
                        outld.Active = false;
                        outld.Save();
                    }

                    //delete inside log details
                    LogDetails lds = new LogDetails(PADDataManager.DBFactory,
                        CurrentLoss.GlobalId,
                        tripid
                        );
                    foreach (LogDetail outld in lds)
                    {
                        outld.Active = false;
                        outld.Save();
                    }
                }
            }
            catch
            {
                // The bare throw keeps the original stack trace, so callers see any load or save
                // error unchanged.
                throw;
            }
        }

        public bool IsManualDSChange
        {
            get
            {
                return _isManualDSChange;
            }
            set
            {
                _isManualDSChange = value;
                // The notification string must match the property name for bindings to refresh.
                OnPropertyChanged("IsManualDSChange");
            }
        }
    }
}
