using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class Loss
    {
        /// <summary>
        /// The loss's id on the master service, by which its jobs are found.
        /// </summary>
        public string LossId
        {
            get { return Row.GetDataRowColumnValue("LOSS_ID_NB", string.Empty); }
        }
    }
}
