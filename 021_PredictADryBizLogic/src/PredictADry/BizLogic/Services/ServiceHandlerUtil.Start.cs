namespace PredictADry.BizLogic.Services
{
    public partial class ServiceHandlerUtil
    {
        /// <summary>
        /// The licence that the requests send.
        /// </summary>
        public Licencing Licence
        {
            get { return new Licencing(DataManager.Bridge); }
        }
    }
}
