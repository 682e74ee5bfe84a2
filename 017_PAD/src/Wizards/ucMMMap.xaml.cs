/*
 * Hosts a moisture-map editor for one loss: the hosted map control, point and reading entry
 * fields, and the buttons that save them. The constructor supplies the loss and MoistureMapModel.
 * On Loaded the control binds that model as DataContext, hands it callbacks for the date, the
 * workflow status and the UI dispatcher, subscribes to its PropertyChanged, and picks the starting
 * area from the static WindowFactory selection. Text-change handlers parse field text into model
 * properties. The save buttons turn the fields into MoistureMappingPoint and MoistureReading
 * records, check values against the selected meter's range, save them, and recompute the loss-wide
 * EMC cascade. Material download runs on a RunThread worker, and its callback is sent back to the
 * UI thread through the Dispatcher.
 */
using ZenveTo.BaseClasses;
using ZenveTo.Common;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using TextCalc;
using WPFWindow;

namespace PAD.Wizards
{
    using Loss = PredictADry.BizLogic.Loss;

    /// <summary>
    /// Interaction logic for ucMMMap.xaml
    /// </summary>
    public partial class ucMMMap : UserControl, ILoss, IUpdateStatus, IDisposable, IUpdateAlert
    {
        /// <summary>
        /// Backing store for MMModel. The constructor and Loaded both copy it into Model, so Model
        /// and MMModel normally refer to the same instance. Replacing MMModel takes effect in Model
        /// only at the next Loaded.
        /// </summary>
        private MoistureMapModel _mMModel = null;

        /// <summary>
        /// Holds btnSave's margin, captured during Loaded after the XAML layout has been applied.
        /// </summary>
        private Thickness _marginbtnSave;
        /// <summary>
        /// Parameterless constructor: loads the XAML and merges the shared style dictionary when
        /// one is returned. Loss and MMModel stay null here, so Loaded's setup stops silently at
        /// its first use of Loss unless both are assigned before the control loads.
        /// </summary>
        public ucMMMap()
        {
            InitializeComponent();

            ResourceDictionary sResource = DataAccessors.Utils.GetStyleResource();
            if (sResource != null)
                this.Resources.MergedDictionaries.Add(sResource);
        }

        /// <summary>
        /// Assigns Loss before the model, then points MMModel and Model at the same instance, so a
        /// later Loaded works against this model.
        /// </summary>
        public ucMMMap(MoistureMapModel mmmodel, Loss loss)
        {
            InitializeComponent();
            ResourceDictionary sResource = DataAccessors.Utils.GetStyleResource();
            if (sResource != null)
                this.Resources.MergedDictionaries.Add(sResource);
            this.Loss = loss;
            MMModel = mmmodel;
            Model = MMModel;

        }

        /// <summary>
        /// Has no body; Loaded calls it after setting the DataContext.
        /// </summary>
        public void ResizeMMWindow()
        {
        }

        /// <summary>
        /// Set only in Loaded, when no invoker data is present and the current floor selection has
        /// a floor object.
        /// </summary>
        private PADViewModel.CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        public MoistureMapModel Model { get; set; }

        private Thickness marginbtnSave
        {
            get { return _marginbtnSave; }
            set { _marginbtnSave = value; }
        }

        public Action<LicenceOptions, bool> LicenceException { get; set; }
        public Loss Loss { get; set; }

        /// <summary>
        /// Private multicast delegate behind the public InvokeMessage event. The explicit
        /// add/remove accessors let this class raise it through OnInvokeMessage.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add
            {
                _invokeMessage += value;
            }

            remove
            {
                _invokeMessage -= value;
            }
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so messages are dropped
        /// rather than throwing.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            _invokeMessage?.Invoke(message, sensitivity);
        }

        /// <summary>
        /// Yields an empty string instead of throwing when Loss is null or its GlobalId getter
        /// fails.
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

        public Action<string> LoadContentMethod { get; set; }



        /// <summary>
        /// Shows either the main panel or the no-floor-plan message, never both, based on
        /// IsFloorPlanCreated. It then places the model's map control into the host container. Any
        /// exception is logged, which leaves the panel visibility from before and the host without
        /// its child.
        /// </summary>
        private void InitializeMoistureMappingContainer()
        {
            try
            {
                bool fpDefined = Model.IsFloorPlanCreated;

                spMainPanel.Visibility = fpDefined ? Visibility.Visible : Visibility.Collapsed;

                spNoFPMessage.Visibility = fpDefined ? Visibility.Collapsed : Visibility.Visible;

                moistureMapContainer.Child = Model.MoistureMappingUtil.MoistureMapControl;
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }
        /// <summary>
        /// Runs only when a LicenceException callback has been supplied. Without mitigation
        /// installed, the whole grid is disabled and the map hidden. The callback then receives the
        /// licence kind and whether it is installed.
        /// </summary>
        private void CheckMitigationLicence()
        {
            if (LicenceException != null)
            {
                MyGrid.IsEnabled = Utils.IsMitigationInstalled;
                if (!Utils.IsMitigationInstalled)
                {
                    moistureMapContainer.Visibility = Visibility.Collapsed;
                }

                LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled);
            }
        }

        /// <summary>
        /// Reads and writes go straight through to the hosted map object, so this and the two size
        /// properties below need Model and its MoistureMappingUtil to be set.
        /// </summary>
        public float ZoomFactor
        {
            get
            {
                return Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.ZoomFactor;
            }
            set
            {
                Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.ZoomFactor = value;
            }
        }

        /// <summary>
        /// The setter casts the float to int, which truncates toward zero: 480.9 becomes a height
        /// of 480.
        /// </summary>
        public float MMControlHeight
        {
            get
            {
                return Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.Height;
            }
            set
            {
                Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.Height = (int)value;
            }
        }

        /// <summary>
        /// Same truncation as MMControlHeight: a width of 612.7 is stored as 612.
        /// </summary>
        public float MMControlWidth
        {
            get
            {
                return Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.Width;
            }
            set
            {
                Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.Width = (int)value;
            }
        }

        public MoistureMapModel MMModel
        {
            get
            {
                return _mMModel;
            }
            set
            {
                _mMModel = value;
            }
        }

        /// <summary>
        /// Setup order matters. The licence check runs first. Model is then re-taken from MMModel
        /// before it becomes the DataContext and before any model member is touched. New-point
        /// state is reset inside its own try, so a failure there does not stop the rest. The outer
        /// catch swallows everything, so an exception part-way leaves every later step (the
        /// callbacks, the area selection, the dispatcher) unset.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                "UcMoistureMapping Loaded is called".LogThis();
                CheckMitigationLicence();

                DateTime? dtnow = PADDataManager.GetDefaultDateTime(Loss.FranId);
                Model = MMModel;
                DataContext = Model;
                ResizeMMWindow();
                try
                {

                    Model.IsNewPointSelected = false;
                    Model.CurrentAddedMMeter = null;
                    Model.EMC = 0;
                }
                catch
                { }
                Model.PropertyChanged += Model_PropertyChanged;
                InitializeMoistureMappingContainer();
                tsPanel.Visibility = PADDataManager.HasPermission ? Visibility.Visible : Visibility.Collapsed;
                // Callbacks the model calls back into: the picker-based date, the default date for
                // a loss's FranId, and the workflow status forwarder.
                Model.GetSelectedDate = GetSelectedDate;
                Model.GetDefaultDateTime = PADDataManager.GetDefaultDateTime;
                Model.UpdateWorkflowStatus = OnUpdateWorkflowStatus;
                cmbMaterialUnit.ItemsSource = Model.MaterialUnits;
                marginbtnSave = btnSave.Margin;

                // Invoker data takes precedence over the floor selection. It is cleared after use
                // so a later load does not reuse the same area and point. The floor selection is
                // left in place.
                if (WindowFactory.CurrentInvokerData != null && !string.IsNullOrEmpty(WindowFactory.CurrentInvokerData.ParentId))
                {
                    string areaId = WindowFactory.CurrentInvokerData.ParentId;

                    Model.InvokerAreaId = areaId;
                    Model.InvokerPointId = WindowFactory.CurrentInvokerData.ItemId;

                    WindowFactory.CurrentInvokerData = null;
                }
                else if (WindowFactory.CurrentFloorSelection != null)
                {
                    CurrentFloorSelection ev = WindowFactory.CurrentFloorSelection;
                    if (ev.CurrentFloorObject != null)
                    {
                        string areaId = ev.CurrentFloorObject.UniqueId;
                        Model.SelectArea(areaId);
                        CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
                    }
                }

                // Gives the model the UI thread's Dispatcher so it can marshal its own updates.
                Model.UIDispatcher = Dispatcher;
                txtTemperature.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
                txtHeight.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
                txtReading.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
                txtEMCValue.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
            }
            catch
            {

            }

        }

        /// <summary>
        /// Routes three model property names to UI updates; other names are ignored. A null
        /// CurrentAddedMMeter makes the meter-name lookup throw. The empty catch absorbs that, so
        /// the combo text is left unchanged.
        /// </summary>
        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "ReadingTimeStamp":
                        SelectTimestamp();
                        break;
                    case "CurrentMoistureContentRow":
                        SelectMoistureContentRow();
                        break;
                    case "CurrentAddedMMeter":
                        cmbMeterList1.Text = Model.CurrentAddedMMeter.MeterName;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set to false for the duration of SelectMoistureContentRow and back to true afterwards.
        /// Within this control it is only written, never read.
        /// </summary>
        bool _ispropchangedcallvalid = true;
        public bool IsPropchangedcallvalid
        {
            get { return _ispropchangedcallvalid; }
            set { _ispropchangedcallvalid = value; }
        }

        /// <summary>
        /// Applies a newly selected material row. The reading text is reset to "0". The row's EMC,
        /// unit and goal are copied in and SetDeviation is called with them. Meter and EMC values
        /// are then zeroed and the default meter for this loss and content is looked up. With a
        /// result row, for example STANDARD_EMC 12 and PEMC 15, the model ends with EMC 12, EMCVAL
        /// "12" and GoalEMC 15. With no row, the meter stays null and the values stay zero.
        /// </summary>
        private void SelectMoistureContentRow()
        {
            IsPropchangedcallvalid = false;
            try
            {
                txtReading.Message = "0";
                MoistureContentItem MI = Model.CurrentMoistureContentRow;

                if (MI != null)
                {
                    Model.EMC = MI.EMC;
                    Model.CurrentMaterialUnit = MI.MaterialUnit;
                    Model.GoalEMC = MI.GoalEmc;
                    Model.SetDeviation();
                    Model.CurrentAddedMMeter = null;
                    Model.EMC = 0;
                    Model.GoalEMC = 0;
                    Model.EMCVAL = "0";

                    DataTable pointmeter = Model.GetDefaultMeterDSForNewPoint(Loss.GlobalId, MI.ContentId);
                    if (pointmeter.Rows.Count > 0)
                    {
                        string meterid = pointmeter.Rows[0]["PMETERID"].ToString();
                        Model.CurrentAddedMMeter = new MoistureMeter(meterid, PADDataManager.DataUtil.DBFactory);
                        double gems = Convert.ToDouble(pointmeter.Rows[0]["STANDARD_EMC"]);
                        Model.EMC = gems;
                        double ppemc = Convert.ToDouble(pointmeter.Rows[0]["PEMC"]);
                        Model.GoalEMC = ppemc;
                        Model.EMCVAL = gems.ToString();
                        Model.GoalEMC = ppemc;
                    }

                }
            }
            catch
            {
            }
            // Outside the try, so the flag is restored even when an exception cut the row handling
            // short.
            IsPropchangedcallvalid = true;

        }

        /// <summary>
        /// Mirrors the model's reading timestamp into both pickers and reveals the timestamp label.
        /// A null timestamp clears both pickers.
        /// </summary>
        private void SelectTimestamp()
        {
            DateTime? dt = Model.ReadingTimeStamp;
            dpTimestamp.SelectedDate = dt;
            tpTimestamp.SelectedDateTime = dt;
            tbTimeStamp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Combines the calendar day from the date picker with the hour, minute and second from the
        /// time picker, dropping milliseconds. A time of 14:30:05 gives the picked day at 14:30:05.
        /// If either picker is empty, .Value throws and the default date for the loss's FranId is
        /// returned instead.
        /// </summary>
        private DateTime GetSelectedDate()
        {
            try
            {
                DateTime selectedDate = dpTimestamp.SelectedDate.Value;
                DateTime selectedTime = tpTimestamp.SelectedDateTime.Value;

                var dtFinalDate = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, selectedTime.Hour, selectedTime.Minute, selectedTime.Second);

                return dtFinalDate;
            }
            catch
            {
                return PADDataManager.GetDefaultDateTime(Loss.FranId);
            }
        }

        /// <summary>
        /// Checks connectivity before anything else and returns with an informational message when
        /// offline. The callback is subscribed before the worker starts, so it is in place by the
        /// time the result is posted.
        /// </summary>
        private void btnDownloadMaterials_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                "Material download called".LogThis();
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Informational);
                    return;
                }
                OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterial"] as string, MessageSensitivity.Success);
                RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
                RunThread.Start<bool>(CallServer, false);
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.Warning);
            }
        }

        /// <summary>
        /// Unsubscribes first because every click subscribes again; this keeps one handling per
        /// download. UI work is wrapped in Dispatcher.Invoke because the result is posted from the
        /// worker that ran CallServer. On success the moisture-content list is reloaded from the
        /// model. On failure the cursor is reset and the returned text shown.
        /// </summary>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
        {
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
            if (Argument.Status)
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    cpb.Visibility = Visibility.Collapsed;
                    OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterialsucces"] as string, MessageSensitivity.Success);
                    Model.LoadMoistureContent();
                }));
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    cpb.Visibility = Visibility.Collapsed;
                    this.Cursor = Cursors.Arrow;
                    wndMessageBox.Instance.ShowError(this, Argument.TextMessage);
                }));
            }
        }

        /// <summary>
        /// Runs on the worker thread. It uses the loss's FranId when it can be read, and otherwise
        /// keeps UserData.FranId and logs the error. Only a returned ReturnMessage reaches the
        /// callback; an exception is reported as a warning from this thread instead.
        /// </summary>
        private void CallServer(bool showSuccessMessage)
        {
            try
            {
                string franId = UserData.FranId;
                try
                {
                    franId = Loss.FranId;
                }
                catch(Exception exp) { exp.LogThis(); }
                ReturnMessage<bool> returnMessage = PADDataManager.DataUtil.DownLoadDataUtil.DownloadDryMoistureContent(franId);

                RunThread.OnInvokeCallBack(returnMessage);
            }
            catch (Exception exp)
            {
                OnInvokeMessage(exp.Message, MessageSensitivity.Warning);
            }
        }

        private void txtReading_TextChanged(object sender, EventArgs e)
        {
            try
            {
                float value = Convert.ToSingle(txtReading.Message);
                float val1 = Convert.ToSingle(txtEMCValue.Message);
                float togo = value - val1;
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }

        }

        private void btnClosepup_Click(object sender, RoutedEventArgs e)
        {
            puppoints.IsOpen = false;
        }
        /// <summary>
        /// Loaded passes OnUpdateWorkflowStatus to the model, so model-side status changes reach
        /// whoever set this action. When it is unset, nothing happens.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
            {
                UpdateWorkflowStatus();
            }
        }
        private void btnwallpopupClose_Click(object sender, RoutedEventArgs e)
        {
            pupWallList.IsOpen = false;
        }
        public ucLossExplorer LossModule { get; set; }
        public System.Action<UIElement> LoadClassicModule { get; set; }
        /// <summary>
        /// Acts only when a point is selected. The hosted map is shrunk to 1x1 while the picture
        /// panel is shown. A new ucPictureWiz is tied to the loss and the point's UniqueId and
        /// added to grdAddImage.
        /// </summary>
        private void btnAddPhoto_Opened(object sender, RoutedEventArgs e)
        {
            if (Model.CurrentPoint != null)
            {
                moistureMapContainer.Child.Height = 1;
                moistureMapContainer.Child.Width = 1;

                var pictureModuleContainer = new ucPictureWiz();
                pictureModuleContainer.Loss = Loss;
                pictureModuleContainer.Model.MoisturePointId = Model.CurrentPoint.Point.UniqueId;
                grdAddImage.Children.Add(pictureModuleContainer);
                cvAddImage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// RemoveAt(1) removes the second child of grdAddImage, which is where btnAddPhoto_Opened's
        /// picture control is expected to be. With fewer children it throws and the error is
        /// logged, but the canvas is still hidden. The map is then restored to a fixed 612 wide by
        /// 616 high, whatever width the More/Less toggle had set.
        /// </summary>
        private void btnCloseCanvas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                grdAddImage.Children.RemoveAt(1);
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
            cvAddImage.Visibility = Visibility.Collapsed;

            moistureMapContainer.Child.Height = 616;
            moistureMapContainer.Child.Width = 612;
        }



        /// <summary>
        /// Marks host layout exceptions as not to be rethrown, so a layout failure in the hosted
        /// map does not propagate.
        /// </summary>
        private void moistureMapContainer_LayoutError(object sender, LayoutExceptionEventArgs e)
        {
            e.ThrowException = false;
        }

        /// <summary>
        /// CurrentExistingPoints is reset and then read back through the model before
        /// HasExistingPoints decides the outcome. With no points a message is shown and the popup
        /// kept closed; otherwise the popup opens. The read value itself is not used here.
        /// </summary>
        private void tbtnToggle_Click(object sender, RoutedEventArgs e)
        {
            Model.CurrentExistingPoints = null;
            System.ComponentModel.ICollectionView coll = Model.CurrentExistingPoints;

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
            catch(Exception exp)
            {
                exp.LogThis();
            }
        }

        private void txtEMCValue_txtChangeEvent(string textContent)
        {
            try
            {
                Model.EMC = Convert.ToDouble(textContent);
            }
            catch(Exception exp)
            {
                exp.LogThis();
            }
        }

        private void txtReading_txtChangeEvent(string textContent)
        {
            try
            {
                Model.ReadingValue = Convert.ToDouble(textContent);
            }
            catch(Exception exp)
            {
                exp.LogThis();
            }
        }

        private void txtVapourPressure_txtChangeEvent(string textContent)
        {
            try
            {
                Model.VapourPressure = Convert.ToDouble(textContent);
            }
            catch(Exception exp)
            {
                exp.LogThis();
            }
        }

        /// <summary>
        /// Height is stored as raw text. It is turned into a number only on save, through
        /// GetTotalInchesFromHeight.
        /// </summary>
        private void txtHeight_txtChangeEvent(string textContent)
        {
            try
            {
                Model.ReadingHeight = textContent;
            }
            catch(Exception exp)
            {
                exp.LogThis();
            }
        }

        /// <summary>
        /// Disposes the model this control was given. A null Model makes this throw.
        /// </summary>
        public void Dispose()
        {
            Model.Dispose();
        }

        /// <summary>
        /// Delegates to the model's moisture-dirty flag. It reads false, and writes are ignored,
        /// while Model is null.
        /// </summary>
        public bool IsStatusDirty
        {
            get
            {
                if (Model != null)
                    return Model.IsMoistureDirty;
                else
                    return false;
            }
            set
            {
                if (Model != null)
                    Model.IsMoistureDirty = value;
            }
        }

        /// <summary>
        /// Identifies this control to the status-update mechanism as the moisture kind.
        /// </summary>
        public UpdateType Type
        {
            get
            {
                return UpdateType.Moisture;
            }
        }

        /// <summary>
        /// Checked reveals the extra details grid and narrows the map border to 480 with the map at
        /// 460. Unchecked hides the grid and widens them to 750 and 730. The map is kept 20
        /// narrower than its border in both states. Min and Max are set to the same value, pinning
        /// the width.
        /// </summary>
        private void tbtnMore_Click(object sender, RoutedEventArgs e)
        {

            if (tbtnMore.IsChecked.GetValueOrDefault())
            {
                grdMore.Visibility = Visibility.Visible;
                brdmoistureMapContainer.MinWidth = 480;
                brdmoistureMapContainer.MaxWidth = 480;

                moistureMapContainer.MinWidth = 460;
                moistureMapContainer.MaxWidth = 460;
                tbtnMore.Content = "L e s s";
            }
            else
            {
                grdMore.Visibility = Visibility.Collapsed;
                brdmoistureMapContainer.MinWidth = 750;
                brdmoistureMapContainer.MaxWidth = 750;
                moistureMapContainer.MinWidth = 730;
                moistureMapContainer.MaxWidth = 730;
                tbtnMore.Content = "M o r e";
            }
        }

        /// <summary>
        /// Resets the layout to the collapsed "More" state so the next load starts narrow. It then
        /// clears the new-point flag, ignoring failures such as a null Model.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            grdMore.Visibility = Visibility.Collapsed;
            brdmoistureMapContainer.MinWidth = 750;
            brdmoistureMapContainer.MaxWidth = 750;
            moistureMapContainer.MinWidth = 730;
            moistureMapContainer.MaxWidth = 730;
            tbtnMore.Content = "M o r e";

            try
            {
                Model.IsNewPointSelected = false;
            }
            catch
            { }
        }

        #region Height validation

        /// <summary>
        /// Reads a feet.inches string: the whole part is feet and the digits after the point are
        /// read as a separate number of inches. "5.6" gives 5*12+6 = 66, "5.10" gives 70, "7" gives
        /// 84, and "5." gives 60 because nothing follows the point. Non-numeric text throws
        /// FormatException to the caller.
        /// </summary>
        public float GetTotalInchesFromHeight(string num)
        {
            double wholenumber = Math.Round(Convert.ToDouble(num), 2);
            double feet = Math.Truncate(wholenumber);
            int index = num.IndexOf('.');
            double inches = 0.0;
            if (index >= 0 && index < num.Length - 1)
                inches = Math.Round(Convert.ToDouble(num.Substring(index + 1)), 2);
            return (float)(feet * 12 + inches);
        }

        /// <summary>
        /// Formats feet and inches through a FloorObjectDimension built with 100f. It returns null,
        /// after logging, if building or formatting throws.
        /// </summary>
        public string GetHeightText(int ft, int inch)
        {
            try
            {
                FloorObjectDimension objDim = new FloorObjectDimension(100f);
                objDim.Feet = ft;
                objDim.Inch = inch;
                return objDim.ToString();
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Clears the selected reading and trip so the entry fields start a new reading.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            Model.CurrentMMapReading = null;
            Model.CurrentTrip = null;
        }

        /// <summary>
        /// Deletes by deactivation: after a Yes answer the reading is marked inactive and saved,
        /// and MMMapReadings is reset. A closed or No dialog does nothing. Any exception is
        /// swallowed without a message.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.CurrentMMapReading != null)
                {
                    bool? proceedFlag = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to delete this reading?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Normal);
                    if (proceedFlag.HasValue && proceedFlag.Value)
                    {

                        Model.CurrentMMapReading.Active = false;
                        Model.CurrentMMapReading.Save();

                        Model.MMMapReadings = null;
                        OnInvokeMessage("Record deleted successfully", MessageSensitivity.Success);

                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Setting IsChecked from code does not raise Click, so tbtnOpenRedingBlock_Click does not
        /// run and spAddMMReadingData keeps its current visibility.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            tbtnOpenRedingBlock.IsChecked = false;
        }

        private void cmbMeterList1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNewDS();
        }

        /// <summary>
        /// EMC is zeroed first, so it stays 0 unless the lookup succeeds. The model is asked for
        /// goal and standard EMC for the current content, meter and loss. A numeric StandardEMC
        /// becomes EMC. A missing content row or meter throws, which is swallowed with EMC left at
        /// 0.
        /// </summary>
        private void SetNewDS()
        {
            try
            {
                Model.EMC = 0;

                txtMeter.Visibility = Visibility.Collapsed;
                MoistureReadingItem MR = Model.SetGoalEMCAndStandardEMC(Model.CurrentMoistureContentRow.ContentId.ToString(), Model.CurrentAddedMMeter.MeterID, Loss.GlobalId);
                if (MR.StandardEMC.IsNumeric())
                {
                    Model.EMC = Convert.ToDouble(MR.StandardEMC);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves the selected point's material, height, meter and EMC without adding a reading.
        /// After the save, the default meter, the loss-wide EMC for the material and the EMC
        /// cascade are updated. The point is then re-read to refresh the meter selection. A failure
        /// in that refresh is silent, and the success message is still shown.
        /// </summary>
        private void btnPtSave_Click(object sender, RoutedEventArgs e)
        {


            try
            {
                try
                {
                    MoistureMappingPoint mmp = new MoistureMappingPoint(Model.CurrentPoint.Point.UniqueId, PADDataManager.DataUtil.DBFactory, Loss.GlobalId);
                    mmp.Active = true;
                    mmp.ContentId = Model.CurrentMoistureContentRow.ContentId;
                    mmp.ContentName = Model.CurrentMoistureContentRow.MaterialName;
                    mmp.MaterialUnit = Model.CurrentMaterialUnit;
                    FloorObjectDimension dim = new FloorObjectDimension(100f);

                    try
                    {
                        string value = "";
                        value = txtHeight.Message;
                        dim.TotalInches = GetTotalInchesFromHeight(value);
                        mmp.Height = dim.Dimension;
                        mmp.HeightText = GetHeightText(dim.Feet, dim.Inch);

                        // Header is upper-cased, so "wall" or "Wall" also matches. Only wall
                        // points reject a zero height, returning before anything is saved.
                        if ((dim.Feet == 0 && dim.Inch == 0) && Model.CurrentPoint.Header.ToUpper().Contains("WALL"))
                        {
                            wndMessageBox.Instance.ShowError("Please enter valid point height");
                            return;
                        }

                        cmbMeterList1.Text = string.Empty;
                        mmp.PMETERID = string.Empty;
                    }
                    catch
                    { }

                    // Every existing reading under this point gets the current EMC and is saved
                    // one by one. A failure is swallowed so the point save still goes ahead.
                    try
                    {
                        MoistureReadings mrs = new MoistureReadings(mmp.UniqueId, PADDataManager.DataUtil.DBFactory);
                        foreach (MoistureReading mr in mrs)
                        {
                            mr.EMC = Model.EMC;
                            mr.Save();
                        }
                    }
                    catch
                    { }

                    mmp.PEMC = Model.EMC;

                    mmp.Row.STANDARD_EMC = Model.EMC;
                    if (Model.CurrentAddedMMeter != null)
                    {
                        mmp.PMETERID = Model.CurrentAddedMMeter.MeterID;
                    }

                    mmp.Active = true;
                    mmp.Save();

                    // These run after mmp.Save so they work from the stored record.
                    // SetMoistureEMCCascade recomputes EMC across the loss.
                    Model.SetDefaultMeterDSForNewPoint(Loss.GlobalId, mmp.UniqueId);

                    MMModel.SetEMCValueForMaterialInLoss(Loss.GlobalId, mmp.ContentId, mmp.Row.PEMC);
                    Model.PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(Loss.GlobalId, false);


                    Model.CurrentPoint.Point.Height = dim.Dimension;
                    Model.CurrentPoint.Point.HeightText = GetHeightText(dim.Feet, dim.Inch);

                    // Both CurrentPoint and currentPoint receive the same height and text.
                    Model.currentPoint.Point.Height = dim.Dimension;
                    Model.currentPoint.Point.HeightText = GetHeightText(dim.Feet, dim.Inch);
                }
                catch
                {
                    wndMessageBox.Instance.ShowError("Record has not been saved.");
                    return;
                }

                Model.MMMapReadings = null;
                try
                {
                    // Re-reads the saved point without the loss id. Its stored PMETERID decides
                    // which meter is shown and which standard EMC SetNewDS recomputes.
                    MoistureMappingPoint mmp = new MoistureMappingPoint(Model.CurrentPoint.Point.UniqueId, PADDataManager.DataUtil.DBFactory);
                    Model.CurrentAddedMMeter = new MoistureMeter(mmp.PMETERID, PADDataManager.DataUtil.DBFactory);
                    cmbMeterList1.Text = Model.CurrentAddedMMeter.MeterName;

                    SetNewDS();

                    Model.OnPropertyChanged("CurrentAddedMMeter");
                }
                catch
                {
                }
                wndMessageBox.Instance.ShowMessage("Point saved successfully");
            }
            catch
            {
                wndMessageBox.Instance.ShowError("Record has not been saved.");
            }
        }

        /// <summary>
        /// Saves the point and, when trip, meter, reading and EMC are all present, adds one reading
        /// under it. The text is copied into the current reading first; with no current reading
        /// that step is skipped.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    Model.CurrentMMapReading.ReadingVal = txtReading.Message;
                }
                catch
                { }

                // Requires a material row. When height is enabled, the height text must also parse
                // above zero: with "0" or a negative value the prompt below is shown and nothing
                // is saved. When height is disabled, only the material is needed.
                if (Model.CurrentMoistureContentRow != null && ((Model.IsHeightEnabled && Convert.ToDouble(txtHeight.Message) > 0) || !Model.IsHeightEnabled))
                {
                    MoistureMappingPoint mmp = new MoistureMappingPoint(Model.CurrentPoint.Point.UniqueId, PADDataManager.DataUtil.DBFactory, Loss.GlobalId);

                    // SavePoint returns false only after showing its own error, so this returns
                    // silently.
                    if (!SavePoint(mmp))
                        return;

                    try
                    {
                        Model.EMC = Convert.ToDouble(Model.EMCVAL);
                        if (Model.CurrentMMapReading != null)
                            Model.CurrentMMapReading.Reading = Convert.ToDouble(Model.CurrentMMapReading.ReadingVal);
                        // Uses the current reading's parsed value when a reading is selected,
                        // otherwise the text box, with empty text counting as 0.
                        double readingValue = Model.CurrentMMapReading != null ? Model.CurrentMMapReading.Reading : (string.IsNullOrEmpty(txtReading.Message) ? 0 : Convert.ToDouble(txtReading.Message));
                        // Range checks apply only to positive values with a meter id, and the
                        // bounds are inclusive. With a range of 5-40, an EMC or reading of 45
                        // shows the error and stops. Any exception in this block, such as a null
                        // meter, is swallowed and the save goes on without the checks.
                        if (Model.EMC > 0)
                        {
                            if (!string.IsNullOrEmpty(Model.CurrentAddedMMeter.MeterID))
                            {
                                if (
                                        Model.EMC < Model.CurrentAddedMMeter.LowRange
                                        || Model.EMC > Model.CurrentAddedMMeter.HighRange
                                    )
                                {
                                    wndMessageBox.Instance.ShowError($"Value outside valid meter range({Model.CurrentAddedMMeter.LowRange}-{Model.CurrentAddedMMeter.HighRange})");
                                    return;
                                }
                            }
                        }
                        if (readingValue > 0)
                        {
                            if (!string.IsNullOrEmpty(Model.CurrentAddedMMeter.MeterID))
                            {
                                if (readingValue < Model.CurrentAddedMMeter.LowRange
                                        || readingValue > Model.CurrentAddedMMeter.HighRange
                                    )
                                {
                                    wndMessageBox.Instance.ShowError($"Value outside valid meter range({Model.CurrentAddedMMeter.LowRange}-{Model.CurrentAddedMMeter.HighRange})");
                                    return;
                                }
                            }
                        }
                    }
                    catch
                    { }
                    // The full-reading path needs a trip, a meter, a positive reading and a
                    // positive EMC.
                    if (Model.CurrentTrip != null && Model.CurrentAddedMMeter != null && !string.IsNullOrEmpty(txtReading.Message) && Convert.ToDouble(txtReading.Message) > 0 && Model.EMC > 0)
                    {
                        MoistureReading mr = new MoistureReading(string.Empty, PADDataManager.DataUtil.DBFactory);
                        FloorObjectDimension dim = new FloorObjectDimension(100f);
                        try
                        {
                            string heightText = "";

                            if (Model.CurrentMMapReading != null)
                            {
                                heightText = mr.Height.ToString();
                            }
                            else
                            {
                                heightText = txtHeight.Message;
                                mr.Reading = Convert.ToDouble(txtReading.Message);
                            }

                            heightText = txtHeight.Message;
                            mr.Reading = Convert.ToDouble(txtReading.Message);
                            // Height and reading value are taken from the text boxes whatever the
                            // branch above chose.
                            dim.TotalInches = GetTotalInchesFromHeight(heightText);
                            try
                            {
                                mr.Height = dim.Dimension;
                                mr.HeightText = GetHeightText(dim.Feet, dim.Inch);
                            }
                            catch
                            {
                            }
                            mr.ParentId = Model.CurrentPoint.Point.UniqueId;
                            // A reading built with an empty id takes the new-reading branch,
                            // receiving the trip's MinDate as its timestamp and the trip's id.
                            if (string.IsNullOrEmpty(mr.Id))//Add new Reading
                            {
                                if (Model.CurrentTrip != null)//If trip selected goback in timestamp and set actual timestamp
                                {
                                    mr.TimeStamp = Model.CurrentTrip.MinDate.ToString();
                                    mr.Row.TRIPID = Model.CurrentTrip.Id;
                                }
                            }
                            else//It is existing reading
                            {
                                if (Model.CurrentTrip != null)
                                {
                                    if (Model.CurrentTrip.Id != mr.Row.TRIPID)
                                    {
                                        mr.TimeStamp = Model.CurrentTrip.MinDate.ToString();
                                        mr.Row.TRIPID = Model.CurrentTrip.Id;
                                    }
                                }
                            }
                            if (Model.CurrentAddedMMeter != null)
                            {
                                mr.MeterID = Model.CurrentAddedMMeter.MeterID;
                            }
                            // Applies goal and standard EMC to the reading before its save. The
                            // point then takes the reading's meter and the EMC cascade is
                            // recomputed.
                            SetNewGoalEMC(mr, Model.EMC);

                            mr.Save();

                            mmp.PMETERID = mr.MeterID;
                            mmp.Save();
                            Model.IsNewPointSelected = false;
                            Model.PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(Loss.GlobalId, false);
                        }
                        catch
                        {
                        }
                    }
                    else if (Convert.ToDouble(txtReading.Message) > 0)
                    {
                        wndMessageBox.Instance.ShowMessage("Please select trip, meter, DS and reading values for adding a point reading.");
                    }
                    else
                    {
                        // With no positive reading, only the point's defaults are updated. PEMC
                        // and STANDARD_EMC are overwritten only by non-zero values, so an earlier
                        // stored value is kept when the lookup gives 0.
                        MoistureReading mr = new MoistureReading(string.Empty, PADDataManager.DataUtil.DBFactory);
                        if (Model.CurrentAddedMMeter != null)
                        {
                            mr.MeterID = Model.CurrentAddedMMeter.MeterID;
                        }
                        SetNewGoalEMC(mr, Model.EMC);
                        if (mr.EMC != 0)
                            mmp.PEMC = mr.EMC;
                        if (mr.StandardEMC != 0)
                            mmp.STANDARD_EMC = mr.StandardEMC;
                        mmp.PMETERID = mr.MeterID;
                        mmp.Save();
                        Model.IsNewPointSelected = false;
                    }
                    Model.MMMapReadings = null;
                    wndMessageBox.Instance.ShowMessage("Data for the selected point saved successfully");
                }
                else
                {
                    wndMessageBox.Instance.ShowMessage("Please select material and height for adding a point.");
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Acts only when the reading has a meter id; in both callers that id was copied from
        /// CurrentAddedMMeter. The model is asked for goal and standard EMC with newemc passed as
        /// text. The numeric check on StandardEMC gates both assignments, so EMC is copied only
        /// when StandardEMC is numeric. Failures are swallowed, which can leave the reading partly
        /// updated.
        /// </summary>
        public void SetNewGoalEMC(MoistureReading mr, double newemc)
        {
            try
            {
                if (!string.IsNullOrEmpty(mr.MeterID))
                {
                    var neweitem = MMModel.SetGoalEMCAndStandardEMC(Model.CurrentMoistureContentRow.ContentId.ToString(), Model.CurrentAddedMMeter.MeterID, Loss.GlobalId, newemc.ToString());
                    if (neweitem.StandardEMC.IsNumber()) mr.StandardEMC = Convert.ToDouble(neweitem.StandardEMC);
                    if (neweitem.StandardEMC.IsNumber()) mr.EMC = Convert.ToDouble(neweitem.EMC);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Fills and saves the point's material, unit and height from the fields, then updates the
        /// selected point's height. A wall point with zero height returns true without saving, so
        /// btnSave_Click continues. Height parsing errors are swallowed, but a failing content
        /// lookup or Save returns false after showing an error.
        /// </summary>
        private bool SavePoint(MoistureMappingPoint mmp)
        {
            try
            {
                try
                {
                    mmp.Active = true;
                    mmp.ContentId = Model.CurrentMoistureContentRow.ContentId;
                    mmp.ContentName = Model.CurrentMoistureContentRow.MaterialName;
                    mmp.MaterialUnit = Model.CurrentMaterialUnit;
                    FloorObjectDimension dim = new FloorObjectDimension(100f);
                    try
                    {
                        string value = "";
                        value = txtHeight.Message;
                        dim.TotalInches = GetTotalInchesFromHeight(value);
                        mmp.Height = dim.Dimension;
                        mmp.HeightText = GetHeightText(dim.Feet, dim.Inch);
                        if ((dim.Feet == 0 && dim.Inch == 0) && Model.CurrentPoint.Header.ToUpper().Contains("WALL"))
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }
                    mmp.Active = true;
                    mmp.Save();
                    Model.CurrentPoint.Point.Height = dim.Dimension;
                    Model.CurrentPoint.Point.HeightText = GetHeightText(dim.Feet, dim.Inch);
                }
                catch
                {
                    wndMessageBox.Instance.ShowError("Record has not been saved.");
                    return false;
                }
            }
            catch
            {
                wndMessageBox.Instance.ShowError("Record has not been saved.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows or hides the reading-entry block on each click, independent of the toggle's
        /// checked state.
        /// </summary>
        private void tbtnOpenRedingBlock_Click(object sender, RoutedEventArgs e)
        {
            if (spAddMMReadingData.Visibility == Visibility.Visible)
                spAddMMReadingData.Visibility = Visibility.Collapsed;
            else
                spAddMMReadingData.Visibility = Visibility.Visible;
        }

        private void cboMoistureContents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on both show and hide. Big-map mode pins the border to 361x600 and the map to
        /// 340x580; otherwise they are pinned to 200x300 and 180x280. In both modes the map is 20
        /// shorter than its border.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Model.IsBigMapMode)
            {
                brdmoistureMapContainer.Width = 361;
                brdmoistureMapContainer.MaxWidth = 361;
                brdmoistureMapContainer.MinWidth = 361;

                moistureMapContainer.Width = 340;
                moistureMapContainer.MaxWidth = 340;
                moistureMapContainer.MinWidth = 340;

                brdmoistureMapContainer.Height = 600;
                brdmoistureMapContainer.MaxHeight = 600;
                brdmoistureMapContainer.MinHeight = 600;

                moistureMapContainer.Height = 580;
                moistureMapContainer.MaxHeight = 580;
                moistureMapContainer.MinHeight = 580;
            }
            else
            {
                brdmoistureMapContainer.Width = 200;
                brdmoistureMapContainer.MaxWidth = 200;
                brdmoistureMapContainer.MinWidth = 200;

                moistureMapContainer.Width = 180;
                moistureMapContainer.MaxWidth = 180;
                moistureMapContainer.MinWidth = 180;

                brdmoistureMapContainer.Height = 300;
                brdmoistureMapContainer.MaxHeight = 300;
                brdmoistureMapContainer.MinHeight = 300;

                moistureMapContainer.Height = 280;
                moistureMapContainer.MaxHeight = 280;
                moistureMapContainer.MinHeight = 280;


            }
        }
    }
}
