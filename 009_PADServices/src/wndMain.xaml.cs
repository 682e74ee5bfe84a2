/*
 * Settings window for the three background job intervals, bound to the shared
 * App.BackgroundServiceModel. On load it shows each timer period, held in milliseconds, as
 * minutes; Save parses each box as whole minutes and hands it to the model's data bridge. Closing
 * only hides the window, so App reuses the same instance until the tray Exit item shuts the
 * application down.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFWindow;
using ZenveTo.Common.Utils;
using PADViewModel;
using PAD.Mitigation;

namespace PAD.Services
{
    /// <summary>
    /// Interaction logic for wndMain.xaml
    /// </summary>
    public partial class wndMain : Window
    {
        public bool NeedsClose { get; set; }

        public wndMain()
        {
            InitializeComponent();
            // The style dictionary is merged only when one is found; otherwise the window keeps
            // its default styles.
            ResourceDictionary res = PAD.DataAccessors.Utils.GetStyleResource();
            if (res != null)
            {
                this.Resources.MergedDictionaries.Add(res);
            }
        }
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
        }

        /// <summary>
        /// Periods are milliseconds, so dividing by 60000 gives minutes: 300000 shows as 5, while
        /// 90000 shows as 1.5.
        /// </summary>
        void LoadSettings()
        {
            double maintenanceCalcInterval = App.BackgroundServiceModel.MaintainanceTimerPeriod;
            maintenanceCalcInterval = maintenanceCalcInterval / 60000;
            double assignedLossInterval = App.BackgroundServiceModel.AssignedLossTimerPeriod;
            assignedLossInterval = assignedLossInterval / 60000;
            double synchDbInverval = App.BackgroundServiceModel.SynchAssetDbTimerPeriod;
            synchDbInverval = synchDbInverval / 60000;

            txtMaintenance.Message = maintenanceCalcInterval.ToString();
            txtAssignedLoss.Message = assignedLossInterval.ToString();
            txtSynchdb.Message = synchDbInverval.ToString();
        }

        private void btnMisc_Click(object sender, RoutedEventArgs e)
        {
            SaveMiscItems();
        }

        /// <summary>
        /// Each interval is parsed and saved in its own try block, so one invalid box shows an
        /// error without stopping the other two from being saved.
        /// </summary>
        private void SaveMiscItems()
        {
            bool allSaved = true;

            try
            {
                // int.Parse accepts whole minutes only, so a value shown as 1.5 throws here and
                // shows the invalid-data error.
                int maintenanceTimerPeriod = int.Parse(txtMaintenance.Message);

                // The value passed on is the minute count as text, not converted back to
                // milliseconds.
                App.BackgroundServiceModel.Bridge.CommonDataUtils.SaveMaintenanceCallFreqency(maintenanceTimerPeriod.ToString());
            }
            catch
            {
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int assignedLossTimerPeriod = int.Parse(txtAssignedLoss.Message);

                App.BackgroundServiceModel.Bridge.CommonDataUtils.SaveAssignedLossFreqency(assignedLossTimerPeriod.ToString());
            }
            catch
            {
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }
            try
            {
                int synchDbTimerPeriod = int.Parse(txtSynchdb.Message);

                App.BackgroundServiceModel.Bridge.CommonDataUtils.SaveSynchDbFreqency(synchDbTimerPeriod.ToString());
            }
            catch
            {
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }


            // This success balloon is shown after all three attempts, only when none of them
            // failed.
            if (allSaved)
                App.OnMessageInvoke(PADResources.GetItem("rKeysavedsuccessfully"), PAD.Mitigation.MessageSensitivity.Information);

        }

        /// <summary>
        /// Cancelling the close and hiding keeps this instance alive for App.OpenMainWindow to show
        /// again, and ends the ShowDialog call waiting there.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.OnMessageInvoke("Torrerio is still running in background. If you want to remove, please right click on the Icon and select Exit", PAD.Mitigation.MessageSensitivity.Information);

            this.Hide();
            e.Cancel = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            App.OpenMessageWindow();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
        }
    }
}
