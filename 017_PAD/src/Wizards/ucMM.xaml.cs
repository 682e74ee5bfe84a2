/*
 * Drives a WPF user control that shows moisture readings for mapped points across drying trips,
 * lets the user type readings, and manages points, trips, meters, photos and a floating map. On
 * load it builds a QEModel from the Loss and the shared PADDataManager, makes it the DataContext,
 * and queues the first data load and map setup on the dispatcher. Nearly every handler after that
 * reads or changes state through that one Model. Editing a reading cell sets Model.IsMMDirty and
 * disables adding points and trips until SaveMMData or the discard button clears it, and the trip
 * editors refuse to open while it is set. Changes are written straight through business objects
 * such as MoistureMappingPoint, MoistureReading and TripTable, and each write is followed by Model
 * refresh calls so the bound lists reload; many handlers swallow exceptions, so a failure often
 * leaves the screen unchanged with no message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ZenveTo.MoistureMapping.Utils;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.AssetTracking.BizLogic;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PADViewModel;
using PADViewModel.Pictures;
using ZenveTo.FloorPlanner.DataUtil;
using WPFWindow;
using Microsoft.Windows.Controls;
using ZenveTo.FloorPlanner.DataUtil.Data;
using System.Text.RegularExpressions;

namespace PAD.Wizards
{
    using MoistureMappingManager = ZenveTo.MoistureMapping.Utils.MoistureMappingManager;

    /// <summary>
    /// Interaction logic for ucMM.xaml
    /// </summary>
    public partial class ucMM : UserControl, ILoss, IUpdateStatus, IUpdateAlert
    {
        #region Private Members

        /// <summary>
        /// Backing field for IsPageMove; the Previous and Next buttons set it, and
        /// txtReading_LostFocus clears it when focus leaves a reading box by user action rather
        /// than by keyboard navigation.
        /// </summary>
        private bool _ispagemove = false;
        /// <summary>
        /// Backing field for IsEnterPressed; txtReading_PreviewKeyDown sets it on every key press
        /// in a reading box, and lstReadings_ScrollChanged reads it together with IsPageMove.
        /// </summary>
        private bool _isenterpressed = false;
        /// <summary>
        /// Backing field for IsAutoMovement; true only while txtReading_PreviewKeyDown moves focus
        /// itself, so the GotFocus and LostFocus handlers can skip the work meant for focus changes
        /// made by the user.
        /// </summary>
        private bool _isAutoMovement = false;
        /// <summary>
        /// Created on first use by MMPicCtrl and then kept, so the photo control and its state
        /// survive between openings of the photo panel.
        /// </summary>
        private ucPicWizQE _mmPicCtrl = null;
        /// <summary>
        /// Created on first use by MMapCtrl; ShowMapWindow places this one instance into grdMM.
        /// </summary>
        private ucMMMap _mMapCtrl = null;
        /// <summary>
        /// Text of a reading box at the moment the user focused it; txtReading_TextChanged compares
        /// against it to detect edits and txtReading_LostFocus restores it when a value is out of
        /// the meter range.
        /// </summary>
        private string _originaltext = "";
        /// <summary>
        /// Starts true and tbtnCopy_Click sets it true again; tbtnPaste_Click copies records only
        /// while it is true.
        /// </summary>
        private bool _isInCopyMode = true;
        /// <summary>
        /// Created on first use by MMapCtrlSmall, which also attaches its own MMModel change
        /// handler.
        /// </summary>
        private ucMMMapSmall _mMapCtrlSmall = null;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Merges the shared style dictionary after InitializeComponent so the XAML resources exist
        /// first; the color properties below look up keys in this.Resources, which also searches
        /// merged dictionaries, so their values can come from that shared dictionary.
        /// </summary>
        public ucMM()
        {
            InitializeComponent();
            // add style resource dictionary to merged resource
            ResourceDictionary _styleResourceDictionary = Utils.GetStyleResource();
            // When Utils.GetStyleResource returns null the control runs on its own XAML resources,
            // and the color properties fall back to their defaults if a key is then missing.
            if (_styleResourceDictionary != null) this.Resources.MergedDictionaries.Add(_styleResourceDictionary);
        }
        #endregion Constructor

        #region Events

        /// <summary>
        /// Sets up the model each time the control is loaded: a new QEModel is built, wired to this
        /// control's callbacks, made the DataContext and stored in Model, and the heavy data load
        /// is queued to run after this handler returns.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this control as the current module UI in the shared data utility before
            // any model work, so shared code sees it even if a later step fails.
            PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModuleUI = sender;
            "ucLossQuickLinks loaded called".LogThis();

            // Reports the AdvDry licence option with whether mitigation is installed; skipped when
            // the host has not assigned the callback.
            if (LicenceException != null)
                LicenceException(LicenceOptions.AdvDry, Utils.IsMitigationInstalled);

            // The three color arguments are read through the properties below, which fall back to
            // White, Silver and LightBlue when the resources are missing or of the wrong type.
            QEModel qem = new QEModel(this.Loss, PADDataManager.DataUtil, FloorBackground, FloorNCeilingColor, WallColor, PADDataManager.GetDefaultDateTime);
            qem.UIDispatcher = this.Dispatcher;
            qem.MessageInvoker = new Action<string, MessageSensitivity>(OnInvokeMessage);
            // The delegate value is copied into the model here, so a later assignment to this
            // control's UpdateWorkflowStatus property does not reach this model instance; the host
            // has to set it before the control loads.
            qem.UpdateWorkflowStatus = UpdateWorkflowStatus;
            // Subscribed before WaitCursor is set on the next lines, so the busy overlay handler
            // already sees that first change.
            qem.PropertyChanged += omodel_PropertyChanged;
            this.DataContext = qem;

            Model = qem;
            // Turns on the busy overlay of the hosting window through omodel_PropertyChanged,
            // provided the model raises PropertyChanged for WaitCursor.
            Model.WaitCursor = true;
            //to show the time zione name of the loss
            if (!String.IsNullOrEmpty(this.Loss.TimeZone))
            {
                // Only written when the loss has a time zone; otherwise tbTimeZone keeps whatever
                // text the XAML gives it.
                tbTimeZone.Text = "Date timezone: " + this.Loss.TimeZone;
            }

            // Queued with BeginInvoke so it runs after the Loaded handler returns. ShowMapWindow
            // creates MMapCtrl, adds it to grdMM and makes cvMM visible, and the next line
            // collapses cvMM again, so the net effect is that the map control exists and is
            // subscribed to MMModel changes while the map itself stays hidden until a map button
            // shows it.
            this.Dispatcher.BeginInvoke(new Action(() =>
               {
                   Model.DisplayAllMMPRData();
                   ShowMapWindow();
                   cvMM.Visibility = System.Windows.Visibility.Collapsed;
               }), null);
        }

        /// <summary>
        /// Mirrors the model's WaitCursor flag onto the hosting wndHome: true shows its progress
        /// element and modal background, false collapses both. Any failure, such as no wndHome
        /// ancestor or a sender that is not a QEModel, is swallowed, so the overlay then simply
        /// does not change.
        /// </summary>
        private void omodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals("WaitCursor"))
                {
                    QEModel qem = sender as QEModel;
                    wndHome hm = Utils.TryFindParent<wndHome>(this);
                    if (qem.WaitCursor)
                    {
                        hm.cpb.Visibility = System.Windows.Visibility.Visible;
                        hm.ModalCalculatorBackground.Visibility = System.Windows.Visibility.Visible;
                        // Asks the progress element to redraw after its visibility changes.
                        hm.cpb.InvalidateVisual();
                    }
                    else
                    {
                        hm.cpb.Visibility = System.Windows.Visibility.Collapsed;
                        hm.ModalCalculatorBackground.Visibility = System.Windows.Visibility.Collapsed;
                        hm.cpb.InvalidateVisual();
                    }
                }
            }
            catch { }
        }
        #endregion Events 

        #region Properties
        /// <summary>
        /// The cast unboxes the resource value; a missing key gives null from the dictionary
        /// indexer and the unboxing throws, and a value of another type throws an invalid cast, so
        /// in both cases the catch returns White.
        /// </summary>
        public System.Drawing.Color FloorBackground
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)this.Resources["FloorBackground"];
                }
                catch
                {
                    return System.Drawing.Color.White;
                }
            }
        }

        /// <summary>
        /// Same lookup pattern as FloorBackground for the FloorCeiling key, falling back to Silver.
        /// </summary>
        public System.Drawing.Color FloorNCeilingColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)this.Resources["FloorCeiling"];
                }
                catch
                {
                    return System.Drawing.Color.Silver;
                }
            }
        }

        /// <summary>
        /// Same lookup pattern for the FloorWall key, falling back to LightBlue.
        /// </summary>
        public System.Drawing.Color WallColor
        {
            get
            {
                try
                {
                    return (System.Drawing.Color)this.Resources["FloorWall"];
                }
                catch
                {
                    return System.Drawing.Color.LightBlue;
                }
            }
        }

        /// <summary>
        /// Set by the host; UserControl_Loaded invokes it once per load with LicenceOptions.AdvDry
        /// and whether mitigation is installed.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        /// <summary>
        /// The loss whose data this control shows; it must be set before the control loads, because
        /// UserControl_Loaded passes it to the new QEModel and several handlers read its GlobalId.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        /// <summary>
        /// Raised through OnInvokeMessage for the status messages of this control and of the model,
        /// whose MessageInvoker points to that method; with no subscriber the message is dropped.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage;

        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        public Action UpdateWorkflowStatus { get; set; }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        public Action<string> LoadContentMethod { get; set; }

        /// <summary>
        /// Reads true when either the psychrometric or the moisture flag of the model is set, and
        /// the setter writes the same value to both. It needs Model, so it throws if used before
        /// the control has loaded.
        /// </summary>
        public bool IsStatusDirty
        {
            get
            {
                return Model.IsPsychrometricDirty || Model.IsMoistureDirty;
            }
            set
            {
                Model.IsMoistureDirty = Model.IsPsychrometricDirty = value;
            }
        }

        /// <summary>
        /// Combines the two dirty flags of the model: both set gives All, only psychrometric gives
        /// Psychrometric, only moisture gives Moisture, neither gives None.
        /// </summary>
        public UpdateType Type
        {
            get
            {
                if (Model.IsPsychrometricDirty && Model.IsMoistureDirty)
                    return UpdateType.All;
                else if (Model.IsPsychrometricDirty)
                    return UpdateType.Psychrometric;
                else if (Model.IsMoistureDirty)
                    return UpdateType.Moisture;
                else
                    return UpdateType.None;
            }
        }
        /// <summary>
        /// Holds the same QEModel instance as DataContext; each Loaded replaces it with a new one.
        /// </summary>
        private QEModel Model
        {
            get;
            set;
        }

        #endregion Properties

        /// <summary>
        /// Type-ahead for the material name box: on each key release other than Backspace or
        /// Delete, picks the first material whose name starts with the typed text, ignoring case,
        /// and selects the rest of the box.
        /// </summary>
        private void txtAreaName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtMat = sender as TextBox;
            try
            {
                string lookupValue = txtMat.Text;
                // Backspace and Delete are skipped so the user can remove characters without the
                // completion being put back at once.
                if (e.Key == Key.Back || e.Key == Key.Delete) return;
                // Nothing happens when the box is empty or the caret is at the start.
                if (lookupValue.Length > 0 && txtMat.SelectionStart != 0)
                {

                    // FirstOrDefault takes the first prefix match in MatList order; with no match
                    // CurrentMat becomes null.
                    Model.CurrentMat = Model.MatList.FirstOrDefault(em => em.Name.ToLower().StartsWith(txtMat.Text.ToLower()));
                    // Selects from the end of what was typed for up to 50 characters: typing "dry"
                    // with the box bound to "Drywall" highlights "wall", so the next keystroke
                    // replaces the suggested part.
                    txtMat.SelectionStart = lookupValue.Length;
                    txtMat.SelectionLength = 50;
                }
            }
            catch { }
        }
        /// <summary>
        /// Same type-ahead as txtAreaName_PreviewKeyUp, for the second material box.
        /// </summary>
        private void txtAreaName1_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtMat = sender as TextBox;
            try
            {
                string lookupValue = txtMat.Text;
                if (e.Key == Key.Back || e.Key == Key.Delete) return;
                if (lookupValue.Length > 0 && txtMat.SelectionStart != 0)
                {

                    Model.CurrentMat = Model.MatList.FirstOrDefault(em => em.Name.ToLower().StartsWith(txtMat.Text.ToLower()));
                    txtMat.SelectionStart = lookupValue.Length;
                    txtMat.SelectionLength = 50;
                }
            }
            catch { }
        }

        /// <summary>
        /// When the second material box loses focus, repeats the prefix lookup and, if a material
        /// matches, fills txtEMC1 with that material's Quantity; with no match the EMC box is left
        /// as it was.
        /// </summary>
        private void txtMatName1_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txtMat = sender as TextBox;
                string lookupValue = txtMat.Text;
                if (lookupValue.Length > 0 && txtMat.SelectionStart != 0)
                {
                    Model.CurrentMat = Model.MatList.FirstOrDefault(em => em.Name.ToLower().StartsWith(txtMat.Text.ToLower()));
                    if (Model.CurrentMat != null)
                    {
                        txtEMC1.Text = Model.CurrentMat.Quantity.ToString();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Same as txtMatName1_LostFocus, filling txtEMC for the add-point material box.
        /// </summary>
        private void txtMatName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txtMat = sender as TextBox;
                string lookupValue = txtMat.Text;
                if (lookupValue.Length > 0 && txtMat.SelectionStart != 0)
                {

                    Model.CurrentMat = Model.MatList.FirstOrDefault(em => em.Name.ToLower().StartsWith(txtMat.Text.ToLower()));
                    if (Model.CurrentMat != null)
                    {
                        txtEMC.Text = Model.CurrentMat.Quantity.ToString();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Maps the unit combo text to the unit code kept in the model: "Default" becomes
        /// "Selected", "Points" becomes "Pts", "Percentage" becomes "%", case ignored; any other
        /// text leaves CurrentUnit unchanged.
        /// </summary>
        private void cbUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbu = sender as ComboBox;

            switch (cbu.Text.ToString().ToUpper())
            {
                case "DEFAULT":
                    Model.CurrentUnit = "Selected";
                    break;
                case "POINTS":
                    Model.CurrentUnit = "Pts";
                    break;
                case "PERCENTAGE":
                    Model.CurrentUnit = "%";
                    break;

            }
        }

        /// <summary>
        /// Reloads the walls of the newly chosen area and, if the area has none, creates its
        /// moisture areas first and loads again.
        /// </summary>
        private void cmbAreas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Model.Walls = Model.LoadFloorObjects(Model.MMModel.CurrentArea.AreaId, Model.MMModel.CurrentArea.ParentId);
                Model.OnPropertyChanged("AllMWallsView");
                // An empty wall list leads to moisture area creation, but only when
                // MoistureMappingManager reports no moisture area yet and the Area record itself
                // has none; otherwise the reload just repeats the first query.
                if (Model.Walls.Count == 0)
                {
                    Area a = new Area(Model.MMModel.CurrentArea.AreaId, PADDataManager.DataUtil.DBFactory);
                    if (!MoistureMappingManager.IsMoistureAreaPresent)
                    {
                        MoistureMappingManager mm = new MoistureMappingManager();
                        mm.DBFactory = PADDataManager.DataUtil.DBFactory;
                        if (!a.HasMoistureAreas)
                        {
                            mm.CreateMoistureAreas(a.ParentId, a.AreaId);
                        }
                    }
                    Model.Walls = Model.LoadFloorObjects(Model.MMModel.CurrentArea.AreaId, Model.MMModel.CurrentArea.ParentId);
                    Model.OnPropertyChanged("AllMWallsView");
                    Model.OnPropertyChanged("Walls");
                }
                // The "ALL" pseudo-area, compared without regard to case, disables the annotate
                // and point map buttons; any real area enables them.
                if (Model.MMModel.CurrentArea.AreaName.ToUpper() == "ALL")
                {
                    btnPtAnnotate.IsEnabled = false;
                    tbtnPtMap.IsEnabled = false;
                }
                else
                {
                    btnPtAnnotate.IsEnabled = true;
                    tbtnPtMap.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies the material picked from the list: both EMC boxes get its Quantity, the picker
        /// popup closes, and both unit combos are set to the display name of the material's unit.
        /// </summary>
        private void lstMatList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtEMC.Text = Model.CurrentMat.Quantity.ToString();
                txtEMC1.Text = Model.CurrentMat.Quantity.ToString();
                tbtnMatName.IsChecked = false;
                pupMatList1.IsOpen = false;
                // CurrentUnit first takes the raw unit code, then the switch swaps it for the
                // display text: "Selected" becomes "Select", "Pts" becomes "Points", "%" becomes
                // "Percentage"; an unknown code is shown as it is.
                Model.CurrentUnit = Model.CurrentMat.Unit;

                switch (Model.CurrentMat.Unit)
                {
                    case "Selected":
                        Model.CurrentUnit = "Select";
                        break;
                    case "Pts":
                        Model.CurrentUnit = "Points";
                        break;
                    case "%":
                        Model.CurrentUnit = "Percentage";
                        break;

                }
                cbUnits.Text = Model.CurrentUnit;
                cbUnits1.Text = Model.CurrentUnit;
            }
            catch { }
        }

        private void btnMatCancel_Click(object sender, RoutedEventArgs e)
        {
            tbtnMatName.IsChecked = false;
            pupMatList1.IsOpen = false;
        }


        private void brdTrips_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The button's Tag holds its popup and the popup's Tag holds the reading collection, so
        /// one handler serves every popup in the template. On failure the popup stays open.
        /// </summary>
        private void btnMRSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Popup mrPopup = (sender as Button).Tag as Popup;
                ObservableCollection<MoistureReadingItem> newList = mrPopup.Tag as ObservableCollection<MoistureReadingItem>;
                Model.SaveMMReadingData(newList);
                mrPopup.IsOpen = false;
            }
            catch { }
        }

        /// <summary>
        /// Closes the popup found through the button's Tag without saving.
        /// </summary>
        private void btnMRClose_Click(object sender, RoutedEventArgs e)
        {
            Popup mrPopup = (sender as Button).Tag as Popup;
            mrPopup.IsOpen = false;
        }

        /// <summary>
        /// Toggles the reading popup found through the text block's Tag.
        /// </summary>
        private void tbMReading_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Popup mrPopup = (sender as TextBlock).Tag as Popup;
            mrPopup.IsOpen = !mrPopup.IsOpen;
        }

        /// <summary>
        /// Set by the Previous and Next buttons; cleared in txtReading_LostFocus unless focus moved
        /// by keyboard navigation.
        /// </summary>
        public bool IsPageMove
        {
            get { return _ispagemove; }
            set { _ispagemove = value; }

        }

        public bool IsEnterPressed
        {
            get { return _isenterpressed; }
            set { _isenterpressed = value; }
        }

        #region Navigation Button Operations
        /// <summary>
        /// Goes back one page in the model and scrolls lstTrips left by its visible width, so the
        /// trip list follows the page change.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            IsPageMove = true;
            Model.PageNo -= 1;

            PagePrev(lstTrips);

        }
        /// <summary>
        /// Only advances PageNo; unlike btnPrev_Click it does not scroll lstTrips.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            IsPageMove = true;
            Model.PageNo += 1;
        }
        /// <summary>
        /// Scrolls the list's inner ScrollViewer right by one visible width of the list.
        /// </summary>
        private void PageNext(ListBox lb)
        {
            ScrollViewer sv = FindVisualChild<ScrollViewer>(lb);
            sv.ScrollToHorizontalOffset(sv.HorizontalOffset + lb.ActualWidth);
        }
        /// <summary>
        /// Scrolls right by the given number of device-independent units.
        /// </summary>
        private void PageNext(ListBox lb, double val)
        {
            ScrollViewer sv = FindVisualChild<ScrollViewer>(lb);
            sv.ScrollToHorizontalOffset(sv.HorizontalOffset + val);
        }
        /// <summary>
        /// Mirror of PageNext: scrolls left by one visible width of the list.
        /// </summary>
        private void PagePrev(ListBox lb)
        {
            ScrollViewer sv = FindVisualChild<ScrollViewer>(lb);
            sv.ScrollToHorizontalOffset(sv.HorizontalOffset - lb.ActualWidth);
        }
        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of the requested
        /// type, checking each child before its own subtree and that subtree before the next
        /// sibling; returns null when none is found, and the paging methods use the result without
        /// a null check.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
    where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }
        #endregion Navigation Button Operations

        /// <summary>
        /// Prepares a reading popup when it opens: each item's TS is rebuilt from its Timestamp
        /// text cut to whole minutes, and every item is unchecked so only rows changed in this
        /// session are marked.
        /// </summary>
        private void pupReadingList_Opened(object sender, EventArgs e)
        {
            try
            {
                ObservableCollection<MoistureReadingItem> rr = (sender as Popup).Tag as ObservableCollection<MoistureReadingItem>;
                foreach (MoistureReadingItem item in rr)
                {
                    DateTime ts = DateTime.Now;
                    try
                    {
                        // An unparsable Timestamp leaves the current time as the value.
                        ts = Convert.ToDateTime(item.Timestamp);
                    }
                    catch { }
                    // Drops seconds: a timestamp of 14:37:52 becomes 14:37:00 on the same day.
                    item.TS = ts.Date.Add(new TimeSpan(ts.Hour, ts.Minute, 0));
                    item.IsChecked = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Right-clicking a reading box opens the popup held in its Tag and removes the box's own
        /// context menu.
        /// </summary>
        private void txtReading_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).ContextMenu = null;
            Popup mrPopup = (sender as TextBox).Tag as Popup;
            mrPopup.IsOpen = true;
        }

        /// <summary>
        /// When the date of a reading is changed in its popup, writes TS back into Timestamp cut to
        /// whole minutes and marks the item checked so it counts as changed.
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MoistureReadingItem sigitem = (sender as Microsoft.Windows.Controls.DatePicker).Tag as MoistureReadingItem;
                sigitem.Timestamp = sigitem.TS.Date.Add(new TimeSpan(sigitem.TS.Hour, sigitem.TS.Minute, 0)).ToString();
                sigitem.IsChecked = true;
            }
            catch { }
        }

        private void tpicDate_SelectedTimeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void dpReading_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Asks for confirmation and saves every pending reading only when the answer is Yes.
        /// </summary>
        private void btnMMReadingSave_Click(object sender, RoutedEventArgs e)
        {
            bool? result = wndMessageBox.Instance.ShowDialog(this, "Do you want to save the changes?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
            if (result.HasValue && result.Value == true)
            {
                SaveMMData();
            }
        }

        /// <summary>
        /// Saves all pending readings, clears the dirty state, reloads the grid, restores the area
        /// filter, then reports whether every record was committed.
        /// </summary>
        private void SaveMMData()
        {
            try
            {
                // The filter index and current area are captured before the reload so the user is
                // returned to the same area afterwards.
                int cmbidx = cmbAreasFilter.SelectedIndex;
                MoistureAreaItem currentrea = Model.MMModel.CurrentArea;
                // The model reports whether every record was committed; IsMMDirty and the disabled
                // buttons are reset either way.
                bool isCommitSuccess = Model.SaveAllMMReadingData();
                Model.IsMMDirty = false;
                EnableOtherOperations();
                RefreshMMReadings();
                // Restores the filter only when an item was selected before, that is an index of 0
                // or more.
                if (cmbidx >= 0)
                {
                    Model.MMModel.CurrentArea = currentrea;
                    cmbAreasFilter.SelectedIndex = cmbidx;
                }
                this.UpdateLayout();
                // Trip flags are reset after the layout update.
                Model.ResetMMTripFlags();
                
                // Full success gives a short status message; otherwise a message box lists the
                // model's SaveMsg, which is then cleared so the next save starts empty.
                if (isCommitSuccess)
                    OnInvokeMessage("All records were saved successfully.", MessageSensitivity.High);
                else
                    wndMessageBox.Instance.ShowMessage("Some of the records were not saved. Please check if data are proper and moisture meter is given for all the records." + Environment.NewLine + Model.SaveMsg);

                Model.SaveMsg = string.Empty;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// Fills both pickers with the current time when either is empty, so btnSaveNewTrip_Click
        /// can read their values without them being null.
        /// </summary>
        private void pupNewTrip_Opened(object sender, EventArgs e)
        {
            if (!dpNewTrip.SelectedDate.HasValue || !tpNewTrip.SelectedDateTime.HasValue)
            {
                DateTime? dt = DateTime.Now;
                if (!dt.HasValue)
                {
                    dt = DateTime.Now;

                }
                dpNewTrip.SelectedDate = dt;
                tpNewTrip.SelectedDateTime = dt;
            }
        }

        /// <summary>
        /// Empties the readings collection before DisplayAllMMPRData fills it again, so no stale
        /// rows remain.
        /// </summary>
        private void RefreshMMReadings()
        {
            Model.AllMMPReadingDetails.Clear();
            Model.DisplayAllMMPRData();
        }

        /// <summary>
        /// Creates a trip from the new-trip popup: combines the picked date and time, rejects
        /// future times, warns about a nearby existing trip, runs the model's status validation,
        /// checks for overlap, adds the trip, and moves the page to show it.
        /// </summary>
        private void btnSaveNewTrip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int originalpage = Model.PageNo;
                string dtt = DateTime.Now.ToString();
                DateTime dt = DateTime.Now;
                DateTime tms = DateTime.Now;

                // The Value reads throw if a picker is empty; the outer catch then ends the
                // handler without a message, which is why pupNewTrip_Opened prefills both pickers.
                dt = dpNewTrip.SelectedDate.Value;
                tms = tpNewTrip.SelectedDateTime.Value;

                // Date part from the date picker plus hour and minute from the time picker,
                // seconds dropped: a picked day with 09:45:30 becomes 09:45:00 on that day.
                dtt = dt.Date.Add(new TimeSpan(tms.Hour, tms.Minute, 0)).ToString();

                //check a future date is not given
                try
                {
                    DateTime t = Convert.ToDateTime(dtt);
                    // Any time later than now stops the creation with an error.
                    if (t > DateTime.Now)
                    {
                        WPFWindow.wndMessageBox.Instance.ShowError("Please do not enter a future date.");
                        return;
                    }
                    //check where any other trip exists with in the time range

                    string triptime = Model.CheckIfTripIsOverlapping(dtt);
                    // The model returns the time of a nearby trip as text; when that text is a
                    // date the user must confirm, and any answer other than Yes stops the
                    // creation.
                    if (triptime.IsDate())
                    {
                        bool? result = WPFWindow.wndMessageBox.Instance.ShowConfirm(string.Format("There is an existing trip at {0} which you can use. Do you still want to create this trip?", triptime));
                        if (!(result.HasValue && result.Value == true))
                        {
                            return;
                        }
                    }


                }
                catch
                {
                }

                // Errors inside the checks above are swallowed and creation continues from here,
                // so the future and nearby-trip checks are skipped when they fail.
                DateTime tdt = Convert.ToDateTime(dtt);
                DateTime adjustedDateTime = tdt;
                TripTables triptimemgr = new TripTables(this.Loss.GlobalId, PADDataManager.DataUtil.DBFactory);
                // The status validation for a "TRIP" change can return null, which means no
                // validation result and leads only to the overlap check in the else branch below.
                ReturnMessage<string> isvalid = Model.GetResultAfterStatusValidation(tdt, "TRIP", true);
                if (isvalid != null)
                {
                    if (isvalid.Status)
                    {
                        // Even after validation passes, the trip is added only when the model
                        // finds no overlap with existing trips.
                        if (Model.CheckTripTimeValidityForNewTrip(Convert.ToDateTime(dtt)))
                        {
                            Model.NewAddedtrip = Model.AddTrip(tdt);
                        }
                        else
                        {
                            wndMessageBox.Instance.ShowMessage("The selected time is overlapping with existing trips");
                            return;
                        }
                        if (!string.IsNullOrEmpty(isvalid.TextMessage))
                        {
                            // A validation message that comes with a passing status is stored as a
                            // "TRIPSLA" comment on the new trip.
                            PADDataManager.DataUtil.CommonDataUtils.AddComment(Model.NewAddedtrip.Id, "TRIPSLA", this.Loss.GlobalId, isvalid.TextMessage);
                        }
                    }
                    else
                    {
                        // "NOTENOTGIVEN" means the validation wanted a note the user did not give;
                        // the popup stays open so it can be supplied.
                        if (isvalid.TextMessage == "NOTENOTGIVEN")
                        {
                            wndMessageBox.Instance.ShowMessage("Required note is not supplied.");
                            return;
                        }
                        else if (isvalid.TextMessage == "")
                        {
                            // An empty message with a failed status closes the popup without
                            // adding a trip.
                            pupNewTrip.IsOpen = false;
                            return;
                        }

                    }
                }
                else
                {
                    // Without a validation result, only the overlap check decides whether the trip
                    // is added.
                    if (Model.CheckTripTimeValidityForNewTrip(Convert.ToDateTime(dtt)))
                    {
                        Model.NewAddedtrip = Model.AddTrip(tdt);
                    }
                    else
                    {
                        wndMessageBox.Instance.ShowMessage("The selected time is overlapping with existing trips");
                        return;
                    }
                }
                Model.ResetTrips();
                TripTables tabs = new TripTables(this.Loss.GlobalId, PADDataManager.DataUtil.DBFactory);
                // Trips are reloaded and the new trip is read back from a fresh TripTables query,
                // so its Trip number is the stored one rather than the one in memory.
                Model.NewAddedtrip = tabs.FirstOrDefault(t => t.Id.Equals(Model.NewAddedtrip.Id));
                Model.IsInTripCreateMode = true;
                if (Model.IsInTripCreateMode)
                {
                    // The page is the trip number divided by 7, rounded up: trip 15 gives 3 and
                    // trip 14 gives 2.
                    Model.PageNo = (int)Math.Ceiling(Model.NewAddedtrip.Trip / 7d);
                    originalpage = Model.PageNo;
                }

                RefreshTrips();
                Model.AllMMPReadingDetails.Clear();
                // After RefreshTrips and the cleared readings, PageNo is set to the new trip's
                // page, because originalpage was replaced just above.
                Model.PageNo = originalpage;
                pupNewTrip.IsOpen = false;
                Model.IsInTripCreateMode = false;
                OnInvokeMessage("Trip added successfully", MessageSensitivity.High);
            }
            catch { }


        }

        /// <summary>
        /// Drops the model's trip list by assigning null; rebuilding it is left to the model.
        /// </summary>
        private void RefreshTrips()
        {
            Model.AllTripList = null;
        }

        private void lstReadings_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Model != null)
            {
                if (Model.IsLoadComplete)
                {
                    if (!IsPageMove && !IsEnterPressed)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// True only while txtReading_PreviewKeyDown moves focus, so the focus handlers can tell
        /// programmatic moves from user moves.
        /// </summary>
        public bool IsAutoMovement
        {
            get { return _isAutoMovement; }
            set { _isAutoMovement = value; }
        }

        /// <summary>
        /// Arrow and Enter navigation in the reading grid: the position of the current box is
        /// worked out from its reading's SlNo, the number of points and the trips on this page, and
        /// focus is stepped with MoveFocus as many times as needed, restoring the horizontal scroll
        /// after each step.
        /// </summary>
        private void txtReading_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Set before any focus move so txtReading_GotFocus does not select text or
                // overwrite OriginalText in the boxes passed on the way.
                IsAutoMovement = true;

                TextBox txtReading = sender as TextBox;
                string readingtype = "";

                // The box name decides the reading type: txtReading gives "Reading", txtGoalEMC
                // gives "GoalEMC", and any other name leaves it empty.
                switch (txtReading.Name.Trim().ToUpper())
                {
                    case "TXTREADING":
                        readingtype = "Reading";
                        break;
                    case "TXTGOALEMC":
                        readingtype = "GoalEMC";
                        break;

                }

                MoistureReadingItem r = txtReading.Tag as MoistureReadingItem;

                int tripPerPage = 10;
                // Trips left from this page on: with 12 trips on page 3 this is 12 - 10 = 2, below
                // 5, so tripPerPage becomes 4; on page 1 it is 12, so it is capped at 5 and
                // tripPerPage stays 10.
                int totaltripsinpages = Model.TotalTrips - ((Model.PageNo - 1) * 5);
                if (totaltripsinpages < 5)
                {

                    tripPerPage = totaltripsinpages * 2;
                }
                else
                {
                    totaltripsinpages = 5;
                }
                int ptcnt = Model.AllMMPoints.Count;

                double slNo = r.SlNo;
                // With 3 points and 5 trips on the page, isFirstRow holds for SlNo up to 10 and
                // isLastRow for SlNo above 5, so a middle SlNo such as 7 satisfies both.
                bool isFirstRow = slNo <= (ptcnt - 1) * totaltripsinpages;
                bool isLastRow = slNo > totaltripsinpages;

                ScrollViewer sv = FindVisualChild<ScrollViewer>(lstReadings);

                // The offset is taken once and restored after every focus step, so moving focus
                // does not leave the list scrolled sideways.
                double offset = sv.HorizontalOffset;
                IsEnterPressed = true;

                // Get current FouceElement and cast to UIElement:
                UIElement keyboardFocus = e.OriginalSource as UIElement;
                UIElement FirstFocus = e.OriginalSource as UIElement;

                switch (e.Key)
                {
                    // Return has no statements of its own and falls into the Down case, so Enter
                    // moves like the down arrow.
                    case System.Windows.Input.Key.Return:

                    case System.Windows.Input.Key.Down:

                        // Down from a first-row box steps forward tripPerPage times, 10 in the
                        // example above.
                        if (isFirstRow)
                        {
                            for (int i = 1; i <= tripPerPage; ++i)
                            {
                                keyboardFocus.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                                keyboardFocus = Keyboard.FocusedElement as UIElement;
                                sv.ScrollToHorizontalOffset(offset);
                            }
                        }
                        else
                        {
                            // Other boxes step backward (points - 1) × trips × 2 - 1 times, 19 for
                            // 3 points and 5 trips, but only before the last SlNo, or on the last
                            // one when in the goal EMC box.
                            if (slNo < ptcnt * totaltripsinpages || (slNo == ptcnt * totaltripsinpages && readingtype == "GoalEMC"))
                            {
                                for (int i = 1; i <= ((ptcnt - 1) * totaltripsinpages * 2) - 1; ++i)
                                {
                                    keyboardFocus.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                                    keyboardFocus = Keyboard.FocusedElement as UIElement;
                                    sv.ScrollToHorizontalOffset(offset);
                                }
                            }
                        }
                        break;
                    case System.Windows.Input.Key.Up:
                        // Up from a box where isLastRow holds steps back tripPerPage times;
                        // otherwise it steps forward the same count used for Down, except from the
                        // reading box of SlNo 1, where Reading is the type that still allows it.
                        if (isLastRow)
                        {
                            for (int i = 1; i <= tripPerPage; ++i)
                            {
                                keyboardFocus.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                                keyboardFocus = Keyboard.FocusedElement as UIElement;
                                sv.ScrollToHorizontalOffset(offset);
                            }
                        }
                        else
                        {
                            if (slNo > 1 || (slNo == 1 && readingtype == "Reading"))
                            {
                                for (int i = 1; i <= ((ptcnt - 1) * totaltripsinpages * 2) - 1; ++i)
                                {
                                    keyboardFocus.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                                    keyboardFocus = Keyboard.FocusedElement as UIElement;
                                    sv.ScrollToHorizontalOffset(offset);
                                }
                            }
                        }
                        break;
                    case System.Windows.Input.Key.Left:
                        // Left moves one box back unless this is the first SlNo in its goal EMC
                        // box.
                        if (slNo > 1 || (slNo == 1 && readingtype == "Reading"))
                        {
                            keyboardFocus.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                        }
                        break;
                    case System.Windows.Input.Key.Right:
                        // Right moves one box forward unless this is the last SlNo in its reading
                        // box, with the last SlNo being points × trips on this page.
                        if (slNo < ptcnt * totaltripsinpages || (slNo == ptcnt * totaltripsinpages && readingtype == "GoalEMC"))
                        {
                            keyboardFocus.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                        }
                        break;
                }

                IsAutoMovement = false;
            }
            catch { }

        }


        private void pupPoints_Opened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the point popup on its settings panel, hiding the material panel, for the point
        /// held in the image's Tag.
        /// </summary>
        private void imgPtSettings_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MMPDetailsItem ptitem = (sender as Image).Tag as MMPDetailsItem;
                spPtMat.Visibility = System.Windows.Visibility.Collapsed;
                spPtSettings.Visibility = System.Windows.Visibility.Visible;
                SetCurrentMMPoint(ptitem);
            }
            catch { }
        }

        /// <summary>
        /// Loads a point into the point popup: makes it current in the model, syncs the map's
        /// current area, fills material, wall, unit, height, EMC and the tear-out button text, then
        /// opens the popup.
        /// </summary>
        private void SetCurrentMMPoint(MMPDetailsItem mmpoint)
        {
            // The popup is closed first so it opens again fresh for the new point.
            pupPoints.IsOpen = false;
            if (mmpoint != null)
            {
                Model.CurrentMMPoint = mmpoint;
                // The area is looked up among LoadedAreasWithAll by the point's area id; with no
                // match CurrentArea becomes null.
                Model.MMModel.CurrentArea = Model.MMModel.LoadedAreasWithAll.FirstOrDefault(ma => ma.AreaId.Equals(Model.CurrentMMPoint.MMPItem.CurrentArea.AreaId));
                MMPDetailsItem readigitem = Model.AllMMPReadingDetails.FirstOrDefault(r => r.MMPItem.Id.Equals(mmpoint.MMPItem.Id));
                // The popup opens only when the point has a row in AllMMPReadingDetails; otherwise
                // it stays closed.
                if (readigitem != null)
                {
                    Model.CurrentPointReading = readigitem;
                    Model.CurrentMat = Model.MatList.FirstOrDefault(m => m.MaterialId.Equals(mmpoint.MMPItem.MaterialId));
                    Model.CurrentWall = Model.Walls.FirstOrDefault(mar => mar.Name.Equals(mmpoint.MMPItem.WallName));
                    // Stored unit codes map to combo text, case ignored: "DEFAULT" gives "Select",
                    // "PTS" gives "Points", "%" gives "Percentage".
                    switch (mmpoint.MMPItem.MaterialUnit.ToString().ToUpper())
                    {
                        case "DEFAULT":
                            cbUnits1.Text = "Select";
                            break;
                        case "PTS":
                            cbUnits1.Text = "Points";
                            break;
                        case "%":
                            cbUnits1.Text = "Percentage";
                            break;
                    }

                    FloorObjectDimension dim = new FloorObjectDimension(100);
                    if (string.IsNullOrEmpty(mmpoint.MMPItem.HeightValue))
                    {
                        mmpoint.MMPItem.HeightValue = "0";
                    }
                    dim.Dimension = (float)Convert.ToDouble(mmpoint.MMPItem.HeightValue);
                    txtHeight1.Text = dim.ToActualString();
                    txtEMC1.Text = mmpoint.MMPItem.EMC.ToString();


                    try
                    {
                        MoistureMappingPoint p = new MoistureMappingPoint(Model.CurrentMMPoint.MMPItem.Id, PADDataManager.DataUtil.DBFactory, this.Loss.GlobalId);
                        // The tear-out button offers an undo when the saved point is marked
                        // Removed; if the point cannot be loaded the label is left as it was.
                        if(p.Removed)
                        {
                            btnPtUnTag.Content = "Undo tear out";
                        }
                        else
                        {
                            btnPtUnTag.Content = "Tear out point";
                        }
                    }
                    catch { }

                    pupPoints.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Used to clear each property before showing
        /// the UI for new point.
        /// </summary>
        public void ResetNewPointProperties()
        {
            // Each setter has its own try so a failing one does not stop the rest of the reset.
            try
            {
                try
                {
                    Model.CurrentMat = null;
                }
                catch { }

                try
                {
                    Model.CurrentWall = null;
                }
                catch { }

                cbUnits.SelectedIndex = 0;
                txtEMC.Text = "";
            }
            catch { }
        }

        /// <summary>
        /// Asks for confirmation, then marks all readings of the current point inactive, reloads
        /// readings and closes the popup.
        /// </summary>
        private void btnPtReadingsRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to remove all readings for this point?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    RemoveAllRecordsForPoint(Model.CurrentPointReading);
                    Model.RefreshReadings();
                    pupPoints.IsOpen = false;
                    OnInvokeMessage("Data deleted successfully", MessageSensitivity.High);
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads every reading of the point by its id and marks each one inactive with its own
        /// Save; an exception stops the loop silently, leaving later readings active.
        /// </summary>
        private void RemoveAllRecordsForPoint(MMPDetailsItem mp)
        {
            try
            {
                MoistureReadings mrs = new PredictADry.BizLogic.MoistureReadings(mp.MMPItem.Id, PADDataManager.DataUtil.DBFactory);
                foreach (MoistureReading t in mrs)
                {
                    t.Active = false;
                    t.Save();
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes readings first, then marks the point itself inactive, so no active readings stay
        /// on an inactive point when both steps succeed.
        /// </summary>
        private void btnPtAllRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to remove this point with all it's readings?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    //Remove all readings of the point
                    RemoveAllRecordsForPoint(Model.CurrentPointReading);
                    //Remove the point
                    MoistureMappingPoint mmPoint = new MoistureMappingPoint(Model.CurrentPointReading.MMPItem.Id, PADDataManager.DataUtil.DBFactory, this.Loss.GlobalId);
                    if (mmPoint != null)
                    {
                        mmPoint.Active = false;
                        mmPoint.Save();
                        Model.RefreshPoints();
                        Model.RefreshReadings();
                        pupPoints.IsOpen = false;
                        OnInvokeMessage("Point deleted successfully", MessageSensitivity.High);
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// Opens the photo panel for the current point: builds a PhotoTree item of type "MMPOINT"
        /// keyed by the point id, points the picture model at it, and rebinds the photo list.
        /// </summary>
        private void btnPtPic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PhotoTree item = new PhotoTree();
                item.ItemType = "MMPOINT";
                Model.PicModel.CurrentImage = null;

                // Takes the first tag; an empty Tags list throws and the catch leaves the panel
                // closed.
                Model.PicModel.SelectedTag = Model.PicModel.Tags[0];
                item.Identifier = Model.CurrentMMPoint.MMPItem.Id;
                item.Name = string.Format("Images in {0} point[{1}]", Model.CurrentMMPoint.MMPItem.WallName, Model.CurrentMMPoint.MMPItem.PointName);
                // The image name takes the form Area.Level.Wall->MMPoint(Point), built from the
                // point's area, level, wall and point names.
                item.ImageName = Model.CurrentMMPoint.MMPItem.CurrentArea.AreaName + "." + Model.CurrentMMPoint.MMPItem.CurrentArea.LevelName + "." +
                        string.Format("{0}->MMPoint({1})", Model.CurrentMMPoint.MMPItem.WallName, Model.CurrentMMPoint.MMPItem.PointName);

                Model.PicModel.CurrentTreeItem = item;
                Model.PicModel.MoisturePointId = Model.CurrentMMPoint.MMPItem.Id;
                // The image list is set to null before the view is refreshed and bound, so the
                // picture model loads the images for the new point id.
                Model.PicModel.ImageList = null;

                Model.PicModel.ImageListview.Refresh();
                MMPicCtrl.lstPhotos.ItemsSource = Model.PicModel.ImageListview;

                ShowPicWindow();
                pupPoints.IsOpen = false;
            }
            catch { }
        }

        private void btnPtClose_Click(object sender, RoutedEventArgs e)
        {
            pupPoints.IsOpen = false;
        }

        /// <summary>
        /// Refreshes points on close, so changes made in the photo panel show in the grid.
        /// </summary>
        private void btnClosePic_Click(object sender, RoutedEventArgs e)
        {
            Model.RefreshPoints();
            cvPic.Visibility = System.Windows.Visibility.Collapsed;
        }


        /// <summary>
        /// Created once with the picture model and loss; later reads only update its Loss, so its
        /// other state is kept.
        /// </summary>
        public ucPicWizQE MMPicCtrl
        {
            get
            {
                if (_mmPicCtrl == null)
                {
                    _mmPicCtrl = new ucPicWizQE(Model.PicModel, this.Loss);
                }
                else
                {
                    _mmPicCtrl.Loss = this.Loss;
                }
                return _mmPicCtrl;
            }
            set
            {
                _mmPicCtrl = value;
            }
        }

        /// <summary>
        /// The photo control is added only the first time, when the grid is empty; the area combo
        /// is disabled while the panel is shown.
        /// </summary>
        private void ShowPicWindow()
        {
            if (grdPic.Children.Count == 0)
            {
                grdPic.Children.Add(MMPicCtrl);
            }
            cvPic.Visibility = System.Windows.Visibility.Visible;
            cmbAreas.IsEnabled = false;
        }



        /// <summary>
        /// Created once on first read; the model change handler is attached at that moment only, to
        /// the MMModel present then, while later reads push the current Loss and MMModel into the
        /// existing control.
        /// </summary>
        public ucMMMap MMapCtrl
        {
            get
            {
                if (_mMapCtrl == null)
                {
                    Model.MMModel.PropertyChanged += MMModel_PropertyChanged;
                    _mMapCtrl = new ucMMMap(Model.MMModel, this.Loss);
                }
                else
                {
                    _mMapCtrl.Loss = this.Loss;
                    _mMapCtrl.MMModel = Model.MMModel;
                }
                return _mMapCtrl;
            }
            set
            {
                _mMapCtrl = value;
            }
        }

        /// <summary>
        /// When the map's current point changes, flags the grid point whose id matches it as
        /// current and clears the flag on every other point, so the grid highlights what the map
        /// selected.
        /// </summary>
        void MMModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "CurrentMoistureContentRow":
                        foreach (MMPDetailsItem mmpitem in Model.AllMMPoints)
                        {
                            mmpitem.IsMMCurrentPoint = mmpitem.MMPItem.Id == Model.MMModel.CurrentPoint.Point.UniqueId;
                        }
                        break;
                    case "CurrentArea":
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the map with no point selected: sets the shared point-selection flag, clears the
        /// model's selection flags and cached map readings, shows the map and resets zoom to 100.
        /// </summary>
        private void btnOpenMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PADDataManager.DataUtil.CommonDataUtils.IsMMPointSelected = true;
                Model.MMModel.IsPointSelected = false;
                Model.MMModel.IsNewPointSelected = false;
                Model.MMModel.MMMapReadings = null;
                ShowMapWindow();
                pupPoints.IsOpen = false;
                MMapCtrl.ZoomFactor = 100;
            }
            catch { }
        }






        /// <summary>
        /// Opens the trip edit popup for the clicked trip, filled with its start time and note; it
        /// does nothing while readings are unsaved.
        /// </summary>
        private void tbTriptime_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!Model.IsMMDirty)
                {
                    TripDataItem trip = (sender as TextBlock).Tag as TripDataItem;
                    if (trip != null)
                    {
                        Model.CurrentMMTrip = trip;
                        dpEditTrip.SelectedDate = trip.MinDate;
                        tpEditTrip.SelectedDateTime = trip.MinDate;
                        // The note is read as the "TRIP" comment stored under the trip id.
                        Comment trpcmnt = new Comment(trip.Id, "TRIP", PADDataManager.DataUtil.DBFactory);
                        txtNote.Text = trpcmnt.CommentText;
                    }
                    pupEditTrip.IsOpen = true;
                }

            }
            catch { }
        }

        /// <summary>
        /// Same as tbTriptime_PreviewMouseDown, reached from the trip settings image.
        /// </summary>
        private void imgTripSettings_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!Model.IsMMDirty)
                {
                    TripDataItem trip = (sender as Image).Tag as TripDataItem;
                    if (trip != null)
                    {
                        Model.CurrentMMTrip = trip;
                        dpEditTrip.SelectedDate = trip.MinDate;
                        tpEditTrip.SelectedDateTime = trip.MinDate;
                        Comment trpcmnt = new Comment(trip.Id, "TRIP", PADDataManager.DataUtil.DBFactory);
                        txtNote.Text = trpcmnt.CommentText;
                    }
                    pupEditTrip.IsOpen = true;
                }

            }
            catch { }
        }

        /// <summary>
        /// Applies the date and time from the edit popup to the current trip.
        /// </summary>
        private void btnEditTrip_Click(object sender, RoutedEventArgs e)
        {
            EditTrip(dpEditTrip.SelectedDate, tpEditTrip.SelectedDateTime);

        }

        /// <summary>
        /// Asks for confirmation, combines the date with hour and minute, and changes the current
        /// trip's time only when the model finds it valid; an invalid time is dropped with no
        /// message.
        /// </summary>
        private void EditTrip(DateTime? tripdt,DateTime? triptime)
        {
            try
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to change the time for this trip?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    string dtt = "";
                    DateTime dt = DateTime.Now;
                    DateTime tms = DateTime.Now;

                    dt = tripdt.Value;
                    tms = triptime.Value;

                    // Same minute-level combination as btnSaveNewTrip_Click; a null picker value
                    // throws and the catch just closes the popup.
                    dtt = dt.Date.Add(new TimeSpan(tms.Hour, tms.Minute, 0)).ToString();

                    if (Model.CheckTripTimeValidity(Convert.ToDateTime(dtt)))
                    {
                        Model.ChangeTripDateTime(dtt);
                    }

                }
                // The popup is closed whether or not the user confirmed.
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
        /// Deletes the current trip after a confirmation whose wording depends on whether the trip
        /// holds any readings.
        /// </summary>
        private void DeleteTrip()
        {
            try
            {
                bool? result = null;
                if (Model.CheckIfTripIsEmpty())
                {
                    result = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to remove this trip?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                }
                else
                {
                    result = wndMessageBox.Instance.ShowDialog(this, "This trip has log or moisture readings. Deleting this trip will also delete all atmospheric and moisture readings under this trip. Are you sure that you want to remove this trip?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                }
                if (result.HasValue && result.Value == true)
                {
                    TripTable trip = new TripTable(Model.CurrentMMTrip.Id, PADDataManager.DataUtil.DBFactory);
                    if (trip != null)
                    {
                        // Readings under the trip are deleted before the trip row is marked
                        // inactive and saved, then trips and readings reload.
                        Model.DeleteAllReadingsByTrip(Model.CurrentMMTrip.Id);
                        trip.Row.Active = false;
                        trip.Save();
                        RefreshTrips();
                        Model.RefreshReadings();
                        OnInvokeMessage("Trip deleted successfully", MessageSensitivity.High);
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
        /// Captured in txtReading_GotFocus and used as the baseline for dirty detection and for
        /// undoing out-of-range values.
        /// </summary>
        public string OriginalText
        {
            get { return _originaltext; }

            set { _originaltext = value; }
        }


        /// <summary>
        /// Selects all text on user focus so typing replaces the value, and records the value as
        /// OriginalText; skipped during keyboard navigation.
        /// </summary>
        private void txtReading_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsAutoMovement) return;
            TextBox txt = sender as TextBox;
            txt.SelectAll();
            OriginalText = txt.Text;

        }

        private void txtReading_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed input that contains characters other than digits, '.' or '-'.
            e.Handled = !onlyNumeric(e.Text);
        }

        private void txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !onlyNumeric(e.Text);
        }
        /// <summary>
        /// The pattern matches any run of characters outside 0-9, '.' and '-', so "12.5" and "-3"
        /// pass and "1a" fails; each piece of input is checked on its own, so "--" or "1.2.3" can
        /// still be built up.
        /// </summary>
        public static bool onlyNumeric(string text)
        {
            Regex regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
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
        /// Discards the temporary changes made in a moisture reading cell.
        /// Actually it will refresh the whole moisture readings and 
        /// it equals to discarding all unsaved changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMMdiscardReading_Click(object sender, RoutedEventArgs e)
        {
            bool? result = wndMessageBox.Instance.ShowDialog(this, "Do you want to discard all temporary changes?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
            if (result.HasValue && result.Value == true)
            {
                Model.RefreshReadings();
                // Readings were reloaded above, so the dirty flag is cleared and the buttons that
                // txtReading_TextChanged disabled are enabled again.
                Model.IsMMDirty = false;
                EnableOtherOperations();
            }
        }



        /// <summary>
        /// Only warns while readings are unsaved; the event is not marked handled, and the trip
        /// handlers check IsMMDirty themselves.
        /// </summary>
        private void lstTrips_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Model.IsMMDirty)
            {
                wndMessageBox.Instance.ShowMessage("There are unsaved readings that you need to save or discard before performing any trip changes.");
            }
        }

        /// <summary>
        /// Only shows a reminder when readings are unsaved; it writes nothing.
        /// </summary>
        private void SavechangedReadings()
        {
            try
            {
                if (Model.IsMMDirty)
                {
                    wndMessageBox.Instance.ShowMessage("There are unsaved readings that you need to save or discard before performing the current operation.");
                }
            }
            catch { }
        }

        #region Save Changes

        /// <summary>
        /// Any text that differs from the value captured on focus marks the readings dirty and
        /// disables adding points and trips until a save or discard.
        /// </summary>
        private void txtReading_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox txtReading = sender as TextBox;
            if (OriginalText != txtReading.Text)
            {
                Model.IsMMDirty = true;
                DisableOtherOperations();
            }
        }

        private void DisableOtherOperations()
        {
            btnAddPoint.IsEnabled = false;
            btnNewTrip.IsEnabled = false;
            spAddPoint.IsEnabled = false;
        }

        private void EnableOtherOperations()
        {
            btnAddPoint.IsEnabled = true;
            btnNewTrip.IsEnabled = true;
            spAddPoint.IsEnabled = true;
        }

        #endregion Save Changes








        private void brdAddPoint_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SavechangedReadings();
        }

        /// <summary>
        /// Copies the description box's text into txtNote, which SaveTripNote later reads.
        /// </summary>
        private void txtNote_ChangedCallBack(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox t = (sender as ucDescriptionBox);
                txtNote.Text = t.GetText();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Same as txtNote_ChangedCallBack, for the trip management note box.
        /// </summary>
        private void txtNoteMng_ChangedCallBack(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                ucDescriptionBox t = (sender as ucDescriptionBox);
                txtNoteMng.Text = t.GetText();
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
        /// Adds the note as a "TRIP" comment on the current trip under the model's current loss,
        /// saves it, then drops the trip list so it reloads; failures are silent.
        /// </summary>
        private void SaveTripNote(string note)
        {
            try
            {
                Comment cmnt = Model.PADDataManager.CommonDataUtils.AddComment(Model.CurrentMMTrip.Id, "TRIP", Model.CurrentLoss.GlobalId, note);
                cmnt.Save();
                RefreshTrips();
            }
            catch { }
        }

        private void cmbAreas_DropDownClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switches the host to the readings module; LoadContentMethod must be set by the host,
        /// since it is called without a null check.
        /// </summary>
        private void btnChangeModule_Click(object sender, RoutedEventArgs e)
        {
            PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryReading = true;
            LoadContentMethod("READINGS");
        }
        private void btnNewTrip_Click(object sender, RoutedEventArgs e)
        {
            pupNewTrip.IsOpen = true;
            // Limits the calendar to today or earlier; the time of day is still checked when
            // saving.
            dpNewTrip.DisplayDateEnd = DateTime.Now;
        }

        private void btnCloseaddpt_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btnCloseaddpt_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            tbtnAddPt.IsChecked = false;
        }

        /// <summary>
        /// Assigns PageNo to itself so whatever the model does on a page change runs again for the
        /// new filter, then hides the map.
        /// </summary>
        private void cmbAreasFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                if (Model != null)
                {
                    if (Model.TotalTrips > 0)
                    {
                        Model.PageNo = Model.PageNo;
                    }
                }
                cvMM.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch { }
        }

        #region PAGE

        private void txtPageno_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                GoToPage(txtPageno.Text);
            }
        }
        /// <summary>
        /// Jumps to a page typed by the user: a number from 1 to TotalPage moves there and closes
        /// the popup, a number outside that range only shows a message and keeps the popup open,
        /// and text that is not a number restores the old page and closes the popup. With TotalPage
        /// 4, "5" is rejected and "abc" restores.
        /// </summary>
        private void GoToPage(string pageno)
        {
            int originalPageno = Model.PageNo;
            try
            {
                int page = Convert.ToInt32(pageno);
                if (page <= 0 || page > Model.TotalPage)
                {
                    OnInvokeMessage("page out of valid range", MessageSensitivity.Low);
                }
                else
                {
                    Model.PageNo = page;
                    pupPageNo.IsOpen = false;
                }
            }
            catch
            {
                Model.PageNo = originalPageno;
                pupPageNo.IsOpen = false;
            }
            // Raised in every case so the bound page text shows the model's actual page again,
            // even after a rejected entry.
            Model.OnPropertyChanged("PageNo");
        }

        private void btnPageNo_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(txtPageno.Text);
        }

        private void tbPageNo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pupPageNo.IsOpen = true;
        }

        private void btnPageNoClose_Click(object sender, RoutedEventArgs e)
        {
            pupPageNo.IsOpen = false;
        }


        #endregion PAGE

        /// <summary>
        /// Toggles the tear-out state of the current point, saves it, reloads points, readings and
        /// alerts, restores the area filter, and copies the saved unit and height onto the map's
        /// current point.
        /// </summary>
        private void btnPtUnTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                MoistureMappingPoint mmp = new MoistureMappingPoint(Model.CurrentMMPoint.MMPItem.Id, PADDataManager.DataUtil.DBFactory, this.Loss.GlobalId);
                if (mmp != null)
                {

                    // The filter index and area are captured before the refresh calls so they can
                    // be put back afterwards.
                    int cbx = cmbAreasFilter.SelectedIndex;
                    MoistureAreaItem curarea = Model.MMModel.CurrentArea;
                    mmp.Removed = !mmp.Removed;
                    mmp.Save();
                    Model.RefreshPoints();
                    Model.RefreshReadings();
                    Model.ReSetMMAlerts();
                    pupPoints.IsOpen = false;
                    try
                    {
                        if (cbx >= 0)
                        {
                            Model.MMModel.CurrentArea = curarea;
                            cmbAreasFilter.SelectedIndex = cbx;
                        }
                        this.UpdateLayout();
                    }
                    catch { }
                    // These copies run after the refresh and assume the map has a current point;
                    // if it does not, the outer catch ends the handler.
                    Model.MMModel.CurrentPoint.Point.MaterialUnit = mmp.MaterialUnit;
                    Model.MMModel.CurrentPoint.Point.Height = mmp.Height;
                }
            }
            catch { }
        }

        /// <summary>
        /// When a wall is chosen and the height box is empty, fills it with the default floor
        /// height from the shared settings.
        /// </summary>
        private void lstWalls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Model.IsWall)
                {
                    if (string.IsNullOrEmpty(txtHeight.Text))
                    {
                        txtHeight.Text = PADDataManager.DataUtil.CommonDataUtils.FPDefaultFloorHeight.ToString();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// On unload, offers to save when the model reports unsaved records; answering No leaves
        /// them unsaved.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryReading = true;
            if (Model.IsUnsavedRecordPresent)
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Do you want to save the current moisture data?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    SaveMMData();
                }
            }
        }

        /// <summary>
        /// Applies the edit popup's date and time pickers through EditTrip, the same as
        /// btnEditTrip_Click.
        /// </summary>
        private void btnCurrTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditTrip(dpEditTrip.SelectedDate, tpEditTrip.SelectedDateTime);
            }
            catch { }
        }

        /// <summary>
        /// Replaces the content of the hosting window with a new ucQE control; does nothing when
        /// there is no wndHome ancestor.
        /// </summary>
        private void tbtnGoToOld_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndHome hm = Utils.TryFindParent<wndHome>(this);
                if (hm != null)
                {
                    hm.LoadContent(new PAD.Loss.ucQE(1));
                }
            }
            catch { }
        }

        private void btnSecondaryReadingsClose_Click(object sender, RoutedEventArgs e)
        {
            pupSecondaryReadings.IsOpen = false;
        }

        /// <summary>
        /// Shows the secondary readings of the reading's parent trip; closing before reassigning
        /// the DataContext makes the popup open anew even when it was already open.
        /// </summary>
        private void brdSecondary_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                pupSecondaryReadings.IsOpen = false;
                MoistureTripItem trip = ((sender as TextBlock).Tag as MoistureReadingItem).ParentTripItem;
                pupSecondaryReadings.DataContext = trip;
                pupSecondaryReadings.IsOpen = true;
            }
            catch { }
        }

        private void brdSecondary_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void tbPtMaterial_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                MMPDetailsItem ptitem = (sender as TextBlock).Tag as MMPDetailsItem;

                spPtMat.Visibility = System.Windows.Visibility.Visible;
                spPtSettings.Visibility = System.Windows.Visibility.Collapsed;
                SetCurrentMMPoint(ptitem);

            }
            catch { }
        }

        /// <summary>
        /// Clears the reading value on the item only; it is written when the readings are saved.
        /// </summary>
        private void tbDelete_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MoistureReadingItem item = (sender as TextBlock).Tag as MoistureReadingItem;
                item.ReadingValue = "";
            }
            catch { }
        }

        /// <summary>
        /// Moves the collected readings to the current trip: each is reloaded by id, given the
        /// trip's start time and id, and saved, then the list is cleared and the grid reloads.
        /// </summary>
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.AddToMovedItemMMList();
                foreach (MoistureReadingItem item in Model.MovedItemMMList)
                {
                    MoistureReading reading = new MoistureReading(item.UniqueId, PADDataManager.DataUtil.DBFactory);
                    reading.TimeStamp = Model.CurrentMMTrip.MinDate.ToString();
                    reading.Row.TRIPID = Model.CurrentMMTrip.Id;
                    reading.Save();
                }
                Model.MovedItemMMList.Clear();
                RefreshMMReadings();
                pupEditTrip.IsOpen = false;
            }
            catch { }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            CopyMMTripRecords();
        }

        /// <summary>
        /// Copies collected readings into the current trip. Only readings above zero are copied, so
        /// empty or non-numeric values are skipped; for each one the existing data of the same
        /// parent in the target trip is deactivated first, then a new reading is made from the
        /// source with the target trip's start time and id.
        /// </summary>
        private void CopyMMTripRecords()
        {
            Model.AddToMovedItemMMList();
            foreach (MoistureReadingItem item in Model.MovedItemMMList)
            {
                double readingValue = 0;
                try
                {
                    readingValue = Convert.ToDouble(item.ReadingValue);
                }
                catch { }
                if (readingValue > 0)
                {
                    Model.DeactivateExistingMMData(Model.CurrentMMTrip.Id, item.ParentId);
                    MoistureReading source = new MoistureReading(item.UniqueId, PADDataManager.DataUtil.DBFactory);
                    // An empty id makes a new reading; Dirty is set so Save writes it.
                    MoistureReading copy = new MoistureReading(string.Empty, PADDataManager.DataUtil.DBFactory);
                    copy.Active = true;
                    copy.Dirty = true;
                    copy.EMC = source.EMC;
                    copy.Height = source.Height;
                    copy.HeightText = source.HeightText;
                    copy.ParentId = source.ParentId;
                    copy.Reading = source.Reading;
                    copy.Temperature = source.Temperature;
                    copy.VapourPressure = source.VapourPressure;
                    copy.MeterID = source.MeterID;
                    copy.TimeStamp = Model.CurrentMMTrip.MinDate.ToString();
                    copy.Row.TRIPID = Model.CurrentMMTrip.Id;
                    copy.Save();
                }
            }
            Model.MovedItemMMList.Clear();
            // Copy and paste flags on the trips are reset before the grid reloads.
            Model.ResetTripPasteVisibility();
            RefreshMMReadings();
        }

        /// <summary>
        /// After confirmation, removes the points that have no readings, then reloads points and
        /// readings.
        /// </summary>
        private void tbtnDeleteOrphan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Are you sure that you want to remove all point(s) which do not have any readings ?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    Model.MMModel.RemoveOrphanPoints();
                    Model.RefreshPoints();
                    Model.RefreshReadings();
                }
            }
            catch { }
        }

        private void rbtnLGR_Click(object sender, RoutedEventArgs e)
        {
            PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryReading = true;
            LoadContentMethod("READINGS");
        }

        /// <summary>
        /// Checked by tbtnPaste_Click before it copies.
        /// </summary>
        public bool IsInCopyMode
        {
            get { return _isInCopyMode; }
            set { _isInCopyMode = value; }
        }

        private void rbtnMM_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Starts or cancels a copy from the clicked trip: when the toggle is checked, every other
        /// trip shows its paste button and only this trip is marked as the copy source; when
        /// unchecked, both flags are cleared on every trip.
        /// </summary>
        private void tbtnCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton tbtn = sender as ToggleButton;
                TripDataItem trip = tbtn.Tag as TripDataItem;
                if (trip != null)
                {
                    Model.CurrentMMTrip = trip;
                    IsInCopyMode = true;
                    Model.SetMoveMMMode(true, tbtn.IsChecked);
                    foreach (TripDataItem t in Model.AllTripList)
                    {
                        if (trip.Id != t.Id && tbtn.IsChecked == true)
                        {
                            t.IsPasteVisible = true;
                        }
                        else
                        {
                            t.IsPasteVisible = false;
                        }
                        if (trip.Id == t.Id && tbtn.IsChecked == true)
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
            catch { }
        }

        /// <summary>
        /// After confirmation, makes the clicked trip current and pastes the collected readings
        /// into it.
        /// </summary>
        private void tbtnPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Do you want to paste the selected records into this trip?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    ToggleButton tbtn = sender as ToggleButton;
                    TripDataItem trip = tbtn.Tag as TripDataItem;
                    if (trip != null)
                    {
                        Model.CurrentMMTrip = trip;
                        if (IsInCopyMode)
                        {
                            CopyMMTripRecords();
                            Model.ResetMMTripFlags();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes the selected readings of the clicked trip, but only when its toggle is checked:
        /// the model marks them, SaveMMData writes the change, and copy and paste buttons are
        /// hidden on every trip.
        /// </summary>
        private void tbtnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Do you want to delete the selected record(s)?", WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                if (result.HasValue && result.Value == true)
                {
                    ToggleButton tbtn = sender as ToggleButton;
                    TripDataItem trip = tbtn.Tag as TripDataItem;
                    if (trip != null)
                    {
                        Model.CurrentMMTrip = trip;
                        if (tbtn.IsChecked == true)
                        {
                            Model.SetValForMMDelete();
                            SaveMMData();
                            Model.MovedItemMMList.Clear();
                            foreach (TripDataItem t in Model.AllTripList)
                            {
                                t.IsCopyVisible = false;
                                t.IsPasteVisible = false;
                            }
                            OnInvokeMessage("Data deleted successfully", MessageSensitivity.High);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Selecting a trip's checkbox shows its copy button and hides the copy button of every
        /// other trip; all paste and copy-clicked flags are cleared either way, and unchecking
        /// hides only this trip's copy button.
        /// </summary>
        private void chkSelectTrip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = sender as CheckBox;
                TripDataItem trip = chk.Tag as TripDataItem;
                if (trip != null)
                {
                    trip.IsCopyVisible = chk.IsChecked.Value;
                    Model.CurrentMMTrip = trip;
                    Model.SetSelectMMMode(chk.IsChecked);
                    foreach (TripDataItem t in Model.AllTripList)
                    {
                        if (trip.Id != t.Id && chk.IsChecked == true)
                        {
                            t.IsCopyVisible = false;
                        }
                        t.IsPasteVisible = false;
                        t.IsCopyClicked = false;
                    }
                }
            }
            catch { }
        }

        private void rbtnTrpMng_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lstTripMng_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Deletes the clicked trip from the trip management list through DeleteTrip.
        /// </summary>
        private void btnDelTripMng_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton tbtn = sender as ToggleButton;
                TripDataItem trip = tbtn.Tag as TripDataItem;
                if (trip != null)
                {
                    Model.CurrentMMTrip = trip;
                    DeleteTrip();
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the trip management edit popup filled with the clicked trip's start time, note and
        /// short info text.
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
                    Comment trpcmnt = new Comment(trip.Id, "TRIP", PADDataManager.DataUtil.DBFactory);
                    txtNoteMng.Text = trpcmnt.CommentText;
                    tbTripMng.Text = trip.TripInfoMsgShort;
                }
                pupEditTripMng.IsOpen = true;
            }
            catch { }
        }

        private void btnSaveEditTripMng_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // EditTrip asks for confirmation itself; the success message below is shown even
                // when the user answers No.
                EditTrip(dpEditTripMng.SelectedDate, tpEditTripMng.SelectedDateTime);
                pupEditTripMng.IsOpen = false;
                OnInvokeMessage("Data saved successfully", MessageSensitivity.High);
            }
            catch { }
        }

        /// <summary>
        /// Saves the management note, closes its popup and reports success.
        /// </summary>
        private void btnNoteAddMng_Click(object sender, RoutedEventArgs e)
        {
            SaveTripNote(txtNoteMng.Text);
            pupEditTripMng.IsOpen = false;
            OnInvokeMessage("Data saved successfully", MessageSensitivity.High);
        }

        private void btncloseTripMng_Click(object sender, RoutedEventArgs e)
        {
            pupEditTripMng.IsOpen = false;
        }

        /// <summary>
        /// Entering trip management resets the page to 1 through GoToPage.
        /// </summary>
        private void rbtnTrpMng_Checked(object sender, RoutedEventArgs e)
        {
            txtPageno.Text = "1";
            GoToPage(txtPageno.Text);
        }

        private void rbtnTrpMng_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes the clicked reading and its meter current, shows the meter name in the combo (or
        /// clears it), and toggles the meter popup.
        /// </summary>
        private void tbMeterName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Model.CurrentMMReadingitem = (sender as TextBlock).Tag as MoistureReadingItem;
            Model.CurrentMMeter = Model.CurrentMMReadingitem.Meter;
            if (Model.CurrentMMeter != null)
            {
                cmbMeterList.Text = Model.CurrentMMeter.MeterName;
            }
            else
            {
                cmbMeterList.Text = string.Empty;
            }
            pupMeterList.IsOpen = !pupMeterList.IsOpen;
        }

        /// <summary>
        /// Clears the reading's meter and closes the popup.
        /// </summary>
        private void btnMeterReset_Click(object sender, RoutedEventArgs e)
        {
            Model.CurrentMMReadingitem.Meter = null;
            pupMeterList.IsOpen = false;
        }

        private void btnMeterClose_Click(object sender, RoutedEventArgs e)
        {
            pupMeterList.IsOpen = false;
        }

        private void tbtnAddPt_Click(object sender, RoutedEventArgs e)
        {
            pupPoints.IsOpen = false;
            ResetNewPointProperties();
        }

        /// <summary>
        /// Applies the chosen meter to the current reading. With no reading value yet, the reading
        /// takes its standard, goal and current EMC from the model for that content and meter; with
        /// a value, the EMC and the reading are checked against the meter's range and the user is
        /// asked to confirm when outside.
        /// </summary>
        private void cmbMeterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.CurrentMMReadingitem.Meter = Model.CurrentMMeter;
            try
            {
                if (Model.CurrentMMeter != null)
                {
                    if (string.IsNullOrEmpty(Model.CurrentMMReadingitem.ReadingValue))
                    {
                        MoistureReadingItem emcitem = Model.MMModel.SetGoalEMCAndStandardEMC(Model.CurrentMMReadingitem.ContentID, Model.CurrentMMeter.MeterID, this.Loss.GlobalId);
                        Model.CurrentMMReadingitem.StandardEMC = emcitem.StandardEMC;
                        Model.CurrentMMReadingitem.GOALEMC = emcitem.GOALEMC;
                        Model.CurrentMMReadingitem.EMC = emcitem.EMC;
                    }
                    else
                    {
                        try
                        {
                            double emc = 0;
                            double reading = 0;
                            emc = Convert.ToDouble(Model.CurrentMMReadingitem.EMC);
                            reading = Convert.ToDouble(Model.CurrentMMReadingitem.ReadingValue);
                            bool? result = null;
                            bool isOutOfRange = false;
                            MoistureReadingItem item = Model.CurrentMMReadingitem;
                            // A HighRange of 0 or less skips the range check.
                            if (item != null && item.Meter != null && item.Meter.HighRange > 0)
                            {
                                // EMC is checked before the reading, so at most one confirmation
                                // is shown: with a range of 6 to 40 and an EMC of 45, the EMC
                                // prompt appears even if the reading is also out of range.
                                if (!string.IsNullOrEmpty(item.Meter.MeterID) && (emc < item.Meter.LowRange || emc > item.Meter.HighRange))
                                {
                                    result = wndMessageBox.Instance.ShowConfirm(string.Format("Drying standard value outside selected meter range({0}-{1}). Are you sure you want to continue?", item.Meter.LowRange, item.Meter.HighRange));
                                    isOutOfRange = true;
                                }
                                else if (!string.IsNullOrEmpty(item.Meter.MeterID) && (reading < item.Meter.LowRange || reading > item.Meter.HighRange))
                                {
                                    result = wndMessageBox.Instance.ShowConfirm(string.Format("Reading value outside valid meter range({0}-{1}). Are you sure you want to continue?", item.Meter.LowRange, item.Meter.HighRange));
                                    isOutOfRange = true;
                                }
                                // Declining an out-of-range meter puts back the meter saved on the
                                // stored reading.
                                if (isOutOfRange && !(result.HasValue && result.Value == true))
                                {
                                    MoistureReading savedReading = new MoistureReading(item.UniqueId, Model.PADDataManager.DBFactory);
                                    if (savedReading != null)
                                    {
                                        item.Meter = new MoistureMeter(savedReading.MeterID, Model.PADDataManager.DBFactory);
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Saves material, unit, height, meter and EMC changes of the current point, then pushes
        /// the new height to its readings, cascades EMC values for the loss, and refreshes points,
        /// readings and map.
        /// </summary>
        private void btnPtUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoistureMappingPoint mmp = new MoistureMappingPoint(Model.CurrentMMPoint.MMPItem.Id, PADDataManager.DataUtil.DBFactory, this.Loss.GlobalId);
                MoistureReadings readings = new MoistureReadings(Model.CurrentMMPoint.MMPItem.Id, PADDataManager.DataUtil.DBFactory);
                if (readings != null)
                {
                    if (readings.Count > 0)
                    {
                        // When the point already has readings the user must confirm, and any
                        // answer other than Yes stops the update.
                        bool? result = wndMessageBox.Instance.ShowConfirm("This point has existing readings. Are you sure that you want to change the material?");
                        if (!(result.HasValue && result.Value == true))
                        {
                            return;
                        }
                    }
                }
                double emc = 0;
                try
                {
                    // EMC text that is not a number leaves it at 0.
                    emc = Convert.ToDouble(txtEMC1.Text);
                }
                catch { }
                mmp.Active = true;
                mmp.ContentId = Convert.ToInt64(Model.CurrentMat.MaterialId);
                mmp.ContentName = Model.CurrentMat.Name;
                // Combo text maps to stored unit codes, case ignored: "Select" gives "Default",
                // "Points" gives "Pts", "Percentage" gives "%"; other text leaves the unit
                // unchanged.
                switch (cbUnits1.Text.ToUpper())
                {
                    case "SELECT":
                        mmp.MaterialUnit = "Default";
                        break;
                    case "POINTS":
                        mmp.MaterialUnit = "Pts";
                        break;
                    case "PERCENTAGE":
                        mmp.MaterialUnit = "%";
                        break;
                }
                try
                {
                    FloorObjectDimension dim = new FloorObjectDimension(100);
                    // Height text is turned into total inches by the model; for a wall an empty
                    // box or a zero height stops the update with an error, and a conversion
                    // failure does the same through the catch.
                    dim.TotalInches = Model.GetTotalInchesFromHeight(txtHeight1.Text);
                    mmp.Height = dim.Dimension;
                    mmp.HeightText = Model.GetHeightText(dim.Feet, dim.Inch);
                    if (Model.IsWall && (string.IsNullOrEmpty(txtHeight1.Text) || mmp.Height == 0))
                    {
                        wndMessageBox.Instance.ShowError("Please enter valid point height");
                        txtHeight1.Focus();
                        return;
                    }
                }
                catch
                {
                    wndMessageBox.Instance.ShowError("Please enter valid point height");
                    txtHeight1.Focus();
                    return;
                }
                Model.CurrentMMPoint.MMPItem.EMC = emc;
                try
                {
                    // The meter comes from the current reading item; without one the typed EMC
                    // becomes both the point's PEMC and its standard EMC.
                    mmp.Row.PMETERID = string.Empty;
                    if (Model.CurrentMMReadingitem.Meter != null)
                    {
                        mmp.Row.PMETERID = Model.CurrentMMReadingitem.Meter.MeterID;
                    }
                    if (string.IsNullOrEmpty(mmp.Row.PMETERID))
                    {
                        mmp.Row.PEMC = emc;
                        mmp.Row.STANDARD_EMC = emc;
                    }
                }
                catch { }
                mmp.Active = true;
                mmp.Save();
                if (readings != null)
                {
                    // Every reading of the point is given the point's new height and height text,
                    // so they stay in step.
                    foreach (MoistureReading reading in readings)
                    {
                        reading.Height = mmp.Height;
                        reading.HeightText = mmp.HeightText;
                        reading.Save();
                    }
                }
                Model.PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(this.Loss.GlobalId, false);
                Model.MMModel.SetEMCValueForMaterialInLoss(this.Loss.GlobalId, mmp.ContentId, mmp.PEMC, false);
                Model.CurrentMMPoint.IsMMNewPoint = false;
                Model.RefreshPoints();
                Model.RefreshReadings();
                pupPoints.IsOpen = false;
                Model.MMModel.MMMapReadings = null;
                // The map's area point for this id is replaced by the saved point so the map shows
                // the new values.
                MoistureAreaPoints areaPoint = Model.MMModel.AreaPoints.FirstOrDefault(ap => ap.Point.UniqueId.Equals(mmp.UniqueId));
                areaPoint.Point = mmp;
            }
            catch { }
        }

        /// <summary>
        /// Closes the map: reloads walls for the current area, clears the shared point-selection
        /// flag, then gives a default material to points whose MaterialId is "0" and sets a default
        /// meter for every point before reloading readings.
        /// </summary>
        private void btnCloseMMMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    Model.Walls = Model.LoadFloorObjects(Model.MMModel.CurrentArea.AreaId, Model.MMModel.CurrentArea.ParentId);
                }
                catch { }
                PADDataManager.DataUtil.CommonDataUtils.IsMMPointSelected = false;
                cvMM.Visibility = System.Windows.Visibility.Collapsed;
                Model.RefreshPoints();
                foreach (MMPDetailsItem mmpitem in Model.AllMMPoints)
                {
                    if (mmpitem.MMPItem.MaterialId == "0")
                    {
                        MoistureMappingPoint point = new MoistureMappingPoint(mmpitem.MMPItem.Id, PADDataManager.DataUtil.DBFactory, this.Loss.GlobalId);
                        // The default material is looked up by name in MatList; if it is not there
                        // the lookup yields null and the outer catch ends the loop.
                        string matnm = PredictADry.BizLogic.CommonDataUtils.GetDefaultMaterial(Model.PADDataManager.DBFactory);
                        MaterialItem mat = Model.MatList.FirstOrDefault(mt => mt.Name.Equals(matnm));
                        point.ContentId = Convert.ToInt64(mat.MaterialId);
                        point.ContentName = mat.Name;
                        point.MaterialUnit = mat.Unit;
                        point.Save();
                        mmpitem.MMPItem.MaterialId = point.ContentId.ToString();
                        mmpitem.MMPItem.MaterialName = point.ContentName;
                        mmpitem.MMPItem.MaterialUnit = point.MaterialUnit;
                        // Points that received the default material take its GoalEmc and are
                        // flagged as new points.
                        mmpitem.MMPItem.EMC = (double)mat.GoalEmc;
                        mmpitem.IsMMNewPoint = true;
                    }
                }
                foreach (MMPDetailsItem mmpitem in Model.AllMMPoints)
                {
                    Model.MMModel.SetDefaultMeterDSForNewPoint(this.Loss.GlobalId, mmpitem.MMPItem.Id);
                }
                Model.RefreshReadings();
            }
            catch { }
        }

        /// <summary>
        /// Adds a point on the selected wall after checking, in order, for a material, a surface
        /// and a unit; each missing choice shows a message and stops.
        /// </summary>
        private void btnAddPoint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.CurrentMat == null)
                {
                    OnInvokeMessage("Please select a material", MessageSensitivity.Low);
                    txtMatName.Focus();
                    return;
                }
                if (Model.CurrentWall == null)
                {
                    OnInvokeMessage("Please select a surface", MessageSensitivity.Low);
                    return;
                }
                if (Model.CurrentUnit == "Selected")
                {
                    OnInvokeMessage("Please select material unit", MessageSensitivity.Low);
                    cbUnits.Focus();
                    return;
                }
                MoistureMappingPoint newPoint = new MoistureMappingPoint(string.Empty, PADDataManager.DataUtil.DBFactory, this.Loss.GlobalId);
                newPoint.Active = true;
                newPoint.ContentId = Convert.ToInt64(Model.CurrentMat.MaterialId);
                newPoint.ContentName = Model.CurrentMat.Name;
                newPoint.MaterialUnit = Model.CurrentMat.Unit;
                // The typed EMC is used when it is a number, otherwise the material's Quantity;
                // the same value goes into both PEMC and STANDARD_EMC.
                newPoint.PEMC = newPoint.STANDARD_EMC = txtEMC.Text.IsNumber() ? Convert.ToDouble(txtEMC.Text) : Model.CurrentMat.Quantity;
                newPoint.ParentId = Model.CurrentWall.Id;
                newPoint.ParentType = Model.CurrentWall.AreaIndex.ToString();
                int pointNo = 0;
                try
                {
                    string areaId = "";
                    if (Model.MMModel.CurrentArea != null)
                    {
                        areaId = Model.MMModel.CurrentArea.AreaId;
                    }
                    // Takes the largest point number among points whose removed column is 1 or
                    // null, under moisture areas whose parent is the current area or a child of
                    // it; single quotes in the area id are doubled before it is inserted.
                    string sql = string.Format(@"select isnull(max(cast(isnull(point_tx,0) as int)),0) from moisturemappingpoints where ISNULL(removed,1)=1 and parentid in
                                (select uniqueid from floorobject where [TYPE]='MoistureArea' and ParentId='{0}' and ISNULL(active,1)=1 
                                UNION 
                                SELECT FMA.UNIQUEID FROM FLOOROBJECT FMA INNER JOIN FLOOROBJECT FP ON FMA.PARENTID = FP.UNIQUEID 
                                WHERE ISNULL(FMA.ACTIVE, 1) = 1 AND ISNULL(FP.ACTIVE, 1) = 1 AND FP.PARENTID = '{0}' AND FMA.[TYPE] = 'MoistureArea') ", (areaId ?? "").Replace("'", "''"));
                    object maxPoint = PADDataManager.DataUtil.DBFactory.ExecuteScalar(sql);
                    try
                    {
                        // The next number is the maximum plus one, so a maximum of 7 gives 8 and
                        // no points gives 1; if the query itself throws, the point number stays 0.
                        pointNo = Convert.ToInt32(maxPoint) + 1;
                    }
                    catch
                    {
                        pointNo = 1;
                    }
                }
                catch { }
                newPoint.PointText = pointNo.ToString();
                FloorObjectDimension dim = new FloorObjectDimension(100);
                try
                {
                    // Height is read only for walls; for a wall an empty box or a zero height
                    // stops the add with a message.
                    if (Model.IsWall)
                    {
                        dim.TotalInches = Model.GetTotalInchesFromHeight(txtHeight.Text);
                        newPoint.Height = dim.Dimension;
                        newPoint.HeightText = Model.GetHeightText(dim.Feet, dim.Inch);
                    }
                    if (Model.IsWall && (string.IsNullOrEmpty(txtHeight.Text) || newPoint.Height == 0))
                    {
                        OnInvokeMessage("Please enter valid point height", MessageSensitivity.Low);
                        txtHeight.Focus();
                        return;
                    }
                }
                catch
                {
                    wndMessageBox.Instance.ShowError("Please enter valid point height");
                    txtHeight.Focus();
                    return;
                }
                // The meter chosen by txtMatName_TextChanged for the material becomes the point's
                // meter when one was found.
                if (Model.CurrentAddedMMeter != null)
                {
                    newPoint.PMETERID = Model.CurrentAddedMMeter.MeterID;
                }
                newPoint.Active = true;
                newPoint.Save();
                // After saving, EMC values are cascaded for the loss and a default meter is set
                // for the new point before the grid reloads.
                Model.PADDataManager.MoistureMappingUtil.SetMoistureEMCCascade(this.Loss.GlobalId, false);
                Model.MMModel.SetDefaultMeterDSForNewPoint(this.Loss.GlobalId, newPoint.UniqueId);
                Model.DisplayAllMMPRData();
                RefreshMMReadings();
            }
            catch { }
        }

        /// <summary>
        /// Handles leaving a reading box: empty text marks the reading inactive, while a number is
        /// checked against the meter range and, in the EMC box, passed to the model as the new goal
        /// EMC.
        /// </summary>
        private void txtReading_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtReading = sender as TextBox;

            MoistureReadingItem mitem = txtReading.Tag as MoistureReadingItem;

            if (string.IsNullOrEmpty(txtReading.Text))
            {
                if (mitem != null)
                    mitem.Active = false;
            }
            else
            {

                MoistureReadingItem r = txtReading.Tag as MoistureReadingItem;
                double curdouble;
                if (r != null && double.TryParse(txtReading.Text, out curdouble))
                {
                    if (r.Meter != null)
                    {
                        if (r.Meter.HighRange > 0)
                        {
                            // Only checked when the meter has an id and a HighRange above 0: with
                            // a range of 6 to 40, typing 45 shows an error and puts back the
                            // original text in both the box and the item.
                            if (!string.IsNullOrEmpty(r.Meter.MeterID) && (curdouble < r.Meter.LowRange || curdouble > r.Meter.HighRange))
                            {
                                wndMessageBox.Instance.ShowError(string.Format("Value outside valid meter range({0}-{1})", r.Meter.LowRange, r.Meter.HighRange));
                                txtReading.Text = OriginalText;
                                if (txtReading.Name.ToUpper().Equals("TXTEMC"))
                                {
                                    r.EMC = OriginalText;
                                }
                                else
                                {
                                    r.ReadingValue = OriginalText;
                                }
                                r.IsChecked = false;
                                // Returning here skips the IsPageMove reset at the end of the
                                // handler.
                                return;
                            }
                            else
                            {
                                if (r != null)
                                    r.Active = true;
                            }
                        }
                    }
                    if (txtReading.Name.ToUpper().Equals("TXTEMC"))
                    {
                        // A goal EMC that differs from the item's current goal marks the design
                        // standard as changed by hand.
                        if (r.GOALEMC != txtReading.Text)
                        {
                            Model.IsManualDSChange = true;
                        }
                        Model.SetNewGoalEMC(r, txtReading.Text);
                    }
                }
            }
            // During keyboard navigation IsPageMove is left unchanged.
            if (IsAutoMovement) return;
            IsPageMove = false;
        }

        /// <summary>
        /// When the material text changes, clears the meter chosen for a new point and, if the
        /// model has a default meter row for the current material, takes its meter, standard EMC
        /// and PEMC from the first row.
        /// </summary>
        private void txtMatName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                    Model.CurrentAddedMMeter = null;
                    // With no current material the Convert call throws; the catch leaves the meter
                    // cleared.
                    DataTable dtmmtrl = Model.MMModel.GetDefaultMeterDSForNewPoint(this.Loss.GlobalId,Convert.ToInt64(Model.CurrentMat.MaterialId));
                    if (dtmmtrl.Rows.Count > 0)
                    {
                        string mtrid = dtmmtrl.Rows[0]["PMETERID"].ToString();
                        Model.CurrentAddedMMeter = new MoistureMeter(mtrid, PADDataManager.DataUtil.DBFactory);
                        cmbMeterList1.Text = Model.CurrentAddedMMeter.MeterName;
                        double emc = Convert.ToDouble(dtmmtrl.Rows[0]["STANDARD_EMC"]);
                        Model.MMModel.EMC = emc;
                        double pemc = Convert.ToDouble(dtmmtrl.Rows[0]["PEMC"]);
                        Model.MMModel.GoalEMC = pemc;
                    }
            }
            catch { }
        }

        private void cmbMeterList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                pupMeterList.IsOpen = false;
            }
        }

        #region MMap Annotate

        /// <summary>
        /// Created once on first read and subscribed to the MMModel present then; later reads push
        /// the current Loss and MMModel into the existing control.
        /// </summary>
        public ucMMMapSmall MMapCtrlSmall
        {
            get
            {
                if (_mMapCtrlSmall == null)
                {
                    Model.MMModel.PropertyChanged += MMModelSmall_PropertyChanged;
                    _mMapCtrlSmall = new ucMMMapSmall(Model.MMModel, this.Loss);
                }
                else
                {
                    _mMapCtrlSmall.Loss = this.Loss;
                    _mMapCtrlSmall.MMModel = Model.MMModel;
                }
                return _mMapCtrlSmall;
            }
            set
            {
                _mMapCtrlSmall = value;
            }
        }

        /// <summary>
        /// Same current-point highlighting as MMModel_PropertyChanged, for changes seen by the
        /// small map.
        /// </summary>
        void MMModelSmall_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "CurrentMoistureContentRow":
                        foreach (MMPDetailsItem mmpitem in Model.AllMMPoints)
                        {
                            mmpitem.IsMMCurrentPoint = mmpitem.MMPItem.Id == Model.MMModel.CurrentPoint.Point.UniqueId;
                        }
                        break;
                }
            }
            catch { }
        }

        #endregion MMap Annotate

        /// <summary>
        /// Adds the map control to grdMM only the first time, then shows the map canvas.
        /// </summary>
        private void ShowMapWindow()
        {
            if (grdMM.Children.Count == 0)
            {
                grdMM.Children.Add(MMapCtrl);
            }
            cvMM.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnPtAnnotate_Click(object sender, RoutedEventArgs e)
        {
            OpenAnnotateWindow();
        }

        /// <summary>
        /// Shows the map in big map mode at zoom 100 with a fixed margin, after clearing the point
        /// selection and reloading points and readings; the canvas is hidden first and shown again
        /// at the end.
        /// </summary>
        private void OpenAnnotateWindow()
        {
            try
            {

                cvMM.Visibility = System.Windows.Visibility.Collapsed;
                MMapCtrl.Model.IsBigMapMode = true;
                Thickness t = new Thickness(450, 60, 2, 2);
                cvMM.Margin = t;
                MMapCtrl.ZoomFactor = 100;
                PADDataManager.DataUtil.CommonDataUtils.IsMMPointSelected = true;
                Model.MMModel.IsPointSelected = false;
                Model.RefreshPoints();
                Model.RefreshReadings();
                Model.MMModel.MMMapReadings = null;
                ShowMapWindow();
                pupPoints.IsOpen = false;
            }
            catch { }

        }

        private void tbtnPtMap_Click(object sender, RoutedEventArgs e)
        {
            OpenSmallMapWindow();
        }
        /// <summary>
        /// Same sequence as OpenAnnotateWindow but with big map mode off, zoom 50 and a different
        /// margin.
        /// </summary>
        private void OpenSmallMapWindow()
        {
            try
            {
                cvMM.Visibility = System.Windows.Visibility.Collapsed;
                MMapCtrl.Model.IsBigMapMode = false;
                Thickness t = new Thickness(850, 0, 2, 2);
                cvMM.Margin = t;
                MMapCtrl.ZoomFactor = 50;
                PADDataManager.DataUtil.CommonDataUtils.IsMMPointSelected = true;
                Model.MMModel.IsPointSelected = false;
                Model.RefreshPoints();
                Model.RefreshReadings();
                Model.MMModel.MMMapReadings = null;
                ShowMapWindow();
                pupPoints.IsOpen = false;
            }
            catch { }
        }

        /// <summary>
        /// Drag state for the map canvas: set on mouse down and cleared on mouse up, together with
        /// the press position relative to the canvas.
        /// </summary>
        bool mouseIsDown = false;
        private Point firstPoint;

        private void cvMM_MouseDown(object sender, MouseButtonEventArgs e)
        {
            firstPoint = e.GetPosition(cvMM);
            mouseIsDown = true;
        }

        /// <summary>
        /// Moves the canvas by changing its margin; because the position is read relative to the
        /// canvas, which moves with its margin, subtracting the press position keeps the grabbed
        /// spot under the cursor. A press at (100, 50) and a move to (130, 40) shifts Left by +30
        /// and Top by -10.
        /// </summary>
        private void cvMM_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseIsDown)
            {
                //calculate relative movement
                double xmove = firstPoint.X - e.GetPosition(cvMM).X;
                double ymove = firstPoint.Y - e.GetPosition(cvMM).Y;
                //store the formers
                double x = cvMM.Margin.Left - xmove;
                double y = cvMM.Margin.Top - ymove;
                //change
                Thickness t = cvMM.Margin;
                t.Left = x;
                t.Top = y;
                cvMM.Margin = t;
            }

        }

        private void cvMM_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseIsDown = false;
        }

        /// <summary>
        /// Shows the side menu and swaps the open button out, sets fixed widths for the filter
        /// panel and the outer grid, and forces a layout pass.
        /// </summary>
        private void btnOpenMenu_Click(object sender, RoutedEventArgs e)
        {
            brdMenu.Visibility = System.Windows.Visibility.Visible;
            btnOpenMenu.Visibility = System.Windows.Visibility.Collapsed;

            dpFilterPanel.MinWidth = 835;
            dpFilterPanel.MaxWidth = 835;

            grdTotal.Width = 1350;

            this.UpdateLayout();
        }

        /// <summary>
        /// Hides the side menu, shows the open button again, restores the other fixed widths and
        /// forces a layout pass.
        /// </summary>
        private void btnCloseMenu_Click(object sender, RoutedEventArgs e)
        {
            brdMenu.Visibility = System.Windows.Visibility.Collapsed;
            btnOpenMenu.Visibility = System.Windows.Visibility.Visible;

            dpFilterPanel.MinWidth = 838;
            dpFilterPanel.MaxWidth = 838;
            grdTotal.Width = 1150;

            this.UpdateLayout();
        }

        /// <summary>
        /// Hides the close-menu button and its border while trip management is checked; unchecking
        /// shows them again.
        /// </summary>
        private void rbtnTrpMng_Checked_1(object sender, RoutedEventArgs e)
        {
            btnCloseMenu.Visibility = System.Windows.Visibility.Collapsed;
            brdCloseMenu.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void rbtnTrpMng_Unchecked_1(object sender, RoutedEventArgs e)
        {
            btnCloseMenu.Visibility = System.Windows.Visibility.Visible;
            brdCloseMenu.Visibility = System.Windows.Visibility.Visible;
        }




    }
}
