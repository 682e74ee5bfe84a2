/*
 * Sets the elevated-mode flag from the command-line arguments and merges the user's language
 * resources at startup. Exceptions raised on the UI thread are logged, shown in a message box and
 * marked handled so the app keeps running.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using ZenveTo.CommonUtils;
using ZenveTo.Common;
using System.Security.Principal;
using System.Windows.Threading;
using System.Windows.Interop;
using PAD.DataAccessors;
using System.Windows.Resources;
namespace TORRERIOSmartUpdater{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        private void Application_Startup(object sender, StartupEventArgs e) {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //Arguments for elevated Updater Call
            try {
                var arg = e.Args;
                // Exact, case-sensitive match: only an argument equal to "super" sets the flag;
                // otherwise it is set to false.
                UpdaterDownloader.IsSuperUser = e.Args.Any(item=>item.Equals("super"));
            }
            catch { 
                //Its so that, no errors kill
            }


            var res = Utils.GetLanguageResource();
            if (res != null)
            {
                // Merged at application level so every window resolves the localized resources; a
                // null result leaves the defaults in place.
                this.Resources.MergedDictionaries.Add(res);
            }
        }

        private void Application_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            var ex = e.Exception;

            ex.LogThis();

            MessageBox.Show(String.Format("Unknown Error Occurred : {0}",ex.Message));
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {

            // ExceptionObject may not be an Exception; in that case only the generic prefix is
            // shown.
            var ex = e.ExceptionObject as Exception;
            var sb = new StringBuilder();
            sb.Append("Unknown Error Occurred : ");
            if (ex != null) {
                sb.Append(ex.Message);
            }
            if (e.IsTerminating) {
                sb.Append("The Program is going to terminate");
            }
            try {
                MessageBox.Show(sb.ToString());
            }
            catch {
                // Retries with an explicit caption and icon if the plain dialog throws.
                MessageBox.Show(sb.ToString(), "Critical Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
