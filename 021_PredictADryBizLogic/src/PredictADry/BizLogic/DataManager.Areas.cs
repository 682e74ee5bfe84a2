namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private DryArea _areaUtil;

        public DryArea AreaUtil
        {
            get { return _areaUtil ?? (_areaUtil = new DryArea(this)); }
        }
    }
}
