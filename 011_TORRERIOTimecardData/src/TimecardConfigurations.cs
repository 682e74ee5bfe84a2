using System;
using System.Data;
using System.Globalization;
using ZenveTo.DataLayer;

namespace TORRERIO.Timecard.Data
{
    /// <summary>
    /// The settings the timecard requests carry, read from the database's UserConfigurations (by TYPE):
    /// the master service's URL (SU, written by the installer), the licence (LN), the device id (DI) and the language (LG).
    /// </summary>
    public static class TimecardConfigurations
    {
        #region Constants
        private const string CON_SERVICE_URL = "SU";
        private const string CON_LICENCE = "LN";
        private const string CON_DEVICE_ID = "DI";
        private const string CON_LANGUAGE = "LG";
        #endregion

        public static string ServiceUrl(GenericDataFactory dbFactory)
        {
            return GetConfiguration(CON_SERVICE_URL, dbFactory);
        }

        /// <summary>
        /// The device id stored in the database, else the machine's name.
        /// </summary>
        public static string DeviceId(GenericDataFactory dbFactory)
        {
            string deviceId = GetConfiguration(CON_DEVICE_ID, dbFactory);
            return string.IsNullOrEmpty(deviceId) ? Environment.MachineName : deviceId;
        }

        public static string AssemblyVersion
        {
            get { return typeof(TimecardConfigurations).Assembly.GetName().Version.ToString(); }
        }

        public static string DatabaseVersion(GenericDataFactory dbFactory)
        {
            return Convert.ToString(dbFactory.ExecuteScalar("Select Max(VersionNo) From DatabaseVersion"));
        }

        public static string Licence(GenericDataFactory dbFactory)
        {
            return GetConfiguration(CON_LICENCE, dbFactory);
        }

        /// <summary>
        /// The language stored in the database, else the user's.
        /// </summary>
        public static string Language(GenericDataFactory dbFactory)
        {
            string language = GetConfiguration(CON_LANGUAGE, dbFactory);
            return string.IsNullOrEmpty(language) ? CultureInfo.CurrentUICulture.Name : language;
        }

        /// <summary>
        /// Stores the licence number that the server accepted.
        /// </summary>
        public static void AddLicenceNumber(string licenceNumber, GenericDataFactory dbFactory)
        {
            IDbCommand command = dbFactory.GetCommand("Update UserConfigurations Set CONFIG_VALUE = @Value Where TYPE = @Type");
            dbFactory.AddParameter(command, "@Value", DbType.String, licenceNumber);
            dbFactory.AddParameter(command, "@Type", DbType.String, CON_LICENCE);
            if (dbFactory.ExecuteNonQuery(command) > 0)
                return;

            command = dbFactory.GetCommand("Insert Into UserConfigurations(USER_ID, TYPE, CONFIG_VALUE) Values('Licence', @Type, @Value)");
            dbFactory.AddParameter(command, "@Type", DbType.String, CON_LICENCE);
            dbFactory.AddParameter(command, "@Value", DbType.String, licenceNumber);
            dbFactory.ExecuteNonQuery(command);
        }

        private static string GetConfiguration(string type, GenericDataFactory dbFactory)
        {
            IDbCommand command = dbFactory.GetCommand("Select CONFIG_VALUE From UserConfigurations Where TYPE = @Type");
            dbFactory.AddParameter(command, "@Type", DbType.String, type);
            return Convert.ToString(dbFactory.ExecuteScalar(command));
        }
    }
}
