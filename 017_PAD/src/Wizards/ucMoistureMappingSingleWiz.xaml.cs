/*
 * A WPF user control for recording moisture readings on points of a loss's floor plan. On Loaded
 * it checks the mitigation licence and builds a MoistureMapModel from the Loss and the data layer.
 * It makes that model the DataContext, hosts the model's map control and preselects an area or
 * point handed over through WindowFactory. Model property changes flow back to refresh the
 * timestamp pickers and moisture-content fields, while text-box change events parse values into
 * the model and Save delegates to Model.SaveReading. Loss must be set before Loaded runs, because
 * Loaded reads Loss.FranId; material downloads run CallServer through RunThread and finish on the
 * dispatcher.
 */
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.GlobalShare;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Mapping_Common = ZenveTo.Common.Utils;
using PredictADry.BizLogic;
using Loss_Common = PredictADry.BizLogic;
using Microsoft.Windows.Controls;
using System.ComponentModel;
using TextCalc;
using PredictADry.BizLogic.Services;
using ZenveTo.FloorPlanner.UtilityControls.MoistureMapping;
using System.Windows.Threading;
using Microsoft.Win32;
using PredictADry;
using WPFWindow;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucMoistureMappingSingleWiz.xaml
    /// </summary>
    public partial class ucMoistureMappingSingleWiz : UserControl, ILoss, IUpdateStatus, IDisposable, IUpdateAlert
    {
        public ucMoistureMappingSingleWiz()
        {
            InitializeComponent();
            //Incase there is any style changes
            var changedStyleDictionary = Utils.GetStyleResource();
            if (changedStyleDictionary != null) Resources.MergedDictionaries.Add(changedStyleDictionary);
        }

        #region PROPERTIES
        /// <summary>
        /// Holds WindowFactory.CurrentFloorSelection as captured in Loaded, and only when that
        /// selection had a floor object.
        /// </summary>
        private PADViewModel.CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        /// <summary>
        /// Stays null until UserControl_Loaded creates it, which is why Dispose and IsStatusDirty
        /// test it for null.
        /// </summary>
        public PADViewModel.MoistureMapModel Model { get; set; }

        private Thickness _marginbtnSave;

        /// <summary>
        /// Written once in Loaded with btnSave's margin.
        /// </summary>
        Thickness marginbtnSave
        {
            get { return _marginbtnSave; }
            set { _marginbtnSave = value; }
        }
        #endregion

        #region Mitigation Implementation

        /// <summary>
        /// Called by CheckMitigationLicence with the Mitigation option and whether it is installed;
        /// when no callback is set, the whole licence check is skipped, including disabling MyGrid.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public PredictADry.BizLogic.Loss Loss { get; set; }

        public event InvokeMessageDelegate InvokeMessage;

        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null) InvokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when Loss is null or GlobalId fails.
        /// </summary>
        private string LossId
        {
            get
            {
                try
                {
                    return Loss.GlobalId;
                }
                catch
                {
                    return "";
                }
            }
        }

        public Action<String> LoadContentMethod { get; set; }

        #endregion

        #region UserControl implementation

        /// <summary>
        /// Shows exactly one of the main panel and the no-floor-plan message, then hosts the
        /// model's map control; any exception is logged, and visibilities already set are kept.
        /// </summary>
        private void InitializeMoistureMappingContainer()
        {
            try
            {
                var displayMoistureMapping = Model.IsFloorPlanCreated;

                spMainPanel.Visibility = displayMoistureMapping ? Visibility.Visible : Visibility.Collapsed;
                spNoFPMessage.Visibility = displayMoistureMapping ? Visibility.Collapsed : Visibility.Visible;

                moistureMapContainer.Child = Model.MoistureMappingUtil.MoistureMapControl;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void CheckMitigationLicence()
        {
            if (LicenceException != null)
            {
                MyGrid.IsEnabled = Utils.IsMitigationInstalled;
                if (!Utils.IsMitigationInstalled)
                {
                    // Without the licence the grid is disabled and the map is hidden, but its
                    // space stays reserved because Hidden is used rather than Collapsed.
                    this.moistureMapContainer.Visibility = Visibility.Hidden;
                }

                LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            "UcMoistureMapping Loaded is called".LogThis();

            // check mitigation licence
            CheckMitigationLicence();
            // The default reading time for the loss's FranId seeds the model; this is the step
            // that needs Loss to be set before Loaded.
            DateTime? modDateTime = (DateTime?)PADDataManager.GetDefaultDateTime(Loss.FranId);
            Model = new MoistureMapModel(Loss, PADDataManager.DataUtil, this.Dispatcher, this.Resources, modDateTime,
                (message, sensitivity) => OnInvokeMessage(message, sensitivity));

            this.DataContext = Model;
            Model.PropertyChanged += Model_PropertyChanged;

            InitializeMoistureMappingContainer();
            tsPanel.Visibility = PADDataManager.HasPermission ? Visibility.Visible : Visibility.Collapsed;

            // Gives the model a way to read the date and time pickers; see GetSelectedDate for how
            // the two are combined.
            Model.GetSelectedDate = GetSelectedDate;
            Model.GetDefaultDateTime = PADDataManager.GetDefaultDateTime;

            Model.UpdateWorkflowStatus = OnUpdateWorkflowStatus;

            cmbMaterialUnit.ItemsSource = Model.MaterialUnits;

            marginbtnSave = btnSave.Margin;

            // select current area or point if it has been passed
            if (WindowFactory.CurrentInvokerData != null && !string.IsNullOrEmpty(WindowFactory.CurrentInvokerData.ParentId))
            {
                var id = WindowFactory.CurrentInvokerData.ParentId;
                Model.InvokerAreaId = id;
                Model.InvokerPointId = WindowFactory.CurrentInvokerData.ItemId;

                WindowFactory.CurrentInvokerData = null;

            }
            else if (WindowFactory.CurrentFloorSelection != null)
            {
                var current = WindowFactory.CurrentFloorSelection;
                if (current.CurrentFloorObject != null)
                {
                    var id = current.CurrentFloorObject.UniqueId;
                    Model.SelectArea(id);
                    CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
                }
            }

            Model.UIDispatcher = this.Dispatcher;

            txtTemperature.PlacePosition = PlacementMode.Top;
            txtHeight.PlacePosition = PlacementMode.Top;
            txtReading.PlacePosition = PlacementMode.Top;
            txtEMCValue.PlacePosition = PlacementMode.Top;
        }

        /// <summary>
        /// Only the two properties below drive UI updates; every other change notification is
        /// ignored here.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ReadingTimeStamp":
                    SelectTimestamp();
                    break;

                case "CurrentMoistureContentRow":
                    this.SelectMoistureContentRow();
                    break;
            }
        }

        /// <summary>
        /// Copies EMC, material unit and goal EMC from the selected row before calling
        /// SetDeviation, so the deviation is computed from the new values. A null row leaves the
        /// fields unchanged.
        /// </summary>
        private void SelectMoistureContentRow()
        {

            var currentMoisture = Model.CurrentMoistureContentRow;
            if (currentMoisture != null)
            {
                Model.EMC = currentMoisture.EMC;
                Model.CurrentMaterialUnit = currentMoisture.MaterialUnit;
                Model.GoalEMC = currentMoisture.GoalEmc;
                Model.SetDeviation();
            }

        }

        /// <summary>
        /// Pushes the model's reading time into both pickers so they agree, and shows the timestamp
        /// label.
        /// </summary>
        private void SelectTimestamp()
        {
            var dateTime = Model.ReadingTimeStamp;
            dpTimestamp.SelectedDate = dateTime;
            tpTimestamp.SelectedDateTime = dateTime;
            tbTimeStamp.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Takes the day from the date picker and the time from the time picker. For example, a
        /// picked day with time 14:30:15.250 gives that day at 14:30:15, dropping milliseconds. If
        /// either picker is empty, .Value throws and the loss's default time is returned.
        /// </summary>
        private DateTime GetSelectedDate()
        {
            try
            {

                var dt = this.dpTimestamp.SelectedDate.Value;
                var tt = tpTimestamp.SelectedDateTime.Value;

                return new DateTime(dt.Year, dt.Month, dt.Day, tt.Hour, tt.Minute, tt.Second);
            }
            catch
            {
                return PADDataManager.GetDefaultDateTime(Loss.FranId);
            }
        }

        private void btnDownloadMaterials_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                "Material download called".LogThis();

                // Stops early with a warning when offline, so no thread is started.
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(Mapping_Common.PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);
                    return;
                }

                OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterial"] as string, MessageSensitivity.Information);
                // The handler is subscribed before the thread starts so the result cannot be
                // missed, and it unsubscribes itself when the result arrives.
                RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
                RunThread.Start(CallServer, false);

            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// The result may arrive off the UI thread, so every UI change is sent through
        /// Dispatcher.Invoke. On success it reloads moisture content so downloaded materials show
        /// up. On failure it resets the cursor and shows the returned text.
        /// </summary>
        void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
        {
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
            if (Argument.Status == true)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    cpb.Visibility = Visibility.Hidden;
                    OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterialsucces"] as string, MessageSensitivity.Information);
                    Model.LoadMoistureContent();
                }));
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    cpb.Visibility = Visibility.Hidden;
                    Cursor = System.Windows.Input.Cursors.Arrow;
                    wndMessageBox.Instance.ShowError(this, Argument.TextMessage);
                }));
            }
        }

        private void CallServer(bool showSuccessMessage)
        {
            try
            {
                // Starts from the user's FranId and switches to the loss's FranId when it can be
                // read; if reading Loss throws, that is logged and the user's id is kept.
                string franID = UserData.FranId;
                ReturnMessage<bool> retObject;
                try
                {
                    franID = Loss.FranId;
                }
                catch (Exception exc)
                {
                    exc.LogThis();
                }
                retObject = PADDataManager.DataUtil.DownLoadDataUtil.DownloadDryMoistureContent(franID);
                // Hands the download result to RunThread, which passes it to
                // RunThread_CallBackSubmitted1Arg.
                RunThread.OnInvokeCallBack(retObject);
                return;
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        #endregion

        private void txtReading_TextChanged(object sender, EventArgs e)
        {
            try
            {
                var actualValue = Convert.ToSingle(this.txtReading.Message);
                var emcValue = Convert.ToSingle(this.txtEMCValue.Message);
                var toGo = actualValue - emcValue;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // SaveReading returning false is treated as no point or material selected, and the
            // user is prompted to pick one.
            if (Model.SaveReading())
                OnInvokeMessage("Data for the selected point saved successfully", MessageSensitivity.Information);
            else
                wndMessageBox.Instance.ShowMessage("Please select a point and its material for adding a point reading.");
        }

        private void btnClosepup_Click(object sender, RoutedEventArgs e)
        {
            puppoints.IsOpen = false;
        }

        public Action UpdateWorkflowStatus { get; set; }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private void btnwallpopupClose_Click(object sender, RoutedEventArgs e)
        {
            pupWallList.IsOpen = false;
        }

        public ucLossExplorer LossModule
        {
            get;
            set;
        }

        public Action<UIElement> LoadClassicModule
        {
            get;
            set;
        }

        /// <summary>
        /// Only acts when a point is selected. The hosted map is shrunk to 1 by 1 while the photo
        /// canvas is shown, and btnCloseCanvas_Click restores it to 616 by 612.
        /// </summary>
        private void btnAddPhoto_Opened(object sender, RoutedEventArgs e)
        {
            if (Model.CurrentPoint != null)
            {
                moistureMapContainer.Child.Height = 1;
                moistureMapContainer.Child.Width = 1;
                var addPhoto = new ucPictureWiz();
                addPhoto.Loss = Loss;
                // The picture wizard is tied to the selected point through its UniqueId.
                addPhoto.Model.MoisturePointId = Model.CurrentPoint.Point.UniqueId;
                grdAddImage.Children.Add(addPhoto);

                cvAddImage.Visibility = Visibility.Visible;
            }
        }

        private void btnCloseCanvas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the child at index 1 of grdAddImage; if that fails it is logged, and the
                // canvas still closes and the map size is restored.
                grdAddImage.Children.RemoveAt(1);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            cvAddImage.Visibility = Visibility.Hidden;
            moistureMapContainer.Child.Height = 616;
            moistureMapContainer.Child.Width = 612;
        }

        private void moistureMapContainer_LayoutError(object sender, System.Windows.Forms.Integration.LayoutExceptionEventArgs e)
        {
            // Layout exceptions from the hosted Windows Forms control are suppressed instead of
            // being rethrown.
            e.ThrowException = false;
        }

        private void tbtnToggle_Click(object sender, RoutedEventArgs e)
        {
            // The existing-points collection is reset to null and then read back;
            // HasExistingPoints then decides between opening the wall list and showing a message.
            Model.CurrentExistingPoints = null;
            var datacollection = Model.CurrentExistingPoints;
            if (!Model.HasExistingPoints)
            {
                pupWallList.IsOpen = false;
                wndMessageBox.Instance.ShowMessage("No points are available on this area");
            }
            else
            {
                pupWallList.IsOpen = true;
            }

        }


        private void txtTemperature_txtChangeEvent(string textContent)
        {
            try
            {
                Model.ReadingTemperature = Convert.ToDouble(textContent);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void txtEMCValue_txtChangeEvent(string textContent)
        {
            try
            {
                Model.EMC = Convert.ToDouble(textContent);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void txtReading_txtChangeEvent(string textContent)
        {
            try
            {
                Model.ReadingValue = Convert.ToDouble(textContent);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void txtVapourPressure_txtChangeEvent(string textContent)
        {
            try
            {
                Model.VapourPressure = Convert.ToDouble(textContent);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void txtHeight_txtChangeEvent(string textContent)
        {
            try
            {
                // Height is stored as raw text, so no parsing happens here.
                Model.ReadingHeight = textContent;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void Dispose()
        {
            // Disposing before Loaded has run does nothing, since no model exists yet.
            if (Model != null) Model.Dispose();
        }

        public bool IsStatusDirty
        {
            // Reports false and ignores writes while no model exists.
            get { return (this.Model != null) ? Model.IsMoistureDirty : false; }
            set { if (this.Model != null) Model.IsMoistureDirty = value; }
        }

        public UpdateType Type
        {
            get
            {
                // Always reports this control as tab content.
                return UpdateType.TabContent;
            }
        }
    }
}
