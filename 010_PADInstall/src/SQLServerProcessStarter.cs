using System.Text;
using System.Configuration;


/// <summary>
/// Custom Dll to create database instance and database during installation.
/// </summary>
namespace PAD.Install
{
    /// <summary>
    /// Starts sql server process with required operation and input parameters.
    /// </summary>
    public class SQLServerProcessStarter
    {
        string _action;
        /// <summary>
        /// Instance action ( Install, Upgrade, InstallFailoverCluster, AddNode, RemoveNode )
        /// </summary>
        public string Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        /// <summary>
        /// Provision current user as a SQL Server administrator  - Setting value to false.
        /// </summary>
        public string AddCurrentUserAsSqlAdmin { get; set; }

        /// <summary>
        /// Group to be granted right to run SQL Server Agent service.
        /// </summary>
        public string AGTDomainGroup { get; set; }

        /// <summary>
        /// Password for SQL Server Agent.
        /// </summary>
        public string AGTSvPassword { get; set; }

        /// <summary>
        /// Default instance
        /// </summary>
        public string AllInstances { get; set; }

        /// <summary>
        /// Backup directory Analysis services backup directory..
        /// </summary>
        public string AsBackupDir { get; set; }

        /// <summary>
        /// Collation is determined by operating system's locale and regional settings. 
        /// Similarly, Analysis Services also uses the same collation as the operating system. 
        /// </summary>
        public string AsCollation { get; set; }

        /// <summary>
        /// Config directory Analysis services config directory.
        /// </summary>
        public string AsConfigDir { get; set; }

        /// <summary>
        /// Group to be granted right to run Analysis Services service.
        /// </summary>
        public string AsDomainGroup { get; set; }

        /// <summary>
        /// Log directory Analysis services log directory.
        /// </summary>
        public string AsLogDir { get; set; }

        /// <summary>
        /// Microsoft Provider for Analysis Services 10.0
        /// </summary>
        public string AsProviderMsOlap { get; set; }

        public ProcessorType CurrentProcessor { get; set; }
        string _InstanceName;

        /// <summary>
        /// Gets or sets the instance name.
        /// </summary>
        /// <value>The value of current instance name.</value>
        public string InstanceName
        {
            get
            {
                return _InstanceName;
            }
            set
            {
                _InstanceName = value;
            }
        }

        /// <summary>
        /// Gets or sets the features.
        /// </summary>
        /// <value>The features to be installed.</value>
        public string Features { get; set; }

        /// <summary>
        /// Gets or sets the collation.
        /// </summary>
        /// <value>The collation order for current instance.</value>
        public string Collation { get; set; }

        /// <summary>
        /// Gets or sets the system administrator password.
        /// </summary>
        /// <value>The sa password.</value>
        public string SAPassword { get; set; }

        /// <summary>
        /// Gets or sets the security setting.
        /// </summary>
        /// <value>The security mode of current instance.</value>
        public string SecurityMode { get; set; }

        /// <summary>
        /// Gets or sets the name of the user to run SQL Server.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        /// <value>The user password.</value>
        public string UserPassword { get; set; }

        public SQLServerProcessStarter(string action
                    , string instanceName
                    , string features
                    , string userName
                    , string userPass
                    , string saPassword
                    , string securityMode)
        {

            Action = action;
            InstanceName = instanceName;
            Features = features;
            Collation = "SQL_Latin1_General_CP1_CI_AS";
            UserName = userName;
            UserPassword = userPass;
            SAPassword = saPassword;
            SecurityMode = securityMode ?? "SQL";

        }

        /// <summary>
        /// Gets the full path of the sql server file.
        /// </summary>
        /// <returns>Full qualified file name.</returns>
        public string GetFullPath()
        {
            StringBuilder commandString = new StringBuilder();

            switch (CurrentProcessor)
            {
                case ProcessorType.BIT32:
                    commandString.Append(@"32BIT\");
                    break;

                case ProcessorType.BIT64:
                    commandString.Append(@"64BIT\");
                    break;
            }

            commandString.Append("setup.exe ");
            commandString.Append("/q ");
            commandString.Append("/ENU ");
            commandString.Append("/IACCEPTSQLSERVERLICENSETERMS ");
            commandString.AppendFormat("/ACTION={0} ", Action);
            commandString.AppendFormat("/INSTANCENAME={0} ", InstanceName);
            commandString.AppendFormat("/FEATURES={0} ", Features);
            commandString.AppendFormat("/SQLCOLLATION={0} ", Collation);
            commandString.AppendFormat("/SQLSVCACCOUNT={0} /SQLSVCPASSWORD={1} ", UserName, UserPassword);
            commandString.AppendFormat("/SAPWD={0} /SECURITYMODE={1} ", SAPassword, SecurityMode);
            commandString.AppendFormat("/TCPENABLED={0} ", 1);

            return commandString.ToString();
        }
    }
}
