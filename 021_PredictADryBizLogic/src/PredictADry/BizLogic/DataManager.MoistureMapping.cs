namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private MitigationDataUtil _mitigationDataUtil;

        public MitigationDataUtil MitigationDataUtil
        {
            get { return _mitigationDataUtil ?? (_mitigationDataUtil = new MitigationDataUtil(this)); }
        }
    }
}
