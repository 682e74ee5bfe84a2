namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private ImageUtils _imageUtils;

        /// <summary>
        /// The picture store of the losses.
        /// </summary>
        public ImageUtils ImageUtils
        {
            get { return _imageUtils ?? (_imageUtils = new ImageUtils(this)); }
        }
    }
}
