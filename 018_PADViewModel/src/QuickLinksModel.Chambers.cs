using System.Collections.Generic;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    public partial class QuickLinksModel
    {
        /// <summary>
        /// Selects the loss's outside log (made with its first chamber), so that a new reading of it is entered and
        /// saved by SavePsychrometricLogs; none before.
        /// </summary>
        public void SetOutsideLog()
        {
            OutsideLog log = PADDataManager.ChamberUtil.GetOutsideLogs(CurrentLoss.GlobalId).Cast<OutsideLog>()
                .FirstOrDefault(l => l.LogType.Trim().ToUpper() == ChamberUtil.CON_LOG_OUTSIDE);
            SelectedLogItem = log == null ? null : new PsychrometricDataItem { PADDataManager = PADDataManager, Log = log, Type = LogType.Outside };
        }

        /// <summary>
        /// The stored readings of the selected outside log, the latest first; none when another log is selected.
        /// </summary>
        public List<OutsideLogDetail> OutsideReadings
        {
            get
            {
                if (SelectedLogItem == null || SelectedLogItem.Type != LogType.Outside)
                    return new List<OutsideLogDetail>();
                return PADDataManager.ChamberUtil.GetOutsideLogDetail(SelectedLogItem.Log.LogId).Cast<OutsideLogDetail>().ToList();
            }
        }
    }
}
