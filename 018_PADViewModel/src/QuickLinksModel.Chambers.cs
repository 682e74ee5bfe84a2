using System;
using System.Drawing;
using System.Linq;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The quick links of a loss (the part that the outside-readings step uses): the outside log's reading of the
    /// current trip, saved with its computed grains per pound and depression.
    /// </summary>
    public partial class QuickLinksModel : ViewModelBase
    {
        private readonly Func<string, DateTime> _defaultDateTime;
        private OutsideLog _outsideLog;

        public QuickLinksModel(Loss loss, DataManager manager, Color floorBackground, Color floorCeiling, Color floorWall,
            Func<string, DateTime> defaultDateTime) : base(loss, manager)
        {
            _defaultDateTime = defaultDateTime;
            SavePsychrometricLogs = new DelegateCommand(SaveOutsideReading);
        }

        public Dispatcher UIDispatcher { get; set; }

        public Action<string, MessageSensitivity> MessageInvoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// The option that turns the date checks off (true: dates in the future are allowed).
        /// </summary>
        public bool DateValidation
        {
            get { return PADDataManager.CommonDataUtils.DateValidation; }
        }

        /// <summary>
        /// The reading being edited.
        /// </summary>
        public LogDetailItem SelectedLogDetail { get; set; }

        /// <summary>
        /// Saves the reading being edited.
        /// </summary>
        public DelegateCommand SavePsychrometricLogs { get; private set; }

        /// <summary>
        /// Takes the loss's outside log (made with its first chamber) and a new reading of it to edit; none before.
        /// </summary>
        public void SetOutsideLog()
        {
            _outsideLog = PADDataManager.ChamberUtil.GetOutsideLogs(CurrentLoss.GlobalId).Cast<OutsideLog>()
                .FirstOrDefault(l => l.LogType.Trim().ToUpper() == ChamberUtil.CON_LOG_OUTSIDE);
            SelectedLogDetail = _outsideLog == null ? null : new LogDetailItem { LogDetail = PADDataManager.ChamberUtil.GetNewLogDetail(_outsideLog), LogType = ChamberUtil.CON_LOG_OUTSIDE };
        }

        private void SaveOutsideReading()
        {
            double temperature, relativeHumidity;
            if (SelectedLogDetail == null || !double.TryParse(SelectedLogDetail.Temparature, out temperature)
                || !double.TryParse(SelectedLogDetail.RelativeHumidity, out relativeHumidity))
                return;
            ILogDetail detail = SelectedLogDetail.LogDetail;
            detail.Temparature = PADDataManager.CommonDataUtils.GetConvertedTemp(temperature, false);
            detail.RelativeHumidity = relativeHumidity;
            DateTime timeStamp = string.IsNullOrEmpty(SelectedLogDetail.TimeStamp) ? _defaultDateTime(CurrentLoss.FranId) : Convert.ToDateTime(SelectedLogDetail.TimeStamp);
            detail.TimeStamp = timeStamp.ToString();
            ChamberUtil.SetPsychrometricReadingValues(CurrentLoss.GlobalId, _outsideLog, detail, timeStamp, PADDataManager.DBFactory);
            SelectedLogDetail.GrainsPerPound = detail.GrainsPerPound.ToString();
            SelectedLogDetail.GrainsDepression = detail.GrainsDepression.ToString();
            SelectedLogDetail.IsDirty = false;
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
    }
}
