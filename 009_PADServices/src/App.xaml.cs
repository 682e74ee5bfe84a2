/*
 * Runs a single tray-resident instance that hosts the background job timers and reports their
 * messages as balloon tips. Startup takes a named mutex, loads configuration and language
 * resources, builds the tray icon with its menu, then creates the shared BackgroundServiceModel
 * and starts its timers. The static NotifierIcon and BackgroundServiceModel are shared with
 * wndMain and the message window, and timer messages reach the UI thread through OnMessageInvoke.
 * ClickContext links a shown balloon to what a click on it opens.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;
using ZenveTo.Common.Utils;
using MenuItem = System.Windows.Forms.MenuItem;
using PADViewModel;
using PredictADry.BizLogic;

namespace PAD.Services
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Value of ClickContext meaning the last balloon came from a CurrentMessages change, so
        /// clicking it opens the recent-messages window.
        /// </summary>
        private const int MessagesClickContext = 1;

        public static NotifyIcon NotifierIcon { get; set; }
        public static BackgroundServiceModel BackgroundServiceModel { get; set; }

        /// <summary>
        /// The single-instance mutex "MICASERVICE", kept until the process ends.
        /// </summary>
        static System.Threading.Mutex InstanceMutex { get; set; }

        /// <summary>
        /// Created once by OpenMainWindow and reused, because wndMain hides itself instead of
        /// closing.
        /// </summary>
        wndMain CurrentWindow { get; set; }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            StartService(this);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string str = e.Exception.ToString();
            System.Windows.MessageBox.Show("Exception occurred ! Error :" + str);
        }

        [STAThread]
        public static void StartService(App application)
        {
            bool createdNew = false;

            // Passing true for initiallyOwned makes this process the owner when it creates the
            // mutex; createdNew is false when another process already created one with this name,
            // which is how a second instance is detected.
            System.Threading.Mutex m = new System.Threading.Mutex(true, "MICASERVICE", out createdNew);
            try
            {
                // Held (not disposed) for the life of the program, so a second copy finds it.
                InstanceMutex = m;
                {
                    if (createdNew)
                    {
                        PAD.DataAccessors.Utils.DataUtil.CommonDataUtils.SetConfigurations();
                        ResourceDictionary res = PAD.DataAccessors.Utils.GetLanguageResource();
                        if (res != null)
                        {
                            application.Resources.MergedDictionaries.Add(res);
                        }

                        // The tray icon is built before LoadTimers so the static NotifierIcon
                        // already exists when a timer first reports through OnMessageInvoke.
                        application.CreateNotifyIcon();

                        {
                            application.LoadTimers();
                        }
                    }
                    else
                    {
                        WPFWindow.wndMessageBox.Instance.ShowDialog("TORRERIO Services is already running. we cannot run this again. ");
                        application.Shutdown();
                    }
                }
            }
            catch
            {

            }
        }
        void CreateNotifyIcon()
        {
            NotifierIcon = new System.Windows.Forms.NotifyIcon();
            NotifierIcon.Icon = PAD.Services.Properties.Resources.services;
            NotifierIcon.Visible = true;
            // Double-clicking the tray icon opens the same settings window as the Open Settings
            // menu item.
            NotifierIcon.DoubleClick += (sender, args) =>
            {
                OpenMainWindow();
            };
            NotifierIcon.Text = "Torrerio Background Services";
            NotifierIcon.BalloonTipClicked += NotifierIcon_BalloonTipClicked;

            NotifierIcon.ContextMenu = CreateContextMenu();
        }
        /// <summary>
        /// Set to MessagesClickContext by bserviceModel_PropertyChanged and not reset anywhere
        /// here, so it stays set for later balloons too.
        /// </summary>
        int ClickContext { get; set; }

        ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            MenuItem openTorrerioItem = new MenuItem { Text = "Open Torrerio" };
            contextMenu.MenuItems.Add(openTorrerioItem);
            // "Open Torrerio" menu-item
            openTorrerioItem.Click += (sender, e) =>
            {
                // Disposing the Process object only releases this handle; the started PAD.exe
                // keeps running.
                using (Process p = new Process())
                {
                    // PAD.exe is looked up in the folder of this executing assembly, not the
                    // working directory.
                    var fullpath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PAD.exe");
                    if (File.Exists(fullpath))
                    {
                        p.StartInfo = new ProcessStartInfo(fullpath);
                        p.Start();
                    }
                    else
                    {
                        NotifierIcon.BalloonTipIcon = ToolTipIcon.Error;
                        NotifierIcon.BalloonTipTitle = "Error";
                        NotifierIcon.BalloonTipText = "We cannot open TORRERIO application at this time, please reinstall the application";
                        // The timeout is in milliseconds, so the balloon is requested for 5
                        // seconds.
                        NotifierIcon.ShowBalloonTip(5000);
                    }
                }
            };

            MenuItem openSettingsItem = new MenuItem { Text = "Open Settings" };
            contextMenu.MenuItems.Add(openSettingsItem);
            // "Open Settings" menu-item
            openSettingsItem.Click += (sender, e) =>
            {
                OpenMainWindow();
            };
            MenuItem mnuStopBS = new MenuItem { Text = "Stop Background Services" };
            contextMenu.MenuItems.Add(mnuStopBS);

            MenuItem mnuStartBS = new MenuItem { Text = "Start Background Services" };
            contextMenu.MenuItems.Add(mnuStartBS);
            // These toggles only last until the menu next opens, because the Popup handler resets
            // both items from the model's flags.
            mnuStartBS.Click += (sender, e) =>
            {
                mnuStopBS.Enabled = true;
                mnuStartBS.Enabled = false;
                BackgroundServiceModel.StartTimers();
            };
            mnuStopBS.Click += (sender, e) =>
            {
                mnuStopBS.Enabled = false;
                mnuStartBS.Enabled = true;
                BackgroundServiceModel.StopTimers();
            };

            // "Exit" menu-item
            MenuItem miExit = new MenuItem { Text = "Exit" };
            miExit.Click += (sender, e) =>
            {
                Application.Current.Shutdown();
            };
            contextMenu.MenuItems.Add(miExit);

            // Recomputed each time the menu opens, so the Start and Stop items match the model
            // even if the timers changed state elsewhere.
            contextMenu.Popup += (sender, e) =>
            {
                mnuStartBS.Enabled = BackgroundServiceModel.IsTimerStartPossible;
                mnuStopBS.Enabled = BackgroundServiceModel.IsTimerStopPossible;
            };
            return contextMenu;
        }

        private void NotifierIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            if (ClickContext == MessagesClickContext)
            {
                OpenMessageWindow();
            }
        }

        public void OpenMainWindow()
        {
            try
            {
                MainWindow = MainWindow ?? new Window();
                // The window is positioned only when first created; later opens reuse its last
                // position.
                if (this.CurrentWindow == null)
                {
                    this.CurrentWindow = new wndMain();
                    this.CurrentWindow.DataContext = BackgroundServiceModel;
                    this.CurrentWindow.WindowState = System.Windows.WindowState.Normal;
                    // Docks the window to the bottom-right of the primary working area; with a
                    // 1920x1040 working area and the 380x260 window, Top is 780 and Left is 1540.
                    this.CurrentWindow.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom - this.CurrentWindow.Height;
                    this.CurrentWindow.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right - this.CurrentWindow.Width;
                }
                // Blocks until the window hides itself in Window_Closing, then the same instance
                // can be shown again.
                this.CurrentWindow.ShowDialog();
            }
            catch
            {
            }
        }

        /// <summary>
        /// A new modal window is created on every call, bound to the same shared model.
        /// </summary>
        public static void OpenMessageWindow()
        {
            wndRecentMessages messageWnd = new wndRecentMessages();
            messageWnd.DataContext = BackgroundServiceModel;
            messageWnd.ShowDialog();
        }
        void LoadTimers()
        {
            var son = PredictADry.BizLogic.DataManager.ConnectionString;

            // The handler, Dispatcher and Invoker are all set before StartTimers so the first
            // timer run can already raise messages and reach the UI.
            BackgroundServiceModel = new BackgroundServiceModel(PAD.DataAccessors.Utils.DataUtil);
            BackgroundServiceModel.PropertyChanged += new PropertyChangedEventHandler(bserviceModel_PropertyChanged);
            BackgroundServiceModel.Dispatcher = this.Dispatcher;

            BackgroundServiceModel.Invoker = OnMessageInvoke;

            BackgroundServiceModel.StartTimers();
        }

        /// <summary>
        /// Callable from any thread: BeginInvoke queues the work on the UI dispatcher and returns
        /// at once, so callers never wait for the balloon.
        /// </summary>
        public static void OnMessageInvoke(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (sensitivity)
                {
                    case PAD.Mitigation.MessageSensitivity.Error: NotifierIcon.BalloonTipIcon = ToolTipIcon.Error; NotifierIcon.BalloonTipTitle = "Error"; break;
                    case PAD.Mitigation.MessageSensitivity.Warning: NotifierIcon.BalloonTipIcon = ToolTipIcon.Warning; NotifierIcon.BalloonTipTitle = "Warning"; break;
                    case PAD.Mitigation.MessageSensitivity.Information: NotifierIcon.BalloonTipIcon = ToolTipIcon.Info; NotifierIcon.BalloonTipTitle = "Information"; break;
                    // Any sensitivity not listed falls back to the Information icon and title.
                    default:
                        NotifierIcon.BalloonTipIcon = ToolTipIcon.Info;
                        NotifierIcon.BalloonTipTitle = "Information";
                        break;
                }
                // With an empty or null message the icon and title are still changed, but no
                // balloon is shown.
                if (!string.IsNullOrEmpty(message))
                {
                    NotifierIcon.BalloonTipText = message;
                    NotifierIcon.ShowBalloonTip(5000);
                }

            })
            );
        }

        /// <summary>
        /// Only CurrentMessages changes are handled; a non-empty value is shown as an Information
        /// balloon, and ClickContext is set so clicking it opens the recent-messages window.
        /// </summary>
        void bserviceModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentMessages"))
            {
                string message = BackgroundServiceModel.CurrentMessages;
                if (!string.IsNullOrEmpty(message))
                {
                    ClickContext = MessagesClickContext;
                    if (!string.IsNullOrEmpty(message))
                    {
                        OnMessageInvoke(message, PAD.Mitigation.MessageSensitivity.Information);
                    }
                }
            }
        }


    }
}
