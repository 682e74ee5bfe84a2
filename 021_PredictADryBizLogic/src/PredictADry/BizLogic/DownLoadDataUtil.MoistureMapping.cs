namespace PredictADry.BizLogic
{
    public partial class DownLoadDataUtil
    {
        #region Moisture mapping

        /// <summary>
        /// Downloads the materials of the franchise (with the EMC each is dried to); they replace the stored ones.
        /// </summary>
        public ReturnMessage<bool> DownloadDryMoistureContent(string franId)
        {
            return Download(CON_MOISTURE_CONTENT, franId, "Materials", "moisturecontent", "DRY_MOISTURE_CONTENT", "FRANID");
        }
        #endregion
    }
}
