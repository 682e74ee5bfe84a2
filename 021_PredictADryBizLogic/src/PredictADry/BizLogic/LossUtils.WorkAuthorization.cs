using System.Linq;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LossDataTable = PredictADry.BizLogic.PredictADryDataModel.LOSSDataTable;
using LossRow = PredictADry.BizLogic.PredictADryDataModel.LOSSRow;

namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        private Losses _losses;

        /// <summary>
        /// The losses on this device; their current row is the loss being worked on.
        /// </summary>
        public Losses Losses
        {
            get { return _losses ?? (_losses = new Losses(Bridge.DBFactory)); }
        }

        public Loss CurrentLoss
        {
            get { return Losses.CurrentRow; }
        }

        public string CurrentLossId
        {
            get { return CurrentLoss == null ? null : CurrentLoss.GlobalId; }
        }
    }

    /// <summary>
    /// The losses of table LOSS, with the one being worked on as the current row.
    /// </summary>
    public class Losses : BFTableRows<Loss, LossDataTable, LossRow>
    {
        public Losses(GenericDataFactory dbFactory) : base(dbFactory)
        {
            FillTable("SELECT * FROM LOSS");
        }

        /// <summary>
        /// Makes the loss of this global id the current one.
        /// </summary>
        public void SetCurrentRow(string globalId)
        {
            CurrentRow = this.FirstOrDefault(loss => loss.GlobalId == globalId);
        }
    }
}
