using System;
using System.Data;
using System.IO;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The options of the settings screen (stored in UserConfigurations) and the state of the home window's session.
    /// </summary>
    public partial class CommonDataUtils
    {
        #region Session
        /// <summary>
        /// The home window, which the screens reach.
        /// </summary>
        public static object ParentWindow { get; set; }

        /// <summary>
        /// True while a module is being opened from the home window's menu.
        /// </summary>
        public static bool IsModuleLoadFromHome { get; set; }

        /// <summary>
        /// Minutes without use, counted by the home window's clock, and the minutes after which the user is logged off.
        /// </summary>
        public double Addedtimeinmsforlogoff { get; set; }

        public double Addedtimeulimitinmsforlogoff { get; set; }

        /// <summary>
        /// The workflow step shown (its module name) and the name of its screen.
        /// </summary>
        public string CurrentSelectedModule { get; set; }

        public string CurrentSelectedModuleName { get; set; }

        public bool IsLossDirtyChanged { get; set; }

        public bool IsHomeScreenRefreshRequired { get; set; }

        public bool IsReadingModuleAvailable { get; set; }

        #endregion

        #region Options
        public bool Disable3DAnimation { get { return GetFlag("Disable3DAnimation", true); } set { SaveFlag("Disable3DAnimation", value); } }
        public bool IsQuickEntryEnabled { get { return GetFlag("QuickEntry", false); } set { SaveFlag("QuickEntry", value); } }
        public bool IsS3Enabled { get { return GetFlag("S3Enabled", true); } set { SaveFlag("S3Enabled", value); } }
        public bool IsFailedImgDwnldOnlyEnabled { get { return GetFlag("FailedImageDownloadOnly", false); } set { SaveFlag("FailedImageDownloadOnly", value); } }

        /// <summary>
        /// The links of the floor planner to the other steps, each shown unless switched off.
        /// </summary>
        public bool FPAMRecoLink { get { return GetFlag("FPAMRecoLink", true); } set { SaveFlag("FPAMRecoLink", value); } }
        public bool FPAddPictureLink { get { return GetFlag("FPAddPictureLink", true); } set { SaveFlag("FPAddPictureLink", value); } }
        public bool FPClassCategoryLink { get { return GetFlag("FPClassCategoryLink", true); } set { SaveFlag("FPClassCategoryLink", value); } }
        public bool FPDehuRecoLink { get { return GetFlag("FPDehuRecoLink", true); } set { SaveFlag("FPDehuRecoLink", value); } }
        public bool FPDryChamberLink { get { return GetFlag("FPDryChamberLink", true); } set { SaveFlag("FPDryChamberLink", value); } }
        public bool FPEquipmentLink { get { return GetFlag("FPEquipmentLink", true); } set { SaveFlag("FPEquipmentLink", value); } }
        public bool FPMoistureMappingLink { get { return GetFlag("FPMoistureMappingLink", true); } set { SaveFlag("FPMoistureMappingLink", value); } }
        public bool FPOutsideLink { get { return GetFlag("FPOutsideLink", true); } set { SaveFlag("FPOutsideLink", value); } }
        public bool FPReadingLink { get { return GetFlag("FPReadingLink", true); } set { SaveFlag("FPReadingLink", value); } }

        public string FrameRate { get { return GetConfigValue("FrameRate", CON_OPTION_TYPE, "60", Bridge.DBFactory); } set { SaveConfig("FrameRate", CON_OPTION_TYPE, value); } }
        public int MaximumTemperature { get { return (int)GetNumber("MaximumTemperature", 120); } set { SaveConfig("MaximumTemperature", CON_OPTION_TYPE, value.ToString()); } }
        public int MaximumRH { get { return (int)GetNumber("MaximumRH", 100); } set { SaveConfig("MaximumRH", CON_OPTION_TYPE, value.ToString()); } }
        public int MAXEMC { get { return (int)GetNumber("MAXEMC", 100); } set { SaveConfig("MAXEMC", CON_OPTION_TYPE, value.ToString()); } }
        public int ImgDwnldBatchSize { get { return (int)GetNumber("ImageDownloadBatchSize", 10); } set { SaveConfig("ImageDownloadBatchSize", CON_OPTION_TYPE, value.ToString()); } }
        public double FPDefaultFloorHeight { get { return GetNumber("FPDefaultFloorHeight", 8); } set { SaveConfig("FPDefaultFloorHeight", CON_OPTION_TYPE, value.ToString()); } }

        /// <summary>
        /// The moisture meter (its id), material and country that new readings and losses start with.
        /// </summary>
        public string DefaultMeter { get { return GetConfigValue("DefaultMeter", CON_OPTION_TYPE, Bridge.DBFactory); } set { SaveConfig("DefaultMeter", CON_OPTION_TYPE, value); } }
        public string DefaultMaterial { get { return GetConfigValue("DefaultMaterial", CON_OPTION_TYPE, Bridge.DBFactory); } set { SaveConfig("DefaultMaterial", CON_OPTION_TYPE, value); } }
        public string DefaultCountry { get { return GetConfigValue("DefaultCountry", CON_OPTION_TYPE, "US", Bridge.DBFactory); } set { SaveConfig("DefaultCountry", CON_OPTION_TYPE, value); } }

        /// <summary>
        /// True for a user of the vendor itself, who sees the settings meant for support (set by the master data).
        /// </summary>
        public bool IsInternalUser { get { return GetFlag("InternalUser", false); } }

        /// <summary>
        /// The value of the settings screen's tracking-items box, which UpdateWFStepsForTrackingItems saved.
        /// </summary>
        public bool IsTrackingItemsDisabled()
        {
            return GetFlag("TrackingItems", false);
        }

        /// <summary>
        /// Saves whether the workflows show the tracking-items step (WorkflowSelector leaves it out when not).
        /// </summary>
        public void UpdateWFStepsForTrackingItems(bool value)
        {
            SaveFlag("TrackingItems", value);
        }

        /// <summary>
        /// The folder where pictures are imported from.
        /// </summary>
        public string GetPictureFolderPath()
        {
            return GetConfigValue("PictureFolder", CON_OPTION_TYPE, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), Bridge.DBFactory);
        }

        public void SetPictureFolderPath(string path)
        {
            SaveConfig("PictureFolder", CON_OPTION_TYPE, path);
        }

        /// <summary>
        /// The id of the site (its code, as the log-in asks for it) in the identity service: the site's own setting
        /// (TYPE AI) where one is stored, else the program's (appSettings TORRERIOIdentityServiceAppId, beside the
        /// identity service's address); 0 when none is known.
        /// </summary>
        public int GetAppIdFromSitecode(string siteCode)
        {
            int appId;
            return int.TryParse(GetConfigValue((siteCode ?? string.Empty).Trim().ToUpper(), "AI",
                System.Configuration.ConfigurationManager.AppSettings["TORRERIOIdentityServiceAppId"], Bridge.DBFactory), out appId) ? appId : 0;
        }

        /// <summary>
        /// True when the step is a loss-specific module of the workflows (a page that the server gives).
        /// </summary>
        public bool IsLossSpecificModulePresent(string step)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT COUNT(*) FROM WORKFLOW_STEPS WHERE WF_LINK = @Step AND IS_LOSS_SPECIFIC = 1");
            Bridge.DBFactory.AddParameter(command, "@Step", DbType.String, step);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command)) > 0;
        }

        private void SaveFlag(string name, bool value)
        {
            SaveConfig(name, CON_OPTION_TYPE, value.ToString());
        }

        private double GetNumber(string name, double defaultValue)
        {
            double value;
            return double.TryParse(GetConfigValue(name, CON_OPTION_TYPE, Bridge.DBFactory), out value) ? value : defaultValue;
        }
        #endregion

        #region Log and licence files
        /// <summary>
        /// The program's log file (013's logger writes it beside the program).
        /// </summary>
        public static string LogFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "DatabaseLog.txt"); }
        }

        /// <summary>
        /// Empties the program's log.
        /// </summary>
        public void ClearLog()
        {
            if (File.Exists(LogFilePath))
                File.WriteAllText(LogFilePath, string.Empty);
        }

        /// <summary>
        /// Removes the copy of the licence document that the program shows, which is made in the temporary folder.
        /// </summary>
        public void ClearLicenseFileCopy()
        {
            string copy = Path.Combine(Path.GetTempPath(), "License.rtf");
            if (File.Exists(copy))
                File.Delete(copy);
        }
        #endregion
    }
}
