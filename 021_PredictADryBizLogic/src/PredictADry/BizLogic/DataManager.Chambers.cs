namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private ExportData _exportDataUtils;

        public ExportData ExportDataUtils
        {
            get { return _exportDataUtils ?? (_exportDataUtils = new ExportData(this)); }
        }
    }
}
