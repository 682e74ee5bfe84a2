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
    }
}
