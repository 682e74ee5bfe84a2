/*
 * A WPF quick-entry screen for a loss: the screen edits log detail rows and moisture-mapping (MM)
 * rows grouped by trips, through a QEModel that is built in UserControl_Loaded and set as the
 * DataContext. Click handlers find the row a button or text box belongs to by comparing its Tag
 * with an item's SlNo or UniqueId, make that item current on the model, and then call a model
 * method or open a popup. Most popups are paired with brdBlock, which is made visible when they
 * open and collapsed when they close. PreviewKeyDown replaces the list views' own arrow, Tab and
 * Enter movement with code that hops between text box cells and calls SaveCurrentRecord when focus
 * leaves a row. Model is null until Loaded has run, so every handler that uses it depends on that
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenveTo.Common;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.DataUtil.Data;
using ZenveTo.RuleEngine;
using PADViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ZenveTo.Common.Utils;
using Microsoft.Windows.Controls;
using WPFWindow;
using System.Windows.Input;
using System.Windows.Media;

namespace PAD.Loss
{
    public partial class ucLossQuickEntry : System.Windows.Controls.UserControl, PAD.Mitigation.ILoss, IUpdateStatus, IUpdateAlert
    {
        /// <summary>
        /// Backing field for ParentListviewName. It is rewritten with the list view's Name on every
        /// key press in a list, and the focus helpers read it to apply the extra MM-row skipping
        /// only in lstMMDetails.
        /// </summary>
        private string _parentlistview;
        /// <summary>
        /// Holds the material name text box that most recently got focus, as set by
        /// txtMatName_GotFocus.
        /// </summary>
        TextBox txt;
        public ucLossQuickEntry()
        {
            // The XAML resources must exist before the shared style dictionary is merged on top of
            // them.
            InitializeComponent();

            // The colour properties below read keys such as "FloorBackground" through Resources,
            // so they also find values that come from this merged dictionary; when no dictionary
            // is returned, those lookups fall back to the defaults.
            ResourceDictionary resourceDictionary = PAD.DataAccessors.Utils.GetStyleResource();
            if (resourceDictionary != null) Resources.MergedDictionaries.Add(resourceDictionary);
        }

        /// <summary>
        /// Stays null until UserControl_Loaded builds it. Only UserControl_Unloaded checks it for
        /// null; the other handlers assume Loaded succeeded.
        /// </summary>
        PADViewModel.QEModel Model { get; set; }

        // readonly property to avoid casting exception
        public System.Drawing.Color FloorBackground
        {
            get
            {
                // A missing key yields null, and unboxing null to the Color struct throws, as does
                // a value of another type; either failure returns White instead.
                try
                { return (System.Drawing.Color)Resources["FloorBackground"]; }
                catch
                { return System.Drawing.Color.White; }
            }
        }
        /// <summary>
        /// Same lookup for the "FloorCeiling" key, falling back to Silver when the key is missing
        /// or the value is not a System.Drawing.Color.
        /// </summary>
        public System.Drawing.Color FloorNCeilingColor
        {
            get
            {
                try
                { return (System.Drawing.Color)Resources["FloorCeiling"]; }
                catch
                { return System.Drawing.Color.Silver; }
            }
        }
        /// <summary>
        /// Same lookup for the "FloorWall" key, falling back to LightBlue.
        /// </summary>
        public System.Drawing.Color WallColor
        {
            get
            {
                try
                { return (System.Drawing.Color)Resources["FloorWall"]; }
                catch
                { return System.Drawing.Color.LightBlue; }
            }
        }

        /// <summary>
        /// Builds and wires the model once the control is in the visual tree. Loss and the optional
        /// LicenceException callback must be assigned before this runs, because both are read here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           LogExtensions.LogThis("ucLossQuickLinks loaded called");

            //Set the licence login value

            if (LicenceException != null)
                   LicenceException(PredictADry.BizLogic.Services.LicenceOptions.Mitigation, PAD.DataAccessors.Utils.IsMitigationInstalled);

            try
            {
                // The three colours come from the properties above, so they are already resolved
                // to their fallbacks when the resources lack them.
                PADViewModel.QEModel quickLinksModel = new QEModel(Loss, PAD.DataAccessors.PADDataManager.DataUtil, FloorBackground, FloorNCeilingColor, WallColor, PAD.DataAccessors.PADDataManager.GetDefaultDateTime);
                quickLinksModel.UIDispatcher = base.Dispatcher;
                quickLinksModel.MessageInvoker = OnInvokeMessage;
                // Subscribing before LoadInitialData lets any WaitCursor change raised while
                // loading reach omodel_PropertyChanged and toggle the busy overlay.
                quickLinksModel.PropertyChanged += omodel_PropertyChanged;
                // The model becomes the DataContext before loading, so bindings pick up the data
                // as LoadInitialData fills it.
                base.DataContext = quickLinksModel;
                this.Model = quickLinksModel;
                Model.LoadInitialData();
                // LayoutUpdater is assigned only after LoadInitialData has returned, so the model
                // can only use it from that point on.
                Model.LayoutUpdater = lstLogDetails.UpdateLayout;
                // Brings the model's current trip into view in the trips list after the data is
                // loaded.
                lstTrips.ScrollIntoView(Model.CurrentTrip);

                Model.Areas = null;
            }
            catch (Exception ex)
            {
                // A failure is only logged. If the QEModel constructor threw, Model stays null,
                // and the other handlers will then fail inside their own catch blocks or throw.
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Reacts only to "WaitCursor". Every other property change is ignored here and left to the
        /// bindings.
        /// </summary>
        void omodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Check for property name
            if (e.PropertyName.Equals("WaitCursor"))
            {
                QEModel model = sender as QEModel;
                // Walks up the visual tree to the hosting home window, which owns the cpb progress
                // indicator and the modal background.
                wndHome parentWindow = PAD.DataAccessors.Utils.TryFindParent<wndHome>(this);
                // The progress indicator and the modal background are always shown or hidden
                // together. InvalidateVisual asks WPF to redraw the indicator immediately.
                if (model.WaitCursor)
                {
                    parentWindow.cpb.Visibility = Visibility.Visible;
                    parentWindow.ModalCalculatorBackground.Visibility = Visibility.Visible;
                    parentWindow.cpb.InvalidateVisual();
                }
                else
                {
                    parentWindow.cpb.Visibility = Visibility.Collapsed;
                    parentWindow.ModalCalculatorBackground.Visibility = Visibility.Collapsed;
                    parentWindow.cpb.InvalidateVisual();
                }
            }
        }


        /// <summary>
        /// Called once from UserControl_Loaded with the Mitigation licence option and whether
        /// mitigation is installed; it is skipped when unassigned.
        /// </summary>
        public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }

        /// <summary>
        /// The loss the model is built for. It is read once in UserControl_Loaded, so changing it
        /// later has no effect on an already loaded model.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        public event PAD.Mitigation.InvokeMessageDelegate InvokeMessage;
        /// <summary>
        /// Raises InvokeMessage when it has subscribers. The same method is handed to the model as
        /// MessageInvoker, so model messages and this control's errors reach listeners by one
        /// route.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null) InvokeMessage(message, sensitivity);
        }

        public Action UpdateWorkflowStatus { get; set; }
        /// <summary>
        /// Invokes the UpdateWorkflowStatus callback only when one is assigned.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
        }


        public ucLossExplorer LossModule { get; set; }

        /// <summary>
        /// Called with "MOISTUREMAP" from OpenMoistureMapping. It is not null-checked there, so it
        /// must be assigned before the moisture-map invoker fires.
        /// </summary>
        public Action<string> LoadContentMethod { get; set; }

        #region IUpdateStatus implementation
        /// <summary>
        /// Dirty when either the psychrometric flag or the moisture flag is set. Assigning a value
        /// writes that same value to both flags, so false clears the whole state.
        /// </summary>
        public bool IsStatusDirty
        {
            get { return (Model.IsPsychrometricDirty || Model.IsMoistureDirty); }
            set
            {
                Model.IsMoistureDirty =
                    Model.IsPsychrometricDirty = value;
            }
        }
        /// <summary>
        /// Maps the two dirty flags to an update kind: both set gives MoistureAndPsych, one set
        /// gives Psychrometric or Moisture, and neither set falls through to RoomName.
        /// </summary>
        public UpdateType Type
        {
            get
            {
                // We have reached a state when one or more data element have been updated. Fetch the criteria for the same
                if (Model.IsPsychrometricDirty && Model.IsMoistureDirty) return PADViewModel.UpdateType.MoistureAndPsych;
                else if (Model.IsPsychrometricDirty) return PADViewModel.UpdateType.Psychrometric;
                else if (Model.IsMoistureDirty) return PADViewModel.UpdateType.Moisture;
                else return UpdateType.RoomName;
            }
        }
        #endregion

        /// <summary>
        /// Creates a trip only when the model has a non-empty selected date-time. Otherwise, or on
        /// any exception, the add-trip popup and brdBlock stay up.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            // Create a new trip
            try
            {
                string sDate = Model.SelectedDateTime;
                if (!string.IsNullOrEmpty(sDate))
                {
                    Model.CreateNewTrip(sDate);
                    pupAddNewTrip.IsOpen = false;
                    brdBlock.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }

        /// <summary>
        /// The button's Tag carries the row's SlNo. The first log detail whose SlNo text equals the
        /// Tag becomes CurLogDetail before the model copies it into a new record.
        /// </summary>
        private void tbtnAddNewRec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copy the same record
                ToggleButton tb = sender as ToggleButton;
                if (tb.Tag != null)
                {
                    string strId = tb.Tag.ToString();
                    // The match is a string comparison of SlNo.ToString() against the Tag text; a
                    // Tag with no match leaves CurLogDetail null.
                    var item = Model.AllLogDetails.FirstOrDefault(item1 => item1.SlNo.ToString().Equals(strId));
                    Model.CurLogDetail = item;
                    Model.PopulateSameTripRecord();
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the note popup for the row named by the Tag. A read-only saved note is shown when
        /// none is pending, and an editor with an Add button when one is.
        /// </summary>
        private void tbtnNotepending_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton tb = sender as ToggleButton;
                if (tb.Tag != null)
                {
                    string strId = tb.Tag.ToString();
                    var item = Model.AllLogDetails.FirstOrDefault(item1 => item1.SlNo.ToString().Equals(strId));
                    Model.CurLogDetail = item;
                    // The controls are reset first so nothing from the previously opened row
                    // lingers in the popup.
                    txtNoteAdd.IsReadOnly = false;
                    txtNoteAdd.Text = String.Empty;
                    txtNote.Message = String.Empty;
                    txtNote.Text = String.Empty;
                    txtAlerts.Text = String.Empty;
                    btnNoteAdd.Visibility = Visibility.Visible;
                    // A row with no pending note shows its stored Note in read-only txtNoteAdd and
                    // hides both the editor and the Add button.
                    if (!item.IsNotePending)
                    {
                        txtNoteAdd.IsReadOnly = true;
                        txtNoteAdd.Text = item.Note;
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

                    // When alert text exists it is shown with a fixed prefix, for example
                    // "Alert(s)  : High RH" for an AlertNoteText of "High RH".
                    if (!String.IsNullOrEmpty(item.AlertNoteText))
                        txtAlerts.Text = String.Format("{0} : {1}", "Alert(s) ", item.AlertNoteText);

                    pupNote.IsOpen = true;
                    brdBlock.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }
        #region "  Notes  "
        /// <summary>
        /// Saves the typed note for CurLogDetail. With empty text nothing happens and the popup
        /// stays open.
        /// </summary>
        private void btnNoteAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.CurLogDetail != null && !string.IsNullOrEmpty(txtNoteAdd.Text))
                {
                    var item = Model.CurLogDetail;
                    // Without a DetailId the note is not stored, but the popup is still closed
                    // below.
                    if (item != null && !String.IsNullOrEmpty(item.DetailId))
                    {
                        // The comment is stored against the detail id, the row's alert type and
                        // the loss's GlobalId. The row then takes the note and drops its pending
                        // flag, and refreshing the view redraws the list with the new state.
                        var comment = Model.PADDataManager.CommonDataUtils.AddComment(item.DetailId, item.AlertTypeText, Model.CurrentLoss.GlobalId, txtNoteAdd.Text);
                        Model.CurLogDetail.Note = txtNoteAdd.Text;
                        Model.CurLogDetail.IsNotePending = false;
                        Model.AllLogDetailsView.Refresh();
                        txtNoteAdd.Text = string.Empty;
                    }
                    pupNote.IsOpen = false;
                    brdBlock.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Errors are both logged and sent to InvokeMessage listeners as Error messages;
                // the popup is left open.
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex.Message, PAD.Mitigation.MessageSensitivity.Error);
            }
        }

        private void btnCancelNote_Click(object sender, RoutedEventArgs e)
        {
            pupNote.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// Marks the cell being edited with a coral background and selects all of its text, so
        /// typing replaces the old value.
        /// </summary>
        private void txtTemp_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txtTemp = sender as TextBox;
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
                // Restores the normal cell background after editing. Freezing the brush makes it
                // immutable, which lets WPF share it without change tracking.
                BrushConverter bc = new BrushConverter();
                Brush b = (Brush)bc.ConvertFrom("#C1D5DB");
                b.Freeze();
                txtTemp.Background = b;
            }
            catch { }
        }

        /// <summary>
        /// Moves the current trip to the date from dpupdDate and the hour and minute from
        /// dpupdTime, then pushes that time to the trip's readings and MM readings.
        /// </summary>
        private void btnUpdateTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.CurrentTrip != null)
                {
                    string selTime = DateTime.Now.ToString();
                    var time = DateTime.Now;
                    var datePart = DateTime.Now;
                    // These casts throw when a picker has no value; the catch swallows the error
                    // and leaves the popup open with nothing changed.
                    datePart = (DateTime)dpupdDate.SelectedDate;
                    time = (DateTime)dpupdTime.SelectedDateTime;
                    // Seconds are dropped. For example, a date of 5 March and a time of 14:37:22
                    // give 5 March 14:37:00. The result is a culture-formatted string that
                    // Convert.ToDateTime parses back under the same culture.
                    selTime = datePart.Date.Add(new TimeSpan(time.Hour, time.Minute, 0)).ToString();
                    // The old MinDate is kept in the fixed "MM/dd/yyyy hh:mm tt" form before it is
                    // overwritten.
                    Model.CurrentTrip.PrevMindate = Model.CurrentTrip.MinDate.ToString("MM/dd/yyyy hh:mm tt");
                    Model.CurrentTrip.MinDate = Convert.ToDateTime(selTime);
                    Model.TripsView.Refresh();
                    // IsUpdatedRec is true only for the span of the two update calls and is reset
                    // straight after them.
                    Model.IsUpdatedRec = true;
                    Model.UpdateReadingDateTime(selTime, Model.CurrentTrip.TripDay.ToString());
                    Model.UpdateMMDateTime(selTime, Model.CurrentTrip.TripDay.ToString());
                    Model.IsUpdatedRec = false;
                    pupUpdateTripTime.IsOpen = false;
                    brdBlock.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }
        /// <summary>
        /// Handles Tab and Right. It first tries to move one cell right; only when that fails, at
        /// the end of a row, does it work out where the next row's first input cell is.
        /// </summary>
        private void MoveFocusNext(UIElement uie, UIElement sender)
        {
            //'HACK' :: Sending an extra key stroke, so that the component will remain removed
            //without this, if you move focus by tab key, the tab order is getting hidden.. There is no clue why!, so we overcome this by removing
            //then sending a Right key strokes to the destination component. Same, for other movement too!
            if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
            {
                //here we make sure we are fetching the cell, even if it crossed the line.
                //Before Next Traversal we retain the current logdetailrow number if any

                UIElement preUie = (UIElement)Keyboard.FocusedElement;

                // MoveFocus returns only a bool and shifts keyboard focus itself, so after each
                // move the element is read back from Keyboard.FocusedElement.
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                uie = (UIElement)Keyboard.FocusedElement;



                TextBox txt1 = uie as TextBox;




                //if next element is txtbox, we don't have to check before save.. so save directly in the else part
                if (txt1 == null)
                {
                    TextBox pretxt = preUie as TextBox;
                    if (pretxt != null)
                        SaveCurrentRecord(pretxt.Tag.ToString());
                    uie = preUie;


                    //We are restoring the movement to the first available cell of the next row
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;


                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    // In the MM list, when the cell reached already holds non-blank text after
                    // trimming, focus skips two more elements.
                    if (ParentListviewName.Equals("lstMMDetails"))
                    {
                        txt1 = uie as TextBox;
                        if (txt1 != null)
                        {
                            if (txt1.Text.Trim().Length > 0)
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
        /// Handles Enter and Down outside the MM list. When a cell to the right exists, the key
        /// simply moves right. Otherwise the row of the cell being left is saved whenever that cell
        /// is a text box, and focus then goes Down plus three Next steps to the next row's first
        /// cell.
        /// </summary>
        private void MoveFocusNextLine(UIElement uie, UIElement sender)
        {
            //'HACK' :: Sending an extra key stroke, so that the component 
            //will remain removed
            //without this, if you move focus by tab key, the tab order is 
            //getting hidden.. There is no clue why!, so we overcome this by 
            //removing
            //then sending a Right key strokes to the destination component. 
            //Same, for other movement too!
            try
            {
                if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
                {
                    //here we make sure we are fetching the cell, even if it crossed the line.
                    //Before Next Traversal we retain the current logdetailrow number if any

                    UIElement preUie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                    uie = (UIElement)Keyboard.FocusedElement;


                    TextBox pretxt = preUie as TextBox;
                    if (pretxt != null)
                        SaveCurrentRecord(pretxt.Tag.ToString());



                    uie = preUie;



                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    uie = (UIElement)Keyboard.FocusedElement;



                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                }
            }
            catch { }
        }
        /// <summary>
        /// The MM-list version of MoveFocusNextLine. After reaching the next row it skips two more
        /// elements when the cell reached has text. Unlike MoveFocusNext, this check does not trim,
        /// so a cell holding only spaces also triggers the skip.
        /// </summary>
        private void MoveFocusNextLineForMM(UIElement uie, UIElement sender)
        {
            //'HACK' :: Sending an extra key stroke, so that the component will remain removed
            //without this, if you move focus by tab key, the tab order is getting hidden.. There is no clue why!, so we overcome this by removing
            //then sending a Right key strokes to the destination component. Same, for other movement too!
            try
            {
                if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right)))
                {
                    //here we make sure we are fetching the cell, even if it crossed the line.
                    //Before Next Traversal we retain the current logdetailrow number if any

                    UIElement preUie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                    uie = (UIElement)Keyboard.FocusedElement;


                    TextBox pretxt = preUie as TextBox;
                    if (pretxt != null)
                        SaveCurrentRecord(pretxt.Tag.ToString());



                    uie = preUie;


                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    uie = (UIElement)Keyboard.FocusedElement;



                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    uie = (UIElement)Keyboard.FocusedElement;

                    TextBox txt1 = uie as TextBox;
                    if (txt1 != null)
                    {
                        if (txt1.Text.Length > 0)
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
        /// Handles Up. When a cell to the right exists, it moves right instead. Otherwise it goes
        /// up a row and to that row's first text box, then takes a Next from the element Up landed
        /// on and goes to the first text box again.
        /// </summary>
        private void MoveFocusPreviousLine(UIElement uie, UIElement sender)
        {
            //'HACK' :: Sending an extra key stroke, so that the component will remain removed
            //without this, if you move focus by tab key, the tab order is getting hidden.. There is no clue why!, so we overcome this by removing
            //then sending a Right key strokes to the destination component. Same, for other movement too!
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
        /// Handles Left and Shift+Tab: one cell left, or at the start of a row, Previous to the
        /// prior element followed by a walk to the last text box of that row.
        /// </summary>
        private void MoveFocusPrevious(UIElement uie, UIElement sender)
        {
            //'HACK' :: Sending an extra key stroke, so that the component will remain removed
            //without this, if you move focus by tab key, the tab order is getting hidden.. There is no clue why!, so we overcome this by removing
            //then sending a Right key strokes to the destination component. Same, for other movement too!
            if (!uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left)))
            {
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                uie = (UIElement)Keyboard.FocusedElement;
                MoveFocusToLast(uie, sender);
            }
        }

        /// <summary>
        /// Steps right until a move fails. If a step lands on a non-TextBox, it steps back left
        /// once and stops. For example, three text boxes followed by a button end on the third text
        /// box.
        /// </summary>
        private void MoveFocusToLast(UIElement uie, UIElement sender)
        {
            bool isTrue = false;
            while (!isTrue)
            {
                isTrue = !uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                uie = (UIElement)Keyboard.FocusedElement;
                if (!(uie is TextBox))
                {
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                    return;
                }
            }

        }

        /// <summary>
        /// Mirror of MoveFocusToLast: steps left until a move fails, or steps back right once after
        /// landing on a non-TextBox, ending on the row's first text box.
        /// </summary>
        private void MoveFocusToFirst(UIElement uie, UIElement sender)
        {

            bool isTrue = false;
            while (!isTrue)
            {
                isTrue = !uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                uie = (UIElement)Keyboard.FocusedElement;
                if (!(uie is TextBox))
                {
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                    return;
                }
            }
        }

        public string ParentListviewName
        {
            get
            {
                return _parentlistview;
            }
            set
            {
                _parentlistview = value;
            }
        }



        /// <summary>
        /// This runs as a Preview handler, ahead of the ListView's own key handling. Setting
        /// Handled on the keys it manages suppresses the built-in navigation. Alt combinations
        /// (Key.System) and any key with no focused source element pass through untouched.
        /// </summary>
        private void lstLogDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ListView lv = sender as ListView;
            ParentListviewName = lv.Name;
            UIElement uie = e.OriginalSource as UIElement;

            if (e.Key == Key.System)
            {
                //do nothing
            }
            else if (((e.Key == Key.Tab) && ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) || e.Key == Key.Right) && (uie != null))
            {
                MoveFocusNext(uie, (UIElement)sender);
                e.Handled = true;
            }
            else if ((e.Key == Key.Return || e.Key == Key.Down) && (uie != null))
            {
                // Enter and Down take the MM-specific variant only in the list named
                // "lstMMDetails"; every other list uses MoveFocusNextLine.
                if (ParentListviewName.Equals("lstMMDetails"))
                {
                    MoveFocusNextLineForMM(uie, (UIElement)sender);
                    e.Handled = true;
                }
                else
                {
                    MoveFocusNextLine(uie, (UIElement)sender);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up && (uie != null))
            {
                MoveFocusPreviousLine(uie, (UIElement)sender);
                e.Handled = true;
            }
            else if (e.Key == Key.Left && (uie != null))
            {
                MoveFocusPrevious(uie, (UIElement)sender);
                e.Handled = true;
            }
            else if (((e.Key == Key.Tab) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) && (uie != null)))
            {
                MoveFocusPrevious(uie, (UIElement)sender);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Saves one edited row, found by the id text taken from a Tag. It does nothing when
        /// auto-save is off, and saves only rows flagged IsChecked.
        /// </summary>
        private void SaveCurrentRecord(string slno)
        {
            try
            {
                if (!Model.IsAutoSaveOn)
                    return;
                // Find the item that has the edited field
                var item = Model.AllLogDetails.FirstOrDefault(item1 => item1.SlNo.ToString().Equals(slno));
                if (item != null)
                {
                    if (item.IsChecked)
                    {
                        // Only the exact text "0" blocks the save; a value such as "0.0" is still
                        // saved.
                        if (item.RelativeHumidity == "0")
                            return;

                        Model.SaveCurrentLogDetails(item);
                        Model.PopulateExceptions(item);
                        // Clearing IsChecked after the save means that leaving the same row again
                        // does not save it a second time.
                        item.IsChecked = false;
                    }
                }
                else
                {
                    //If not logdetailitem then mmdetail item
                    var mitem = Model.AllMMDetails.FirstOrDefault(mitem1 => mitem1.UniqueId.ToString().Equals(slno));
                    if (mitem != null)
                    {
                        if (mitem.IsChecked)
                        {
                            if (mitem.Reading == "0")
                                return;

                            Model.SaveMMReadingDataQuickEntry(mitem);

                            // Unlike a log detail, an MM save recomputes the exceptions for all MM
                            // items rather than for the one row.
                            Model.PopulateAllMMExceptions();
                            mitem.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                OnInvokeMessage(ex.Message, PAD.Mitigation.MessageSensitivity.Error);
            }
        }
        /// <summary>
        /// Mirrors the description box's text into txtNoteAdd, which is the text that
        /// btnNoteAdd_Click saves.
        /// </summary>
        private void txtNote_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox ctl = sender as ucDescriptionBox;
                txtNoteAdd.Text = ctl.GetText();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        #region Material List Popup

        private void btnMatCancel_Click(object sender, RoutedEventArgs e)
        {
            pupMatList.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Applies the picked material and then clears the selection so that the same material can
        /// be picked again. Setting -1 raises this handler again with nothing selected;
        /// SelectMaterial's catch absorbs the resulting null, and the close lines just repeat.
        /// </summary>
        private void lstMatList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SelectMaterial();
            lstMatList.SelectedIndex = -1;
            pupMatList.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Copies the picked material's id, name, unit and quantity onto CurMMDetail, with the
        /// quantity stored as the EMC text. CurMMDetail must already be chosen by tbtnMatName_Click
        /// or txtMatName_GotFocus.
        /// </summary>
        private void SelectMaterial()
        {
            try
            {
                MaterialItem mitem = lstMatList.SelectedItem as MaterialItem;
               
                MMDetailItem dtl = this.Model.CurMMDetail;
                dtl.CONTENT_ID_NB =  Convert.ToInt64(mitem.MaterialId);
                dtl.MAT_NM = mitem.Name;
                dtl.MAT_UNIT = mitem.Unit;
                dtl.EMC = mitem.Quantity.ToString();
            }
            catch { }
        }
        #endregion

        private void txtAreaName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        { }

        /// <summary>
        /// Makes the tagged MM row current, loads the walls for its area and level, and opens the
        /// add-new popup at the mouse position. btnAddNewReading_Click and btnAddNewPoint_Click
        /// then act on that same CurMMDetail.
        /// </summary>
        private void tbtnAddNewRecMM_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Copy the same record
                ToggleButton tb = sender as ToggleButton;
                if (tb.Tag != null)
                {
                    string strId = tb.Tag.ToString();
                    Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault(item => item.UniqueId.ToString().Equals(strId));
                    Model.Walls = Model.LoadFloorObjects(Model.CurMMDetail.AREAID, Model.CurMMDetail.LEVELID);
                    pupAddNew.PlacementTarget = tb;
                    this.pupAddNew.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    pupAddNew.IsOpen = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Prefills the update-time pickers with the selected trip's MinDate. A cleared selection
        /// throws on the null trip, and the catch leaves the pickers as they were.
        /// </summary>
        private void lstTrips_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                TripDataItem trip = this.lstTrips.SelectedItem as TripDataItem;
                this.dpupdDate.SelectedDate = trip.MinDate;
                this.dpupdTime.SelectedDateTime = trip.MinDate;

            }
            catch { }
        }

        /// <summary>
        /// Autocompletes the material name from the model's material list on key up.
        /// </summary>
        private void txtAreaName_PreviewKeyUp(object sender, KeyEventArgs e)
        {


            try
            {
                TextBox txtMat = sender as TextBox;
                string s = txtMat.Text;


                // Backspace and Delete skip completion so the user can erase text without it being
                // filled back in.
                if (e.Key == Key.Back || e.Key == Key.Delete)
                    return;


                // Completion runs only for non-empty text whose caret is not at the start.
                if (s.Length > 0 && txtMat.SelectionStart != 0)
                {

                    // Picks the first material whose name starts with the typed text, ignoring
                    // case; for example, "dr" matches a material named "Drywall". With no match
                    // CurrentMat becomes null, the next line throws, and the catch leaves the row
                    // unchanged.
                    Model.CurrentMat = Model.MatList.FirstOrDefault(em => em.Name.ToLower().StartsWith(txtMat.Text.ToLower()));

                    Model.CurMMDetail.CONTENT_ID_NB = Convert.ToInt64(Model.CurrentMat.MaterialId);
                    Model.CurMMDetail.MAT_NM = Model.CurrentMat.Name;
                    Model.CurMMDetail.MAT_UNIT = Model.CurrentMat.Unit;
                    Model.CurMMDetail.EMC = Model.CurrentMat.Quantity.ToString();
                    // The caret goes back to the end of the typed prefix and up to 50 characters
                    // after it are selected, so any completed remainder is highlighted and
                    // replaced by further typing.
                    txtMat.SelectionStart = s.Length;
                    txtMat.SelectionLength = 50;
                }
            }
            catch { }


        }

        /// <summary>
        /// Makes the tagged MM row current and opens the material list popup for it.
        /// </summary>
        private void tbtnMatName_Click(object sender, RoutedEventArgs e)
        {

            ToggleButton tb = sender as ToggleButton;
            string strId = tb.Tag.ToString();
            Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault(item => item.UniqueId.ToString().Equals(strId));
            pupMatList.IsOpen = true;
        }

        /// <summary>
        /// Focusing a material cell makes its MM row current, so that both autocompletion and the
        /// material list write to that row.
        /// </summary>
        private void txtMatName_GotFocus(object sender, RoutedEventArgs e)
        {
            txt = sender as TextBox;
            string strId = txt.Tag.ToString();
            Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault(item => item.UniqueId.ToString().Equals(strId));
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
            // The message names the current trip through its TripDayText.
            this.tbUpdateTripTimeMsg.Text = string.Format("Change data entry time for {0}", this.Model.CurrentTrip.TripDayText);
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
            pupAddNewTrip.IsOpen = false;
            brdBlock.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// When auto-save is off and any log or MM row is still flagged IsChecked, the user is
        /// asked whether to save. Anything other than an explicit yes leaves those edits unsaved by
        /// this control.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;
            if (Model.IsAutoSaveOn == false)
            {
                bool isQuickEntryChecked = false;
                isQuickEntryChecked = Model.AllLogDetails.Any(item => item.IsChecked == true);
                bool isMmChecked = false;
                isMmChecked = Model.AllMMDetails.Any(item => item.IsChecked == true);
                if (isQuickEntryChecked || isMmChecked)
                {
                    bool? blnResult = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                    if (blnResult.HasValue && blnResult.Value)
                    {
                        Model.SaveAllQuickEntryDetails();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the edited text straight into the bound row's DatePart, then pushes the binding
        /// so the source is updated as well.
        /// </summary>
        private void txtDatePart_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            BindingExpression exp = txt.GetBindingExpression(TextBox.TextProperty);
            global::PADViewModel.LogDetailItem item = exp.DataItem as global::PADViewModel.LogDetailItem;
            item.DatePart = txt.Text;
            exp.UpdateSource();
        }

        /// <summary>
        /// Same as txtDatePart_LostFocus, but for the log row's TimePart.
        /// </summary>
        private void txtTime_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            BindingExpression exp = txt.GetBindingExpression(TextBox.TextProperty);
            global::PADViewModel.LogDetailItem item = exp.DataItem as global::PADViewModel.LogDetailItem;
            item.TimePart = txt.Text;
            exp.UpdateSource();
        }

        /// <summary>
        /// Same pattern for an MM row's TimePart.
        /// </summary>
        private void txtTimeMM_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            BindingExpression exp = txt.GetBindingExpression(TextBox.TextProperty);
            global::PADViewModel.MMDetailItem item = exp.DataItem as global::PADViewModel.MMDetailItem;
            item.TimePart = txt.Text;
            exp.UpdateSource();
        }

        /// <summary>
        /// Same pattern for an MM row's DatePart.
        /// </summary>
        private void txtDatePartMM_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            BindingExpression exp = txt.GetBindingExpression(TextBox.TextProperty);
            global::PADViewModel.MMDetailItem item = exp.DataItem as global::PADViewModel.MMDetailItem;
            item.DatePart = txt.Text;
            exp.UpdateSource();
        }

        /// <summary>
        /// Asks the model for a same-trip reading based on CurMMDetail, then closes the add-new
        /// popup. On failure the popup stays open.
        /// </summary>
        private void btnAddNewReading_Click(object sender, RoutedEventArgs e)
        {


            try
            {
                Model.PopulateSameTripRecordMM(Model.CurMMDetail);
                pupAddNew.IsOpen = false;

            }
            catch { }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pupAddNew.IsOpen = false;

        }

        /// <summary>
        /// Asks the model for a new point reading from CurMMDetail; the popup closes only when that
        /// call succeeds.
        /// </summary>
        private void btnAddNewPoint_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                Model.CreateNewPointReadingMM(Model.CurMMDetail);
                pupAddNew.IsOpen = false;

            }
            catch { }

        }

        #region Quick Links to Alternate Views
        /// <summary>
        /// Opens the Main editor view on the hosting home window, and does nothing when the control
        /// is not inside one.
        /// </summary>
        private void btnAlternate_Click(object sender, RoutedEventArgs e)
        {
            wndHome home = PAD.DataAccessors.Utils.TryFindParent<wndHome>(this);
            if (home != null)
            {
                home.OpenAlternateView(EditorView.Main);
            }
        }
        #endregion

        /// <summary>
        /// Opens the moisture-map popup for the area whose id is in the button's Tag. The invoker
        /// is registered and the map control is hosted before OnAreaChange runs, so the map is
        /// already in place when the area changes.
        /// </summary>
        private void tbtnMMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                pupMMap.IsOpen = true;
                Action<object, MMEventArgs> _generateMoistureMap = new Action<object, MMEventArgs>(OpenMoistureMapping);
                Model.CurrentMoistureMappingInvoker = _generateMoistureMap;

                moistureMapContainer.Child = Model.MoistureMappingUtil.MoistureMapControl;

                ToggleButton tb = sender as ToggleButton;
                string strId = tb.Tag.ToString();
                Model.CurrentMMArea = new global::PredictADry.BizLogic.Area(strId, this.Model.PADDataManager.DBFactory);
                Model.OnAreaChange();

            }
            catch { }
        }

        private void btnMMpopupclose_Click(object sender, RoutedEventArgs e)
        {
            pupMMap.IsOpen = false;
        }
        /// <summary>
        /// Ignores its arguments and asks the host to load the "MOISTUREMAP" content.
        /// </summary>
        private void OpenMoistureMapping(object obj, MMEventArgs eargs)
        {
            LoadContentMethod("MOISTUREMAP");
        }

        private void tbtnUnitName_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Clicking the unit cell toggles it: "%" becomes "Pts", and any other text becomes "%".
        /// The row is then flagged and saved, which happens only when auto-save is on and its
        /// Reading is not "0".
        /// </summary>
        private void txtUnitName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBox toggle = sender as TextBox;
                var strId = toggle.Tag.ToString();

                Model.CurMMDetail = Model.AllMMDetails.FirstOrDefault(item => item.UniqueId.ToString().Equals(strId));
                Model.CurMMDetail.MAT_UNIT = toggle.Text.Equals("%") ? "Pts" : "%";
                Model.CurMMDetail.IsChecked = true;
                SaveCurrentRecord(strId);
            }
            catch { }
        }

        /// <summary>
        /// Selects the whole unit text on mouse up and gives the box focus.
        /// </summary>
        private void txtUnitName_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb.SelectionStart = 0;
            tb.SelectionLength = tb.Text.Length;
            tb.Focus();
        }

        /// <summary>
        /// After confirmation, writes the radio button's caption as the unit of every MM reading.
        /// Each point is loaded by its MOISTUREPOINTID and saved before its row is updated, so an
        /// exception part-way leaves the earlier points already saved.
        /// </summary>
        private void rbtnPts_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                RadioButton rb = sender as RadioButton;

                if (rb.IsChecked.GetValueOrDefault())
                {

                    bool? blnResult = wndMessageBox.Instance.ShowConfirm(this, "This will change the unit of all the existing moisture readings. Are you sure you want to continue?");
                    if (blnResult.HasValue && blnResult.Value)
                    {
                        foreach (var mitem in Model.AllMMDetails)
                        {
                            MoistureMappingPoint mmPoint = new MoistureMappingPoint(mitem.MOISTUREPOINTID, Model.PADDataManager.DBFactory);
                            mmPoint.MaterialUnit = rb.Content.ToString();
                            mmPoint.Save();
                            mitem.MAT_UNIT = rb.Content.ToString();

                        }
                        this.UpdateLayout();
                    }
                }
            }
            catch { }
        }
        private void rbtnPer_Click(object sender, RoutedEventArgs e)

        {
        }
        /// <summary>
        /// Plain flag backed by _isAreaLoaded, which starts false.
        /// </summary>
        public bool IsAreaLoaded
        {
            get
            {
                return _isAreaLoaded;
            }
            set
            {
                _isAreaLoaded = value;
            }
        }
        bool _isAreaLoaded = false;
        private void tbtnRoomName_Click(object sender, RoutedEventArgs e)
        {

        }


    }
}
