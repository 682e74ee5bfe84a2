using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;

namespace PADViewModel.WorkFlow
{
    /// <summary>
    /// A step of a workflow: its name, the module it opens (WFLink) and whether the loss has its data.
    /// </summary>
    public class WorkFlowElement : PropertyBase
    {
        private bool _isComplete;

        public string WFName { get; set; }

        public string WFLink { get; set; }

        public bool IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; OnPropertyChanged("IsComplete"); }
        }

        public override string ToString()
        {
            return WFName;
        }
    }

    /// <summary>
    /// Which steps of the workflow a loss has data for, by module (WFLink).
    /// </summary>
    public class ModuleConstraint
    {
        public ModuleConstraint()
        {
            CompletedSteps = new Dictionary<string, bool>();
        }

        public Dictionary<string, bool> CompletedSteps { get; private set; }
    }

    /// <summary>
    /// The steps of the workflow of the selected loss (table WORKFLOW_STEPS: the franchise's own, else the default
    /// ones), the step shown, the next and previous ones, and the steps visited before (Back).
    /// </summary>
    public class WorkflowSelector : PropertyBase
    {
        #region Constants
        private const string CON_TRACKING_ITEMS = "TRACKINGITEMS";

        /// <summary>
        /// The table and loss column whose rows tell that a loss has the data of a step.
        /// </summary>
        private static readonly Dictionary<string, string[]> StepData = new Dictionary<string, string[]>
        {
            { "WORKAUTHORIZATION", new[] { "WORKAUTH_SIGNATURE", "LOSS_GUID" } },
            { "DATES", new[] { "PAD_DATE", "LOSS_GUID_TX" } },
            { "FLOORPLANNER", new[] { "DRY_LEVEL", "PARENT_ID_TX" } },
            { "DRYCHAMBER", new[] { "DRY_CHAMBER", "PARENT_ID_TX" } },
            { "PICTURE", new[] { "CAMERA_IMAGES", "LOSS_GUID" } },
            { "NOTES", new[] { "COMMENTS", "PROJECT_ID_TX" } },
        };
        #endregion

        #region Fields
        private WorkFlowElement _currentStep;
        private WorkFlowElement _previousStep;
        private WorkFlowElement _nextStep;
        private readonly Stack<WorkFlowElement> _history = new Stack<WorkFlowElement>();
        private bool _isGoingBack;
        #endregion

        public WorkflowSelector(Loss loss, DataManager dataManager, Dispatcher dispatcher)
        {
            CurrentLoss = loss;
            PADDataManager = dataManager;
            Dispatcher = dispatcher;
            WorkflowSteps = new ObservableCollection<WorkFlowElement>();
        }

        #region Properties
        public Loss CurrentLoss { get; set; }

        public DataManager PADDataManager { get; set; }

        public Dispatcher Dispatcher { get; set; }

        public ObservableCollection<WorkFlowElement> WorkflowSteps { get; private set; }

        /// <summary>
        /// The step shown; choosing one remembers the one before (Back) and sets the next and previous steps.
        /// CurrentStep is raised first: the home window opens the step on it unless its own opening set it.
        /// </summary>
        public WorkFlowElement CurrentStep
        {
            get { return _currentStep; }
            set
            {
                if (_currentStep != null && value != _currentStep && !_isGoingBack)
                    _history.Push(_currentStep);
                _currentStep = value;
                OnPropertyChanged("CurrentStep");
                PreviousStep = GetPrevousStep();
                NextStep = GetNextStep();
                OnPropertyChanged("IsNextEnabled");
                OnPropertyChanged("IsPreviousEnabled");
            }
        }

        public WorkFlowElement PreviousStep
        {
            get { return _previousStep; }
            set { _previousStep = value; OnPropertyChanged("PreviousStep"); }
        }

        public WorkFlowElement NextStep
        {
            get { return _nextStep; }
            set { _nextStep = value; OnPropertyChanged("NextStep"); }
        }

        public bool IsNextEnabled
        {
            get { return GetNextStep() != null; }
        }

        public bool IsPreviousEnabled
        {
            get { return GetPrevousStep() != null; }
        }

        public bool IsHistoryAvailable
        {
            get { return _history.Count > 0; }
        }
        #endregion

        #region Steps
        /// <summary>
        /// Loads the steps of the workflow of the franchise for the insurance company and job type (a franchise's
        /// step of no company or job type is for all); the default workflow when the franchise has none. The
        /// tracking-items step is left out unless the settings show it.
        /// </summary>
        public void LoadWorkflowSteps(Loss loss, string franId, string insuranceId, string primaryAccount, string jobType)
        {
            CurrentLoss = loss;
            GenericDataFactory db = PADDataManager.DBFactory;
            IDbCommand command = db.GetCommand("SELECT WF_NAME, WF_LINK FROM WORKFLOW_STEPS WHERE FRANID = @FranId"
                + " AND IsNull(INSURANCE_ID, '') IN ('', @InsuranceId) AND IsNull(JOB_TYPE, '') IN ('', @JobType) ORDER BY STEP_ORDER");
            db.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            db.AddParameter(command, "@InsuranceId", DbType.String, insuranceId ?? string.Empty);
            db.AddParameter(command, "@JobType", DbType.String, jobType ?? string.Empty);
            DataTable steps = db.ExecuteTable(command);
            if (steps.Rows.Count == 0)
                steps = db.ExecuteTable(db.GetCommand("SELECT WF_NAME, WF_LINK FROM WORKFLOW_STEPS WHERE FRANID IS NULL ORDER BY STEP_ORDER"));

            bool showTrackingItems = PADDataManager.CommonDataUtils.IsTrackingItemsDisabled();
            Action load = () =>
            {
                WorkflowSteps.Clear();
                foreach (DataRow step in steps.Rows)
                {
                    string link = step["WF_LINK"].ToString();
                    if (link.Equals(CON_TRACKING_ITEMS) && !showTrackingItems)
                        continue;
                    WorkflowSteps.Add(new WorkFlowElement { WFName = step["WF_NAME"].ToString(), WFLink = link });
                }
                Reset();
            };
            if (Dispatcher == null || Dispatcher.CheckAccess())
                load();
            else
                Dispatcher.Invoke(load);
        }

        public WorkFlowElement GetPrevousStep()
        {
            int index = _currentStep == null ? -1 : WorkflowSteps.IndexOf(_currentStep);
            return index > 0 ? WorkflowSteps[index - 1] : null;
        }

        public WorkFlowElement GetNextStep()
        {
            int index = _currentStep == null ? -1 : WorkflowSteps.IndexOf(_currentStep);
            return index >= 0 && index < WorkflowSteps.Count - 1 ? WorkflowSteps[index + 1] : null;
        }

        public void IncrementStep()
        {
            WorkFlowElement next = GetNextStep();
            if (next != null)
                CurrentStep = next;
        }

        public void DecrementStep()
        {
            WorkFlowElement previous = GetPrevousStep();
            if (previous != null)
                CurrentStep = previous;
        }

        /// <summary>
        /// Takes the step visited before the current one off the history and shows it.
        /// </summary>
        public WorkFlowElement GetPreviousData()
        {
            if (_history.Count == 0)
                return null;
            _isGoingBack = true;
            try
            {
                CurrentStep = _history.Pop();
            }
            finally
            {
                _isGoingBack = false;
            }
            return _currentStep;
        }

        /// <summary>
        /// No step is shown and none was visited.
        /// </summary>
        public void Reset()
        {
            _history.Clear();
            _currentStep = null;
            PreviousStep = NextStep = null;
            OnPropertyChanged("IsNextEnabled");
            OnPropertyChanged("IsPreviousEnabled");
        }
        #endregion

        #region Constraints
        /// <summary>
        /// Finds which steps the loss has the data of (runs on any thread).
        /// </summary>
        public ModuleConstraint ResetWorkFlowConstraint(Loss loss)
        {
            ModuleConstraint constraint = new ModuleConstraint();
            if (loss == null)
                return constraint;
            GenericDataFactory db = PADDataManager.DBFactory;
            foreach (KeyValuePair<string, string[]> step in StepData)
            {
                IDbCommand command = db.GetCommand(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = @LossId", step.Value[0], step.Value[1]));
                db.AddParameter(command, "@LossId", DbType.String, loss.GlobalId);
                constraint.CompletedSteps[step.Key] = Convert.ToInt32(db.ExecuteScalar(command)) > 0;
            }
            return constraint;
        }

        /// <summary>
        /// Marks the steps the loss has the data of.
        /// </summary>
        public void ResetConstraint(ModuleConstraint constraint)
        {
            foreach (WorkFlowElement step in WorkflowSteps)
            {
                bool complete;
                step.IsComplete = constraint != null && constraint.CompletedSteps.TryGetValue(step.WFLink, out complete) && complete;
            }
        }

        public void ResetWorkflowColorOnly(Loss loss)
        {
            ResetConstraint(ResetWorkFlowConstraint(loss));
        }
        #endregion
    }
}
