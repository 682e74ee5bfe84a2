namespace PredictADry.BizLogic.Services
{
    public partial class ServiceHandlerUtil
    {
        /// <summary>
        /// Sends what waits on this device for the master service: the asset moves and, with includeTimecard, the
        /// timecard's queued actions. True when nothing is left waiting.
        /// </summary>
        public bool SynchronizeWithServer(bool includeTimecard)
        {
            DataManager data = new DataManager(DBFactory);
            bool sent = data.AssetTrackingUtil.SendToServer().Status;
            if (includeTimecard)
                sent &= data.TimecardBridge.SyncWithTorrerioServer().Count == 0;
            return sent;
        }
    }
}
