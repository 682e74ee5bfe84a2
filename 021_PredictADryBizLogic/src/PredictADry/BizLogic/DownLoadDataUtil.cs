namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the downloads of master data, franchise information and losses from the master service; the screens that use it add its members.
    /// </summary>
    public partial class DownLoadDataUtil
    {
        public DownLoadDataUtil(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
