/*
 * Starts the desktop program only when no other instance holds a named system mutex, then brings
 * the database up to date and shows the home window. Main takes the mutex, runs RunDBScript before
 * building any window, sets up a WPF Application with language and style dictionaries, and shows
 * the home window modally. RunDBScript reads the stored version number and application id, runs a
 * numbered SQL file for each missing version, then runs a post-install script unless both values
 * already match their targets. Errors are logged, and in Main also shown in a message box.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;

using PAD.DataAccessors;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using WPFWindow;

namespace PAD
{
    public class TorrerioEntryPoint
    {
        /// <summary>
        /// Entry Point main function
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        public static void Main(string[] args)
        {
            bool aIsTorrerioRunning;
            // The out flag is true only when this process created the mutex and so owns it; a
            // second instance gets false.
            Mutex aMutexObj = new Mutex(true, "MICATABLETPC", out aIsTorrerioRunning); //To check if TORRERIO application is already running, Otherwise DB is getting corrupted. TORRERIO cdoes not uses same DB for loginUser
            try
            {
                using (aMutexObj)
                {
                    if (aIsTorrerioRunning)
                    {
                        // Execute the Scripts
                        RunDBScript();
                        // End - Execute the Sql Scripts

                        // The program's application object, with its texts and styles, which the windows read
                        Application anApplication = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                        // The dictionaries are added before the home window is created, so its
                        // resource lookups can find the texts and styles.
                        anApplication.Resources.MergedDictionaries.Add(Utils.GetLanguageResource());
                        anApplication.Resources.MergedDictionaries.Add(Utils.GetStyleResource());

                        wndHome aWndHome = new wndHome(); //Start PAD Home Window
                        anApplication.MainWindow = aWndHome;
                        aWndHome.NeedsLogin = PADDataManager.DataUtil.UserManagement.NeedLogin;
                        ServiceHandlerUtil.AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                        bool aIsValidated = PADDataManager.DataUtil.UserManagement.IsUserValidated;
                        try
                        {
                            // ShowDialog blocks until the home window closes.
                            aWndHome.ShowDialog();
                        }
                        finally
                        {
                            // Only the owning branch releases the mutex, since releasing a mutex
                            // the thread does not own throws; the using block then disposes the
                            // handle.
                            aMutexObj.ReleaseMutex();
                        }
                    }
                    else
                    {
                        wndMessageBox.Instance.ShowDialog("TORRERIO application is already running.", WPFWindow.WindowPopupBoxButton.OK, MessageBoxImage.Asterisk, DialogStyle.Info);
                    }
                }
            }
            catch (Exception anException)
            {
                wndMessageBox.Instance.ShowDialog(string.Format(@"Exception : {0}", anException.Message), WPFWindow.WindowPopupBoxButton.OK, MessageBoxImage.Asterisk, DialogStyle.Info);
                anException.LogThis();
            }
        }

        /// <summary>
        /// Run the UnExecuted Sql Script files
        /// </summary>
        private static void RunDBScript()
        {
            try
            {
                int aIntialVerno = 317;
                string aNewAppId = "TORRERIO_TABPC_7.1.5_DB_317";              

                // Check for the pending Sql Script files
                string aSql = "SELECT VERSIONNO FROM DATABASEVERSION";
                // A null result converts to 0, which would make the loop start at 1.sql.
                int aVersionNo = Convert.ToInt32(PADDataManager.DataUtil.DBFactory.ExecuteScalar(aSql));

                aSql = @"SELECT CONFIG_VALUE FROM USERCONFIGURATIONS
                        WHERE[TYPE] = 'APPID'";

                string aAppId = Convert.ToString(PADDataManager.DataUtil.DBFactory.ExecuteScalar(aSql));

                string aScript = string.Empty;
                string aScriptVersion = string.Empty;
                int aStartVerNo = aVersionNo + 1;

                // Runs one script per missing version: a stored 315 runs 316.sql and then 317.sql,
                // while a stored 317 or higher runs none.
                for (int aIndex = aStartVerNo; aIndex <= aIntialVerno; aIndex++)
                {
                    try
                    {
                        aScript = System.IO.File.ReadAllText(string.Format(@"Scripts\{0}.sql", aIndex));
                        PADDataManager.DataUtil.DBFactory.ExecuteNonQuery(aScript);
                    }
                    catch (Exception anException)
                    {
                        // The return stops the remaining scripts and also skips the post-install
                        // script.
                        anException.Message.LogThis();
                        return;
                    }
                }

                // The post-install script is skipped only when the version equals the target
                // exactly and the id matches.
                if (aVersionNo == aIntialVerno && aAppId == aNewAppId)
                {
                    return;                    
                }

                // The relative path resolves against the current working directory.
                aScript = System.IO.File.ReadAllText(@"Scripts\PostInstallScript.sql");
                PADDataManager.DataUtil.DBFactory.ExecuteNonQuery(aScript);
            }
            catch (Exception anException)
            {
                // Failures here are only logged, so Main still goes on to show the home window.
                anException.Message.LogThis();
            }
        }

    }
}
