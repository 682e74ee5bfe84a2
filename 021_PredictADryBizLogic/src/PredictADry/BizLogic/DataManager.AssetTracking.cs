using PredictADry.AssetTracking.BizLogic;

namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private AssetTrackingUtil _assetTrackingUtil;
        private CommercialUtil _commercialUtil;

        /// <summary>
        /// Asset tracking: holders, assets and their moves.
        /// </summary>
        public AssetTrackingUtil AssetTrackingUtil
        {
            get { return _assetTrackingUtil ?? (_assetTrackingUtil = new AssetTrackingUtil(this)); }
        }

        /// <summary>
        /// Commercial items: the catalogue and what was put on a loss.
        /// </summary>
        public CommercialUtil CommercialUtil
        {
            get { return _commercialUtil ?? (_commercialUtil = new CommercialUtil(this)); }
        }
    }
}
