using PredictADry.AssetTracking.BizLogic;

namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private AssetTrackingUtil _assetTrackingUtil;

        /// <summary>
        /// Asset tracking: holders, assets and their moves.
        /// </summary>
        public AssetTrackingUtil AssetTrackingUtil
        {
            get { return _assetTrackingUtil ?? (_assetTrackingUtil = new AssetTrackingUtil(this)); }
        }
    }
}
