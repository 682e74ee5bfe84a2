/*
 * Hosts a WPF quick-entry screen for the Loss set by the host: on load it builds a QEModel from
 * that Loss, makes it the DataContext, and then sends grid edits, popups and keyboard moves
 * through that model. It works on two row lists. Log rows in AllLogDetails are keyed by SlNo, and
 * MM rows in AllMMDetails are keyed by UniqueId. Buttons and boxes carry that key in Tag, and each
 * handler looks up the row and makes it current on the model before calling model methods. With
 * auto-save on, rows are saved as keyboard focus leaves them; with it off, unloading asks whether
 * to save the modified rows. Popups open and close together with the brdBlock overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PAD.DataAccessors;
using ZenveTo.Common.Utils;
using PAD.Loss;
using WPFWindow;
using PredictADry.BizLogic.Services;
using PAD.Mitigation;
using PredictADry.BizLogic;
using System.ComponentModel;
using PADViewModel;
using ZenveTo.Common;
using ZenveTo.DynamicForms;
using ZenveTo.FloorPlanner.DataUtil;

namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucQE1.xaml
    /// </summary>
    public partial class ucQE : UserControl, ILoss, IUpdateStatus,IUpdateAlert
    {

        #region Constructor
        public ucQE()
        {
            InitializeComponent();

            //need to do this because some controls are in popup..it is outside of resource of the control

            ResourceDictionary dictionary=DataAccessors.Utils.GetStyleResource();
            // GetStyleResource may return null; in that case the control keeps only the resources
            // declared in its own XAML.
            if (dictionary != null)
                this.Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// Opens on the moisture readings when the reading type is 1, as the moisture-mapping screen asks.
        /// </summary>
        public ucQE(int readingType) : this()
        {
            // Any other reading type leaves the flag false, so UserControl_Loaded keeps whatever
            // IsLogReading the model starts with.
            _showMoistureReadings = readingType == 1;
        }
        #endregion

        #region Class Variables
        /// <summary>
        /// Null until UserControl_Loaded creates the model; IsStatusDirty and Type check for that
        /// case.
        /// </summary>
        private QEModel Model { get; set; }
        /// <summary>
        /// Holds the material-name box that last got focus, set by txtMatName_GotFocus.
        /// </summary>
        private TextBox txt;
        /// <summary>
        /// Set only by the int constructor and read once in UserControl_Loaded.
        /// </summary>
        private bool _showMoistureReadings;
        #endregion

        #region Properties

        /// <summary>
        /// Reads a System.Drawing.Color from this control's resources; a missing key or a value of
        /// another type ends in the catch and yields White. Loaded passes this and the two colors
        /// below to QEModel.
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
        /// Same lookup under the FloorCeiling key, with Silver as the fallback.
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
        /// Same lookup under the FloorWall key, with LightBlue as the fallback.
        /// </summary>
        public System.Drawing.Color WallColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)Resources["FloorWall"];
                }
                catch { return System.Drawing.Color.LightBlue; }
            }
        }

        #endregion

        #region Event Handler

        #region ILoss members

        ///// <summary>
        ///// Event handler for UserControl loaded
        ///// </summary>
        ///// <param name="sender"></param>
        ///// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            LogExtensions.LogThis("ucLossQuickLinks loaded called");
            //Verify if license exception action is assigned
            if (LicenceException != null)
                LicenceException.Invoke(LicenceOptions.Mitigation, Utils.IsMitigationInstalled);

            // The model is built from Loss, so the host must assign Loss before the control loads.
            // If the QEModel constructor throws, Model stays null and no DataContext is set.
            try
            {
                QEModel omodel = new QEModel(Loss, PADDataManager.DataUtil, FloorBackground, FloorNCeilingColor, WallColor, PADDataManager.GetDefaultDateTime);
                // Gives the model the control's dispatcher and a message callback, so model
                // messages leave through this control's InvokeMessage event.
                omodel.UIDispatcher = this.Dispatcher;
                omodel.MessageInvoker = new Action<string, MessageSensitivity>(OnInvokeMessage);
                // Only the WaitCursor property is acted on, in omodel_PropertyChanged.
                omodel.PropertyChanged += new PropertyChangedEventHandler(omodel_PropertyChanged);
                // DataContext is assigned before LoadInitialData, so the XAML bindings already
                // point at this model when its data is filled.
                this.DataContext = omodel;
                this.Model = omodel;
                // Opening with reading type 1 switches the model away from log readings before the
                // first load.
                if (_showMoistureReadings)
                    this.Model.IsLogReading = false;

                //Initialize Data and define the process for layout workaround.
                this.Model.LoadInitialData();
                // The model gets the log list's UpdateLayout as a callback to run when it needs a
                // layout pass.
                this.Model.LayoutUpdater = new Action(lstLogDetails.UpdateLayout);

                this.Model.AllMMDetailsView.Refresh();

                //Make sure the areaView is empty.
                this.Model.Areas = null;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }

        }

        /// <summary>
        /// Handling the custom event for showing and hiding the progress bar in home page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void omodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Shows or hides the cpb progress bar and ModalCalculatorBackground on the enclosing
            // wndHome window, so this handler expects the control to sit inside a wndHome.
            // InvalidateVisual forces the bar to redraw at once.
            if (e.PropertyName.Equals("WaitCursor"))
            {
                QEModel obj = sender as QEModel;
                wndHome mytemp = Utils.TryFindParent<wndHome>(this);
                if (obj.WaitCursor)
                {
                    mytemp.cpb.Visibility = Visibility.Visible;
                    mytemp.ModalCalculatorBackground.Visibility = Visibility.Visible;
                    mytemp.cpb.InvalidateVisual();
                }
                else
                {
                    mytemp.cpb.Visibility = Visibility.Collapsed;
                    mytemp.ModalCalculatorBackground.Visibility = Visibility.Collapsed;
                    mytemp.cpb.InvalidateVisual();
                }
            }
        }

        #endregion

        #region ILoss Implementation

        ///// <summary>
        ///// Action defined to throw licence exception from initiator
        ///// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        ///// <summary>
        ///// Gets or sets the Loss object
        ///// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        /// <summary>
        /// Implementation of the invoke message event to handle the sensitivity of the user log
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage;
        /// <summary>
        /// Raises InvokeMessage only when a handler is attached. The model's messages and the
        /// errors caught in this control's handlers both come through here.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Host-supplied callback; OnUpdateWorkflowStatus calls it only when it is set.
        /// </summary>
        public Action UpdateWorkflowStatus
        {
            get;
            set;
        }

        public void OnUpdateWorkflowStatus()
        {
            if (this.UpdateWorkflowStatus != null)
                this.UpdateWorkflowStatus();
        }

        public ucLossExplorer LossModule
        {
            get;
            set;
        }
        /// <summary>
        /// Called by OpenMoistureMapping with the key "MOISTUREMAP" when the model raises a
        /// moisture-map event.
        /// </summary>
        public Action<string> LoadContentMethod
        {
            get;
            set;
        }

        //the wrk flow is equipped to handle one reading UI, that is why I have coded like this. The moment we integrate both we will be enabling and disabling the 
        //screen to let user see either LGR or MM.
        public bool IsStatusDirty
        {
            // True when either dirty flag is set, and false when there is no model. The setter
            // writes the same value to both flags, so clearing it clears both at once.
            get
            {
                return this.Model != null && (this.Model.IsPsychrometricDirty || this.Model.IsMoistureDirty);
            }
            set
            {
                if (this.Model != null)
                    this.Model.IsMoistureDirty = this.Model.IsPsychrometricDirty = value;
            }
        }

        public UpdateType Type
        {
            get
            {
                // Maps the two flags as follows: both set gives LGROrMoisture, only psychrometric
                // gives LogReading, only moisture gives Moisture, and neither flag or no model
                // gives Unknown.
                if (Model == null) return UpdateType.Unknown;
                if (Model.IsPsychrometricDirty && Model.IsMoistureDirty) return UpdateType.LGROrMoisture;
                else if (Model.IsPsychrometricDirty) return UpdateType.LogReading;
                else if (Model.IsMoistureDirty) return UpdateType.Moisture;
                else return UpdateType.Unknown;
            }
        }
        #endregion
        #endregion


        #region LGR Events
        private void tbtnAddNewRec_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row's SlNo as text and is compared with SlNo.ToString().
            // If no row matches, CurLogDetail becomes null. PopulateSameTripRecord then acts on
            // that current row. Any exception is swallowed.
            try
            {
                //Bug fix : setting the current log detail item from the slno.
                ToggleButton tbtnSource = sender as ToggleButton;
                if (tbtnSource.Tag != null)
                {
                    string slno = tbtnSource.Tag.ToString();
                    LogDetailItem obj = Model.AllLogDetails.FirstOrDefault<LogDetailItem>(item => item.SlNo.ToString().Equals(slno));
                    Model.CurLogDetail = obj;
                    Model.PopulateSameTripRecord();
                }
            }
            catch { }
        }
        private void tbtnNotepending_Click(object sender, RoutedEventArgs e)
        {
            // Opens the note popup for the row named in Tag. The fields are reset first, so text
            // from the last row never carries over.
            try
            {
                ToggleButton tbtnSource = sender as ToggleButton;
                if (tbtnSource.Tag != null)
                {
                    string slno = tbtnSource.Tag.ToString();
                    LogDetailItem obj = Model.AllLogDetails.FirstOrDefault<LogDetailItem>(item => item.SlNo.ToString().Equals(slno));
                    Model.CurLogDetail = obj;
                    txtNoteAdd.IsReadOnly = false;
                    txtNoteAdd.Text = string.Empty;
                    txtNote.Message = string.Empty;
                    txtNote.Text = string.Empty;
                    txtAlerts.Text = string.Empty;
                    btnNoteAdd.Visibility = Visibility.Visible;

                    // A row whose note is no longer pending shows its saved note read-only and
                    // hides the Add button. A pending row shows the editable txtNote box instead.
                    if (!obj.IsNotePending)
                    {
                        txtNoteAdd.IsReadOnly = true;
                        txtNoteAdd.Text = obj.Note;
                        txtNote.Visibility = Visibility.Collapsed;
                        txtNoteAdd.Visibility = Visibility.Visible;
                        txtNoteCaption.Text = "Note";
                        btnNoteAdd.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        txtNoteCaption.Text = "Add Note";
                        txtNote.Visibility = Visibility.Visible;
                        txtNoteAdd.Visibility = Visibility.Collapsed;
                    }
                    if (!string.IsNullOrEmpty(obj.AlertNoteText))
                        txtAlerts.Text = string.Format("{0} : {1}", "Alert(s) ", obj.AlertNoteText);
                    // The popup and the brdBlock overlay open together; btnNoteAdd_Click and
                    // btnCancelNote_Click close both.
                    pupNote.IsOpen = true;
                    brdBlock.Visibility = Visibility.Visible;
                                      
                }
            }
            catch { }
        }
        private void btnNoteAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // txtNoteAdd.Text is filled from txtNote by txtNote_ChangedCallBack, so in edit
                // mode it holds what was typed. With empty text nothing is saved and the popup
                // stays open.
                if (Model.CurLogDetail != null && !string.IsNullOrEmpty(txtNoteAdd.Text))
                {
                    SaveNote(Model.CurLogDetail, txtNoteAdd.Text);
                    pupNote.IsOpen = false;
                    brdBlock.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Saves the note.
        /// </summary>
        /// <param name="lditem">The lditem.</param>
        /// <param name="note">The note.</param>
        private void SaveNote(LogDetailItem lditem, string note)
        {
            // A row with an empty DetailId, or an empty note, is left unchanged and nothing is
            // written.
            if (lditem != null && !string.IsNullOrEmpty(note) && !string.IsNullOrEmpty(lditem.DetailId))
            {
                // The comment is stored with the row's alert type and the loss GlobalId. The row
                // is then updated in memory and the view refreshed, so the row stops showing as
                // pending.
                Model.PADDataManager.CommonDataUtils.AddComment(lditem.DetailId, lditem.AlertTypeText, Model.CurrentLoss.GlobalId, note);
                lditem.Note = note;
                lditem.IsNotePending = false;
                Model.AllLogDetailsView.Refresh();
            }
        }

        private void btnCancelNote_Click(object sender, RoutedEventArgs e)
        {
            pupNote.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }
        private void txtTemp_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txtTemp = sender as TextBox;
                // Marks the focused entry box in coral and selects all its text, so typing
                // replaces the old value.
                txtTemp.Foreground = Brushes.Black;
                txtTemp.Background = Brushes.Coral;

                txtTemp.SelectionStart = 0;
                txtTemp.SelectionLength = txtTemp.Text.Length;
                txtTemp.Focus();

            }
            catch { }
        }

        private void txtTemp_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txtTemp = sender as TextBox;

                BrushConverter cnvtr = new BrushConverter();
                // Resets the background to white; the brush is frozen, so WPF can share it and it
                // can no longer be changed.
                Brush frzbrush = (Brush)cnvtr.ConvertFrom("#FFFFFF");
                frzbrush.Freeze();
                txtTemp.Background = frzbrush;
            }
            catch { }
        }

        private void btnUpdateTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Combines the date picker's day with the time picker's hour and minute, dropping
                // seconds. For example, a day of 3/5 and a time of 14:37:52 give 3/5 14:37:00. The
                // result is turned into a string with the current culture and parsed back by
                // Convert.ToDateTime. If either picker is empty, .Value throws, the catch swallows
                // it and the popup stays open.
                if (Model.CurrentTrip != null)
                {
                    string dtime = DateTime.Now.ToString();
                    DateTime dt = DateTime.Now;
                    DateTime ti = DateTime.Now;
                    dt = dpupdDate.SelectedDate.Value;
                    ti = dpupdTime.SelectedDateTime.Value;
                    dtime = dt.Date.Add(new TimeSpan(ti.Hour, ti.Minute, 0)).ToString();
                    // The old start time is kept as text in the form "MM/dd/yyyy hh:mm tt" before
                    // MinDate is replaced.
                    Model.CurrentTrip.PrevMindate = Model.CurrentTrip.MinDate.ToString("MM/dd/yyyy hh:mm tt");
                    Model.CurrentTrip.MinDate = Convert.ToDateTime(dtime);
                    Model.TripsView.Refresh();
                    // IsUpdatedRec is true only while the log and MM readings for this trip day
                    // are moved to the new time, and it is reset right after.
                    Model.IsUpdatedRec = true;
                    Model.UpdateReadingDateTime(dtime, Model.CurrentTrip.TripDay.ToString());
                    Model.UpdateMMDateTime(dtime, Model.CurrentTrip.TripDay.ToString());
                    Model.IsUpdatedRec = false;
                    pupUpdateTripTime.IsOpen = false;
                    brdBlock.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }

        /// <summary>
        /// Tab or Right moves to the next box in the row. When Right cannot move, focus takes a
        /// Next step. Landing on a text box sends focus to the first text box of that row. Landing
        /// on anything else counts as leaving the row: the previous box's row is saved, and focus
        /// goes Down from that box and then Next. MoveFocus does not return the new element, so
        /// Keyboard.FocusedElement is read after each step.
        /// </summary>
        private void MoveFocusNext(UIElement uie, UIElement sender)
        {
            //first move next which will go thru the s/a Id and Area Id
            if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
            {
                UIElement previous = (UIElement)Keyboard.FocusedElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                uie = (UIElement)Keyboard.FocusedElement;
                TextBox txtTemp = uie as TextBox;
                if (txtTemp == null)
                {
                    TextBox txtprevious = previous as TextBox;
                    if (txtprevious != null)
                        this.SaveCurrentRecord(txtprevious.Tag.ToString());
                    uie = previous;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    uie = (UIElement)Keyboard.FocusedElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    // In the MM list, a box that already has text on the new row is passed over
                    // with two more Next steps.
                    if (ParentListviewName.Equals("lstMMDetails"))
                    {
                        txtTemp = uie as TextBox;
                        if (txtTemp != null)
                        {
                            if (txtTemp.Text.Trim().Length > 0)
                            {
                                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                uie = (UIElement)Keyboard.FocusedElement;
                                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                uie = (UIElement)Keyboard.FocusedElement;
                            }
                        }
                    }
                }
                else
                    MoveFocusToFirst(uie, sender);
            }
        }
        /// <summary>
        /// Enter or Down in the log list. While Right can still move, focus only moves within the
        /// row. At the row's end, the row of the box that had focus is saved, then focus moves Down
        /// from that box and one Next step further. Errors are swallowed.
        /// </summary>
        private void MoveFocusNextLine(UIElement uie, UIElement sender)
        {
            try
            {
                if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
                {
                    UIElement previous = (UIElement)Keyboard.FocusedElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;
                    TextBox txtTemp = previous as TextBox;

                    if (txtTemp != null)
                        this.SaveCurrentRecord(txtTemp.Tag.ToString());

                    uie = previous;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;
                }
            }
            catch { }
        }
        /// <summary>
        /// Same as MoveFocusNextLine for the MM list, but after Down focus takes three Next steps.
        /// If the box it reaches already has text, it takes two more.
        /// </summary>
        private void MoveFocusNextLineForMM(UIElement uie, UIElement sender)
        {
            try
            {
                if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
                {
                    UIElement previous = (UIElement)Keyboard.FocusedElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;
                    TextBox txtTemp = previous as TextBox;

                    if (txtTemp != null)
                        this.SaveCurrentRecord(txtTemp.Tag.ToString());

                    uie = previous;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;
                    TextBox txtTemp1 = uie as TextBox;
                    if (txtTemp1 != null)
                    {
                        if (txtTemp1.Text.Length > 0)
                        {
                            uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            uie = (UIElement)Keyboard.FocusedElement;
                            uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            uie = (UIElement)Keyboard.FocusedElement;
                        }

                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Up first tries Right. Only when Right fails does focus move Up, walk to the row's first
        /// text box, step Next and walk to the first text box again.
        /// </summary>
        private void MoveFocusPreviousLine(UIElement uie, UIElement sender)
        {
            if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
            {
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                uie = (UIElement)Keyboard.FocusedElement;
                MoveFocusToFirst(uie, sender);

                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                uie = (UIElement)Keyboard.FocusedElement;

                MoveFocusToFirst(uie, sender);


            }
        }

        /// <summary>
        /// Left or Shift+Tab moves left within the row. At the row's start, focus takes a Previous
        /// step and then walks right to the last text box it can reach.
        /// </summary>
        private void MoveFocusPrevious(UIElement uie, UIElement sender)
        {
            if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left)))
            {
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                uie = (UIElement)Keyboard.FocusedElement;
                MoveFocusToLast(uie, sender);

            }
        }

        /// <summary>
        /// Keeps moving Right until a move fails. If a move lands on something that is not a
        /// TextBox, focus steps back Left and the walk stops, so focus ends on a text box.
        /// </summary>
        private void MoveFocusToLast(UIElement uie, UIElement sender)
        {
            bool isLast = false;
            while (!isLast)
            {
                isLast = !uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                uie = (UIElement)Keyboard.FocusedElement;
                if (!(uie is TextBox))
                {
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                    return;
                }


            }
        }

        /// <summary>
        /// Mirror of MoveFocusToLast: walks Left and steps back Right when it leaves the text
        /// boxes.
        /// </summary>
        private void MoveFocusToFirst(UIElement uie, UIElement sender)
        {
            bool IsFirst = false;
            while (!IsFirst)
            {
                IsFirst = !uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                uie = (UIElement)Keyboard.FocusedElement;
                if (!(uie is TextBox))
                {
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                    return;
                }

            }
        }
        #endregion


        #region LGR Handler
        /// <summary>
        /// Set to the name of the list on each key press and read by the focus helpers to pick the
        /// MM-specific behaviour of "lstMMDetails".
        /// </summary>
        string _parentlistview;
        public string ParentListviewName
        {
            get { return _parentlistview; }
            set { _parentlistview = value; }
        }

        /// <summary>
        /// Runs in the preview phase, before the ListView's own arrow-key handling, and sets
        /// e.Handled to block the default move. The key tests exclude one another, so at most one
        /// branch runs for each key.
        /// </summary>
        private void lstLogDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ListView lsttemp = sender as ListView;            
            ParentListviewName = lsttemp.Name;
            UIElement element = e.OriginalSource as UIElement;

            #region key down press
            // Key.System covers Alt-key combinations; these are left to WPF.
            if (e.Key == Key.System)
                return;

            // && binds tighter than ||, so this reads as (Tab without Shift, or Right) and a
            // non-null source element.
            if((e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift || e.Key == Key.Right) && element != null)
            {
                MoveFocusNext(element, (UIElement)sender);
                e.Handled = true;
            }
            if ((e.Key == Key.Return || e.Key == Key.Down) && element != null)
            {
                if (this.ParentListviewName.Equals("lstMMDetails"))
                {
                    MoveFocusNextLineForMM(element, (UIElement)sender);
                    e.Handled = true;
                }
                else
                {
                    MoveFocusNextLine(element, (UIElement)sender);
                    e.Handled = true;
                }
            }
            if ((e.Key == Key.Up) && element != null)
            {
                MoveFocusPreviousLine(element, (UIElement)sender);
                e.Handled = true;
            }
            if ((e.Key == Key.Left) && element != null)
            {
                MoveFocusPrevious(element, (UIElement)sender);
                e.Handled = true;
            }
            if ((e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) && element != null)
            {
                MoveFocusPrevious(element, (UIElement)sender);
                e.Handled = true;
            }
            #endregion            
        }

        /// <summary>
        /// Saves the Current Log Detail to Source
        /// </summary>
        /// <param name="slno"></param>
        private void SaveCurrentRecord(string slno)
        {
            try
            {
                // With auto-save off nothing is written here; checked rows wait for the prompt in
                // UserControl_Unloaded.
                if (!Model.IsAutoSaveOn) return;

                // The key is looked up first among log rows by SlNo and only then among MM rows by
                // UniqueId. A key that matches a log row never reaches the MM lookup.
                LogDetailItem obj = Model.AllLogDetails.FirstOrDefault<LogDetailItem>(item => item.SlNo.ToString().Equals(slno));
                if (obj != null)
                {
                    if (obj.IsChecked)
                    {
                        // Only rows marked IsChecked are saved. A row whose RelativeHumidity is
                        // "0" is skipped and stays checked.
                        if (obj.RelativeHumidity == "0") return;
                        //Bug Fix # BFC00002063 : Saving the note before entering the save quick entry.
                        string note = obj.Note;

                        Model.SaveCurrentLogDetails(obj);

                        //Bug Fix # BFC00002063 : Saving the note before entering the save quick entry.
                        if (!string.IsNullOrEmpty(note))
                        {
                            SaveNote(obj, note);
                        }
                        Model.PopulateExceptions(obj);
                        // Clearing IsChecked stops the row from being saved again on the next move
                        // and from counting at unload.
                        obj.IsChecked = false;
                    }
                }
                else
                {
                    MMDetailItem objMM = Model.AllMMDetails.FirstOrDefault<MMDetailItem>(item => item.UniqueId.ToString().Equals(slno));
                    if (objMM != null)
                    {
                        if (objMM.IsChecked)
                        {
                            // As with log rows, an MM row whose Reading is "0" is skipped and
                            // stays checked.
                            if (objMM.Reading == "0") return;
                            Model.SaveMMReadingDataQuickEntry(objMM);
                            Model.PopulateAllMMExceptions();
                            objMM.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex.Message, MessageSensitivity.Error);
            }
        }

        private void txtNote_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox txt = sender as ucDescriptionBox;
                // Copies the description box's text into txtNoteAdd, which btnNoteAdd_Click reads
                // and saves.
                txtNoteAdd.Text = txt.GetText();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void btnMatCancel_Click(object sender, RoutedEventArgs e)
        {
            pupMatList.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }

        private void lstMatList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectMaterial();

            // Resetting the index lets the same material be picked again. The reset raises
            // SelectionChanged once more, and in that nested call SelectMaterial finds no selected
            // item, so its catch ends it without changes.
            lstMatList.SelectedIndex = -1;
            pupMatList.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// INtended to call this when recreation not required
        /// </summary>
        private void SelectMaterial()
        {
            try
            {
                // Writes the picked material's id, name, unit and Quantity (as EMC text) into
                // CurMMDetail, the row chosen by tbtnMatName_Click.
                MaterialItem mi = lstMatList.SelectedItem as MaterialItem;
                MMDetailItem curMMitem = Model.CurMMDetail;
                curMMitem.CONTENT_ID_NB = Convert.ToInt64(mi.MaterialId);
                curMMitem.MAT_NM = mi.Name;
                curMMitem.MAT_UNIT = mi.Unit;
                curMMitem.EMC = mi.Quantity.ToString();
            }
            catch { }

        }
        private void txtAreaName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        #endregion

        #region MM Events
        private void tbtnAddNewRecMM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Bug fix : setting the current log detail item from the slno.
                ToggleButton tbtnSource = sender as ToggleButton;
                if (tbtnSource.Tag != null)
                {
                    string slno = tbtnSource.Tag.ToString();
                    // The Tag holds the MM row's UniqueId. The chosen row stays current for
                    // btnAddNewReading_Click and btnAddNewPoint_Click, which the pupAddNew popup
                    // opened here offers.
                    Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault<MMDetailItem>(item => item.UniqueId.ToString().Equals(slno));

                    //load these here and pass it down to the method-CreateNewPointReadingMM
                    Model.Walls = Model.LoadFloorObjects(Model.CurMMDetail.AREAID, Model.CurMMDetail.LEVELID);

                    pupAddNew.PlacementTarget = tbtnSource;
                    pupAddNew.Placement = PlacementMode.MousePoint;
                    pupAddNew.IsOpen = true;
                }
            }
            catch { }
        }

        private void lstTrips_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        /// <summary>
        /// Completes the material name while typing and fills the EMC of the current moisture reading.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtAreaName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Autocompletes the material name. For example, typing "dr" picks the first
                // material whose lowercased name starts with "dr" and fills the row with it. The
                // selection then starts after the two typed characters, so further typing replaces
                // the completed part.
                TextBox txtMat = sender as TextBox;
                string filter = txtMat.Text;
                // Back and Delete are passed over, so deleting text is not undone by a new
                // completion.
                if (e.Key == Key.Back || e.Key == Key.Delete) return;

                if (filter.Length > 0 && txtMat.SelectionStart != 0)
                {
                    // When nothing matches, CurrentMat becomes null and the catch ends the handler
                    // before the row changes.
                    Model.CurrentMat = Model.MatList.FirstOrDefault<MaterialItem>(em => em.Name.ToLower().StartsWith(txtMat.Text.ToLower()));
                    Model.CurMMDetail.CONTENT_ID_NB = Convert.ToInt64(Model.CurrentMat.MaterialId);
                    Model.CurMMDetail.MAT_NM = Model.CurrentMat.Name;
                    Model.CurMMDetail.MAT_UNIT = Model.CurrentMat.Unit;
                    Model.CurMMDetail.EMC = Model.CurrentMat.Quantity.ToString();

                    //move cursor to end of the typed text and select the completed part
                    txtMat.SelectionStart = filter.Length;
                    txtMat.SelectionLength = 50;
                }
            }
            catch { }
        }

        private void tbtnMatName_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton tbtn = sender as ToggleButton;
            string mslno = tbtn.Tag.ToString();
            // Sets the row that SelectMaterial will fill once a material is picked from the list.
            Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault<MMDetailItem>(item => item.UniqueId.ToString().Equals(mslno));
            pupMatList.IsOpen = true;
        }

        private void txtMatName_GotFocus(object sender, RoutedEventArgs e)
        {
            txt = sender as TextBox;
            string mslno = txt.Tag.ToString();
            // Makes this box's row current so that the completion in txtAreaName_PreviewKeyUp
            // writes to the row being typed in.
            Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault<MMDetailItem>(item => item.UniqueId.ToString().Equals(mslno));
            if (txt.Text.Length > 0)
            {
                txt.SelectionStart = 0;
                txt.SelectionLength = txt.Text.Length;
            }
            txt.Focus();
        }

        private void tbtnAddNewTrip_Click(object sender, RoutedEventArgs e)
        {
            pupAddNewTrip.IsOpen = true;
            brdBlock.Visibility = Visibility.Visible;
        }

        private void tbtnUpdateTrip_Click(object sender, RoutedEventArgs e)
        {
            // Uses CurrentTrip's TripDayText in the prompt; btnUpdateTime_Click then changes that
            // same trip.
            tbUpdateTripTimeMsg.Text = string.Format("Change data entry time for {0}", Model.CurrentTrip.TripDayText);
            pupUpdateTripTime.IsOpen = true;
            brdBlock.Visibility = Visibility.Visible;
        }

        private void btnCancelUpdateTime_Click(object sender, RoutedEventArgs e)
        {
            pupUpdateTripTime.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }
        private void btnCancelAddNew_Click(object sender, RoutedEventArgs e)
        {
            spAllLogDetails.Visibility = Visibility.Visible;
            btnShowAddNew.Visibility = Visibility.Visible;
            spAddLogDetails.Visibility = Visibility.Collapsed;
            btnCancelAddNew.Visibility = Visibility.Collapsed;
            spAddNew.Visibility = Visibility.Collapsed;
            // Restores the list view. CurrentTrip goes back to the first trip, so Trips needs at
            // least one entry.
            Model.CurrentTrip = Model.Trips[0];//default first one always
        }

        private void btnShowAddNew_Click(object sender, RoutedEventArgs e)
        {
            spAllLogDetails.Visibility = Visibility.Collapsed;
            btnShowAddNew.Visibility = Visibility.Collapsed;
            spAddLogDetails.Visibility = Visibility.Visible;
            btnCancelAddNew.Visibility = Visibility.Visible;
            spAddNew.Visibility = Visibility.Visible;
        }
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selected date-time, no trip is created.
                string tseldatetime = Model.SelectedDateTime;
                if (!string.IsNullOrEmpty(tseldatetime))
                {
                    Model.CreateNewTrip(tseldatetime);
                    Model.AllLogDetailsView.Refresh();
                }
            }
            catch { }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs only with auto-save off, since with it on rows are saved as focus leaves them.
            // One confirmation covers every checked row in both lists. Answering no or closing the
            // dialog, which gives null, skips saving.
            if (Model != null && !Model.IsAutoSaveOn)
            {

                bool isLGRChecked = false;
                //so we know what was checked
                isLGRChecked = Model.AllLogDetails.Any<LogDetailItem>(item => item.IsChecked);

                bool isMMChecked = false;
                isMMChecked = Model.AllMMDetails.Any<MMDetailItem>(item => item.IsChecked);

                //if data is modified and has to be saved
                if (isLGRChecked || isMMChecked)
                {
                    bool? res = WPFWindow.wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                    if (res.HasValue && res.Value)
                    {
                        Model.SaveAllQuickEntryDetails();
                    }
                }
            }

        }
        #endregion

        #region Date Time Handlers
        private void txtDatePart_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox obtain = sender as TextBox;
            // Writes the typed date into DatePart of the row bound to this box, then pushes the
            // binding. The three handlers below follow the same pattern for time and for MM rows.
            BindingExpression bx = obtain.GetBindingExpression(TextBox.TextProperty);
            LogDetailItem obj = bx.DataItem as LogDetailItem;
            obj.DatePart = obtain.Text;
            bx.UpdateSource();
        }

        private void txtTime_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox obtain = sender as TextBox;
            BindingExpression bx = obtain.GetBindingExpression(TextBox.TextProperty);
            LogDetailItem obj = bx.DataItem as LogDetailItem;
            obj.TimePart = obtain.Text;
            bx.UpdateSource();
        }

        private void txtTimeMM_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox obtain = sender as TextBox;
            BindingExpression bx = obtain.GetBindingExpression(TextBox.TextProperty);
            MMDetailItem obj = bx.DataItem as MMDetailItem;
            obj.TimePart = obtain.Text;
            bx.UpdateSource();
        }

        private void txtDatePartMM_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox obtain = sender as TextBox;
            BindingExpression bx = obtain.GetBindingExpression(TextBox.TextProperty);
            MMDetailItem obj = bx.DataItem as MMDetailItem;
            obj.DatePart = obtain.Text;
            bx.UpdateSource();
        }
        #endregion

        #region MM Handlers
        private void btnAddNewReading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts on the row chosen in tbtnAddNewRecMM_Click. The popup closes only when the
                // call succeeds.
                Model.PopulateSameTripRecordMM(Model.CurMMDetail);
                pupAddNew.IsOpen = false;
            }
            catch { }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pupAddNew.IsOpen = false;
        }
        private void btnAddNewPoint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the row and the Walls loaded in tbtnAddNewRecMM_Click.
                Model.CreateNewPointReadingMM(Model.CurMMDetail);
                pupAddNew.IsOpen = false;
            }
            catch { }
        }
        #endregion

        private void btnAlternate_Click(object sender, RoutedEventArgs e)
        {
            // Switches the home window to the main editor view. Outside a wndHome window nothing
            // happens.
            wndHome hp = Utils.TryFindParent<wndHome>(this);
            if (hp != null)
            {
                hp.OpenAlternateView(EditorView.Main);
            }
        }
        #region MM handlers to be checked
        private void tbtnMMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Places the model's shared map control in this popup and routes the model's map
                // events to OpenMoistureMapping. The button's Tag holds the area id used to build
                // CurrentMMArea before OnAreaChange runs.
                pupMMap.IsOpen = true;
                Action<object, MMEventArgs> temp =  new Action<object, MMEventArgs>(OpenMoistureMapping);
                Model.CurrentMoistureMappingInvoker = temp;                
                moistureMapContainer.Child = Model.MoistureMappingUtil.MoistureMapControl;

                ToggleButton tbtnSource = sender as ToggleButton;
                string areaId = tbtnSource.Tag.ToString();

                //The area Object is being shared across the windows and multiple launching in the temp mm corrupts..so decided to reinstantate the 
                //object once clicked. It will not corrupt any parameters.
                Model.CurrentMMArea = new PredictADry.BizLogic.Area(areaId, Model.PADDataManager.DBFactory);

                Model.OnAreaChange();
            }
            catch { }
        }

        private void btnMMpopupclose_Click(object sender, RoutedEventArgs e)
        {
            pupMMap.IsOpen = false;
        }
        private void OpenMoistureMapping(object obj, MMEventArgs eargs)
        {
            LoadContentMethod.Invoke("MOISTUREMAP");
        }
        #endregion

        #region Add New Functionality
        private void tbtnUnitName_Click(object sender, RoutedEventArgs e)
        {
        }

        private void txtUnitName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the unit box toggles the unit: "%" becomes "Pts", and any other text
                // becomes "%". The row is marked checked and passed to SaveCurrentRecord, so it is
                // stored at once only with auto-save on.
                TextBox tbtn = sender as TextBox;
                string mslno = tbtn.Tag.ToString();
                Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault<MMDetailItem>(item => item.UniqueId.ToString().Equals(mslno));
                Model.CurMMDetail.MAT_UNIT = tbtn.Text.Equals("%") ? "Pts" : "%";
                Model.CurMMDetail.IsChecked=true;
                SaveCurrentRecord(mslno);
            }
            catch { }
        }

        private void txtUnitName_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBox tbtn = sender as TextBox;
            // Selects the whole unit text after the click.
            tbtn.SelectionStart = 0;
            tbtn.SelectionLength = tbtn.Text.Length;
            tbtn.Focus();
        }

        private void rbtnPts_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After confirmation, every MM row gets the clicked radio button's Content as its
                // unit. Each point is loaded, changed and saved, and the grid row is updated so
                // the change shows without a reload. A closed dialog counts as no through ??
                // false.
                RadioButton rbtntemp = sender as RadioButton;
                if (rbtntemp.IsChecked.GetValueOrDefault())
                {
                    if (WPFWindow.wndMessageBox.Instance.ShowConfirm(this, "This will change the unit of all the existing moisture readings. Are you sure you want to continue?") ?? false)
                    {
                        foreach (MMDetailItem mmd in Model.AllMMDetails)
                        {
                            MoistureMappingPoint obj = new MoistureMappingPoint(mmd.MOISTUREPOINTID, Model.PADDataManager.DBFactory);
                            obj.MaterialUnit =rbtntemp.Content.ToString();
                            obj.Save();

                            //Update to grid equired to display immediately, if all the MoistureMappingPoint data will be loaded nexttime
                            mmd.MAT_UNIT = rbtntemp.Content.ToString();
                        }
                        this.UpdateLayout();
                    }
                }
            }
            catch { }
        }
        private void rbtnPer_Click(object sender, RoutedEventArgs e)
            {            }

        public bool IsAreaLoaded
        {
            get { return _isAreaLoaded; }
            set { _isAreaLoaded = value; }
        }
       
        private bool _isAreaLoaded = false;
        private void tbtnRoomName_Click(object sender, RoutedEventArgs e)
        {
        }
        private void rbtnMM_Click(object sender, RoutedEventArgs e)
        {
            // Both radio handlers flip the same IsLogReading flag that UserControl_Loaded sets for
            // reading type 1.
            Model.IsLogReading = false;
        }

         private void rbtnLGR_Click(object sender, RoutedEventArgs e)
        {
            Model.IsLogReading = true;
        }
        #endregion
    }
}
