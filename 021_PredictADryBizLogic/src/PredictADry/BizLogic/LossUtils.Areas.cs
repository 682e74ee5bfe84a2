/*
 * Gives LossUtils room and level helpers, each created on first read with the shared Bridge and
 * reused afterwards.
 */
namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        private AreaUtils _areaUtils;
        private LevelUtils _levelUtils;

        public AreaUtils AreaUtils
        {
            get { return _areaUtils ?? (_areaUtils = new AreaUtils(Bridge)); }
        }

        public LevelUtils LevelUtils
        {
            get { return _levelUtils ?? (_levelUtils = new LevelUtils(Bridge)); }
        }
    }
}
