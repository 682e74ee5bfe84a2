namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        /// <summary>
        /// The global id of the loss being worked on (the moisture-map alerts are those of this loss).
        /// </summary>
        public string CurrentLossId { get; set; }
    }
}
