/*
 * Serves as a static hub for the WPF client. It hands out one lazily created BizLogic.DataManager,
 * forwards the date, permission and modification flags to PADResources so their values live there,
 * and shows message boxes with the shared captions. Reading IsDatabaseFound loads the user
 * configuration into BizLogic.CommonDataUtils.Configurations and reports success or failure in a
 * ReturnMessage instead of throwing. RestartService starts a Windows service and waits for it.
 * Plain static properties carry the MSAL client, the current loss id and FranId between screens.
 * The static constructor stamps DefaultDateTime with the time the class is first used.
 */
using PredictADry;
using System;
using System.ServiceProcess;
using System.Windows;
using Microsoft.Identity.Client;
using BizLogic = PredictADry.BizLogic;
using GlobalShare = PredictADry.GlobalShare;

namespace PAD.DataAccessors
{
    using ZenveTo.Common.Utils;

    class PADDataManager
    {
        private static BizLogic.DataManager _dataUtil;
        /// <summary>
        /// Reads and writes go straight to PADResources, so this class keeps no copy.
        /// GetDefaultDateTime combines this flag with HasPermission.
        /// </summary>
        public static bool IsDateTimeModified
        {
            get { return PADResources.IsDateTimeModified; }
            set { PADResources.IsDateTimeModified = value; }
        }

        
        public static bool NeedMyLossReload { get; set; }

        public static bool Is3DAnimationEnabled { get; set; }

        /// <summary>
        /// instance type of DataUtil
        /// </summary>
        public static BizLogic.DataManager DataUtil
        {
            get
            {
                // Created on the first read and reused afterwards, so every caller shares one
                // DataManager and its DBFactory.
                if (_dataUtil == null)
                    _dataUtil = new BizLogic.DataManager();
                return _dataUtil;
            }
        }

        /// <summary>
        /// default time value
        /// </summary>
        static PADDataManager()
        {
            // Runs once, before the first access to any static member, and overwrites
            // PADResources.DefaultDateTime with the current time at that moment.
            DefaultDateTime = System.DateTime.Now;
        }

        public static System.DateTime DefaultDateTime
        {
            get
            {
                return PADResources.DefaultDateTime;
            }
            set
            {
                PADResources.DefaultDateTime = value;
            }

        }

        /// <summary>
        /// Gets or sets the HasPermission.
        /// </summary>
        public static bool HasPermission
        {
            get { return PADResources.HasPermission; }
            set { PADResources.HasPermission = value; }
        }

        /// <summary>
        /// get the default time value
        /// </summary>
        /// <param name="franid">franchise id of user</param>
        /// <returns>date time</returns>
        public static DateTime GetDefaultDateTime(string franid)
        {
            // The stored DefaultDateTime is returned only when both HasPermission and
            // IsDateTimeModified are true. For example, HasPermission true with IsDateTimeModified
            // false yields DateTime.Now.
            if (HasPermission && IsDateTimeModified)
                return DefaultDateTime;
            else
                return System.DateTime.Now;
        }

        public static string CompanyWebsiteUrl
        {
            get
            {
                return "https://www.vendor.example";
            }
        }

        /// <summary>
        /// global message box to show messages
        /// </summary>
        /// <param name="message">message to be shown</param>
        public static void ShowMessage(string message)
        {
            // Both single-argument helpers route to the two-argument overload and differ only in
            // caption: MESSAGEBOX_CAPTION here, ERROR_CAPTION in ShowErrorMessage.
            ShowMessage(message, DataAccessors.Constants.MESSAGEBOX_CAPTION);
        }
        /// <summary>
        /// display error message
        /// </summary>
        /// <param name="message">message to print</param>
        public static void ShowErrorMessage(string message)
        {
            ShowMessage(message, DataAccessors.Constants.ERROR_CAPTION);
        }
        /// <summary>
        /// show message with specified messagebox title and specified message
        /// </summary>
        /// <param name="message">message to print</param>
        /// <param name="messageBoxTitle">messageBox Title</param>
        public static void ShowMessage(string message, string messageBoxTitle)
        {
            // MessageBox.Show is modal and blocks the caller until the user dismisses the box.
            MessageBox.Show(message, messageBoxTitle);
        }

        /// <summary>
        /// load the user configurations from the database
        /// </summary>

        public static BizLogic.ReturnMessage<bool> IsDatabaseFound
        {
            // Each read has side effects: it builds a new UserConfigurations and replaces the
            // global BizLogic.CommonDataUtils.Configurations, so reading the property twice loads
            // the configuration twice.
            get
            {
                BizLogic.ReturnMessage<bool> rm = new BizLogic.ReturnMessage<bool>();
                try
                {
                    if (!string.IsNullOrEmpty(GlobalShare.UserData.FranId))
                    {
                        // The key joins the primary account, FranId and UserId with underscores.
                        // For example, "A1", "F2" and "U3" give "A1_F2_U3".
                        String strConfigurationKey = String.Format("{0}_{1}_{2}", GlobalShare.UserData.PrimaryAccount, GlobalShare.UserData.FranId, GlobalShare.UserData.UserId);
                        BizLogic.UserConfigurations userConfigurations = new BizLogic.UserConfigurations(strConfigurationKey, DataUtil.DBFactory);
                        BizLogic.CommonDataUtils.Configurations = userConfigurations;
                    }
                    else
                    {
                        // When FranId is null or empty, the constructor without a key is used.
                        BizLogic.UserConfigurations userConfigurations = new BizLogic.UserConfigurations(DataUtil.DBFactory);
                        BizLogic.CommonDataUtils.Configurations = userConfigurations;
                    }

                        rm.Status = true;
                        rm.TextMessage = "Sussessful";
                        return rm;
                }
                catch (Exception ex)
                {
                    // Any exception from building the configuration becomes Status false, with a
                    // message that includes the exception text, and is logged through LogThis.
                    // Callers must therefore test Status rather than catch an exception.
                    rm.Status = false;
                    rm.ExceptionMessage = "Error connecting database. Please reinstall TORRERIO or contact help@vendor.example for help" + Environment.NewLine + "Actual message :" + ex.Message;
                    ex.LogThis();
                    return rm;
                }
            }
        }

        

        private static bool isSuperUser;
        public static bool IsSuperUser
        {
            get
            {
                return (isSuperUser);
            }
            set
            {
                isSuperUser = value;
            }
        }

        /// <summary>
        /// Starts the service whose name is specified.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="timeoutMilliseconds">The timeout in milliseconds.</param>
        /// <returns>
        /// Returns if the service is running within the timeout.
        /// </returns>
        public static bool RestartService(string serviceName, int timeoutMilliseconds)
        {
            // Starts the service only when it is not already Running. A running service is left as
            // it is, and the method returns true once its status confirms Running.
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                if (service.Status != ServiceControllerStatus.Running)
                    service.Start();
                // WaitForStatus throws when the timeout elapses before Running is reached; for
                // example, timeoutMilliseconds 30000 waits at most 30 seconds. That exception, or
                // any other from a missing or unstartable service, lands in the catch and yields
                // false.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The finally block disposes the controller on every path, including both returns.
                service.Dispose();
            }
        }

        /// <summary>
        /// Holds the MSAL public client application shared across the app; it is null until
        /// assigned.
        /// </summary>
        public static IPublicClientApplication PublicClientApp
        {
            get;
            set;
        }

        public static string CurrentLossId
        {
            get;
            set;
        }

        /// <summary>
        /// This FranId is separate from GlobalShare.UserData.FranId, which is the value
        /// IsDatabaseFound reads.
        /// </summary>
        public static string FranId
        {
            get;
            set;
        }
    }
}
