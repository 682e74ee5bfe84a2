using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LossDataTable = PredictADry.BizLogic.PredictADryDataModel.LOSSDataTable;
using LossRow = PredictADry.BizLogic.PredictADryDataModel.LOSSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The losses on this device, newest first, and the one being worked on (CurrentRow).
    /// </summary>
    public class Losses : BFTableRows<Loss, LossDataTable, LossRow>
    {
        public Losses() { }

        public Losses(GenericDataFactory dbFactory) : base(dbFactory)
        {
            FillTable("SELECT * FROM LOSS ORDER BY LOSS_DT DESC, LOSS_NM");
        }

        /// <summary>
        /// Makes the loss of this global id the current one; a loss stored after the list was read is read and added.
        /// </summary>
        public void SetCurrentRow(string globalId)
        {
            Loss loss = this[globalId];
            if (loss == null && !string.IsNullOrEmpty(globalId))
            {
                loss = new Loss(globalId, DBFactory);
                if (loss.IsExists)
                    AddRow(loss);
                else
                    loss = null;
            }
            CurrentRow = loss;
        }
    }
}
