using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using TORRERIO.Timecard.Data;
using TORRERIO.Timecard.Data.TableClasses;

namespace PADViewModel
{
    /// <summary>
    /// The timecard of a loss: its work orders on this device, the crew of the chosen one (clocked in or out), and the
    /// search of the master service for a loss's jobs and their work orders to add. The timecard data layer works as
    /// the program's signed-in user.
    /// </summary>
    public class WorkOrderModel : ViewModelBase
    {
        #region Fields
        private string _notes;
        private bool _isTimeCardOpen = true;
        private bool _isRemoveWOOpen;
        private Workorder _selectedWorkorder;
        #endregion

        public WorkOrderModel(Loss loss, DataManager manager) : base(loss, manager)
        {
            WorkOrders = new ObservableCollection<Workorder>();
            ClockedInCrews = new ObservableCollection<CrewMember>();
            ClockedOutCrews = new ObservableCollection<CrewMember>();
            Losses = new ObservableCollection<ClaimItem>();
            Jobs = new ObservableCollection<KeyValuePair<string, string>>();
            JobWorkorders = new ObservableCollection<DataRow>();
            LoadWorkOrders();
        }

        #region Properties
        public TimecardDataBridge Bridge
        {
            get { return PADDataManager.TimecardBridge; }
        }

        public Dispatcher UIDispatcher { get; set; }

        public Action<string, MessageSensitivity> InvokeMessage { get; set; }

        /// <summary>
        /// The loss's work orders on this device.
        /// </summary>
        public ObservableCollection<Workorder> WorkOrders { get; private set; }

        /// <summary>
        /// The work order whose crew is shown.
        /// </summary>
        public Workorder SelectedWorkorder
        {
            get { return _selectedWorkorder; }
            set
            {
                _selectedWorkorder = value;
                LoadCrews();
                OnPropertyChanged("SelectedWorkorder");
            }
        }

        public ObservableCollection<CrewMember> ClockedInCrews { get; private set; }

        public ObservableCollection<CrewMember> ClockedOutCrews { get; private set; }

        /// <summary>
        /// The step of the search: 1 a loss is chosen (its jobs come next), 2 a job is chosen (its work orders come next).
        /// </summary>
        public int SearchStatus { get; set; }

        public ClaimItem SelectedLoss { get; set; }

        public ObservableCollection<ClaimItem> Losses { get; private set; }

        /// <summary>
        /// The jobs of the chosen loss (id, name), and the chosen one.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> Jobs { get; private set; }

        public KeyValuePair<string, string> SelectedJob { get; set; }

        /// <summary>
        /// The work orders of the chosen job, as the master service lists them.
        /// </summary>
        public ObservableCollection<DataRow> JobWorkorders { get; private set; }

        /// <summary>
        /// The note of the work orders added.
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }

        public bool IsTimeCardOpen
        {
            get { return _isTimeCardOpen; }
            set
            {
                _isTimeCardOpen = value;
                OnPropertyChanged("IsTimeCardOpen");
            }
        }

        public bool IsRemoveWOOpen
        {
            get { return _isRemoveWOOpen; }
            set
            {
                _isRemoveWOOpen = value;
                OnPropertyChanged("IsRemoveWOOpen");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lists the loss's work orders on this device again.
        /// </summary>
        public void LoadWorkOrders()
        {
            WorkOrders.Clear();
            foreach (Workorder workorder in Bridge.GetWorkOrdersByCurrentLoss(CurrentLoss.LossName, CurrentLoss.FranId, CurrentLoss.PrimaryAccount))
                WorkOrders.Add(workorder);
        }

        private void LoadCrews()
        {
            ClockedInCrews.Clear();
            ClockedOutCrews.Clear();
            if (SelectedWorkorder == null)
                return;
            foreach (CrewMember member in Bridge.GetCrewmembers(SelectedWorkorder.ClientId))
                (member.IsClockedIn ? ClockedInCrews : ClockedOutCrews).Add(member);
        }

        /// <summary>
        /// Searches the master service for losses.
        /// </summary>
        public void SearchLosses(string lossName, string ownerName, string address, string phone)
        {
            Losses.Clear();
            foreach (DataRow row in Bridge.SearchLosses(lossName, ownerName, address, phone).Rows)
                Losses.Add(new ClaimItem { Id = row["LOSS_ID_NB"].ToString(), LossId = row["LOSS_ID_NB"].ToString(), LossName = row["LOSS_NM"].ToString(), ContactName = row["OWNER_NM"].ToString() });
            SearchStatus = 1;
        }

        /// <summary>
        /// Lists the jobs of the loss (its id on the master service).
        /// </summary>
        public void AddJob(string lossId)
        {
            Jobs.Clear();
            foreach (DataRow row in Bridge.GetJobs(lossId).Rows)
                Jobs.Add(new KeyValuePair<string, string>(row["JOB_ID_NB"].ToString(), row["JOB_NM"].ToString()));
            if (Jobs.Count > 0)
                SelectedJob = Jobs[0];
            else
                OnInvokeMessage("The loss has no jobs.", MessageSensitivity.Info);
            SearchStatus = 2;
        }

        /// <summary>
        /// Adds the job's work orders to this device for the chosen loss, with the note, and lists them.
        /// </summary>
        public void AddWorkorder(string jobId)
        {
            JobWorkorders.Clear();
            foreach (DataRow row in Bridge.GetJobWorkorders(jobId).Rows)
            {
                JobWorkorders.Add(row);
                Bridge.AddWorkorder(Convert.ToInt64(row["WORKORDER_ID_NB"]), CurrentLoss.FranId, CurrentLoss.PrimaryAccount, SelectedLoss.LossName, SelectedJob.Value,
                    row["WORKORDER_NM"].ToString(), row["TRADECATEGORY_NM"].ToString(), Notes, SelectedLoss.ContactName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            SearchStatus = 3;
            LoadWorkOrders();
        }

        /// <summary>
        /// Clocks a crew member of the chosen work order in or out.
        /// </summary>
        public void ClockIn(CrewMember member)
        {
            Bridge.ClockIn(member.ClientId);
            LoadCrews();
        }

        public void ClockOut(CrewMember member)
        {
            Bridge.ClockOut(member.ClientId);
            LoadCrews();
        }

        /// <summary>
        /// Clocks the signed-in user in or out of the chosen work order.
        /// </summary>
        public void ClockMeIn()
        {
            Bridge.ClockMeIn(SelectedWorkorder.ClientId);
            LoadCrews();
        }

        public void ClockMeOut()
        {
            Bridge.ClockMeOut(SelectedWorkorder.ClientId);
            LoadCrews();
        }

        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }
        #endregion
    }
}
