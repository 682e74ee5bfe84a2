using System.Configuration;
using System.Data;
using System.Data.Common;

namespace ZenveTo.DataLayer
{
    /// <summary>
    /// Hands out the ADO.NET objects of the configured provider.
    /// The provider's invariant name comes from appSettings "DbProvider"; System.Data.SqlClient when none is set.
    /// </summary>
    public class ProviderFactory
    {
        #region Constants
        public const string ProviderSettingKey = "DbProvider";
        public const string DefaultProvider = "System.Data.SqlClient";
        #endregion

        #region Fields
        /// <summary>
        /// Mono reads the provider table of the configuration on first use and fails for callers that come at the
        /// same time: one look-up at a time.
        /// </summary>
        private static readonly object _providerLock = new object();
        #endregion

        #region Constructors
        public ProviderFactory(string connectionString)
        {
            ConnectionString = connectionString;
            ProviderName = ConfigurationManager.AppSettings[ProviderSettingKey];
            if (string.IsNullOrEmpty(ProviderName))
                ProviderName = DefaultProvider;

            lock (_providerLock)
                DbProvider = DbProviderFactories.GetFactory(ProviderName);
        }
        #endregion

        #region Properties
        public string ConnectionString { get; private set; }

        public string ProviderName { get; private set; }

        protected DbProviderFactory DbProvider { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a connection to the database of the connection string; it is not opened.
        /// </summary>
        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProvider.CreateConnection();
            connection.ConnectionString = ConnectionString;
            return connection;
        }

        /// <summary>
        /// Creates a parameter of the given name and type.
        /// </summary>
        public IDbDataParameter CreateDataParameter(string name, DbType type)
        {
            DbParameter parameter = DbProvider.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            return parameter;
        }
        #endregion
    }
}
