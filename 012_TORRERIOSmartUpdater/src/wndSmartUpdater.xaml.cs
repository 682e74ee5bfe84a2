/*
 * Drives a multi-panel update wizard. The intro step reads the licence and, on a background
 * thread, either asks the user to log in or fetches the latest file status and database scripts
 * and shows them on the download panel. Download applies the scripts first and then starts the
 * file download; the downloader's progress, completion and error events arrive off the UI thread
 * and are marshalled onto it through the Dispatcher. Pause and Resume toggle the downloader's
 * DoDownload flag, and Install runs the installer for the downloaded file. CurrentFileStatus and
 * scripts are set by the intro or login step and are read later by Download, Resume and Install.
 */
namespace TORRERIOSmartUpdater
{
    using ZenveTo.ServiceUtils.TORRERIOUpdaterService;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Remoting.Messaging;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for wndSmartUpdater.xaml
    /// </summary>
    public partial class wndSmartUpdater : Window
    {
        /// <summary>
        /// Backing field for Downloader. The constructor reads the property, which creates the
        /// object, so the methods that use this field directly find it already set.
        /// </summary>
        private UpdaterDownloader downloader = null;

        public wndSmartUpdater()
        {
            InitializeComponent();

            // When no style dictionary is returned, nothing is merged and the window keeps its own
            // resources.
            var resourceDictionary = PAD.DataAccessors.Utils.GetStyleResource();
            if (resourceDictionary != null)
            {
                this.Resources.MergedDictionaries.Add(resourceDictionary);
            }
            // Subscribing through the property creates the downloader here. Because the property
            // keeps returning that same instance, each handler is attached once to the one object.
            Downloader.ProgressEvent += downloader_ProgressEvent;
            Downloader.ProgressComplete += Downloader_ProgressComplete;
            Downloader.ProgressError += Downloader_ProgressError;
        }

        public UpdaterDownloader Downloader
        {
            // Creates the downloader on first access and stores it, so every later access returns
            // the same instance.
            get { return downloader = downloader ?? new UpdaterDownloader(); }
        }

        /// <summary>
        /// Called from the downloader's side. Dispatcher.Invoke blocks the calling thread until the
        /// UI has applied the red bar and the status text at Background priority.
        /// </summary>
        private void Downloader_ProgressError(object sender, ProgressErrorEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                prgStatus.Value = e.ProgressValue;
                tbStatus.Text = e.StatusText;
                prgStatus.Foreground = System.Windows.Media.Brushes.Red;

                // An IOException enables Resume and disables Pause. Any other exception only
                // enables Resume and leaves Pause as it was.
                if (e.InnerException is IOException)
                {
                    btnResume.IsEnabled = true;
                    btnPause.IsEnabled = false;

                }
                else
                {
                    btnResume.IsEnabled = true;
                }
            }), System.Windows.Threading.DispatcherPriority.Background, null);
        }

        private void Downloader_ProgressComplete(object sender, ProgressEventArgs e)
        {
            // When there is no current file name, completion hides panels 2 to 4 and shows brdWiz5
            // instead of offering Install.
            if (string.IsNullOrEmpty(CurrentFileStatus.FileName))
            {
                brdWiz4.Visibility = System.Windows.Visibility.Hidden;
                brdWiz3.Visibility = System.Windows.Visibility.Hidden;
                brdWiz2.Visibility = System.Windows.Visibility.Hidden;
                brdWiz5.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // When there is a file, the progress bar and the download buttons are hidden so
                // that only Install remains visible.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    prgStatus.Value = e.ProgressValue;
                    tbStatus.Text = e.StatusText;
                    prgStatus.Visibility = System.Windows.Visibility.Hidden;
                    // These button changes are made inside the Invoke, so they run on the UI
                    // thread.
                    btnPause.Visibility = System.Windows.Visibility.Hidden;
                    btnResume.Visibility = System.Windows.Visibility.Hidden;
                    btnDownload.Visibility = System.Windows.Visibility.Hidden;
                    btnInstall.Visibility = System.Windows.Visibility.Visible;
                }), System.Windows.Threading.DispatcherPriority.Background, null);
            }
        }

        /// <summary>
        /// Each progress report sets the bar value and status text and resets the bar colour to
        /// defForegroundBrush, which undoes the red set by an earlier error.
        /// </summary>
        private void downloader_ProgressEvent(object sender, ProgressEventArgs e)
        {
            //do work here to update the display as required
            this.Dispatcher.Invoke(new Action(() =>
            {
                prgStatus.Value = e.ProgressValue;
                prgStatus.Foreground = this.Resources["defForegroundBrush"] as System.Windows.Media.Brush;
                tbStatus.Text = e.StatusText;
            }), System.Windows.Threading.DispatcherPriority.Background, null);
        }
        /// <summary>
        /// Shows brdWiz5 and hides brdWiz4 before the window closes.
        /// </summary>
        private void btnCloseIntro_Click(object sender, RoutedEventArgs e)
        {
            brdWiz5.Visibility = System.Windows.Visibility.Visible;
            brdWiz4.Visibility = System.Windows.Visibility.Hidden;
            this.Close();
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                prgStatus.Visibility = System.Windows.Visibility.Visible;
                tbStatus.Visibility = System.Windows.Visibility.Visible;

                // The licence is read and stored on UpdaterDownloader before the login check. If a
                // login is needed, the login panel brdWiz3 replaces the download panel and nothing
                // is downloaded.
                string licenceno = UpdaterDownloader.DataUtil.CommonDataUtils.GetLicence();
                bool bNeedLogin = UpdaterDownloader.DataUtil.UserManagement.NeedLogin;
                UpdaterDownloader.LicenceNumber = licenceno;

                if (bNeedLogin)
                {
                    brdWiz3.Visibility = System.Windows.Visibility.Visible;
                    brdWiz2.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    btnDownload.IsEnabled = false;
                    btnPause.Visibility = System.Windows.Visibility.Visible;
                    btnPause.IsEnabled = true;
                    btnResume.Visibility = System.Windows.Visibility.Visible;
                    // A null or empty result from UpdateDatabaseScripts lets the file download
                    // start. Any other text is shown to the user instead, and no download begins.
                    var ret = Downloader.UpdateDatabaseScripts(this.scripts);
                    if (string.IsNullOrEmpty(ret))
                    {
                        Downloader.DownloadFile(CurrentFileStatus.FileName);
                    }
                    else
                    {
                        MessageBox.Show(ret);
                    }
                }
            }
            catch
            {
                // An exception from the licence lookup, the script update or the download start
                // ends here, with a single generic connection message.
                MessageBox.Show("We cannot connect to server this time. Please try again later");
            }
        }
        /// <summary>
        /// Set on the UI thread by LoadIntroScreen or LoginAsyncCallback. Its FileName is what
        /// Download, Resume, Install and the completion handler use.
        /// </summary>
        public FileStat CurrentFileStatus { get; set; }
        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                brdWiz4.Visibility = System.Windows.Visibility.Visible;
                brdWiz2.Visibility = System.Windows.Visibility.Hidden;
                // If InvokeInstaller returns false, the error text is shown; if it returns true,
                // the window is closed. In both cases the two visibility lines after the if still
                // run.
                if (Downloader.InvokeInstaller(CurrentFileStatus.FileName) == false)
                {
                    this.tbErrorMessage.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeyerrorinstallmsg");
                }
                else
                {
                    this.Close();
                }
                this.brdWiz4.Visibility = System.Windows.Visibility.Hidden;
                this.brdWiz5.Visibility = System.Windows.Visibility.Visible;
            }
            catch
            {
                // An exception from the installer call shows a message and disables Download.
                MessageBox.Show("Sorry, Installer cannot run. Please try later");
                btnDownload.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread started by btnNextIntro_Click, so every control change is
        /// queued with Dispatcher.BeginInvoke. The outer catch handles a failure while reading the
        /// licence or the login flag; the inner one handles failures while fetching the file status
        /// and scripts.
        /// </summary>
        private void LoadIntroScreen()
        {
            try
            {
                string licenceno = UpdaterDownloader.DataUtil.CommonDataUtils.GetLicence();
                bool bNeedLogin = UpdaterDownloader.DataUtil.UserManagement.NeedLogin;
                UpdaterDownloader.LicenceNumber = licenceno;
                try
                {
                this.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        statProgress.Visibility = Visibility.Visible;
                        tbStatus.Visibility = Visibility.Visible;
                    }));

                    if (bNeedLogin)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            txtLicence.Text = licenceno;
                            brdWiz3.Visibility = System.Windows.Visibility.Visible;
                            brdWiz1.Visibility = System.Windows.Visibility.Hidden;
                            statProgress.Visibility = Visibility.Hidden;
                        }));
                    }
                    else
                    {
                        FileStat fs = downloader.GetLastFileStatus();
                        scripts = downloader.GetScripts(fs);
                        // The download panel opens when there is a new file or at least one
                        // script. With neither, the wizard goes straight to brdWiz5.
                        if (!string.IsNullOrEmpty(fs.FileName) || scripts.Count > 0)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lstScripts.DataContext = scripts;
                                if (!string.IsNullOrEmpty(fs.FileName))
                                {
                                    txtLastFileName.Text = fs.FileName;
                                    txtLastFileDescription.Text = fs.FileDescription;
                                }
                                else
                                {
                                    txtLastFileName.Text = "No new code updates.";
                                }
                                // FileSize is converted to int and integer-divided by 1048576, the
                                // number of bytes in a MiB. For example, 5,500,000 becomes 5 MB,
                                // and any size under 1048576 shows as 0 MB.
                                txtLastFileSize.Text = (Convert.ToInt32(fs.FileSize) / 1048576).ToString() + " MB";
                                CurrentFileStatus = fs;
                                brdWiz1.Visibility = System.Windows.Visibility.Hidden;
                                brdWiz2.Visibility = System.Windows.Visibility.Visible;
                                // The scripts heading is shown only when the list bound to scripts
                                // has items.
                                spDbUpdateHeading.Visibility = lstScripts.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                                statProgress.Visibility = Visibility.Hidden;
                            }));
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                           {
                               brdWiz1.Visibility = System.Windows.Visibility.Hidden;
                               statProgress.Visibility = Visibility.Hidden;
                               brdWiz5.Visibility = System.Windows.Visibility.Visible;
                           }));
                        }
                    }
                }
                catch
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBox.Show("We cannot connect to server this time. Please try again later");
                    }));
                }
            }
            catch
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("We regret we cannot install your service this time. Please try again later");
                    btnDownload.IsEnabled = false;
                }));
            }
        }

        /// <summary>
        /// Scripts for the current file status. They are written by the intro and login steps,
        /// replaced by btnUpdateServer_Click and applied by Download.
        /// </summary>
        private List<Script> scripts;
        private void btnNextIntro_Click(object sender, RoutedEventArgs e)
        {
            // Disables Next and runs LoadIntroScreen through the delegate's BeginInvoke, which
            // keeps the server calls off the UI thread. Nothing in this class enables the button
            // again.
            this.btnNextIntro.IsEnabled = false;
            Action dele = new Action(LoadIntroScreen);
            dele.BeginInvoke(null, null);
        }
        private bool DoLogin(string userName, string password, string licencekey)
        {
            return downloader.DoLogin(userName, password, licencekey);
        }
        private void OnLoginInvoked()
        {
            // The user name, password and licence fields are checked in that order. The first
            // empty one gets focus, and no login is started.
            if (txtUserName.Text.Length <= 0) { txtUserName.Focus(); return; }
            if (txtPassword.Password.Length <= 0) { txtPassword.Focus(); return; }
            if (txtLicence.Text.Length <= 0) { txtLicence.Focus(); return; }

            statProgress.Visibility = Visibility.Visible;
            // The field values are read on the UI thread and passed to DoLogin, which runs on a
            // thread-pool thread; LoginAsyncCallback receives its result.
            System.Func<string, string, string, bool> doLoginDele = new System.Func<string, string, string, bool>(DoLogin);
            btnLogin.IsEnabled = false;
            doLoginDele.BeginInvoke(txtUserName.Text, txtPassword.Password, txtLicence.Text, new AsyncCallback(LoginAsyncCallback), null);
        }
        private void btnLogin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return follows the same login path as btnLogin_Click.
            if (e.Key == Key.Return)
            {
                OnLoginInvoked();
            }
        }
        /// <summary>
        /// Runs on the thread that completed DoLogin. The original delegate is recovered from
        /// AsyncResult in order to call EndInvoke, which returns DoLogin's result or rethrows its
        /// exception into the catch below.
        /// </summary>
        public void LoginAsyncCallback(IAsyncResult result)
        {
            try
            {
            if ((((result as AsyncResult).AsyncDelegate as System.Func<string, string, string, bool>).EndInvoke(result)))
            {
                // After a successful login, the file status and scripts are fetched here, still
                // off the UI thread. The download panel is then shown with Pause disabled.
                FileStat fs = downloader.GetLastFileStatus();
                scripts = downloader.GetScripts(fs);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lstScripts.DataContext = scripts;
                    txtLastFileName.Text = fs.FileName;
                    txtLastFileSize.Text = (Convert.ToInt32(fs.FileSize) / 1048576).ToString() + " MB";
                    CurrentFileStatus = fs;
                    brdWiz2.Visibility = System.Windows.Visibility.Visible;
                    spDbUpdateHeading.Visibility = lstScripts.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                    brdWiz3.Visibility = System.Windows.Visibility.Hidden;
                    btnPause.Visibility = Visibility.Visible;
                    btnResume.Visibility = Visibility.Visible;
                    btnPause.IsEnabled = false;

                    statProgress.Visibility = Visibility.Hidden;
                }));
            }
            else
            {
                // A false result keeps the login panel open, shows the invalid-login text and
                // re-enables Login so the user can try again.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.tbMessage.Text = ZenveTo.Common.Utils.PADResources.GetItem("rKeyinvalidloginmsg");
                    btnLogin.IsEnabled = true;
                    statProgress.Visibility = Visibility.Hidden;
                }));
            }
            }
            catch
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("We cannot connect to server this time. Please try again later");
                    btnLogin.IsEnabled = true;
                    statProgress.Visibility = Visibility.Hidden;
                }));
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Clears DoDownload, then blocks the UI thread for 2000 ms before closing the window.
            Downloader.DoDownload = false;
            Thread.Sleep(2000);
            this.Close();
        }
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            OnLoginInvoked();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // Pause is switched off and Resume on, whatever state they were in before.
            this.btnPause.IsEnabled = false;
            Downloader.DoDownload = false;
            this.btnResume.IsEnabled = true;
        }

        private void btnResume_Click(object sender, RoutedEventArgs e)
        {
            this.btnResume.IsEnabled = false;
            // DoDownload is set back to true before DownloadFile is called again for the same file
            // name.
            Downloader.DoDownload = true;
            this.btnPause.IsEnabled = true;
            Downloader.DownloadFile(CurrentFileStatus.FileName);
        }

        private void btnUpdateServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Upto and From must be integers; a non-numeric or empty field throws here. That
                // exception, like any failure while fetching scripts for a blank FileStat or
                // applying the range, is logged and not shown.
                int toFolder = Convert.ToInt32(txtUpto.Text);
                int fromFolder = Convert.ToInt32(txtFrom.Text);
                scripts = downloader.GetScripts(new FileStat());
                downloader.UpdateDatabaseScripts(scripts, fromFolder, toFolder);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The manual server-update controls are made visible only for a super user.
            if (UpdaterDownloader.IsSuperUser)
            {
                this.txtUpto.Visibility = System.Windows.Visibility.Visible;
                this.txtFrom.Visibility = System.Windows.Visibility.Visible;
                this.btnUpdateServer.Visibility = System.Windows.Visibility.Visible;            
            }
        }
    }
}
