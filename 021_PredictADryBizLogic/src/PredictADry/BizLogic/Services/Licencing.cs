using System;

namespace PredictADry.BizLogic.Services
{
    /// <summary>
    /// The licence key of this installation, as the service handler holds it.
    /// </summary>
    public class Licencing
    {
        public Licencing(DataManager bridge)
        {
            Bridge = bridge;
            LicenceKey = bridge.CommonDataUtils.GetLicence();
        }

        public DataManager Bridge { get; private set; }

        public string LicenceKey { get; set; }

        /// <summary>
        /// Stores the key; the next sign-in sends it to the server, which checks it.
        /// </summary>
        public void SaveLicence()
        {
            Bridge.CommonDataUtils.SaveLicence(LicenceKey);
        }
    }

    /// <summary>
    /// The server refused the licence: why.
    /// </summary>
    public class LicenceErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The server's word on the licence: the licence and the message that came with it.
    /// </summary>
    public class LicenceMessageEventArgs : EventArgs
    {
        public Licencing Licence { get; set; }

        public ReturnMessage<bool> ReturnMessage { get; set; }
    }
}
