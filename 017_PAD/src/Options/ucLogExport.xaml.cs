/*
 * An options panel that loads stored application settings into its controls when it loads, and
 * writes them back one section at a time when that section's save button is pressed. Settings are
 * read and written through PADDataManager.DataUtil.CommonDataUtils. Results go to the host through
 * the InvokeMessage and SettingsUpdate events, or appear in a wndMessageBox dialog. Radio buttons
 * choose which of five setting grids is visible. Database recovery, backup and repair run on a
 * thread-pool thread through delegate BeginInvoke, show the cpb element while they run, and report
 * through Dispatch from their completion callbacks. The window-size controls act on the parent
 * wndHome that UserControl_Loaded looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PADViewModel;
using System.Data;
using PAD.DataAccessors;
using PAD.Mitigation;
using WPFWindow;
using ZenveTo.Common;
using ZenveTo.CommonUtils;
using ResourceBase;
using PredictADry;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;
using System.Data.Common;
using Utils = PAD.DataAccessors.Utils;
using GlobalShare = PredictADry.GlobalShare;
using LogLevel = TORRERIO.InstallDB.LogLevel;
using PADResources = ZenveTo.Common.Utils.PADResources;

namespace PAD.Options
{
    /// <summary>
    /// Interaction logic for ucLogExport.xaml
    /// </summary>
    public partial class ucLogExport : UserControl
    {
        /// <summary>
        /// Parent window found in UserControl_Loaded. It stays null until then, or if no wndHome
        /// ancestor exists. The slider, text-box and default-size handlers write its Width and
        /// Height.
        /// </summary>
        wndHome home;
        /// <summary>
        /// Raised with a SettingsType so the host can react: FULLSCREEN when appearance is saved,
        /// WORKFLOW when the disable-items or tracking-items choice changes, and THEME with the
        /// newly merged style dictionary.
        /// </summary>
        public event EventHandler<NotifySettingsEventArgs> SettingsUpdate;
        /// <summary>
        /// Cache filled on the first read of MoistureMeters and kept for the life of this control.
        /// </summary>
        List<MoistureMeter> _moisturemeters = null;

        private double _mainWindowWorkingWidth = 800.0;
        private double _mainWindowWorkingHeight = 600.0;

        /// <summary>
        /// Cache of material names, built once by the MoistureContent getter.
        /// </summary>
        private List<string> _moistureContent = null;

        public ucLogExport()
        {
            // InitializeComponent must run before the merge so the named controls and the XAML
            // resources exist. Merging the current style dictionary lets the panel show the active
            // theme from the start; when GetStyleResource returns null, only the XAML resources
            // apply.
            this.InitializeComponent();
            var style = Utils.GetStyleResource();
            if (style != null)
                this.Resources.MergedDictionaries.Add(style);
        }

        /// <summary>
        /// The dictionary argument is only meaningful for THEME updates; the other callers in this
        /// class pass null.
        /// </summary>
        public virtual void OnSettingsUpdate(SettingsType type, ResourceDictionary dictionary)
        {
            if (SettingsUpdate != null)
                SettingsUpdate(this, new NotifySettingsEventArgs(type) { CurrentDictionary = dictionary });
        }

        /// <summary>
        /// The host displays these messages. With no subscriber, every success, warning and failure
        /// message raised here is dropped. The same method is handed to ContactEmailModel as its
        /// message callback.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage;
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // The log is cleared at once, with no confirmation and no message afterwards.
            PADDataManager.DataUtil.CommonDataUtils.ClearLog();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Both dates must be chosen, or an error dialog is shown and nothing is uploaded. The
            // relative order of the two dates is not checked here.
            if (!dpStartDate.SelectedDate.HasValue || !dpEndDate.SelectedDate.HasValue)
            {
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
                return;
            }
            // UploadLog returns a result carrying Status, TextMessage and ExceptionMessage.
            // Success is passed to the host as information. Failure shows the text in a dialog and
            // logs the exception text at Error level.
            var rm = PADDataManager.DataUtil.DownLoadDataUtil.UploadLog(dpStartDate.SelectedDate.Value, dpEndDate.SelectedDate.Value);
            if (rm.Status)
                OnInvokeMessage(rm.TextMessage, MessageSensitivity.INFORM);
            else
            {
                wndMessageBox.Instance.ShowError(this, rm.TextMessage);
                rm.ExceptionMessage.LogThis(LogLevel.Error);
            }
        }

        /// <summary>
        /// Snapshot of the stored disable-items flag taken at load. SaveDefultValues compares the
        /// checkbox against it to decide whether to save and raise WORKFLOW.
        /// </summary>
        private bool IsDisableItems { get; set; }
        /// <summary>
        /// Snapshot taken at load of the value shown in chkEnableTrackingItems. It is used the same
        /// way as IsDisableItems to detect a change on save.
        /// </summary>
        private bool IsTrackingItemsDisabled { get; set; }

        /// <summary>
        /// TransformToDevice scales device-independent units to physical pixels: M11 is the
        /// horizontal factor and M22 the vertical one, for example 1.5 at 144 DPI. FromVisual
        /// returns null if the main window has no presentation source yet, and the next line then
        /// throws. Both callers run inside try blocks.
        /// </summary>
        private System.Windows.Media.Matrix CalculateDpiFactors()
        {
            var window = System.Windows.Application.Current.MainWindow;
            PresentationSource source = PresentationSource.FromVisual(window);
            System.Windows.Media.Matrix dpiFactors = source.CompositionTarget.TransformToDevice;

            return dpiFactors;
        }

        public double MainWindowWorkingWidth
        {
            get
            {
                System.Windows.Media.Matrix dpiFactors = CalculateDpiFactors();
                // WorkingArea excludes the taskbar and is in physical pixels. Dividing by the DPI
                // factor gives WPF units, so a 1920-pixel-wide area at factor 1.5 yields 1280.
                return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / dpiFactors.M11;
            }
        }

        public double MainWindowWorkingHeight
        {
            get
            {
                System.Windows.Media.Matrix dpiFactors = CalculateDpiFactors();
                // Same conversion for height: a working area 1040 pixels high at factor 1.25 gives
                // 832 WPF units.
                return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / dpiFactors.M22;
            }
        }

        /// <summary>
        /// Populates every section. The outer try logs the first failure, and everything after the
        /// failing read is then left unpopulated. The inner blocks let drag width and window sizing
        /// fail without stopping the lists loaded in the finally block.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The export range defaults to the last 24 hours up to now.
            dpStartDate.SelectedDate = DateTime.Now.AddDays(-1);
            dpEndDate.SelectedDate = DateTime.Now;

            try
            {
                double miliSecond = PADDataManager.DataUtil.CommonDataUtils.GetMaintenanceCallFreqency();
                // Converts the stored value to minutes by dividing by 60 and then by 1000. For
                // example, 300000 becomes 5000 and then 5. A value that does not divide evenly
                // shows decimals, such as 90000 giving 1.5.
                miliSecond = (miliSecond / 60) / 1000;
                double alMiliSecond = PADDataManager.DataUtil.CommonDataUtils.GetAssignedLossFreqency();
                alMiliSecond = (alMiliSecond / 60) / 1000;

                double sdSecond = PADDataManager.DataUtil.CommonDataUtils.GetSynchDataDbFreqency();
                sdSecond = (sdSecond / 60) / 1000;

                double aSeconds = PADDataManager.DataUtil.CommonDataUtils.GetAutoLogOffFreqency();
                aSeconds = (aSeconds / 60) / 1000;

                // These four text fields are read back by SaveMiscItems with int.Parse, so only
                // whole numbers there save without error.
                txtMaintenance.Message = miliSecond.ToString();
                txtAssignedLoss.Message = alMiliSecond.ToString();
                txtSynchdb.Message = sdSecond.ToString();
                txtAutoLogOff.Message = aSeconds.ToString();

                chkCopyPoints.IsChecked = PADDataManager.DataUtil.CommonDataUtils.GetCopyWalls();

                // The loss-copy checkbox is only made visible and loaded for internal users. For
                // other users it keeps its XAML visibility and initial state, yet SaveDefultValues
                // still writes its value.
                if (PADDataManager.DataUtil.CommonDataUtils.IsInternalUser)
                {
                    this.chkLossCopyChangeLocation.Visibility = Visibility.Visible;
                    this.chkLossCopyChangeLocation.IsChecked = PADDataManager.DataUtil.CommonDataUtils.GetLossCopy();
                }

                chkDelImages.IsChecked = PADDataManager.DataUtil.CommonDataUtils.GetDelImage();
                IsDisableItems = PADDataManager.DataUtil.CommonDataUtils.GetDisableItems();
                chkDisableItems.IsChecked = IsDisableItems;
                IsTrackingItemsDisabled = PADDataManager.DataUtil.CommonDataUtils.IsTrackingItemsDisabled();
                // Each checkbox mirrors its stored flag exactly as returned, with no inversion,
                // and SaveDefultValues writes the checkbox state back the same way.
                chkEnableTrackingItems.IsChecked = IsTrackingItemsDisabled;
                chkPingEnabled.IsChecked = PADDataManager.DataUtil.CommonDataUtils.IsPingDisabled;
                chkQuickReading.IsChecked = PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryEnabled;

                this.chkFPARLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPAMRecoLink;
                this.chkFPPLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPAddPictureLink;
                this.chkFPCCLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPClassCategoryLink;
                this.chkFPDRLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPDehuRecoLink;
                this.chkFPDCLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPDryChamberLink;
                this.chkFPEQLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPEquipmentLink;
                this.chkFPMoistureLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPMoistureMappingLink;
                this.chkFPOLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPOutsideLink;
                this.chkFPRLink.IsChecked = PADDataManager.DataUtil.CommonDataUtils.FPReadingLink;
                this.chkDisableValidation.IsChecked = PADDataManager.DataUtil.CommonDataUtils.DateValidation;
                this.chkIsS3Enabled.IsChecked = PADDataManager.DataUtil.CommonDataUtils.IsS3Enabled;
                this.chkFailedImgDwld.IsChecked = PADDataManager.DataUtil.CommonDataUtils.IsFailedImgDwnldOnlyEnabled;

                this.chkIsDesiccant.IsChecked = PADDataManager.DataUtil.CommonDataUtils.IsDehuTypeDesiccant;
                chkAnimation.IsChecked = PADDataManager.DataUtil.CommonDataUtils.Disable3DAnimation;


                // The theme list is bound to the image resources, and the stored theme name is
                // matched against each item's Resource.Name to find which one to select.
                var resources = PAD.DataAccessors.Utils.ImageResources;
                lstThemes.DataContext = resources;

                var currentTheme = PADDataManager.DataUtil.CommonDataUtils.GetCurrentTheme();

                // Stays -1, meaning no selection, when no resource name matches. When several
                // match, the last one wins. For themes [A, B, C] with current "B", the loop leaves
                // 1.
                int current = -1;
                var list = resources.ToList();
                foreach (ResourceItem item in list)
                {
                    if (item.Resource.Name.Equals(currentTheme))
                        current = list.IndexOf(item);
                }

                lstThemes.SelectedIndex = current;

                Utils.GetLanguageKeys(cmbLanguage);

                // The contact email model is given the data layer and OnInvokeMessage, so its own
                // messages reach this control's InvokeMessage subscribers.
                ContactEmailModel _email = new ContactEmailModel(PADDataManager.DataUtil, OnInvokeMessage);
                grdEmails.DataContext = _email;

                // The combo lists the AirMoverTypes enum names as strings. The stored default is
                // selected only if it equals one of those names exactly; otherwise nothing is
                // selected.
                cmbAirmoverType.ItemsSource = Enum.GetNames(typeof(ZenveTo.FloorPlanner.DataUtil.AirMoverTypes));
                cmbAirmoverType.SelectedItem = PADDataManager.DataUtil.CommonDataUtils.GetAirmoverDefault();

                txtPath.Text = PADDataManager.DataUtil.CommonDataUtils.GetPictureFolderPath();
                // FrameRate is already text, while the numeric settings below are converted with
                // ToString for display.
                tcFrames.Message = PADDataManager.DataUtil.CommonDataUtils.FrameRate;
                tcMaxTemp.Message = PADDataManager.DataUtil.CommonDataUtils.MaximumTemperature.ToString();
                tcMaxRH.Message = PADDataManager.DataUtil.CommonDataUtils.MaximumRH.ToString();
                tcDefEMC.Message = PADDataManager.DataUtil.CommonDataUtils.MAXEMC.ToString();
                tcDefMMPHeight.Message = PADDataManager.DataUtil.CommonDataUtils.FPDefaultFloorHeight.ToString();
                tcImgDwldBatchSize.Message = PADDataManager.DataUtil.CommonDataUtils.ImgDwnldBatchSize.ToString();

                try
                {
                    // The stored dragger width is a selection index kept as text. Non-numeric text
                    // makes Convert.ToInt32 throw, which the catch turns into index 0 after
                    // logging.
                    var drgSeed = Convert.ToInt32(PADDataManager.DataUtil.CommonDataUtils.GetDraggerWidth());
                    cmbDragWidth.SelectedIndex = drgSeed;

                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    cmbDragWidth.SelectedIndex = 0;
                }
                finally
                {
                    // Running in finally guarantees these lists are loaded whether or not the
                    // drag-width lookup failed.
                    this.LoadMoistureContents();
                    this.LoadMeters();
                    this.LoadCountries();
                    this.LoadTempUnits();

                    // The repair button is shown only to super users and collapsed for everyone
                    // else.
                    btnRepair.Visibility = PADDataManager.IsSuperUser ? Visibility.Visible : Visibility.Collapsed;
                }
                try
                {
                    // If no wndHome ancestor is found, home stays null. The slider setup below
                    // still runs, and the empty catch absorbs the exception at the WorkFlow line.
                    home = Utils.TryFindParent<wndHome>(this);

                    // Work screen size (taskbar excluded)
                    var workingHeight = MainWindowWorkingHeight;
                    var workingWidth = MainWindowWorkingWidth;

                    // The maximum allows a size beyond the working area: the minimum (300 high,
                    // 400 wide) plus twice the remaining room. A height of 832 gives 300 + 532 × 2
                    // = 1364, and a width of 1280 gives 400 + 880 × 2 = 2160. These minimums match
                    // the clamps in the size-button handlers.
                    ScreenHeightSlider.Maximum = 300 + ((workingHeight - 300) * 2);
                    ScreenWidthSlider.Maximum = 400 + ((workingWidth - 400) * 2);

                    ScreenHeightSlider.Value = workingHeight;
                    ScreenWidthSlider.Value = workingWidth;
                    // Clears the parent window's current workflow step when this panel loads.
                    home.WorkFlow.CurrentStep = null;
                }
                catch { }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Built on the first read from the material names (MAT_NM) of the moisture-mapping
        /// contents for the current franchise and primary account. It is then reused. The getter
        /// either returns a list or lets the GetContents exception propagate, so it never returns
        /// null.
        /// </summary>
        private List<string> MoistureContent
        {
            get
            {
                if (_moistureContent == null)
                {
                    var contents = PADDataManager.DataUtil.MoistureMappingUtil.GetContents(GlobalShare.UserData.FranId, "", GlobalShare.UserData.PrimaryAccount);
                    _moistureContent = new List<string>();
                    foreach (var c in contents)
                        _moistureContent.Add(c.Row.MAT_NM);
                }
                return _moistureContent;
            }
        }

        /// <summary>
        /// Lazily built through ??, so the list is loaded only once even though LoadMeters reads
        /// this property several times.
        /// </summary>
        public List<MoistureMeter> MoistureMeters
        {
            get
            {
                _moisturemeters = _moisturemeters ?? LoadMMMeterList();
                return _moisturemeters;
            }
        }

        /// <summary>
        /// Builds the combo's item list with a placeholder named "None" at index 0, followed by
        /// every meter returned for the franchise and primary account.
        /// </summary>
        private List<MoistureMeter> LoadMMMeterList()
        {
            var l = new List<MoistureMeter>();

            var lst = new MoistureMeters(GlobalShare.UserData.FranId, GlobalShare.UserData.PrimaryAccount, true, PADDataManager.DataUtil.DBFactory);
            var noneMeter = new MoistureMeter("", PADDataManager.DataUtil.DBFactory);
            noneMeter.MeterName = "None";
            l.Add(noneMeter);

            foreach (var meter in lst)
            {
                l.Add(meter);
            }
            return l;
        }

        /// <summary>
        /// Builds a new MoistureMeter from the stored default id on each read, and returns null
        /// when no id is stored.
        /// </summary>
        public MoistureMeter DefaultMeter
        {
            get
            {
                var defaultmeterId = PADDataManager.DataUtil.CommonDataUtils.DefaultMeter;
                if (!string.IsNullOrEmpty(defaultmeterId))
                {
                    return new MoistureMeter(defaultmeterId, PADDataManager.DataUtil.DBFactory);
                }

                return null;
            }
        }

        #region Panel & Row
        /// <summary>
        /// Hides all five section grids, then shows the one whose number matches the sender's Tag.
        /// A tag outside "1" to "5" leaves every grid hidden. It returns early while grdAppearance
        /// is unassigned, for example if Checked fires before the grids exist.
        /// </summary>
        protected void radFlow_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rad = sender as RadioButton;
            if (grdAppearance == null)
                return;

            grdMiscellaneous.Visibility = Visibility.Collapsed;
            grdDefaultValues.Visibility = Visibility.Collapsed;
            grdContact.Visibility = Visibility.Collapsed;
            grdAppearance.Visibility = Visibility.Collapsed;
            grdFloorplan.Visibility = Visibility.Collapsed;

            string tag = rad.Tag.ToString();

            switch (tag)
            {
                case "1":
                    grdAppearance.Visibility = Visibility.Visible;
                    break;
                case "2":
                    grdDefaultValues.Visibility = Visibility.Visible;
                    break;
                case "3":
                    grdContact.Visibility = Visibility.Visible;
                    break;
                case "4":
                    grdMiscellaneous.Visibility = Visibility.Visible;
                    break;
                case "5":
                    grdFloorplan.Visibility = Visibility.Visible;
                    break;
            }
        }
        #endregion Panel & Row

        /// <summary>
        /// Selects the material whose name matches the stored default, ignoring case through
        /// ToUpper on both sides, so a stored "drywall" selects "Drywall". No match leaves nothing
        /// selected. A null stored default makes ToUpper throw, which is logged.
        /// </summary>
        private void LoadMoistureContents()
        {
            try
            {
                cboMoistureContents.DataContext = MoistureContent;
                if (MoistureContent != null)
                {
                    var selectedMaterial = PADDataManager.DataUtil.CommonDataUtils.DefaultMaterial;
                    var selected = MoistureContent.FirstOrDefault(item => item.ToUpper().Equals(selectedMaterial.ToUpper()));
                    cboMoistureContents.SelectedItem = selected;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The stored default country is a code. The first pass replaces it with the matching NAME.
        /// The second pass fills the combo with every name and selects the one equal to the
        /// converted value. If no CODE matches, the code itself is compared against the names.
        /// </summary>
        private void LoadCountries()
        {
            try
            {
                var MyDefCountry = PADDataManager.DataUtil.CommonDataUtils.DefaultCountry;

                foreach (DataRow rowCountry in PADDataManager.DataUtil.MasterDataUtils.Countries.Rows)
                {
                    if (rowCountry["CODE"].ToString().Equals(MyDefCountry))
                        MyDefCountry = rowCountry["NAME"].ToString();
                }

                foreach (DataRow rowCountry in PADDataManager.DataUtil.MasterDataUtils.Countries.Rows)
                {
                    var _countryName = rowCountry.GetRowValue("NAME").ToString();
                    this.cbCountry.Items.Add(_countryName);

                    if (_countryName.Equals(MyDefCountry))
                        this.cbCountry.SelectedItem = _countryName;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Only one unit is offered. DefaultTemperature holds a list index as text, so "0" selects
        /// Fahrenheit. Any other value leaves nothing selected, and SaveDefultValues would then
        /// store "-1".
        /// </summary>
        private void LoadTempUnits()
        {
            try
            {
                var tempUnits = new List<string>() { "Fahrenheit" };
                var defTemp = PADDataManager.DataUtil.CommonDataUtils.DefaultTemperature;
                var index = 0;
                foreach (var temp in tempUnits)
                {
                    this.cbTemp.Items.Add(temp);

                    if (index.ToString().Equals(defTemp))
                        this.cbTemp.SelectedItem = temp;

                    index++;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The same cached list serves as both DataContext and ItemsSource. The stored meter id is
        /// matched with a case-sensitive Equals against each MeterID. With no stored id, or no
        /// match, nothing is selected. The null check always passes because the getter always
        /// builds a list.
        /// </summary>
        private void LoadMeters()
        {
            try
            {
                cboMeters.DataContext = MoistureMeters;
                cboMeters.ItemsSource = MoistureMeters;

                if (MoistureMeters != null)
                {
                    var selectedMeter = PADDataManager.DataUtil.CommonDataUtils.DefaultMeter;

                    if (!string.IsNullOrEmpty(selectedMeter))
                    {
                        var selected = MoistureMeters.FirstOrDefault(item => item.MeterID.Equals(selectedMeter));
                        cboMeters.SelectedItem = selected;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Each of the four fields is parsed and saved in its own try, so one bad entry does not
        /// block the others. Every failure shows its own error dialog, so up to four can appear.
        /// The success message appears only if all four saved.
        /// </summary>
        private void SaveMiscItems()
        {
            bool allSaved = true;
            try
            {
                // int.Parse throws on empty text, decimals such as "1.5" or values beyond Int32.
                // That field is then skipped and reported. The parsed number is passed on as text.
                int miliSecond = int.Parse(txtMaintenance.Message);
                PADDataManager.DataUtil.CommonDataUtils.SaveMaintenanceCallFreqency(miliSecond.ToString());
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int miliSecond = int.Parse(txtAssignedLoss.Message);
                PADDataManager.DataUtil.CommonDataUtils.SaveAssignedLossFreqency(miliSecond.ToString());
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int miliSecond = int.Parse(txtSynchdb.Message);
                PADDataManager.DataUtil.CommonDataUtils.SaveSynchDbFreqency(miliSecond.ToString());
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int miliSecond = int.Parse(txtAutoLogOff.Message);
                PADDataManager.DataUtil.CommonDataUtils.SaveAutoLogOffFreqency(miliSecond.ToString());
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }
            if (allSaved)
                OnInvokeMessage(PADResources.GetItem("rKeysavedsuccessfully"), MessageSensitivity.INFORM);
        }

        /// <summary>
        /// Nothing is stored here. The host is told to apply FULLSCREEN, and success is reported
        /// unconditionally. Theme and language are instead saved as soon as they are selected.
        /// </summary>
        private void SaveAppearance()
        {
            OnSettingsUpdate(SettingsType.FULLSCREEN, null);
            OnInvokeMessage(PADResources.GetItem("rKeysavedsuccessfully"), MessageSensitivity.INFORM);
        }

        /// <summary>
        /// Each setting is saved in its own try. Only some failures clear allSaved and show a
        /// dialog: the checkbox-flag saves, the floor height and the four integer limits. The
        /// picture path, frame rate, material, meter, airmover, drag width, country, temperature
        /// and the final flag block only log or swallow their errors, so the success message can
        /// still appear.
        /// </summary>
        private void SaveDefultValues()
        {
            bool allSaved = true;
            try
            {
                // IsChecked.Value throws if a checkbox is in the indeterminate (null) state, which
                // lands in this block's catch.
                PADDataManager.DataUtil.CommonDataUtils.SaveCopyWalls(chkCopyPoints.IsChecked.Value);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                PADDataManager.DataUtil.CommonDataUtils.SaveLossCopy(chkLossCopyChangeLocation.IsChecked.Value);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                PADDataManager.DataUtil.CommonDataUtils.SaveDelImageFlag(chkDelImages.IsChecked.Value);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                // Saves and raises WORKFLOW only when the checkbox differs from the load-time
                // snapshot. The snapshot is not updated after saving, so saving again with the
                // same state repeats the save and the event.
                if (IsDisableItems != chkDisableItems.IsChecked.Value)
                {
                    PADDataManager.DataUtil.CommonDataUtils.SaveDisableItems(chkDisableItems.IsChecked.Value);
                    OnSettingsUpdate(SettingsType.WORKFLOW, null);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }
            
            try
            {
                // Same change detection for tracking items. When both this and the disable-items
                // choice changed, WORKFLOW is raised twice in one save.
                if (IsTrackingItemsDisabled != chkEnableTrackingItems.IsChecked.Value)
                {
                    PADDataManager.DataUtil.CommonDataUtils.UpdateWFStepsForTrackingItems(chkEnableTrackingItems.IsChecked.Value);
                    OnSettingsUpdate(SettingsType.WORKFLOW, null);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                // The path is stored only if the folder exists. Otherwise a warning is raised and
                // the stored path stays as it was, while the text box keeps the typed value.
                if (System.IO.Directory.Exists(txtPath.Text))
                {
                    PADDataManager.DataUtil.CommonDataUtils.SetPictureFolderPath(txtPath.Text);
                }
                else
                {
                    OnInvokeMessage(PADResources.GetItem("rKeyfoldervalidwarning"), MessageSensitivity.WARN);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            try
            {
                // Accepts 1 to 99. For example, 30 is stored and applied at once through
                // ChangeFrameRates, while 0 or 100 restore the stored rate in the field and warn.
                // Non-numeric text throws and is only logged.
                var rate = Convert.ToInt32(tcFrames.Message);
                if (rate <= 0 || rate >= 100)
                {
                    tcFrames.Message = PADDataManager.DataUtil.CommonDataUtils.FrameRate;
                    OnInvokeMessage(PADResources.GetItem("rKeyframeratewarning"), MessageSensitivity.WARN);
                }
                else
                {
                    PADDataManager.DataUtil.CommonDataUtils.FrameRate = Convert.ToString(rate);
                    Utils.ChangeFrameRates(rate);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            try
            {
                // An empty selection yields null, which is passed on as is.
                var selectedMaterial = cboMoistureContents.SelectedItem as string;
                PADDataManager.DataUtil.CommonDataUtils.DefaultMaterial = selectedMaterial;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            try
            {
                // Saved only when something is selected. The "None" placeholder is also a
                // MoistureMeter, so choosing it stores its MeterID.
                var selectedMeter = cboMeters.SelectedItem as MoistureMeter;
                if (selectedMeter != null)
                {
                    PADDataManager.DataUtil.CommonDataUtils.DefaultMeter = selectedMeter.MeterID;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            try
            {
                // A null SelectedItem throws here. The empty catch leaves the stored default
                // unchanged with no message.
                PADDataManager.DataUtil.CommonDataUtils.SaveAirmoverDefault(cmbAirmoverType.SelectedItem.ToString());
            }
            catch { }

            try
            {
                // The index is stored as text and also pushed into FloorPlannerConstants.DragSeed,
                // so the floor planner sees the new value without reloading. With no selection the
                // index is -1.
                var drgSeed = cmbDragWidth.SelectedIndex;
                PADDataManager.DataUtil.CommonDataUtils.SaveDraggerWidth(drgSeed.ToString());
                ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.DragSeed = drgSeed;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            try
            {
                var height = Convert.ToDouble(tcDefMMPHeight.Message);
                PADDataManager.DataUtil.CommonDataUtils.FPDefaultFloorHeight = height;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int temp = Convert.ToInt32(tcMaxTemp.Message);
                PADDataManager.DataUtil.CommonDataUtils.MaximumTemperature = temp;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int rh = Convert.ToInt32(tcMaxRH.Message);
                PADDataManager.DataUtil.CommonDataUtils.MaximumRH = rh;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int emc = Convert.ToInt32(tcDefEMC.Message);
                PADDataManager.DataUtil.CommonDataUtils.MAXEMC = emc;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                int imgDwnldBatchSize = Convert.ToInt32(tcImgDwldBatchSize.Message);
                PADDataManager.DataUtil.CommonDataUtils.ImgDwnldBatchSize = imgDwnldBatchSize;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                allSaved = false;
                wndMessageBox.Instance.ShowError(this, PADResources.GetItem("rKeydatainvalid"));
            }

            try
            {
                // Reverses LoadCountries by mapping the displayed name back to its CODE. Because
                // cbCountry.Text is used, text that matches no row is stored unchanged.
                var countryname = this.cbCountry.Text;
                foreach (DataRow rowCountry in PADDataManager.DataUtil.MasterDataUtils.Countries.Rows)
                {
                    if (rowCountry["NAME"].ToString().Equals(countryname))
                        countryname = rowCountry["CODE"].ToString();
                }

                PADDataManager.DataUtil.CommonDataUtils.DefaultCountry = countryname;
            }
            catch { }

            try
            {
                // Stores the selected index as text, to be read back by LoadTempUnits.
                PADDataManager.DataUtil.CommonDataUtils.DefaultTemperature = this.cbTemp.SelectedIndex.ToString();
            }
            catch { }

            // These assignments share one try. If a checkbox's Value throws, the assignments after
            // it are skipped while those before it stay written.
            try
            {
                //FloorPlan Linking configuration
                PADDataManager.DataUtil.CommonDataUtils.FPAddPictureLink = this.chkFPPLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPAMRecoLink = this.chkFPARLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPClassCategoryLink = this.chkFPCCLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPDehuRecoLink = this.chkFPDRLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPDryChamberLink = this.chkFPDCLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPEquipmentLink = this.chkFPEQLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPMoistureMappingLink = this.chkFPMoistureLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPOutsideLink = this.chkFPOLink.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.FPReadingLink = this.chkFPRLink.IsChecked.Value;

                PADDataManager.DataUtil.CommonDataUtils.Disable3DAnimation = chkAnimation.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.DateValidation = chkDisableValidation.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.IsS3Enabled = chkIsS3Enabled.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.IsFailedImgDwnldOnlyEnabled = chkFailedImgDwld.IsChecked.Value;
                PADDataManager.Is3DAnimationEnabled = chkAnimation.IsChecked.Value;

                PADDataManager.DataUtil.CommonDataUtils.IsPingDisabled = chkPingEnabled.IsChecked.Value;
                PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryEnabled = chkQuickReading.IsChecked.Value;

                PADDataManager.DataUtil.CommonDataUtils.IsDehuTypeDesiccant = chkIsDesiccant.IsChecked.Value;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            if (allSaved)
                OnInvokeMessage(PADResources.GetItem("rKeysavedsuccessfully"), MessageSensitivity.INFORM);
        }

        /// <summary>
        /// Saves the theme at once, fetches the style dictionary again and merges it into this
        /// control's resources, then raises THEME carrying that dictionary so the host can apply
        /// it. Each change appends another dictionary; later merged dictionaries take precedence in
        /// WPF resource lookup.
        /// </summary>
        private void lstThemes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ResourceItem theme = lstThemes.SelectedItem as ResourceItem;
                if (theme != null)
                {
                    PADDataManager.DataUtil.CommonDataUtils.SaveTheme(theme.Resource.Name);
                    var style = Utils.GetStyleResource();

                    if (style != null)
                        this.Resources.MergedDictionaries.Add(style);

                    OnSettingsUpdate(SettingsType.THEME, style);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the user's Documents folder. Only OK updates the text box, and
            // nothing is stored until Default Values is saved, where the folder must still exist.
            using (System.Windows.Forms.FolderBrowserDialog dlgFolder = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlgFolder.ShowNewFolderButton = true;
                dlgFolder.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dlgFolder.Description = PADResources.GetItem("rKeyfolderchoicedesc");
                System.Windows.Forms.DialogResult result = dlgFolder.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    txtPath.Text = dlgFolder.SelectedPath;
                }
            }
        }

        /// <summary>
        /// The language is saved and the resources reloaded immediately. An item that is not a
        /// ResourceDescriptionAttribute, or no selection, makes description null and the call
        /// throw, which is logged.
        /// </summary>
        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ResourceDescriptionAttribute description = cmbLanguage.SelectedItem as ResourceDescriptionAttribute;
                PADDataManager.DataUtil.CommonDataUtils.SaveLanguage(description.Culture.Name);
                Utils.ReloadResource();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region btn
        private void btnAppearance_Click(object sender, RoutedEventArgs e)
        {
            SaveAppearance();
        }

        private void btnDefaultValues_Click(object sender, RoutedEventArgs e)
        {
            SaveDefultValues();
        }

        private void btnMisc_Click(object sender, RoutedEventArgs e)
        {
            SaveMiscItems();
        }


        private void btnRecover_Click(object sender, RoutedEventArgs e)
        {
            // Runs ReindexDb and then ShrinkAndRecover against the current database. The result is
            // true only if both finish without throwing; any exception is logged and gives false.
            Func<bool> checkSanity = () =>
            {
                var dbName = PADDataManager.DataUtil.GetDatabaseName();
                var recoveryUtil = new RecoveryUtil(dbName, PADDataManager.DataUtil.DBFactory);
                try
                {
                    recoveryUtil.ReindexDb();
                    recoveryUtil.ShrinkAndRecover();
                    return true;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return false;
            };

            cpb.Visibility = Visibility.Visible;
            // Delegate BeginInvoke runs the lambda on a thread-pool thread and calls
            // OnRecoverComplete there when it finishes. This, and the Remoting AsyncResult the
            // callback relies on, exist only on .NET Framework. The cpb element stays visible
            // until the callback hides it.
            checkSanity.BeginInvoke(OnRecoverComplete, null);
        }

        private void OnRecoverComplete(IAsyncResult result)
        {
            // The IAsyncResult from delegate BeginInvoke is an AsyncResult, whose AsyncDelegate
            // gives back the same Func. EndInvoke on that delegate returns the lambda's bool. The
            // callback is not on the UI thread, so the message and cpb update go through Dispatch.
            var res = result as System.Runtime.Remoting.Messaging.AsyncResult;
            if (res.IsCompleted)
            {
                var func = res.AsyncDelegate as Func<bool>;
                var isSuccess = func.EndInvoke(result);
                this.Dispatch(() =>
                {
                    if (isSuccess)
                    {
                        this.OnInvokeMessage("Database shrink operation completed successfully !! ", MessageSensitivity.INFORM);
                    }
                    else
                    {
                        this.OnInvokeMessage("Database shrink operation failed, please try later !! ", MessageSensitivity.WARN);
                    }
                    cpb.Visibility = Visibility.Collapsed;
                });
            }
        }
        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            // Returns the path reported by BackupDatabase. Any exception is logged and yields an
            // empty string, which the callback treats as failure.
            Func<string> backup = () =>
            {
                var dbName = PADDataManager.DataUtil.GetDatabaseName();
                var recoveryUtil = new RecoveryUtil(dbName, PADDataManager.DataUtil.DBFactory);
                try
                {
                    return recoveryUtil.BackupDatabase();
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return string.Empty;
            };
            cpb.Visibility = Visibility.Visible;
            backup.BeginInvoke(OnBackupComplete, null);
        }

        /// <summary>
        /// Retrieves the backup path through the same AsyncResult and EndInvoke pattern. A
        /// non-empty path is shown in a dialog on its own line; an empty one raises a warning.
        /// </summary>
        private void OnBackupComplete(IAsyncResult result)
        {
            var res = result as System.Runtime.Remoting.Messaging.AsyncResult;
            if (res.IsCompleted)
            {
                var func = res.AsyncDelegate as Func<string>;
                var backupPath = func.EndInvoke(result);
                this.Dispatch(() =>
                {
                    if (!string.IsNullOrEmpty(backupPath))
                    {
                        wndMessageBox.Instance.ShowMessage(string.Format("Database backup is successful and has been saved in the following location: {0}{1}", Environment.NewLine, backupPath));
                    }
                    else
                    {
                        this.OnInvokeMessage("Database backup failed", MessageSensitivity.WARN);
                    }
                    cpb.Visibility = Visibility.Collapsed;
                });
            }
        }
        private void btnRepair_Click(object sender, RoutedEventArgs e)
        {
            // Sets "initial catalog" to master on the builder from DataUtil and opens a
            // GenericDataFactory on that connection string. RepairDatabase therefore works through
            // a connection to master rather than to the application database itself.
            Func<bool> repair = () =>
            {
                var dbName = PADDataManager.DataUtil.GetDatabaseName();
                var recoveryUtil = new RecoveryUtil(dbName, PADDataManager.DataUtil.DBFactory);
                try
                {
                    DbConnectionStringBuilder stringBuilder = PADDataManager.DataUtil.ConnectionStringBuilder;
                    stringBuilder["initial catalog"] = "master";
                    var fac = new GenericDataFactory(stringBuilder.ConnectionString);
                    recoveryUtil.RepairDatabase(fac);
                    return true;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return false;
            };
            cpb.Visibility = Visibility.Visible;
            repair.BeginInvoke(OnRepairComplete, null);
        }

        /// <summary>
        /// Both outcomes are reported with WARN sensitivity, and cpb is hidden either way.
        /// </summary>
        private void OnRepairComplete(IAsyncResult result)
        {
            var res = result as System.Runtime.Remoting.Messaging.AsyncResult;
            if (res.IsCompleted)
            {
                var action = res.AsyncDelegate as Func<bool>;
                var isSuccess = action.EndInvoke(result);
                this.Dispatch(() =>
                {
                    if (isSuccess)
                        OnInvokeMessage("Database repair successfully !!", MessageSensitivity.WARN);
                    else
                        OnInvokeMessage("Database repair failed, please try later !! ", MessageSensitivity.WARN);
                    cpb.Visibility = Visibility.Collapsed;
                });
            }
        }
        #endregion btn

        #region slider
        /// <summary>
        /// Applies the slider to the window only when the mouse is released over it. Value changes
        /// by keyboard do not resize the window.
        /// </summary>
        private void ScreenWidthSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (home != null)
            {
                home.Width = ScreenWidthSlider.Value;
            }
        }

        private void ScreenHeightSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (home != null)
            {
                home.Height = ScreenHeightSlider.Value;
            }
        }

        /// <summary>
        /// Entries below 400 are raised to 400 and written back to the text box, so "350" becomes
        /// "400". The slider clamps anything above its Maximum, and the window takes the slider's
        /// value. Non-integer text such as "1280.5" throws and falls back to 800.
        /// </summary>
        private void btnScreenWidth_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Convert.ToInt32(txtScreenWidth.Text) < 400)
                {
                    txtScreenWidth.Text = "400";
                }
                ScreenWidthSlider.Value = Convert.ToDouble(txtScreenWidth.Text);

                if (home != null)
                {
                    home.Width = ScreenWidthSlider.Value;
                }
            }
            catch
            {
                ScreenWidthSlider.Value = 800;
                if (home != null)
                {
                    home.Width = ScreenWidthSlider.Value;
                }
            }
        }

        /// <summary>
        /// Same as the width handler, with a minimum of 300 and a fallback of 600.
        /// </summary>
        private void btnScreenHeight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Convert.ToInt32(txtScreenHeight.Text) < 300)
                {
                    txtScreenHeight.Text = "300";
                }
                ScreenHeightSlider.Value = Convert.ToDouble(txtScreenHeight.Text);

                if (home != null)
                {
                    home.Height = ScreenHeightSlider.Value;
                }
            }
            catch
            {
                ScreenHeightSlider.Value = 600;
                if (home != null)
                {
                    home.Height = ScreenHeightSlider.Value;
                }
            }
        }

        /// <summary>
        /// Restores the window and both sliders to the working-area size. If home is null, the
        /// exception is swallowed and nothing changes.
        /// </summary>
        private void btnScreenDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var workingHeight = MainWindowWorkingHeight;
                var workingWidth = MainWindowWorkingWidth;
                home.Width = workingWidth;
                home.Height = workingHeight;
                ScreenHeightSlider.Value = workingHeight;
                ScreenWidthSlider.Value = workingWidth;
            }
            catch { }
        }

        /// <summary>
        /// Stores the window's actual current Width and Height rather than the slider or text
        /// values, so the saved size is whatever the last resize produced.
        /// </summary>
        private void btnCustomScreenSize_Click(object sender, RoutedEventArgs e)
        {
            PADDataManager.DataUtil.CommonDataUtils.CUSTOMWINDOWWIDTH = home.Width;
            PADDataManager.DataUtil.CommonDataUtils.CUSTOMWINDOWHEIGHT = home.Height;
        }
        #endregion
    }
}
