/*
 * Code-behind for a WPF user control that shows atmospheric log readings by trip, five trips to a
 * page. The user can edit, annotate, copy, move and delete readings, page through them, and
 * create, retime or remove trips. On load it builds a QEModel from the Loss property, the three
 * resource colors and the shared data utility, then makes the model the DataContext. The model's
 * messages, workflow updates and WaitCursor changes are routed back through this control. Each
 * reading box is compared with OriginalText, and any change sets the model's IsLogDirty and
 * disables New Trip until the readings are saved or discarded. Many trip actions first set
 * Model.CurrentMMTrip from the clicked element's Tag, and the model calls that follow work on that
 * trip; many handlers catch and ignore exceptions, so a failing step usually just ends the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PADViewModel;
using PredictADry.BizLogic;
using ZenveTo.Common;
using PAD.DataAccessors;
using ZenveTo.BaseClasses;
using WPFWindow;
using PAD.Mitigation;
using PredictADry.BizLogic.Services;
using System.Windows.Media;
using System.Text.RegularExpressions;


namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucLOG.xaml
    /// </summary>
    public partial class ucLOG : UserControl, Mitigation.ILoss,
    IUpdateStatus, PADViewModel.IUpdateAlert
    {
        /// <summary>
        /// Set true by the Previous and Next buttons and cleared when a reading box loses focus
        /// through the user; only stored here and exposed through IsPageMove.
        /// </summary>
        private bool _ispagemove = false;
        /// <summary>
        /// Set true on every key press in a reading box; only stored here and exposed through
        /// IsEnterPressed.
        /// </summary>
        private bool _isenterpressed = false;
        /// <summary>
        /// True while txtReading_PreviewKeyDown is moving focus from cell to cell, so the GotFocus
        /// and LostFocus handlers skip their select-all and recalculation work for the cells passed
        /// through.
        /// </summary>
        private bool _isAutoMovement = false;
        /// <summary>
        /// Text of the reading box when the user focused it; TextChanged and LostFocus compare
        /// against it to decide whether the reading was edited.
        /// </summary>
        private string _originaltext = "";
        /// <summary>
        /// Starts true and is only ever set true again by tbtnCopy_Click, so the paste handler's
        /// copy branch runs.
        /// </summary>
        private bool _isInCopyMode = true;

        /// <summary>
        /// Holds the reading item whose box lost focus while some of its text was still selected.
        /// </summary>
        private LogDetailItem templogdetail;
        /// <summary>
        /// Merges the shared style dictionary, when one is returned, into this control's resources
        /// after the XAML loads, so its entries can be found through this.Resources as the color
        /// properties below do.
        /// </summary>
        public ucLOG()
        {
            InitializeComponent();
            var style = Utils.GetStyleResource();
            if (style != null)
                this.Resources.MergedDictionaries.Add(style);
        }
        /// <summary>
        /// Builds and wires a new model every time the control loads. Loss must already be set,
        /// because it is passed to the model here and its GlobalId is read later when trips are
        /// added.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers the sender as the shared current module UI for other code reading
            // CommonDataUtils.
            PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModuleUI = sender;
            LogExtensions.LogThis("ucLossQuickLinks loaded called");

            // The licence callback is optional; when set it receives HomeControl and whether
            // mitigation is installed.
            if (LicenceException != null)
                LicenceException(LicenceOptions.HomeControl, Utils.IsMitigationInstalled);

            // Besides the loss and data utility, the model receives the three resource colors and
            // PADDataManager.GetDefaultDateTime.
            QEModel model = new QEModel(Loss,PADDataManager.DataUtil,FloorBackground,FloorNCeilingColor,WallColor, PADDataManager.GetDefaultDateTime);
            model.UIDispatcher = this.Dispatcher;
            model.MessageInvoker = new Action<string, MessageSensitivity>(OnInvokeMessage);
            // The delegate currently in UpdateWorkflowStatus is copied into the model, so one
            // assigned to the property after loading does not reach the model.
            model.UpdateWorkflowStatus = this.UpdateWorkflowStatus;

            // The handler reacts only to WaitCursor, showing or hiding the parent window's busy
            // overlay.
            model.PropertyChanged+=new System.ComponentModel.PropertyChangedEventHandler(omodel_PropertyChanged);
            
            this.DataContext = model;
            Model = model;
            // Turned on before the load is queued; the queued work below does not turn it off.
            Model.WaitCursor = true;
                        
            
            // BeginInvoke queues the data load and label setup to run on the UI dispatcher after
            // this Loaded handler returns, not inside it.
            this.Dispatcher.BeginInvoke(new Action(() => { 
                
                Model.DisplayAllLogPRData();
                // The five unit captions follow the shared DefaultTemperature setting: exactly "0"
                // selects GPP, any other value selects GPK.
                if (PADDataManager.DataUtil.CommonDataUtils.DefaultTemperature.Equals("0"))
                {
                    gp1.Text = "GPP";
                    gp2.Text = "GPP";
                    gp3.Text = "GPP";
                    gp4.Text = "GPP";
                    gp5.Text = "GPP";
                }
                else
                {
                    gp1.Text = "GPK";
                    gp2.Text = "GPK";
                    gp3.Text = "GPK";
                    gp4.Text = "GPK";
                    gp5.Text = "GPK";
                }
                
            }));
                
        }

        private void parent_closing(object sender,System.ComponentModel.CancelEventArgs e)
        {
           
        }

        

        /// <summary>
        /// Mirrors the model's WaitCursor onto the hosting wndHome: true shows the cpb indicator
        /// and the modal background, false collapses both, and each change forces a redraw of cpb.
        /// Other property names are ignored. If no wndHome parent is found or the sender is not a
        /// QEModel, the exception is caught and nothing changes.
        /// </summary>
        private void omodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
            if (e.PropertyName.Equals("WaitCursor"))
            {
                QEModel model = sender as QEModel;
                wndHome window = Utils.TryFindParent<wndHome>(this);
                if (model.WaitCursor)
                {
                    window.cpb.Visibility = Visibility.Visible;
                    window.ModalCalculatorBackground.Visibility = Visibility.Visible;
                    window.cpb.InvalidateVisual();
                  
                }
                else
                {
                    window.cpb.Visibility = Visibility.Collapsed;
                    window.ModalCalculatorBackground.Visibility = Visibility.Collapsed;
                    window.cpb.InvalidateVisual();
                   
                }
            }
            }
            catch
            {

            }
        }
        #region MITIGATION - Interface
        /// <summary>
        /// Reads the FloorBackground resource as a System.Drawing.Color. A missing key yields null,
        /// and unboxing null or a value of another type throws, so White is returned instead.
        /// </summary>
        public System.Drawing.Color FloorBackground
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorBackground"];
                }
                catch
                {
                    return System.Drawing.Color.White;
                }
            }
        }
        /// <summary>
        /// Same lookup for the FloorCeiling key, falling back to Silver.
        /// </summary>
        public System.Drawing.Color FloorNCeilingColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorCeiling"];
                }
                catch
                {
                    return System.Drawing.Color.Silver;
                }
            }
        }
        /// <summary>
        /// Same lookup for the FloorWall key, falling back to LightBlue.
        /// </summary>
        public System.Drawing.Color WallColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorWall"];
                }
                catch
                {
                    return System.Drawing.Color.LightBlue;
                }
            }
        }
        /// <summary>
        /// Optional callback, invoked once per load from UserControl_Loaded.
        /// </summary>
        public System.Action<LicenceOptions, bool> LicenceException
        {
            get;
            set;
        }
        
        /// <summary>
        /// Loss whose trips and readings are shown; read when the model is built and when new trips
        /// are created or commented.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss
        {
            get;
            set;
        }

        private event InvokeMessageDelegate _invokeMessage;
        /// <summary>
        /// Explicit accessors keep handlers in _invokeMessage. The model's MessageInvoker points at
        /// OnInvokeMessage, so messages from both this control and the model reach the same
        /// subscribers.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }
        /// <summary>
        /// Does nothing when no handler is subscribed, so messages are dropped silently.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }
        #endregion

        #region "Update_Workflow_Status"

        /// <summary>
        /// Optional workflow refresh action; the model only receives the value held at load time.
        /// </summary>
        public Action UpdateWorkflowStatus
        {
            get;
            set;
        }
        /// <summary>
        /// Runs the workflow action only when one is assigned.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
        #endregion

        public PAD.Loss.ucLossExplorer LossModule
        {
            get;
            set;
        }      

        /// <summary>
        /// Called with a content key such as READINGS to switch what is displayed; must be assigned
        /// before the module-change buttons are used, or they throw.
        /// </summary>
        public Action<string> LoadContentMethod
        {
            get;
            set;
        } 

        /// <summary>
        /// Reads true when either the psychrometric or the moisture flag on the model is set;
        /// assigning writes the same value to both flags. Usable only after Loaded, since Model is
        /// null before then.
        /// </summary>
        public bool IsStatusDirty
        {
            get
            {
                return (Model.IsPsychrometricDirty || Model.IsMoistureDirty);
            }
            set
            {
                Model.IsMoistureDirty = Model.IsPsychrometricDirty = value;
            }
        }

        /// <summary>
        /// Folds the model's two dirty flags into one value: both set gives Both, only one gives
        /// that flag's value, neither gives None.
        /// </summary>
        public UpdateType Type
        {
            get
            {
                if (Model.IsPsychrometricDirty && Model.IsMoistureDirty)
                    return UpdateType.Both;
                else if (Model.IsPsychrometricDirty)
                    return UpdateType.PsychrometricDirty;
                else if (Model.IsMoistureDirty)
                    return UpdateType.MoistureDirty;
                else
                    return UpdateType.None;
            }
            
        }

        /// <summary>
        /// Created in UserControl_Loaded; handlers that touch it before the control has loaded
        /// would hit a null reference.
        /// </summary>
        private QEModel Model
        {
            get;
            set;
        }

        private void brdTrips_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        public bool IsPageMove
        {
            get
            {
                return _ispagemove;
            }
            set
            {
                _ispagemove = value;
            }
        }
        public bool IsEnterPressed
        {
            get
            {
                return _isenterpressed;
            }
            set
            {
                _isenterpressed = value;
            }
        }
        /// <summary>
        /// Steps the model back one page and scrolls the trip list left by one visible width;
        /// PageNo bounds are not checked here.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            IsPageMove = true;
            Model.PageNo -= 1;
            PagePrev(lstTrips);
        }
        
        /// <summary>
        /// Steps the model forward one page; unlike the Previous button it does not scroll the trip
        /// list itself.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            IsPageMove = true;
            Model.PageNo += 1;
        }
        /// <summary>
        /// Scrolls the list's inner ScrollViewer right by its visible width. Throws if no
        /// ScrollViewer is in the list's visual tree yet.
        /// </summary>
        private void PageNext(ListBox lb)
        {
            ScrollViewer v = FindVisualChild<ScrollViewer>(lb);
            v.ScrollToHorizontalOffset(v.HorizontalOffset + lb.ActualWidth);
        }
        /// <summary>
        /// Same as PageNext but scrolls right by a given amount instead of a full width.
        /// </summary>
        private void PageNext(ListBox lb, double val)
        {
            ScrollViewer v = FindVisualChild<ScrollViewer>(lb);
            v.ScrollToHorizontalOffset(v.HorizontalOffset + val);
        }
        /// <summary>
        /// Mirror of PageNext: scrolls left by the list's visible width.
        /// </summary>
        private void PagePrev(ListBox lb)
        {
            ScrollViewer v = FindVisualChild<ScrollViewer>(lb);
            v.ScrollToHorizontalOffset(v.HorizontalOffset - lb.ActualWidth);
        }
        /// <summary>
        /// Depth-first search of the visual tree: each child is tested, then its own subtree is
        /// searched before the next sibling, so the first match in that order is returned, or null
        /// when none exists.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
                    where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);

                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the reading's Timestamp string from TS with seconds dropped, so a TS at
        /// 14:37:52 gives the same day at 14:37:00, then marks the reading checked. The reading
        /// comes from the date picker's Tag.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
               
                MoistureReadingItem m = (sender as Microsoft.Windows.Controls.DatePicker).Tag as MoistureReadingItem;
                m.Timestamp = m.TS.Date.Add(new TimeSpan(m.TS.Hour, m.TS.Minute, 0)).ToString();
                m.IsChecked = true;
            }
            catch
            {
            }
        }
        private void tpicDate_SelectedTimeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
        }
       
        private void dpReading_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        
        }

        /// <summary>
        /// Saves only after the user answers Yes; No or closing the dialog leaves the edits pending
        /// and dirty.
        /// </summary>
        private void btnMMReadingSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? rslt = wndMessageBox.Instance.ShowDialog(this, "Do you want to save the changes?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);

                if (rslt.HasValue && rslt.Value)
                {
                    SaveLogData();
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Persists all pending log readings, then clears the dirty flag, re-enables New Trip,
        /// reloads the readings and resets the trip flags. A false save result reports that some
        /// records failed, with the model's SaveMsg appended. SaveMsg is then cleared, so the next
        /// failure message does not carry this one's text.
        /// </summary>
        private void SaveLogData()
        {
            bool val = Model.SaveAllLogReadingData();
            Model.IsLogDirty = false;
            EnableOtherOperations();
            Model.AllLogPReadingDetails.Clear();
            Model.DisplayAllLogPRData();
            Model.ResetLogTripFlags();
            if (val)
                OnInvokeMessage("All records were saved successfully.", MessageSensitivity.Success);
            else
                wndMessageBox.Instance.ShowMessage("Some of the records were not saved." + Environment.NewLine + Model.SaveMsg);

            Model.SaveMsg = string.Empty;
        }       
        
        /// <summary>
        /// If either the date or the time picker has no value, both are set to now, so the popup
        /// opens with a usable date and time.
        /// </summary>
        private void pupNewTrip_Opened(object sender, EventArgs e)
        {
            if (!dpNewTrip.SelectedDate.HasValue || !tpNewTrip.SelectedDateTime.HasValue)
            {
                 dpNewTrip.SelectedDate = tpNewTrip.SelectedDateTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Creates a trip at the date and time chosen in the New Trip popup. The date comes from
        /// the date picker and the hour and minute from the time picker, with seconds dropped, so a
        /// chosen day plus 14:37:52 gives 14:37:00 on that day.
        /// </summary>
        private void btnSaveNewTrip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int pageno = Model.PageNo;

                String strTripDt = DateTime.Now.ToString();
                DateTime objDT = DateTime.Now;
                objDT = dpNewTrip.SelectedDate.Value;
                DateTime objDT1 = DateTime.Now;
                objDT1 = tpNewTrip.SelectedDateTime.Value;
                // The combined value becomes a string and is parsed back with Convert.ToDateTime;
                // both steps use the current culture.
                strTripDt = objDT.Date.Add(new TimeSpan(objDT1.Hour, objDT1.Minute, 0)).ToString();
                try
                {
                    DateTime dtEntry = Convert.ToDateTime(strTripDt);

                    // Compared with the current time, not just the date, because the date picker
                    // can only limit the day.
                    if (dtEntry > DateTime.Now)
                    {
                        wndMessageBox.Instance.ShowError("Please do not enter a future date.");
                        return;
                    }

                    // When the model reports an existing trip time as a date string, the user must
                    // confirm before another trip is created; any other result skips the prompt.
                    String firstReading = Model.CheckIfTripIsOverlapping(strTripDt);
                    if (firstReading.IsDate())
                    {
                        bool? rslt=wndMessageBox.Instance.ShowConfirm(String.Format("There is an existing trip at {0} which you can use. Do you still want to create this trip?", firstReading));
                        if(!rslt.HasValue || !rslt.Value)
                        {
                            return;                          

                        }

                    }
                }
                catch
                {
                }
                    DateTime itemdate = Convert.ToDateTime(strTripDt);
                    DateTime dt = itemdate;
                    
                    TripTables tt = new TripTables(Loss.GlobalId,PADDataManager.DataUtil.DBFactory);

                    // Status validation for a trip at this time. With a null result the trip is
                    // added after the overlap check alone. With Status true it is added and any
                    // returned text is stored as a TRIPSLA comment. With Status false,
                    // NOTENOTGIVEN shows a message and stops, and an empty message closes the
                    // popup and stops.
                    ReturnMessage<String> rm = Model.GetResultAfterStatusValidation(itemdate,"TRIP",true);                   
                    if (rm != null)
                    {                       
                        if (rm.Status)
                        {
                            // CheckTripTimeValidityForNewTrip must pass before AddTrip runs;
                            // otherwise the overlap message is shown and no trip is added.
                            if (Model.CheckTripTimeValidityForNewTrip(Convert.ToDateTime(strTripDt)))
                            {
                               Model.NewAddedtrip= Model.AddTrip(itemdate);
                            }
                            else
                            {
                                wndMessageBox.Instance.ShowMessage("The selected time is overlapping with existing trips");
                                return;
                            }
 
                            if (!String.IsNullOrEmpty(rm.TextMessage))
                            {
                                PADDataManager.DataUtil.CommonDataUtils.AddComment(Model.NewAddedtrip.Id, "TRIPSLA", Loss.GlobalId, rm.TextMessage);
                            }
            
                        }
                        else
                        {
                            if (rm.TextMessage == "NOTENOTGIVEN")
                            {
                                wndMessageBox.Instance.ShowMessage("Required note is not supplied.");
                                return;
                            }
                            else if (rm.TextMessage == "")
                            {
                                pupNewTrip.IsOpen = false;
                                return;
                            }
                            
                        }
                    }
                    else
                    {
                        if (Model.CheckTripTimeValidityForNewTrip(Convert.ToDateTime(strTripDt)))
                        {
                            Model.NewAddedtrip=Model.AddTrip(itemdate);
                        }
                        else
                        {
                            wndMessageBox.Instance.ShowMessage("The selected time is overlapping with existing trips");
                            return;
                        }
                    }
                    
                    // After adding, the trip is read again from a fresh TripTables query by its
                    // Id, and its Trip number decides the page.
                    Model.ResetTrips();

                    //Reloading of newly added trip when it cross multiple pages, start
                    TripTables ttt = new TripTables(Loss.GlobalId,PADDataManager.DataUtil.DBFactory);
                    Model.NewAddedtrip = ttt.FirstOrDefault(t => t.Id.Equals(Model.NewAddedtrip.Id));
                    Model.IsInTripCreateMode = true;
                    if (Model.IsInTripCreateMode)
                    {
                        // Five trips per page, so trip 7 gives Ceiling(7 / 5.0) = 2, trip 10 gives
                        // page 2 and trip 11 gives page 3.
                        Model.PageNo = (int)(Math.Ceiling(Model.NewAddedtrip.Trip / 5.0));
                        pageno = Model.PageNo;
                    }
                    // PageNo is assigned again after the refresh and the clearing of moisture
                    // details, so the model ends on the new trip's page.
                    Model.RefreshTrips();
                    Model.AllMMPReadingDetails.Clear();
                    Model.PageNo = pageno;
                    //Reloading of newly added trip when it cross multiple pages, end
                    pupNewTrip.IsOpen = false;
                    Model.IsInTripCreateMode = false;
                    OnInvokeMessage("Trip added successfully", MessageSensitivity.Success);
            }
            catch
            {

            }
        }

        private void lstReadings_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
           
        }
        public bool IsAutoMovement
        {
            get
            {
                return _isAutoMovement;
            }
            set
            {
                _isAutoMovement = value;
            }
        }
        /// <summary>
        /// Moves focus between reading cells on the current page for Enter and the arrow keys while
        /// holding the horizontal scroll still. Each item has a temperature box and an RH box, so
        /// one step between points passes two boxes per trip shown. IsAutoMovement stays true
        /// during the moves, so the focus handlers skip the cells passed through.
        /// </summary>
        private void txtReading_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                IsAutoMovement = true;
                TextBox txt = sender as TextBox;

                string type="";

                // Only boxes named txtTemp or txtRH, in any letter case, get a type; any other
                // name leaves it empty, which only matters at the first and last items.
                switch (txt.Name.Trim().ToUpper())
                {
                    case "TXTTEMP":
                        type = "Temparature";
                        break;
                    case "TXTRH":
                        type = "RH";
                        break;
                }

                LogDetailItem item = (sender as TextBox).Tag as LogDetailItem;


                // Trips shown on this page: the remainder when fewer than five, otherwise five.
                // With 12 trips, page 3 shows 12 - 10 = 2 trips and one step is 4 cells; page 1 is
                // capped at 5 trips and 10 cells.
                int numofcells = 10;
                int numoftrips = Model.TotalTrips - (Model.PageNo - 1) * 5;
                if (numoftrips < 5)
                {
                    numofcells = numoftrips * 2;

                }
                else
                {
                    numoftrips = 5;
                }
                int totalpointsperpage = Model.AllLOGPoints.Count;
                
                // SlNo numbers the items across the page. With 3 points and 2 trips they run 1 to
                // 6, and items up to (3 - 1) * 2 = 4 are before the last point.
                double _curslno = item.SlNo;

                bool isbeforelastelement = _curslno <= ((totalpointsperpage - 1) * numoftrips);

                bool isafterfirstelement = _curslno > numoftrips;
                ScrollViewer v = FindVisualChild<ScrollViewer>(lstReadings);
                double prevoffset = v.HorizontalOffset;
                IsEnterPressed = true;
                UIElement element = e.OriginalSource as UIElement;
                UIElement element1 = e.OriginalSource as UIElement;
                // Each MoveFocus continues from the newly focused element, and after every move
                // the scroll offset saved above is restored.
                switch (e.Key)
                {
                    case Key.Return:
                    case Key.Down:
                        // Before the last point, Enter and Down step Next once per cell of a step.
                        // On the last point they wrap back, stepping Previous (points - 1) * trips
                        // * 2 - 1 times, e.g. 7 for 3 points and 2 trips. The wrap only runs if
                        // the item is not the last one, or is the last one with its temperature
                        // box focused.
                        if (isbeforelastelement)
                        {
                            for (int i = 1; i <= numofcells; i++)
                            {
                                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                element = Keyboard.FocusedElement as UIElement;
                                v.ScrollToHorizontalOffset(prevoffset);
                            }
                           
                        }
                        else
                        {
                            if (_curslno < (totalpointsperpage * numoftrips) || (_curslno == (totalpointsperpage * numoftrips) && type == "Temparature"))
                            {
                                for (int i = 1; i <= ((totalpointsperpage - 1) * numoftrips * 2) - 1; i++)
                                {
                                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                                    element = Keyboard.FocusedElement as UIElement;
                                    v.ScrollToHorizontalOffset(prevoffset);
                                }
                            }
                        }
                        break;
                    case Key.Up:
                        // Up mirrors Down: a full step of Previous moves after the first point, or
                        // on the first point a forward wrap with the same count. The wrap is
                        // blocked on item 1 unless its RH box is focused.
                        if (isafterfirstelement)
                        {
                            for (int i = 1; i <= numofcells; i++)
                            {
                                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                                element = Keyboard.FocusedElement as UIElement;
                                v.ScrollToHorizontalOffset(prevoffset);
                            }
                        }
                        else
                        {
                            if (_curslno > 1 || (_curslno == 1 && type == "RH"))
                            {
                                for (int i = 1; i <= ((totalpointsperpage - 1) * numoftrips * 2) - 1; i++)
                                {
                                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                    element = Keyboard.FocusedElement as UIElement;
                                    v.ScrollToHorizontalOffset(prevoffset);
                                }
                            }
                        }
                        break;
                    // Left and Right send two focus requests from the original element, both
                    // Previous or both Next. Left is blocked on item 1 unless its RH box is
                    // focused, and Right on the last item unless its temperature box is focused.
                    case Key.Left:
                        if (_curslno > 1 || (_curslno == 1 && type == "RH"))
                        {
                            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        }
                        break;
                    case Key.Right:
                        if (_curslno < (totalpointsperpage * numoftrips) || (_curslno == (totalpointsperpage * numoftrips) && type == "Temparature"))
                        {
                            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                        break;
                }
                IsAutoMovement = false;
            }
            catch
            {

            }
        }

        private void pupPoints_Opened(object sender, EventArgs e)
        {
         
        }

        /// <summary>
        /// Marks every moisture reading under each trip of the given point inactive and saves them
        /// one record at a time; the in-memory lists are left unchanged.
        /// </summary>
        private void RemoveAllRecordsForPoint(MMPDetailsItem mp)
        {
            foreach (MoistureTripItem trip in mp.MTripList)
            {
                foreach (MoistureReadingItem reading in trip.MRList)
                {
                    MoistureReading r = new MoistureReading(reading.UniqueId, PADDataManager.DataUtil.DBFactory);
                    if (r != null)
                    {
                        r.Active =  false;
                        r.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the edit-trip popup for the clicked trip heading, filled with the trip's MinDate
        /// and its TRIP comment, but only when no log edits are pending; otherwise the click does
        /// nothing here.
        /// </summary>
        private void tbTriptime_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!Model.IsLogDirty)
                {
                    TripDataItem trip = (sender as TextBlock).Tag as TripDataItem;
                    if (trip != null)
                    {
                        Model.CurrentMMTrip = trip;
                        dpEditTrip.SelectedDate = trip.MinDate;
                        tpEditTrip.SelectedDateTime = trip.MinDate;
                        Comment c = new Comment(trip.Id, "TRIP", PADDataManager.DataUtil.DBFactory);
                        txtNote.Text = c.CommentText;
                    }
                    pupEditTrip.IsOpen = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same as the trip heading click, started from the trip's settings image.
        /// </summary>
        private void imgTripSettings_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!Model.IsLogDirty)
                {
                    TripDataItem trip = (sender as Image).Tag as TripDataItem;
                    if (trip != null)
                    {
                        Model.CurrentMMTrip = trip;
                        dpEditTrip.SelectedDate = trip.MinDate;
                        tpEditTrip.SelectedDateTime = trip.MinDate;
                        Comment c = new Comment(trip.Id, "TRIP", PADDataManager.DataUtil.DBFactory);
                        txtNote.Text = c.CommentText;
                    }
                    pupEditTrip.IsOpen = true;
                }
            }
            catch
            {

            }
        }

        private void btnEditTrip_Click(object sender, RoutedEventArgs e)
        {
            EditTrip(dpEditTrip.SelectedDate, tpEditTrip.SelectedDateTime);
               
            
        }

        /// <summary>
        /// After confirmation, combines the picked date with the picked hour and minute and calls
        /// ChangeTripDateTime only when CheckTripTimeValidity accepts that time; a rejected time
        /// closes the popup with no message. The popup also closes when a picker is empty and
        /// .Value throws.
        /// </summary>
        private void EditTrip(DateTime? tripdt, DateTime? triptime)
        {
            try
            {
                bool? rslt = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to change the time for this trip?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);

                if (rslt.HasValue && rslt.Value)
                {
                    String strTripDt = "";
                    DateTime objDT = DateTime.Now;
                    DateTime objDT1 = DateTime.Now;
                    objDT = tripdt.Value;
                    objDT1 = triptime.Value;
                    strTripDt = objDT.Date.Add(new TimeSpan(objDT1.Hour, objDT1.Minute, 0)).ToString();

                    if (Model.CheckTripTimeValidity(Convert.ToDateTime(strTripDt)))
                    {
                        Model.ChangeTripDateTime(strTripDt);
                    }

                }


                pupEditTrip.IsOpen = false;
            }
            catch
            {

                pupEditTrip.IsOpen = false;
            }
        }

        private void btnDelTrip_Click(object sender, RoutedEventArgs e)
        {
            DeleteTrip();
           
        }

        /// <summary>
        /// Removes Model.CurrentMMTrip after confirmation; CheckIfTripIsEmpty only decides which
        /// prompt is shown.
        /// </summary>
        private void DeleteTrip()
        {
            try
            {
                bool? rslt;

                // If there are logs or moisture readings under this trip, prompt the user for confirmation
                if (Model.CheckIfTripIsEmpty())
                {
                    // Trip is empty, use standard confirmation message
                    rslt = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to remove this trip?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);
                }
                else
                {
                    // Trip is NOT empty, use confirmation message that deleting will delete all lower-level records as well
                    rslt = wndMessageBox.Instance.ShowDialog(this, "This trip has log or moisture readings. Deleting this trip will also delete all atmospheric and moisture readings under this trip. Are you sure that you want to remove this trip?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);
                }

                if (rslt.HasValue && rslt.Value)
                {
                    // Readings under the trip are deleted first; then the trip row is marked
                    // inactive and saved rather than removed, and trips and readings are reloaded.
                    TripTable t = new TripTable(Model.CurrentMMTrip.Id,PADDataManager.DataUtil.DBFactory);
                    if (t != null)
                    {
                        // Delete the readings associated with this trip
                        Model.DeleteAllReadingsByTrip(Model.CurrentMMTrip.Id);

                        t.Row.Active = false;
                        t.Save();
                        Model.ResetTrips();
                        Model.RefreshTrips();
                        RefreshReadings();
                        OnInvokeMessage("Trip deleted successfully", MessageSensitivity.Success);
                    }
                }
                pupEditTrip.IsOpen = false;
            }
            catch
            {

                pupEditTrip.IsOpen = false;
            }
        }

        /// <summary>
        /// Empties the loaded log point details, then asks the model to display all log data again;
        /// used after saves, discards, trip deletion, and copy or move.
        /// </summary>
        private void RefreshReadings()
        {
            Model.AllLogPReadingDetails.Clear();
            Model.DisplayAllLogPRData();
        }
       public string OriginalText
        {
            get
            {
                return _originaltext;
            }
            set
            {
                _originaltext = value;
            }
        }
        /// <summary>
        /// When the user focuses a box, selects all its text and records it as OriginalText, unless
        /// some text is already selected, in which case the earlier OriginalText is kept. Focus
        /// arriving through key navigation is ignored.
        /// </summary>
        private void txtReading_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsAutoMovement)
                {
                
                }
                else
                {
                    TextBox txt = sender as TextBox;
                    if (txt.SelectedText.Trim().Length > 0)
                    {
                    }
                    else
                    {
                        txt.SelectAll();
                        OriginalText = txt.Text;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Linear search through every point, trip and log item for the first whose SlNo equals the
        /// given value; returns null when none matches or when a list throws.
        /// </summary>
        public LogDetailItem GetLogItemBySlNo(double i)
        {
            try
            {
                foreach (LogPDetailsItem lgpd in Model.AllLogPReadingDetails)
                {
                    foreach (LogTripItem trip in lgpd.LogTripList)
                    {
                        foreach (LogDetailItem r in trip.LogList)
                        {
                            if (r.SlNo == i)
                            {
                                return r;
                            }
                        }
                    }


                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// When the user leaves an edited reading box, recomputes the item's grains from its
        /// temperature and RH with ChamberUtil.RHtoGR. Any value that fails to parse counts as 0,
        /// and the temperature goes through GetConvertedTemp with false first.
        /// </summary>
        private void txtReading_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsAutoMovement)
            {
            }
            else
            {
                TextBox txt = sender as TextBox;
                IsPageMove = false;
                if (txt.SelectedText.Trim().Length > 0)
                {
                    templogdetail = txt.Tag as LogDetailItem;
                }
                if (OriginalText != txt.Text)
                {
                    try
                    {
                        LogDetailItem item = txt.Tag as LogDetailItem;

                        double tmp = 0;
                        double dblpD = 0;
                        double rh = 0;
                        try
                        {
                            dblpD = System.Convert.ToDouble(item.GrainsPerPound);
                        }
                        catch
                        {
                        }
                        try
                        {
                            rh = System.Convert.ToDouble(item.RelativeHumidity);
                        }
                        catch
                        {
                        }
                        try
                        {
                            tmp = PADDataManager.DataUtil.CommonDataUtils.GetConvertedTemp(System.Convert.ToDouble(item.Temparature), false);
                        }
                        catch
                        {
                        }
                        // For log types D and C, the depression grows by the drop in grains: old
                        // grains 60, new 55 and depression 10 give 10 + (60 - 55) = 15.
                        double curGR = ChamberUtil.RHtoGR(tmp, rh);

                        item.GrainsPerPound = curGR.ToString();
                        switch (item.LogType.ToUpper())
                        {
                            case "D":
                            case "C":
                                item.GrainsDepression = (System.Convert.ToDouble(item.GrainsDepression) + (dblpD - curGR)).ToString();
                                break;
                           
                        }
                        
                    }
                    catch
                    {

                    }

                }
            }
        }
        private void txtReading_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !onlyNumeric(e.Text);
        }
        private void txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !onlyNumeric(e.Text);
        }
        /// <summary>
        /// Accepts text made only of digits, dots and minus signs: "12.5" and "-3" pass and "1a"
        /// fails. Order and count are not checked, so "1.2.3" also passes.
        /// </summary>
        public static bool onlyNumeric(string text)
        {
            Regex reg1 = new Regex("[^0-9.-]+");
            return !reg1.IsMatch((text));
        }

        private void btnCloseNewTrip_Click(object sender, RoutedEventArgs e)
        {
            pupNewTrip.IsOpen = false;
        }

        private void btncloseTrip_Click(object sender, RoutedEventArgs e)
        {
            pupEditTrip.IsOpen = false;
        }

        /// <summary>
        /// After Yes, reloads the readings from the model, clears the dirty flag and re-enables New
        /// Trip.
        /// </summary>
        private void btnMMdiscardReading_Click(object sender, RoutedEventArgs e)
        {
            bool? rslt = wndMessageBox.Instance.ShowDialog(this, "Do you want to discard all temporary changes?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);

            if (rslt.HasValue && rslt.Value)
            {
                RefreshReadings();
                Model.IsLogDirty = false;
                EnableOtherOperations();
            }

        }

        private void EnableOtherOperations()
        {
            btnNewTrip.IsEnabled = true;
        }

        /// <summary>
        /// Only warns; the mouse event is not marked handled, so the click still reaches the trip
        /// list.
        /// </summary>
        private void lstTrips_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Model.IsLogDirty)
            {
                wndMessageBox.Instance.ShowMessage("There are unsaved readings that you need to save or discard before performing any trip changes.");
            }
        }

        /// <summary>
        /// Warns when log edits are pending; it does not save anything.
        /// </summary>
        private void SavechangedReadings()
        {
            try
            {
                if (Model.IsLogDirty)
                {
                    wndMessageBox.Instance.ShowMessage("There are unsaved readings that you need to save or discard before performing the current operation.");
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Any text that differs from OriginalText marks the log dirty and disables New Trip;
        /// typing the old text back does not clear the flag.
        /// </summary>
        private void txtReading_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (OriginalText != txt.Text)
            {
                Model.IsLogDirty = true;
                DisableOtherOperations();
            }
        }

        private void DisableOtherOperations()
        {
            btnNewTrip.IsEnabled = false;

        }

        /// <summary>
        /// Copies the description box's text into txtNote whenever that box changes; failures are
        /// logged.
        /// </summary>
        private void txtNote_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox descriptionBox = (sender as ucDescriptionBox);
                txtNote.Text = descriptionBox.GetText();
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Same copy for the trip-management note box into txtNoteMng.
        /// </summary>
        private void txtNoteMng_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox descriptionBox = (sender as ucDescriptionBox);
                txtNoteMng.Text = descriptionBox.GetText();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        private void btnNoteAdd_Click(object sender, RoutedEventArgs e)
        {
            SaveTripNote(txtNote.Text);
        }
        /// <summary>
        /// Stores the note as a TRIP comment on Model.CurrentMMTrip for the model's current loss,
        /// saves it and reloads the trips.
        /// </summary>
        private void SaveTripNote(string note)
        {
            try
            {
                Comment c = Model.PADDataManager.CommonDataUtils.AddComment(Model.CurrentMMTrip.Id, "TRIP", Model.CurrentLoss.GlobalId, note);
                c.Save();
                Model.RefreshTrips();
            }
            catch
            {

            }
        }

 
        /// <summary>
        /// Opens the note popup only for a reading whose RH is neither "0" nor empty, filling the
        /// macro list with LOSS_ALERTNOTE notes for the loss's FranId. The alert label and text
        /// show only when the reading has alert text. A "---" note is shown as an empty box.
        /// </summary>
        private void tbNote_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBlock item = sender as TextBlock;
                LogDetailItem ld = item.Tag as LogDetailItem;
                if (ld.RelativeHumidity!="0" && ld.RelativeHumidity!="")
                {
                    btnLogNoteAdd.Tag = ld;
                    lstNoteList.ItemsSource = new NotesModel("LOSS_ALERTNOTE", Model.CurrentLoss.FranId, Model.PADDataManager).Macros;
                    pupEditNote.IsOpen = true;          
                        txtLogNote.Text = ld.Note;
                    txtLogAlert.Text = ld.AlertNoteText;
                    if (!String.IsNullOrEmpty(ld.AlertNoteText))
                    {
                        tbLogAlert.Visibility = Visibility.Visible;
                        txtLogAlert.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tbLogAlert.Visibility = Visibility.Collapsed;
                        txtLogAlert.Visibility = Visibility.Collapsed;
                    }
                    if (txtLogNote.Text.Equals("---")) txtLogNote.Text = "";
                }
                else
                {
                    pupEditNote.IsOpen = false;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Saves the note for the reading placed in the button's Tag when the popup opened, and
        /// sets IsNotePresent from whether the note has any non-blank text.
        /// </summary>
        private void btnLogNoteAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                LogDetailItem ld = (btn.Tag as LogDetailItem);
                  Model.SaveNote(ld,txtLogNote.Text);
                pupEditNote.IsOpen = false;
                ld.IsNotePresent = (txtLogNote.Text.Trim().Length>0);
                OnInvokeMessage("Note saved successfully", MessageSensitivity.Success);
            }
            catch
            {

            }
        }

        private void btncloseLogNote_Click(object sender, RoutedEventArgs e)
        {
            pupEditNote.IsOpen = false;
        }

        /// <summary>
        /// Choosing a macro replaces the note text with the macro's description; a cleared
        /// selection throws and is ignored.
        /// </summary>
        private void lstNoteList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtLogNote.Text = (lstNoteList.SelectedItem as NoteMacro).NoteDescription;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Turns off quick-entry reading mode and asks the host to load READINGS.
        /// </summary>
        private void btnChangeModule_Click(object sender, RoutedEventArgs e)
        {
            PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryReading = false;

            LoadContentMethod("READINGS");


        }

        /// <summary>
        /// DisplayDateEnd stops the calendar from offering days after today; later times on today
        /// are rejected by the save handler.
        /// </summary>
        private void btnNewTrip_Click(object sender, RoutedEventArgs e)
        {
            pupNewTrip.IsOpen = true;
            dpNewTrip.DisplayDateEnd = DateTime.Now;          
        }

        /// <summary>
        /// Assigning PageNo to itself runs the model's PageNo setter again for the current page,
        /// but only once a model exists and has trips.
        /// </summary>
        private void cmbDryingChamberhome_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model != null && Model.TotalTrips > 0)
            {
                Model.PageNo = Model.PageNo;
            }
        }

        private void txtPageno_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                GoToPage();
            }
        }

        /// <summary>
        /// Moves to the page typed in txtPageno. A number below 1 or above TotalPage shows a
        /// cautionary message and leaves the popup open. Text that is not an integer restores the
        /// previous page and closes the popup.
        /// </summary>
        private void GoToPage()
        {
            int val = Model.PageNo;
            try
            {
                int pno = Convert.ToInt32(txtPageno.Text);
                if (pno <= 0 || pno > Model.TotalPage)
                {
                    OnInvokeMessage("page out of valid range", MessageSensitivity.Cautionary);
                }
                else
                {
                    Model.PageNo = pno;
                    pupPageNo.IsOpen = false;
                }
            }
            catch
            {
                Model.PageNo = val;
                pupPageNo.IsOpen = false;
            }
            // Raised in every case, so anything bound to PageNo reads the current value again,
            // including after rejected input.
            Model.OnPropertyChanged("PageNo");
        }

        private void btnPageNo_Click(object sender, RoutedEventArgs e)
        {
            GoToPage();
        }

        private void tbPageNo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pupPageNo.IsOpen = true;
        }

        private void btnPageNoClose_Click(object sender, RoutedEventArgs e)
        {
            pupPageNo.IsOpen = false;
        }

        /// <summary>
        /// Sets both edit pickers to now and applies that time through EditTrip, which still asks
        /// for confirmation.
        /// </summary>
        private void btnCurrTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dpEditTrip.SelectedDate = DateTime.Now;
                tpEditTrip.SelectedDateTime = DateTime.Now;
                EditTrip(dpEditTrip.SelectedDate, tpEditTrip.SelectedDateTime);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the hosting window's content with a new ucQE when a wndHome parent is found.
        /// </summary>
        private void tbtnGoToOld_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndHome wh = Utils.TryFindParent<wndHome>(this);
                if (wh != null)
                {
                    wh.LoadContent(new PAD.Loss.ucQE());                
                }
            }
            catch
            {

            }
        }

        private void btnSecondaryReadingsClose_Click(object sender, RoutedEventArgs e)
        {
            pupSecondaryReadings.IsOpen = false;
        }
        /// <summary>
        /// Shows the secondary readings popup for the trip that owns the clicked reading; the popup
        /// is closed before its DataContext is swapped and then reopened.
        /// </summary>
        private void brdSecondary_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                pupSecondaryReadings.IsOpen = false;
                LogTripItem trip = ((sender as Border).Tag as LogDetailItem).ParentTripItem;
                pupSecondaryReadings.DataContext = trip;
                pupSecondaryReadings.IsOpen = true;
               
                

            }
            catch
            {
            }
        }

        private void brdSecondary_MouseEnter(object sender, MouseEventArgs e)
        {
          
        }

        /// <summary>
        /// Clears the clicked reading's temperature, RH, grain depression and grains values by
        /// setting each to an empty string.
        /// </summary>
        private void tbDelete_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LogDetailItem ld = (sender as TextBlock).Tag as LogDetailItem;
                ld.Temparature = "";
                ld.RelativeHumidity = "";
                ld.GrainsDepression = "";
                ld.GrainsPerPound = "";

            }
            catch
            {
            }
        }

        private void tbtnMove_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            MoveLogtripRecords();
        }

        private void MoveLogtripRecords()
        {

            try
            {
                Model.AddToMovedItemList();

                foreach (LogDetailItem orgitem in Model.MovedItemList)
                {
                    switch (orgitem.LogType.Trim().ToUpper())
                    {
                        case "O":
                        case "U":
                            OutsideLogDetail outsidelog = Model.PopulateOutsideLogDetailData(orgitem);
                            outsidelog.TimeStamp = Model.CurrentMMTrip.MinDate.ToString();
                            outsidelog.Row.TRIPID = Model.CurrentMMTrip.Id;
                            outsidelog.Save();
                            break;
                        case "D":
                        case "C":
                        case "A":
                        case "I":
                        case "S":
                            LogDetail ld = Model.PopulateLogDetailData(orgitem);
                            LogDetail _new = Model.PopulateLogDetailData(orgitem);

                            _new.TimeStamp = Model.CurrentMMTrip.MinDate.ToString();
                            _new.Row.TRIPID = Model.CurrentMMTrip.Id;
                            _new.Save();
                            break;
                    }




                }

                Model.MovedItemList.Clear();
                Model.ResetTripPasteVisibility();

                RefreshReadings();
            }
            catch
            {
            }

        }

        private void tbtnDelete_Click(object sender, RoutedEventArgs e)
        {
            Model.SetDeleteMode(tbtnDelete.IsChecked);
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            CopyLogtripRecords();
        }

        /// <summary>
        /// Copies the selected records into Model.CurrentMMTrip as new records. Items whose RH does
        /// not parse to more than 0 are skipped. For each kept item, existing log data for the same
        /// parent log in the target trip is deactivated first, and the copy is then saved in its
        /// place.
        /// </summary>
        private void CopyLogtripRecords()
        {
            try
            {
                Model.AddToMovedItemList();

                foreach (LogDetailItem item in Model.MovedItemList)
                {
                    double rh = 0;
                    try
                    {
                        rh = Convert.ToDouble(item.RelativeHumidity);
                    }
                    catch
                    {

                    }

                    if (rh > 0)
                    {
                        Model.DeactivateExistingLogData(Model.CurrentMMTrip.Id, item.ParentLogId);

                        switch (item.LogType.Trim().ToUpper())
                        {
                            case "O":
                            case "U":
                                OutsideLogDetail outsidelog = Model.PopulateOutsideLogDetailData(item);
                                // Built from an empty id, then filled field by field from the
                                // populated source record; only the timestamp and trip id take the
                                // target trip's values.
                                OutsideLogDetail _new = new OutsideLogDetail("", PAD.DataAccessors.PADDataManager.DataUtil.DBFactory);
                                _new.Active = true;
                                _new.DehuId = outsidelog.DehuId;
                           		_new.DehuReading = outsidelog.DehuReading;
                                _new.Dirty = true;
                                _new.DIRTY = true;
                                _new.GrainsDepression = outsidelog.GrainsDepression;
                                _new.GrainsPerPound = outsidelog.GrainsPerPound;
                                _new.LogDetailId = outsidelog.LogDetailId;
                                _new.ParentId = outsidelog.ParentId;
                                _new.RelativeHumidity = outsidelog.RelativeHumidity;
                                _new.Temparature = outsidelog.Temparature;
                                _new.TimeStamp = Model.CurrentMMTrip.MinDate.ToString();
                                _new.Row.TRIPID = Model.CurrentMMTrip.Id;
                                _new.Save();
                                break;
                            case "D":
                            case "C":
                            case "A":
                            case "I":
                            case "S":
                                LogDetail ld = Model.PopulateLogDetailData(item);
                                LogDetail _new1 = new LogDetail("", PAD.DataAccessors.PADDataManager.DataUtil.DBFactory);
                                _new1.Active = true;
                                _new1.DehuId = ld.DehuId;
                                _new1.Dirty = true;
                                _new1.GrainsDepression = ld.GrainsDepression;
                                _new1.GrainsPerPound = ld.GrainsPerPound;
                                _new1.LogDetailId = ld.LogDetailId;
                                _new1.ParentId = ld.ParentId;
                                _new1.RelativeHumidity = ld.RelativeHumidity;
                                _new1.Temparature = ld.Temparature;
                                _new1.TimeStamp = Model.CurrentMMTrip.MinDate.ToString();
                                _new1.Row.TRIPID = Model.CurrentMMTrip.Id;
                                _new1.Save();
                                break;
                        }
                    }
                }

                Model.MovedItemList.Clear();
                Model.ResetTripPasteVisibility();

                RefreshReadings();
            }
            catch
            {
            }

        }

        private void rbtnLGR_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same as btnChangeModule_Click: leaves quick-entry reading mode and loads READINGS.
        /// </summary>
        private void rbtnMM_Click(object sender, RoutedEventArgs e)
        {
            PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryReading = false;

            LoadContentMethod("READINGS");
        }
       
        /// <summary>
        /// After confirmation, makes the clicked trip the target and, in copy mode, copies the
        /// selected records into it and resets the trip flags.
        /// </summary>
        private void tbtnPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? rslt = wndMessageBox.Instance.ShowDialog(this, "Do you want to paste the selected records into this trip?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);

                if (rslt.HasValue && rslt.Value)
                {
                    ToggleButton tb = sender as ToggleButton;
                    TripDataItem item = tb.Tag as TripDataItem;
                    if (item != null)
                    {
                        Model.CurrentMMTrip = item;
                        if (IsInCopyMode)
                        {
                            CopyLogtripRecords();
                            Model.ResetLogTripFlags();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts or cancels a copy from the clicked trip. When the toggle is checked, every other
        /// trip shows its paste button and only this trip is marked as the copy source; when it is
        /// unchecked, all paste and copy-source flags are cleared.
        /// </summary>
        private void tbtnCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton tb = sender as ToggleButton;
                TripDataItem item = tb.Tag as TripDataItem;
                if (item != null)
                {
                    Model.CurrentMMTrip = item;
                    IsInCopyMode =  true;
                    Model.SetMoveMode(true, tb.IsChecked);
                    foreach(TripDataItem t in Model.AllTripList)
                    {
                        if (item.Id != t.Id && tb.IsChecked.GetValueOrDefault())
                        {
                            t.IsPasteVisible = true;
                        }
                        else
                        {
                            t.IsPasteVisible = false;
                        }
                        if (item.Id == t.Id && tb.IsChecked.GetValueOrDefault())
                        {
                            t.IsCopyClicked = true;
                        }
                        else
                        {
                            t.IsCopyClicked = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Read by tbtnPaste_Click to decide whether pasting copies the selected records.
        /// </summary>
        public bool IsInCopyMode
        {
            get
            {
                return _isInCopyMode;
            }
            set
            {
                _isInCopyMode = value;
            }
        }
        /// <summary>
        /// After confirmation and only while the toggle is checked, asks the model to mark the
        /// selected values for deletion and saves them through SaveLogData. It then clears the
        /// selection and hides every trip's copy and paste buttons.
        /// </summary>
        private void tbtnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                bool? rslt = wndMessageBox.Instance.ShowDialog(this, "Do you want to delete the selected record(s)?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);

                if (rslt.HasValue && rslt.Value)
                {
                        ToggleButton tb = sender as ToggleButton;                        
                        TripDataItem item = tb.Tag as TripDataItem;
                         
                        
                        if (item != null)
                        {
                            Model.CurrentMMTrip = item;
                            if (tb.IsChecked.GetValueOrDefault())
                            {

                                Model.SetValForDelete();
                                SaveLogData();

                                Model.MovedItemList.Clear();
                                foreach (TripDataItem t in Model.AllTripList)
                                {
                                    t.IsCopyVisible = false;
                                    t.IsPasteVisible = false;
                                }

                                OnInvokeMessage("Data deleted successfully", MessageSensitivity.Success);
                            }
                        }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The checked state sets the trip's copy button and the model's select mode. Checking
        /// hides copy on every other trip, and in both states all trips lose their paste button and
        /// copy-source mark; a null IsChecked throws and is ignored.
        /// </summary>
        private void chkSelectTrip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;                
                TripDataItem item = chk.Tag as TripDataItem;              
                

                if (item != null)
                {     
                    item.IsCopyVisible=chk.IsChecked.Value;
                    Model.CurrentMMTrip = item;
                    Model.SetSelectMode(chk.IsChecked);
                    foreach (TripDataItem t in Model.AllTripList)
                    {
                        if (item.Id != t.Id && chk.IsChecked.GetValueOrDefault())
                        {
                            t.IsCopyVisible = false;
                        }
                       
                            t.IsPasteVisible = false;
                        
                        t.IsCopyClicked = false;
                    }
                }              
            }
            catch
            {
            }
        }

        private void rbtnTrpMng_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lstTripMng_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Deletes the clicked trip from the trip-management list by making it current and calling
        /// DeleteTrip.
        /// </summary>
        private void btnDelTripMng_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton tb = sender as ToggleButton;
                TripDataItem item = tb.Tag as TripDataItem;
                if (item != null)
                {
                    Model.CurrentMMTrip = item;
                    DeleteTrip();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the trip-management edit popup, filled from the clicked trip's MinDate, TRIP
        /// comment and short info message.
        /// </summary>
        private void btnEditTripMng_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TripDataItem trip = (sender as ToggleButton).Tag as TripDataItem;
                if (trip != null)
                {
                    Model.CurrentMMTrip = trip;
                    dpEditTripMng.SelectedDate = trip.MinDate;
                    tpEditTripMng.SelectedDateTime = trip.MinDate;
                    Comment c = new Comment(trip.Id, "TRIP", PADDataManager.DataUtil.DBFactory);
                    txtNoteMng.Text = c.CommentText;
                    tbTripMng.Text = trip.TripInfoMsgShort;
                }
                pupEditTripMng.IsOpen = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies the picked time through EditTrip and then closes the management popup.
        /// </summary>
        private void btnSaveEditTripMng_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditTrip(dpEditTripMng.SelectedDate, tpEditTripMng.SelectedDateTime);
                pupEditTripMng.IsOpen = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves the management note on the current trip and reports success; SaveTripNote catches
        /// its own errors, so the success message appears either way.
        /// </summary>
        private void btnNoteAddMng_Click(object sender, RoutedEventArgs e)
        {
            SaveTripNote(txtNoteMng.Text);
            pupEditTripMng.IsOpen = false;
            OnInvokeMessage("Data saved successfully", MessageSensitivity.Success);
        }

        private void btncloseTripMng_Click(object sender, RoutedEventArgs e)
        {
            pupEditTripMng.IsOpen = false;
        }

        /// <summary>
        /// Entering trip management resets to page 1 and hides the close-menu controls; leaving it
        /// shows them again.
        /// </summary>
        private void rbtnTrpMng_Checked(object sender, RoutedEventArgs e)
        {
            txtPageno.Text="1";
            GoToPage();
            btnCloseMenu.Visibility = Visibility.Collapsed;
            brdCloseMenu.Visibility = Visibility.Collapsed;
        }

        private void rbtnTrpMng_Unchecked(object sender, RoutedEventArgs e)
        {
            btnCloseMenu.Visibility = Visibility.Visible;
            brdCloseMenu.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// When the model reports unsaved log records, asks whether to save them as the control
        /// unloads.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Model.IsUnsavedLogRecordPresent)
            {
                bool? rslt = wndMessageBox.Instance.ShowDialog(this, "Do you want to save the current atmospheric data?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Modal);
                if (rslt.HasValue && rslt.Value)
                {
                    SaveLogData();
                }
            }
        }

        /// <summary>
        /// Opening the side menu widens the filter panel to 577 and the grid to 1350; closing it
        /// returns them to 450 and 1150.
        /// </summary>
        private void btnOpenMenu_Click(object sender, RoutedEventArgs e)
        {
            brdMenu.Visibility = Visibility.Visible;
            btnOpenMenu.Visibility = Visibility.Collapsed;
            dpFilterPanel.MinWidth = 577;
            dpFilterPanel.MaxWidth = 577;
            grdTotal.Width = 1350;
            UpdateLayout();
        }

        private void btnCloseMenu_Click(object sender, RoutedEventArgs e)
        {
            brdMenu.Visibility = Visibility.Collapsed;
            btnOpenMenu.Visibility = Visibility.Visible;
            dpFilterPanel.MinWidth = 450;
            dpFilterPanel.MaxWidth = 450;
            grdTotal.Width = 1150;
            UpdateLayout();
        }      

     

    }
}
