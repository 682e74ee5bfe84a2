namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the master data lists the screens choose from; the screens that use it add its members.
    /// </summary>
    public partial class MasterDataUtils
    {
        public MasterDataUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
