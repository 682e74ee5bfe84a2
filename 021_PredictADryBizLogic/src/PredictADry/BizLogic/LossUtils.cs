namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the losses on this device and the loss being worked on (the loss explorer); the screens that use it add its members.
    /// </summary>
    public partial class LossUtils
    {
        public LossUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
