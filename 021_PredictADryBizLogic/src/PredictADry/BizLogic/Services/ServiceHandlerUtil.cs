using System;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using PredictADry.GlobalShare;

namespace PredictADry.BizLogic.Services
{
    /// <summary>
    /// The master service as the program reaches it: the address stored in the settings (ServiceUrl, SU), and
    /// headers that carry the signed-in user, this machine and this program's versions.
    /// </summary>
    public partial class ServiceHandlerUtil : ServiceHandler
    {
        private const string CON_SOURCE = "TABPC";

        public ServiceHandlerUtil(string machineId, GenericDataFactory dbFactory)
            : base(CommonDataUtils.GetConfigValue("ServiceUrl", "SU", string.Empty, dbFactory), machineId)
        {
            DBFactory = dbFactory;
        }

        /// <summary>
        /// The version of the program, which the start sets; every header carries it.
        /// </summary>
        public static string AssemblyVersion { get; set; }

        public GenericDataFactory DBFactory { get; set; }

        /// <summary>
        /// Makes the header of a request for the service: the signed-in user, the licence and language stored in
        /// the settings, the time zone and the versions.
        /// </summary>
        /// <param name="serviceName">the service's name (SN)</param>
        public void SetServiceHeader(string serviceName)
        {
            try
            {
                Header.ServiceName = serviceName;
                Header.Source = CON_SOURCE;
                Header.UserName = UserData.Username;
                Header.Chabikathi = ZenveTo.Common.Utils.Encodings.DecodeFrom64(UserData.UserChabikathi);
                Header.FranId = UserData.FranId;
                Header.PrimaryAccount = UserData.PrimaryAccount;
                Header.Timezone = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName;
                Header.UtcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours.ToString();
                Header.Version = AssemblyVersion ?? string.Empty;
                Header.DatabaseVersion = CommonDataUtils.GetDatabaseVersion(DBFactory);
                Header.LicenceNumber = CommonDataUtils.GetLicence(DBFactory);
                Header.Language = CommonDataUtils.GetConfigValue("LICENCE", "LG", DBFactory);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
