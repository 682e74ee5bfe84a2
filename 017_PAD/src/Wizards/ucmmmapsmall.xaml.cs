/*
 * Hosts a small moisture map for one loss and lets the user assign a material, height and meter to
 * the selected map point, and record moisture readings for it. The constructor hands in the model
 * and loss. Loaded copies MMModel into Model, binds it as DataContext, subscribes to its
 * PropertyChanged, gives it callbacks into this control and applies any pending selection held on
 * WindowFactory. Model property changes drive the timestamp pickers and the material and meter
 * fields. The save buttons build MoistureMappingPoint and MoistureReading records from the model
 * and the text boxes, save them, then set MMModel's reading list to null. Material download runs
 * CallServer through RunThread, and the completion callback updates the UI through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.DataUtil;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using PADViewModel;
using WPFWindow;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucMMMapSmall.xaml
    /// </summary>
    public partial class ucMMMapSmall : UserControl, ILoss, IUpdateStatus, IDisposable, IUpdateAlert
    {
        /// <summary>
        /// Backing field for MMModel. Loaded copies it into Model, so whatever the constructor
        /// stored here is the instance the control binds to and wires up.
        /// </summary>
        private MoistureMapModel _mMModel = null;
        /// <summary>
        /// Leaves Loss, MMModel and Model null. When Loaded runs with MMModel still null, the first
        /// dereference outside the inner try throws and is logged, so no handlers or delegates are
        /// attached.
        /// </summary>
        public ucMMMapSmall()
        {
            InitializeComponent();
            // Merges the shared style dictionary when one is returned; a null result just skips
            // the merge.
            System.Windows.ResourceDictionary resourceDictionary = Utils.GetStyleResource();
            if (resourceDictionary != null)
                this.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        /// <summary>
        /// Sets Model and MMModel to the same instance, so Dispose, the save handlers and Loaded
        /// all act on one model.
        /// </summary>
        public ucMMMapSmall(MoistureMapModel mmmodel, PredictADry.BizLogic.Loss loss)
        {
            InitializeComponent();
            System.Windows.ResourceDictionary resourceDictionary = Utils.GetStyleResource();
            if (resourceDictionary != null)
                this.Resources.MergedDictionaries.Add(resourceDictionary);
            this.Loss = loss;
            this.MMModel = mmmodel;
            this.Model = MMModel;

        }

        /// <summary>
        /// Each size is pinned by setting Height, MinHeight and MaxHeight, and Width, MinWidth and
        /// MaxWidth, to the same value, so layout cannot stretch or shrink the map. The inner host
        /// is 20 smaller in each direction, e.g. MMWidth 750 gives a host width of 730, the same
        /// pair tbtnMore_Click and Unloaded use. UpdateLayout forces the measure pass at once
        /// rather than on the next layout cycle.
        /// </summary>
        public void ResizeMMWindow()
        {
            MyGrid.Height = Model.MMGridHeight;
            brdmoistureMapContainer.Height = Model.MMHeight;
            brdmoistureMapContainer.MaxHeight = Model.MMHeight;
            brdmoistureMapContainer.MinHeight = Model.MMHeight;
            brdmoistureMapContainer.Width = Model.MMWidth;
            brdmoistureMapContainer.MaxWidth = Model.MMWidth;
            brdmoistureMapContainer.MinWidth = Model.MMWidth;
            moistureMapContainer.Height = Model.MMHeight - 20;
            moistureMapContainer.MaxHeight = Model.MMHeight - 20;
            moistureMapContainer.MinHeight = Model.MMHeight - 20;
            moistureMapContainer.Width = Model.MMWidth - 20;
            moistureMapContainer.MaxWidth = Model.MMWidth - 20;
            moistureMapContainer.MinWidth = Model.MMWidth - 20;
            UpdateLayout();
        }

        /// <summary>
        /// Filled in Loaded only when WindowFactory held a floor selection with a non-null floor
        /// object.
        /// </summary>
        private CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        /// <summary>
        /// The instance bound as DataContext; Loaded overwrites it with MMModel each time the
        /// control loads.
        /// </summary>
        public MoistureMapModel Model { get; set; }
        Thickness _marginbtnSave;
        /// <summary>
        /// Set in Loaded from btnSave's margin at that moment.
        /// </summary>
        private Thickness marginbtnSave
        {
            get { return _marginbtnSave; }
            set { _marginbtnSave = value; }
        }

        /// <summary>
        /// Called by CheckMitigationLicence with the mitigation option and whether mitigation is
        /// installed; while it is null the licence check does nothing at all.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        #region ILoss Members
        public PredictADry.BizLogic.Loss Loss { get; set; }

        // Added for status info
        private event InvokeMessageDelegate _invokeMessage;
        /// <summary>
        /// Explicit accessors over the private event so OnInvokeMessage can raise it from inside
        /// the class.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        /// <summary>
        /// Raises the message only when a handler is attached; with none, status messages are
        /// dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Any exception reading the loss id, e.g. a null Loss, yields an empty string instead of
        /// propagating.
        /// </summary>
        private string LossId
        {
            get
            {
                try
                {
                    return this.Loss.GlobalId;
                }
                catch
                {
                    return     "";
                }
            }
        }
        /// <summary>
        ///     Action to invoke when load content is required.
        /// </summary>
        public Action<string> LoadContentMethod { get; set; }
        #endregion



        /// <summary>
        ///     Initializes the control that will hold the Moisture Mappings.
        /// </summary>
        private void InitializeMoistureMappingContainer()
        {
            // The model's IsFloorPlanCreated picks which panel shows: the main panel with the map,
            // or the message panel. The map control is then placed in the interop host. A failure
            // is logged and leaves whatever panel visibility had already been set.
            try
            {
                bool hasFloorPlan = Model.IsFloorPlanCreated;

                spMainPanel.Visibility = hasFloorPlan ? Visibility.Visible : Visibility.Collapsed;
                spNoFPMessage.Visibility = hasFloorPlan ? Visibility.Collapsed : Visibility.Visible;

                moistureMapContainer.Child = Model.MoistureMappingUtil.MoistureMapControl;
               
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        ///     Check the mitigation licence, so that user will not be able to access mitigation.
        /// </summary>
        private void CheckMitigationLicence()
        {
            // With a callback set, the grid's enabled state follows the install flag, the map host
            // is collapsed when mitigation is absent, and the callback is told the result. The
            // host is not made visible again here when mitigation is present.
            if (LicenceException != null)
            {
                MyGrid.IsEnabled = Utils.IsMitigationInstalled;
                if (!Utils.IsMitigationInstalled)
                {
                        moistureMapContainer.Visibility = Visibility.Collapsed;
                }

                LicenceException(LicenceOptions.MitigateWPF, Utils.IsMitigationInstalled);
            }
        }
           




        /// <summary>
        /// Passes straight through to the map object; throws if the model or any object in that
        /// chain is null.
        /// </summary>
        public float ZoomFactor
        {
            get { return Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.ZoomFactor; }
            set { Model.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.ZoomFactor = value; }
        }

        public MoistureMapModel MMModel
        {
            get { return _mMModel; }
            set { _mMModel = value; }
        }

        #region Events

        /// <summary>
        /// Order matters: the licence check runs first, then Model is taken from MMModel and bound,
        /// its new-point state is reset, the handler is attached, the map is placed in its host,
        /// and only then are the model's callbacks and selection set. Any exception is logged and
        /// the remaining steps are skipped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                LogExtensions.LogThis("UcMoistureMapping Loaded is called");

                CheckMitigationLicence();

                var defPointDateTime = this.Loss != null ? PADDataManager.GetDefaultDateTime(this.Loss.FranId) : default(DateTime);
              Model = MMModel;

              this.DataContext = Model;
              // Resets the new-point state. Failures here are swallowed so the rest of loading
              // still runs.
              try
              {
                  Model.IsNewPointSelected = false;
                  Model.CurrentAddedMMeter = null;
                  Model.EMC = 0;
              }
              catch{}
                // Removing before adding keeps exactly one subscription when Loaded fires again
                // after the control re-enters the tree; Unloaded removes it as well.
                Model.PropertyChanged -= Model_PropertyChanged;
                Model.PropertyChanged += Model_PropertyChanged;
                InitializeMoistureMappingContainer();

                // The toolbar panel shows only when the data manager reports permission.
                tsPanel.Visibility = PADDataManager.HasPermission ? Visibility.Visible : Visibility.Collapsed;

                // The model reads the reading date from this control's pickers through
                // GetSelectedDate, and it reports workflow changes back through
                // OnUpdateWorkflowStatus.
                Model.GetSelectedDate = GetSelectedDate;
                Model.GetDefaultDateTime = PADDataManager.GetDefaultDateTime;
                Model.UpdateWorkflowStatus = OnUpdateWorkflowStatus;
                cmbMaterialUnit.ItemsSource = this.Model.MaterialUnits;
              
                marginbtnSave = btnSave.Margin;

                // Invoker data wins over floor selection. When it has a parent id, the area and
                // point ids go to the model and the static is cleared so a later load does not
                // reuse it. The floor-selection branch leaves WindowFactory.CurrentFloorSelection
                // in place.
                if (WindowFactory.CurrentInvokerData != null &&
                    !string.IsNullOrEmpty(WindowFactory.CurrentInvokerData.ParentId))
                {
                    // Select the area which was clicked on.
                    var invokingAreaId = WindowFactory.CurrentInvokerData.ParentId;
                    Model.InvokerAreaId = invokingAreaId;
                    Model.InvokerPointId = WindowFactory.CurrentInvokerData.ItemId;

                    // Data successfully used. So clear it.
                    WindowFactory.CurrentInvokerData = null;
                }
                else if (WindowFactory.CurrentFloorSelection != null)
                {
                    // Selects the area by the floor object's unique id; a selection without a
                    // floor object is ignored.
                    var currSelection = WindowFactory.CurrentFloorSelection;

                    if (currSelection.CurrentFloorObject != null)
                    {
                        var uid = currSelection.CurrentFloorObject.UniqueId;

                        Model.SelectArea(uid);
                        CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
                    }
                }

                // Hands the control's dispatcher to the model.
                Model.UIDispatcher = Dispatcher;

                txtTemperature.PlacePosition = PlacementMode.Top;
                txtHeight.PlacePosition = PlacementMode.Top;
                txtReading.PlacePosition = PlacementMode.Top;
                txtEMCValue.PlacePosition = PlacementMode.Top;

            }
            catch (Exception ex)
            { ex.LogThis(); }
        }

        /// <summary>
        /// Routes model property changes to the UI by property name; other names are ignored.
        /// Exceptions are swallowed. For example, when CurrentAddedMMeter is set to null, as
        /// SelectMoistureContentRow does, reading MeterName throws and the meter box keeps its
        /// previous text.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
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
        /// Set to false while SelectMoistureContentRow rewrites several model values, and back to
        /// true afterwards. Because that method's catch swallows everything, the reset to true
        /// always runs.
        /// </summary>
        private bool _ispropchangedcallvalid = true;
        public bool IsPropchangedcallvalid
        {
            get { return _ispropchangedcallvalid; }
            set { _ispropchangedcallvalid = value; }
        }
        /// <summary>
        /// Acts only when a material row is selected and the current point's PEMC is non-zero. The
        /// row's EMC, unit and goal are copied and SetDeviation runs with them before they are
        /// zeroed. The meter and EMC are then cleared and the default meter for this loss and
        /// material is looked up. Only the first returned row is used: it supplies the meter, EMC
        /// from STANDARD_EMC and GoalEMC from PEMC. With no row, EMC stays 0 and EMCVAL "0".
        /// </summary>
        private void SelectMoistureContentRow()
        {
            IsPropchangedcallvalid = false;
            try
            {
                MoistureContentItem item = Model.CurrentMoistureContentRow;
                // A null CurrentPoint throws here, and the catch below ends the method with the
                // model unchanged.
                if (item != null && Model.CurrentPoint.Point.PEMC != 0)
                {
                    Model.EMC = item.EMC;
                    Model.CurrentMaterialUnit = item.MaterialUnit;
                    Model.GoalEMC = item.GoalEmc;
                    Model.SetDeviation();
                    Model.CurrentAddedMMeter = null;
                    Model.EMC = 0;
                    Model.GoalEMC = 0;
                    Model.EMCVAL = "0";
                    // The returned table is read by the column names PMETERID, STANDARD_EMC and
                    // PEMC.
                    DataTable dt = Model.GetDefaultMeterDSForNewPoint(this.Loss.GlobalId, item.ContentId);
                    if (dt.Rows.Count > 0)
                    {
                        string PMETERID = dt.Rows[0]["PMETERID"].ToString();
                        Model.CurrentAddedMMeter = new MoistureMeter(PMETERID, PADDataManager.DataUtil.DBFactory);
                        double StandardEMC = System.Convert.ToDouble(dt.Rows[0]["STANDARD_EMC"]);
                        Model.EMC = StandardEMC;
                        Double pemc = System.Convert.ToDouble(dt.Rows[0]["PEMC"]);
                        Model.GoalEMC = pemc;
                        Model.EMCVAL = StandardEMC.ToString();
                        Model.GoalEMC = pemc;
                    }
                }
            }
            catch
            { }
            IsPropchangedcallvalid = true;
        }
        /// <summary>
        /// A null ReadingTimeStamp clears both pickers; the timestamp text block is shown either
        /// way.
        /// </summary>
        private void SelectTimestamp()
        {
            System.DateTime? setdate = Model.ReadingTimeStamp;

            dpTimestamp.SelectedDate = setdate;
            tpTimestamp.SelectedDateTime = setdate;
            tbTimeStamp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Takes the year, month and day from the date picker and the hour, minute and second from
        /// the time picker; any milliseconds are dropped. If either picker has no value, .Value
        /// throws and the default date for the loss's franchise id is returned. That fallback
        /// throws in turn when Loss is null.
        /// </summary>
        private DateTime GetSelectedDate()
        {
            try
            {
                var readSelectedDate = dpTimestamp.SelectedDate.Value;
                var readSelectedTime = tpTimestamp.SelectedDateTime.Value;

                DateTime readDate = new DateTime(readSelectedDate.Year, readSelectedDate.Month,
                                                 readSelectedDate.Day, readSelectedTime.Hour,
                                                 readSelectedTime.Minute, readSelectedTime.Second);

                return readDate;
            }
            catch
            {
                return PADDataManager.GetDefaultDateTime(this.Loss.FranId);
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnDownloadMaterials control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDownloadMaterials_Click(object sender, RoutedEventArgs e)
        {
            // When offline, a high-sensitivity message is raised and no thread is started.
            try
            {
                LogExtensions.LogThis("Material download called");
                if (!Utils.IsConnectedToInternet)
                {
                    OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.High);
                    return;
                }

                OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterial"] as string, MessageSensitivity.Medium);

                // Subscribes before starting so the completion cannot be missed. The handler
                // removes itself, so each completed download leaves no subscription behind.
                RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
                RunThread.Start(CallServer, false);
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.Low);
            }
        }

        /// <summary>
        /// Handles the CallBackSubmitted1Arg event of the RunThread control when the server call to retrieve assembly 
        /// information is completed
        /// </summary>
        /// <param name="Argument"></param>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
        {
            // Unsubscribing first makes the handler run once per download. Both branches use
            // Dispatcher.Invoke so the UI changes run on the control's thread, whichever thread
            // raised the callback. On success the moisture content list is reloaded; on failure
            // the cursor is reset and the server's text is shown in an error box.
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
            if (Argument.Status)  // Material Download Status
            {
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Windows.Forms.MethodInvoker(
                        delegate
                        {
                            //hide the processing command 
                            cpb.Visibility = Visibility.Collapsed;
                            OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterialsucces"] as string, MessageSensitivity.Medium);

                            this.Model.LoadMoistureContent();
                        })
                    );
            }
            else  
            {
                this.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Windows.Forms.MethodInvoker(
                        delegate
                        {
                            //hide the processing command 
                            cpb.Visibility = Visibility.Collapsed;
                            this.Cursor = Cursors.Arrow;
                            wndMessageBox.Instance
                                    .ShowError(this, Argument.TextMessage);
                        })
                    );
            }
        }

        /// <summary>
        /// Uses the loss's franchise id, falling back to UserData.FranId when reading Loss throws.
        /// The download result is handed to RunThread.OnInvokeCallBack, which drives
        /// RunThread_CallBackSubmitted1Arg. If the download throws, that call is not reached, so
        /// the completion handler does not run and only a low-sensitivity message is raised.
        /// </summary>
        private void CallServer(bool showSuccessMessage)
        {
            try
            {
                string franId = UserData.FranId;
                try
                {
                    franId = this.Loss.FranId;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }

                ReturnMessage<bool> outputMessage = PADDataManager.DataUtil.DownLoadDataUtil.DownloadDryMoistureContent(franId);

                RunThread.OnInvokeCallBack(outputMessage);
            }
            catch (Exception ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.Low);
            }
        }

        /// <summary>
        /// Calculates the Gpp and updates the RTextBox.
        /// </summary>
        private void txtReading_TextChanged(object sender, EventArgs e)
        {
            // Both texts are parsed as Single; an empty or non-numeric entry throws and is logged.
            try
            {
                Single reading = Convert.ToSingle(txtReading.Message);
                Single vapourPressure = Convert.ToSingle(txtEMCValue.Message);

                Single gppValue = reading - vapourPressure;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Closes the points popup.
        /// </summary>
        private void btnClosepup_Click(object sender, RoutedEventArgs e)
        {
            puppoints.IsOpen = false;
        }

        #region IUpdateStatus Members

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Loaded gives this method to the model as its UpdateWorkflowStatus, so model-side changes
        /// reach whoever set this control's UpdateWorkflowStatus; nothing happens while that is
        /// null.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        #endregion

        /// <summary>
        /// Closes the existing-points popup.
        /// </summary>
        private void btnwallpopupClose_Click(object sender, RoutedEventArgs e)
        {
            pupWallList.IsOpen = false;
        }

        public ucLossExplorer LossModule { get; set; }

        public Action<UIElement> LoadClassicModule { get; set; }



        /// <summary>
        /// WindowsFormsHost content draws above WPF elements, so the map child is shrunk to 1×1
        /// while the picture overlay is open. A new picture wizard is built for the current point
        /// and added to grdAddImage. Nothing happens without a current point.
        /// </summary>
        private void btnAddPhoto_Opened(object sender, RoutedEventArgs e)
        {
            if (Model.CurrentPoint != null)
            {
                moistureMapContainer.Child.Height = 1;
                moistureMapContainer.Child.Width = 1;
                ucPictureWiz ppicwiz = new ucPictureWiz();
                ppicwiz.Loss = this.Loss;
                ppicwiz.Model.MoisturePointId = Model.CurrentPoint.Point.UniqueId;
                grdAddImage.Children.Add(ppicwiz);
                cvAddImage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Removes the child at index 1, i.e. the wizard added after grdAddImage's first child. If
        /// there is no such child, the error is logged and the canvas still closes.
        /// </summary>
        private void btnCloseCanvas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                grdAddImage.Children.RemoveAt(1);
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
            cvAddImage.Visibility = Visibility.Collapsed;
            // Restores the map child to the fixed size 616 by 612 rather than to the model's
            // MMHeight and MMWidth.
            moistureMapContainer.Child.Height = 616;
            moistureMapContainer.Child.Width = 612;
        }

        /// <summary>
        /// Handles the LayoutError event of the moistureMapContainer control.
        /// Just used it to eat exceptions when PF cannot reorganize layout.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.Integration.LayoutExceptionEventArgs"/> instance containing the event data.</param>
        private void moistureMapContainer_LayoutError(object sender, LayoutExceptionEventArgs e)
        {
            // Marks the host's layout exception as handled so it is not rethrown.
            e.ThrowException = false; 
        }

        #endregion

        #region Button Events

        /// <summary>
        /// CurrentExistingPoints is set to null and then read back before HasExistingPoints decides
        /// whether to open the popup or show a message.
        /// </summary>
        private void tbtnToggle_Click(object sender, RoutedEventArgs e)
        {
            {

                Model.CurrentExistingPoints = null;
                System.ComponentModel.ICollectionView cit = Model.CurrentExistingPoints;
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
        }

        /// <summary>
        /// Each txtChangeEvent handler parses the text and stores it on the model. Empty or
        /// non-numeric text throws a FormatException, which is logged, and the model keeps its
        /// previous value.
        /// </summary>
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

        /// <summary>
        /// Writes the EMC entered by the user; the save handlers later read Model.EMC.
        /// </summary>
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

        /// <summary>
        /// Stores the parsed reading value on the model.
        /// </summary>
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

        /// <summary>
        /// Stores the parsed vapour pressure on the model.
        /// </summary>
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

        /// <summary>
        /// Height is stored as the raw text; GetTotalInchesFromHeight parses it at save time.
        /// </summary>
        private void txtHeight_txtChangeEvent(string textContent)
        {
            try
            {
                Model.ReadingHeight = textContent;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
            // Disposes the model, which is the same instance held in MMModel; Model must be
            // non-null here.
            Model.Dispose();
        }

        #endregion

        #region IUpdateAlert Members

        /// <summary>
        /// Proxies the model's moisture dirty flag. With no model, the getter returns false and the
        /// setter does nothing.
        /// </summary>
        public bool IsStatusDirty
        {
            get
            {
                if (Model != null)
                    return Model.IsMoistureDirty;

                return false;
            }

            set
            {
                if (Model != null)
                    Model.IsMoistureDirty = value;
            }
        }

        /// <summary>
        /// Always reports the moisture-map update type.
        /// </summary>
        public UpdateType Type
        {
            get { return UpdateType.MoistureMap; }
        }

        #endregion

        /// <summary>
        /// Checked shows the extra grid and narrows the border to 480 and the host to 460;
        /// unchecked hides it and widens them to 750 and 730. The host stays 20 narrower than the
        /// border, as in ResizeMMWindow. Only the Min and Max widths change, which bound whatever
        /// Width is set.
        /// </summary>
        private void tbtnMore_Click(object sender, RoutedEventArgs e)
        {
            if (tbtnMore.IsChecked.GetValueOrDefault())
            {
                grdMore.Visibility = Visibility.Visible;
                brdmoistureMapContainer.MinWidth = 480;
                brdmoistureMapContainer.MaxWidth = 480;
                this.moistureMapContainer.MinWidth = 460;
                this.moistureMapContainer.MaxWidth = 460;
                tbtnMore.Content = "L e s s";
            }
            else
            {
                grdMore.Visibility = Visibility.Collapsed;
                brdmoistureMapContainer.MinWidth = 750;
                brdmoistureMapContainer.MaxWidth = 750;
                this.moistureMapContainer.MinWidth = 730;
                this.moistureMapContainer.MaxWidth = 730;
                tbtnMore.Content = "M o r e";
            }
        }


        /// <summary>
        /// Restores the collapsed layout so the next load starts narrow-free at 750 and 730 with
        /// the "M o r e" label. The model steps are wrapped so a null Model does not throw out of
        /// the handler.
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
            Model.PropertyChanged -= Model_PropertyChanged;
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Reads the text as feet.inches. The whole part is feet, and the digits after the dot are
        /// read as a whole number of inches. "5.6" gives 5*12 + 6 = 66, "5.11" gives 71, and "7" or
        /// "7." gives 84. Non-numeric text throws to the caller.
        /// </summary>
        public float GetTotalInchesFromHeight(string num)
        {
            double d = Math.Round(System.Convert.ToDouble(num), 2);
            double i = Math.Truncate(d);
            int dotIndex = num.IndexOf('.');
            double decimalPlaces = 0;
            if (dotIndex >= 0 && dotIndex < num.Length - 1)
                decimalPlaces = Math.Round(System.Convert.ToDouble(num.Substring(dotIndex + 1)), 2);
            return (float)(i * 12 + decimalPlaces);
        }

        /// <summary>
        /// Formats whole feet and inches through FloorObjectDimension; returns null when that
        /// throws.
        /// </summary>
        public string GetHeightText(int ft, int inch)
        {
            try
            {
                FloorObjectDimension dims = new FloorObjectDimension(100);
                dims.Feet = ft;
                dims.Inch = inch;
                return dims.ToString();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        /// <summary>
        /// Handles the Click event of the btnAddNew control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the current reading and trip leaves the form ready for a new reading.
            Model.CurrentMMapReading = null;
            Model.CurrentTrip = null;
        }

        /// <summary>
        /// After a Yes confirmation, the reading is not removed: it is marked inactive and saved,
        /// then the model's reading list is set to null. Any exception is logged and reported as
        /// not deleted.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.CurrentMMapReading != null)
                {
                    var result
                        = wndMessageBox.Instance
                                   .ShowDialog(
                                        this,
                                        "Are you sure that you want to delete this reading?",
                                        WindowPopupBoxButton.YesNo,
                                        MessageBoxImage.Question);

                    if (result.HasValue && result.Value)
                    {
                        Model.CurrentMMapReading.Active = false;
                        Model.CurrentMMapReading.Save();
                        Model.MMMapReadings = null;
                        OnInvokeMessage("Record deleted successfully", MessageSensitivity.Medium);

                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                WPFWindow.wndMessageBox.Instance.ShowError("Record has not been deleted.");
            }

        }

        /// <summary>
        /// LostFocus is a bubbling routed event, so this also runs when any child element loses
        /// focus and unchecks the reading-block toggle.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            tbtnOpenRedingBlock.IsChecked = false;
        }

        /// <summary>
        /// Any meter selection change recomputes the EMC for the new meter.
        /// </summary>
        private void cmbMeterList1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

                SetNewDS();
            

        }

        /// <summary>
        /// EMC is zeroed first and only replaced when the looked-up StandardEMC is numeric. If the
        /// material row, meter or loss is null, the lookup throws and is swallowed, so EMC stays 0.
        /// </summary>
        private void SetNewDS()
        {
            try
            {
                Model.EMC = 0f;
                txtMeter.Visibility = Visibility.Hidden;
                MoistureReadingItem dgm = Model.SetGoalEMCAndStandardEMC(Model.CurrentMoistureContentRow.ContentId.ToString(), Model.CurrentAddedMMeter.MeterID, this.Loss.GlobalId);
                if (System.DatesExtension.IsNumeric(dgm.StandardEMC))
                {
                    Model.EMC = System.Convert.ToDouble(dgm.StandardEMC);
                }
         
            }
            catch
            {
                
            }
        }
        /// <summary>
        ///  Save Assigned Point Data.
        /// </summary>
        private void btnPtSave_Click(object sender, RoutedEventArgs e)
        {
            // Runs in two stages. The first builds the point for the current map point and loss,
            // copies material and height, writes the model EMC to the point's readings, sets its
            // EMC and meter, saves it and applies the loss-wide EMC steps. Any failure there shows
            // an error and stops. The second re-reads the saved point to refresh the meter and EMC
            // shown.
            try
            {
                try
                {                    
                    MoistureMappingPoint mmp =
                        new MoistureMappingPoint(Model.CurrentPoint.Point.UniqueId, PADDataManager.DataUtil.DBFactory,this.Loss.GlobalId);
                    mmp.Active = true;
                    mmp.ContentId = Model.CurrentMoistureContentRow.ContentId;
                    mmp.ContentName = Model.CurrentMoistureContentRow.MaterialName;
                    mmp.MaterialUnit = this.Model.CurrentMaterialUnit;

                    FloorObjectDimension dims = new FloorObjectDimension(100);
                    try
                    {
                        string height = "";
                        height = txtHeight.Message;
                        dims.TotalInches = GetTotalInchesFromHeight(height);
                        mmp.Height = dims.Dimension;
                        mmp.HeightText = GetHeightText(dims.Feet, dims.Inch);
                        // A point whose header contains "WALL" in any case, with a height of 0 ft
                        // 0 in, is rejected here, and the return leaves the method before anything
                        // is saved.
                        if (dims.Feet == 0 && dims.Inch == 0 && Model.CurrentPoint.Header.ToUpper().Contains("WALL")) { WPFWindow.wndMessageBox.Instance.ShowError(  "Please enter valid point height"); return; }
                        // The meter id is cleared here and set again further down only when a
                        // meter is selected, so with no meter the point is saved with an empty
                        // PMETERID.
                        cmbMeterList1.Text = string.Empty; mmp.PMETERID = string.Empty;

                    }
                    catch { }
                    try
                    {
                        // Every existing reading of this point takes the model's EMC and is saved
                        // one by one; a failure skips the rest of the loop without stopping the
                        // point save.
                        MoistureReadings mrrs = new MoistureReadings(mmp.UniqueId, PADDataManager.DataUtil.DBFactory);
                        foreach (MoistureReading mr in mrrs)
                        {
                            mr.EMC = Model.EMC;
                            mr.Save();
                        }
                    }
                    catch { }
                    
                    
                    // The point's PEMC and its row's STANDARD_EMC both take the same model EMC.
                    mmp.PEMC = Model.EMC;
                    mmp.Row.STANDARD_EMC = this.Model.EMC;
                    if (Model.CurrentAddedMMeter != null)
                    {
                        mmp.PMETERID = Model.CurrentAddedMMeter.MeterID;
                    }
                    mmp.Active = true;                                        
                    mmp.Save();
                    // These calls use the saved point's id and PEMC, so they must follow
                    // mmp.Save(). The cascade then applies the EMC across the loss.
                    Model.SetDefaultMeterDSForNewPoint(this.Loss.GlobalId, mmp.UniqueId) ;


                    MMModel.SetEMCValueForMaterialInLoss(this.Loss.GlobalId, mmp.ContentId, mmp.Row.PEMC);
                 
                    Model.PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(this.Loss.GlobalId,false);
                    // Height is written to both CurrentPoint and currentPoint so both show the
                    // saved dimension.
                    Model.CurrentPoint.Point.Height = dims.Dimension;
                    Model.CurrentPoint.Point.HeightText = GetHeightText(dims.Feet, dims.Inch);
                    Model.currentPoint.Point.Height = dims.Dimension;
                    Model.currentPoint.Point.HeightText = GetHeightText(dims.Feet, dims.Inch);
                }
                catch
                {
                    WPFWindow.wndMessageBox.Instance.ShowError( "Record has not been saved.");
                    return;
                }
                // The reading list is set to null only after the point save succeeded.
                Model.MMMapReadings = null;
                #region Meter Set


                try
                {
                    // Re-reads the point without the loss id to fetch its stored PMETERID.
                    // SetNewDS then recomputes the EMC for that meter, and the raised change makes
                    // Model_PropertyChanged set the meter box text again. Failures here are
                    // swallowed, so the success message still shows.
                    MoistureMappingPoint mmpp =
                        new MoistureMappingPoint(Model.CurrentPoint.Point.UniqueId, PADDataManager.DataUtil.DBFactory);
                    Model.CurrentAddedMMeter = new MoistureMeter(mmpp.PMETERID, PADDataManager.DataUtil.DBFactory);
                    cmbMeterList1.Text = Model.CurrentAddedMMeter.MeterName;
                    SetNewDS();
                    Model.OnPropertyChanged("CurrentAddedMMeter");
               }
                catch { }
                #endregion
                WPFWindow.wndMessageBox.Instance.ShowMessage("Point saved successfully");
            }
                catch
                {
                    WPFWindow.wndMessageBox.Instance.ShowError( "Record has not been saved.");

                }
        }
        /// <summary>
        ///  Save Assigned Point Data and Reading.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Requires a selected material and, when height is enabled, a height above 0.
                // Non-numeric height text throws and ends in the outer error message.
                if (Model.CurrentMoistureContentRow != null && ((Model.IsHeightEnabled && Convert.ToDouble(txtHeight.Message) > 0) || Model.IsHeightEnabled == false))
               {          
                
                    MoistureMappingPoint mmp =
                        new MoistureMappingPoint(Model.CurrentPoint.Point.UniqueId, PADDataManager.DataUtil.DBFactory,this.Loss.GlobalId);

                   // The point is saved before any reading is handled, so a later reading failure
                   // leaves the point update in place.
                   if (!SavePoint(mmp)) return;
                   #region READING
                   try
                    {


                        // Validation: EMC comes from EMCVAL, and the reading from the current
                        // reading or the text box, with empty text counting as 0. Each positive
                        // value must lie within the meter's low and high range; with a 5–40 meter,
                        // a reading of 45 shows the range error and returns before any reading is
                        // saved. Exceptions in this block are swallowed, so with no meter selected
                        // the checks are skipped.
                        this.Model.EMC = System.Convert.ToDouble(Model.EMCVAL);
                        if (Model.CurrentMMapReading != null)
                            Model.CurrentMMapReading.Reading = System.Convert.ToDouble(Model.CurrentMMapReading.ReadingVal);
                        double readingValue = Model.CurrentMMapReading != null ? Model.CurrentMMapReading.Reading : (string.IsNullOrEmpty(txtReading.Message) ? 0 : Convert.ToDouble(txtReading.Message));
                        if (Model.EMC > 0)
                        {
                            if (!string.IsNullOrEmpty(Model.CurrentAddedMMeter.MeterID))
                            {
                                if (Model.EMC < Model.CurrentAddedMMeter.LowRange || Model.EMC > Model.CurrentAddedMMeter.HighRange)
                                { WPFWindow.wndMessageBox.Instance.ShowError( string.Format("Value outside valid meter range({0}-{1})", Model.CurrentAddedMMeter.LowRange, Model.CurrentAddedMMeter.HighRange)); return; }

                            }
                        }
                        if (readingValue > 0)
                        {
                            if (!string.IsNullOrEmpty(Model.CurrentAddedMMeter.MeterID))
                            {
                                if (readingValue < Model.CurrentAddedMMeter.LowRange || readingValue > Model.CurrentAddedMMeter.HighRange)
                                { WPFWindow.wndMessageBox.Instance.ShowError( (string.Format("Value outside valid meter range({0}-{1})", Model.CurrentAddedMMeter.LowRange, Model.CurrentAddedMMeter.HighRange))); return; }
                            }

                        }
                    }
                    catch { }

                    // Three outcomes. With a trip, a meter, a positive reading and a positive EMC,
                    // a new reading is saved. With a positive reading but missing data, the user
                    // is prompted and only the point save has happened. Otherwise the point alone
                    // gets the meter and EMC values.
                    if (Model.CurrentTrip != null &&
                        Model.CurrentAddedMMeter != null &&
                        !string.IsNullOrEmpty(txtReading.Message) &&
                        Convert.ToDouble(txtReading.Message) > 0 && Model.EMC > 0 )
                    {

                        // An empty id makes this a new reading record, so the empty-id branch
                        // below always applies to it.
                        MoistureReading mr = new MoistureReading(string.Empty, PADDataManager.DataUtil.DBFactory);

                        FloorObjectDimension dims = new FloorObjectDimension(100);
                        try
                        {
                            string height = "";
                            if (Model.CurrentMMapReading !=null)
                            {                                                                
                              height = mr.Height.ToString();
                            }
                            else
                            {                            
                          height = txtHeight.Message;
                               mr.Reading = Convert.ToDouble(txtReading.Message);
                            }



                            // Whichever branch ran above, the height and reading saved on the
                            // record are taken from the text boxes.
                            height = txtHeight.Message;
                            mr.Reading = Convert.ToDouble(txtReading.Message);
                            dims.TotalInches = GetTotalInchesFromHeight(height);
                            try{
                            
                            mr.Height = dims.Dimension;
                            mr.HeightText = GetHeightText(dims.Feet, dims.Inch);
                            }
                            catch {}
                            mr.ParentId = Model.CurrentPoint.Point.UniqueId;
                            // A new reading is stamped with the trip's earliest date and its id.
                            // An existing reading is restamped only when the trip has changed.
                            if (string.IsNullOrEmpty(mr.Id))
                            {
                                if (Model.CurrentTrip != null)
                                {
                                    mr.TimeStamp = Model.CurrentTrip.MinDate.ToString();
                                    mr.Row.TRIPID = Model.CurrentTrip.Id;
                                }
                            
                            }
                            else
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
                            // SetNewGoalEMC must run before Save so the computed EMC and
                            // StandardEMC are stored with the reading. The point then takes the
                            // reading's meter id and is saved again, and the EMC cascade runs for
                            // the loss.
                            SetNewGoalEMC(mr, Model.EMC);
                            mr.Save();
                            mmp.PMETERID = mr.MeterID;
                            mmp.Save();
                            Model.IsNewPointSelected = false;
                            #region SET EMC TO RELATED TABLES

                            Model.PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(this.Loss.GlobalId, false);

                                                   
                            #endregion
                        }
                        catch (Exception ex) {
                            // A failure here shows the error and returns before the success
                            // message and before the reading list is reset.
                            ex.LogThis();
                            WPFWindow.wndMessageBox.Instance.ShowError("Record has not been saved.");
                            return;
                        }

                    }
                    else if (Convert.ToDouble(txtReading.Message) > 0)
                    {
                        // Only the prompt is shown on this path; the point saved by SavePoint
                        // stays saved.
                        WPFWindow.wndMessageBox.Instance.ShowMessage( "Please select trip, meter, DS and reading values for adding a point reading.");
                    }
                    else
                    {
                        // This reading is never saved; it only carries the meter id so
                        // SetNewGoalEMC can compute values. Non-zero results are copied to the
                        // point, and the meter id is always copied.
                        MoistureReading mr = new MoistureReading(string.Empty, PADDataManager.DataUtil.DBFactory);
                        if (Model.CurrentAddedMMeter != null)
                        {
                            mr.MeterID = Model.CurrentAddedMMeter.MeterID;
                        }
                        SetNewGoalEMC(mr, Model.EMC);

                        if (mr.EMC != 0) mmp.PEMC = mr.EMC;
                        if (mr.StandardEMC != 0) mmp.STANDARD_EMC = mr.StandardEMC;
                        mmp.PMETERID = mr.MeterID;
                        mmp.Save();
                        Model.IsNewPointSelected = false;
                    }
                   #endregion
                    // Setting the reading list to null follows every path through the reading
                    // section that did not return early.
                    Model.MMMapReadings = null;
                    WPFWindow.wndMessageBox.Instance.ShowMessage("Data for the selected point saved successfully");
                }
                else
                {
                    // Shown when no material is selected, or when height is enabled and not above
                    // 0.
                    WPFWindow.wndMessageBox.Instance.ShowMessage("Please select material and height for adding a point.");
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                WPFWindow.wndMessageBox.Instance.ShowError("Record has not been saved.");
            }
        }

       


        /// <summary>
        /// Acts only when the reading has a meter id, but looks up values using the model's current
        /// meter, which the callers copied into the reading. Only numeric results overwrite the
        /// reading's StandardEMC and EMC. Any exception is swallowed, so the reading keeps its
        /// prior values.
        /// </summary>
        public void SetNewGoalEMC(MoistureReading mr, Double newemc)
        {
            try
            {
                if (!string.IsNullOrEmpty(mr.MeterID))
                {
                    MoistureReadingItem dgm = MMModel.SetGoalEMCAndStandardEMC(Model.CurrentMoistureContentRow.ContentId.ToString(), Model.CurrentAddedMMeter.MeterID, this.Loss.GlobalId, newemc.ToString());
                    if (System.Numbers.IsNumber(dgm.StandardEMC)) mr.StandardEMC = System.Convert.ToDouble(dgm.StandardEMC);
                    if (System.Numbers.IsNumber(dgm.EMC)) mr.EMC = System.Convert.ToDouble(dgm.EMC);
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Returns false only when the save fails, after showing an error. A wall point with a
        /// height of 0 ft 0 in returns true before Save, so btnSave_Click goes on to reading
        /// handling without this point being saved. Height parse errors are swallowed, and the
        /// point is then saved without a new height.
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
                    mmp.MaterialUnit = this.Model.CurrentMaterialUnit;

                    FloorObjectDimension dims = new FloorObjectDimension(100);
                    try
                    {
                        string height = "";
                        height = txtHeight.Message;
                        dims.TotalInches = GetTotalInchesFromHeight(height);
                        mmp.Height = dims.Dimension;
                        mmp.HeightText = GetHeightText(dims.Feet, dims.Inch);
                        if (dims.Feet == 0 && dims.Inch == 0 && Model.CurrentPoint.Header.ToUpper().Contains("WALL")) return true;
                    }
                    catch { }

                    mmp.Active = true;
                    mmp.Save();
    
                    // The in-memory point takes the new height only after the save succeeded.
                    Model.CurrentPoint.Point.Height = dims.Dimension;
                    Model.CurrentPoint.Point.HeightText = GetHeightText(dims.Feet, dims.Inch);
                }
                catch
                {
                    WPFWindow.wndMessageBox.Instance.ShowError( "Record has not been saved.");
                    return false;
                }
            }
            catch
            {
                WPFWindow.wndMessageBox.Instance.ShowError( "Record has not been saved.");
                return false;

            }
            return true;
        }

        /// <summary>
        /// Visible becomes Collapsed; Collapsed or Hidden becomes Visible.
        /// </summary>
        private void tbtnOpenRedingBlock_Click(object sender, RoutedEventArgs e)
        {
            if (spAddMMReadingData.Visibility == System.Windows.Visibility.Visible)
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
    }
}
