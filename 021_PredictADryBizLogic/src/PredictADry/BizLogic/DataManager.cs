using System;
using System.Configuration;
using System.Windows.Threading;
using PredictADry.BizLogic.Services;
using TORRERIO.Timecard.Data;
using ZenveTo.DataLayer;
using ZenveTo.RuleEngine;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The program's data: the database (DBFactory), the master service (ServiceHandler) and the utilities of each
    /// part of the business logic, all on the same database. The first one made is the shared one (Bridge).
    /// </summary>
    public partial class DataManager
    {
        #region Constants
        /// <summary>
        /// The database the installer creates, used when the configuration names none (connection string MICAWIN).
        /// </summary>
        private const string CON_DEFAULT_CONNECTION = @"Data Source=(local)\ZENVETO_TORRERIO;Initial Catalog=MICAWIN;Integrated Security=True";
        private const string CON_CONNECTION_NAME = "MICAWIN";
        #endregion

        #region Fields
        private static DataManager _bridge;
        private ServiceHandlerUtil _serviceHandler;
        private CommonDataUtils _commonDataUtils;
        private UserManagement _userManagement;
        private MitigationExceptionUtil _exceptionUtils;
        private TimecardDataBridge _timecardBridge;
        private LossUtils _lossExplorer;
        private ChamberUtil _chamberUtil;
        private DownLoadDataUtil _downLoadDataUtil;
        private WorkAuthorizationUtils _workAuthorizationUtils;
        private MoistureMappingUtil _moistureMappingUtil;
        private MasterDataUtils _masterDataUtils;
        private LoggerUtils _loggerUtils;
        #endregion

        #region Constructors
        /// <summary>
        /// The program's database, as the configuration names it.
        /// </summary>
        public DataManager() : this(new GenericDataFactory(ConnectionString)) { }

        public DataManager(GenericDataFactory dbFactory)
        {
            DBFactory = dbFactory;
            if (_bridge == null)
                _bridge = this;
        }
        #endregion

        #region Static members
        /// <summary>
        /// The connection string MICAWIN of the configuration; the installer's database when there is none.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[CON_CONNECTION_NAME];
                return settings == null ? CON_DEFAULT_CONNECTION : settings.ConnectionString;
            }
        }

        /// <summary>
        /// The shared data manager: the first one made, or one on the configured database.
        /// </summary>
        public static DataManager Bridge
        {
            get { return _bridge ?? new DataManager(); }
            set { _bridge = value; }
        }

        public static GenericDataFactory DbFactory
        {
            get { return Bridge.DBFactory; }
        }

        /// <summary>
        /// Where the home window shows an error of background work.
        /// </summary>
        public static Action<string> ShowErrorMessage { get; set; }

        /// <summary>
        /// The dispatcher of the home window, for work that must reach its screens.
        /// </summary>
        public static Dispatcher CurrentUIDispatcher { get; set; }

        /// <summary>
        /// True while the user asked to see the data alerts.
        /// </summary>
        public static bool ShowDataAlerts { get; set; }
        #endregion

        #region Properties
        public GenericDataFactory DBFactory { get; private set; }

        public string DatabaseVersion
        {
            get { return CommonDataUtils.GetDatabaseVersion(); }
        }

        /// <summary>
        /// The id of this device in the service's headers: the one stored in the settings (DI), else the machine's name.
        /// </summary>
        public string MachineIdentification
        {
            get
            {
                string deviceId = CommonDataUtils.GetConfigValue("DeviceId", "DI", DBFactory);
                return string.IsNullOrEmpty(deviceId) ? Environment.MachineName : deviceId;
            }
        }

        public ServiceHandlerUtil ServiceHandler
        {
            get { return _serviceHandler ?? (_serviceHandler = new ServiceHandlerUtil(MachineIdentification, DBFactory)); }
        }

        public CommonDataUtils CommonDataUtils
        {
            get { return _commonDataUtils ?? (_commonDataUtils = new CommonDataUtils(this)); }
        }

        public UserManagement UserManagement
        {
            get { return _userManagement ?? (_userManagement = new UserManagement(this)); }
        }

        public MitigationExceptionUtil ExceptionUtils
        {
            get { return _exceptionUtils ?? (_exceptionUtils = new MitigationExceptionUtil(DBFactory)); }
        }

        public TimecardDataBridge TimecardBridge
        {
            get { return _timecardBridge ?? (_timecardBridge = new TimecardDataBridge(DBFactory.ConnectionString)); }
        }

        public LossUtils LossExplorer
        {
            get { return _lossExplorer ?? (_lossExplorer = new LossUtils(this)); }
        }

        public ChamberUtil ChamberUtil
        {
            get { return _chamberUtil ?? (_chamberUtil = new ChamberUtil(this)); }
            set { _chamberUtil = value; }
        }

        public DownLoadDataUtil DownLoadDataUtil
        {
            get { return _downLoadDataUtil ?? (_downLoadDataUtil = new DownLoadDataUtil(this)); }
        }

        public WorkAuthorizationUtils WorkAuthorizationUtils
        {
            get { return _workAuthorizationUtils ?? (_workAuthorizationUtils = new WorkAuthorizationUtils(this)); }
        }

        public MoistureMappingUtil MoistureMappingUtil
        {
            get { return _moistureMappingUtil ?? (_moistureMappingUtil = new MoistureMappingUtil(this)); }
        }

        public MasterDataUtils MasterDataUtils
        {
            get { return _masterDataUtils ?? (_masterDataUtils = new MasterDataUtils(this)); }
        }

        public LoggerUtils LoggerUtils
        {
            get { return _loggerUtils ?? (_loggerUtils = new LoggerUtils(this)); }
        }
        #endregion
    }
}
