/*
 * A WPF control for recording tracking items for a loss, one area at a time: each item pairs a
 * material with an affected value and a demolition value. On load it may gate the grid on the
 * mitigation licence and on whether a floor plan exists. It then lists the loss's areas grouped by
 * level and selects the first one. That selection loads the material choices and the tracking
 * items from a lazily created Model. Adding, saving, cancelling and deleting items all go through
 * the Model, and user messages go to the host through InvokeMessage. When the control unloads,
 * unsaved input or a CheckAll state leads to a prompt offering to save it.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Ink;
using PredictADry.BizLogic;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using ZenveTo.FloorPlanner.ObjectClasses;
using System.Windows.Input;
using PredictADry.AssetTracking.BizLogic;
using System.Security;
using ZenveTo.BaseClasses;
using System.IO.IsolatedStorage;
using PAD.Mitigation;
using System.Windows.Threading;
using PredictADry.GlobalShare;
using PredictADry.BizLogic.Services;
using PADViewModel;
using WPFWindow;

namespace PAD.Wizards
{
    public partial class ucTrackingItems : UserControl,ILoss,IUpdateStatus
    {
        /// <summary>
        /// Merges the shared style dictionary into this control's resources when one is available.
        /// </summary>
        public ucTrackingItems()
        {
            this.InitializeComponent();
            ResourceDictionary resDict = PAD.DataAccessors.Utils.GetStyleResource();
            if (resDict != null)
                this.Resources.MergedDictionaries.Add(resDict);
        }
        #region whole page
        /// <summary>
        /// The getter builds the model on first read from the current Loss, so Loss needs to be set
        /// before anything reads Model.
        /// </summary>
        public PADViewModel.TrackingItemDataModel Model
        {
            get 
            {
                var model = this.GetValue(ModelProperty) as PADViewModel.TrackingItemDataModel;
                if (model == null)
                {
                    model = new TrackingItemDataModel(this.Loss, PAD.DataAccessors.PADDataManager.DataUtil);
                    this.Model = model;
                    // The delegate is handed over only when the model is created, so assigning
                    // UpdateWorkflowStatus later does not reach an existing model.
                    this.Model.UpdateWorkflowStatus = UpdateWorkflowStatus;
                    
                }
                return model;
            }
            set 
            {
                this.SetValue(ModelProperty, value);
            }
        }
        /// <summary>
        /// Backing store for Model; the getter fills it on demand instead of using a default value.
        /// </summary>
        private static readonly DependencyProperty ModelProperty=DependencyProperty.Register("Model", typeof(PADViewModel.TrackingItemDataModel), typeof(ucTrackingItems));

        public Action<LicenceOptions, bool> LicenceException { get; set; }

        private PADViewModel.TrackingDataItem CurrentTrackingItem { get; set; }
          

        public PredictADry.BizLogic.Loss Loss { get; set; }
        /// <summary>
        /// Any exception while reading the id, such as Loss being null, gives an empty string, and
        /// PopulateAreas then queries levels with that empty id.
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
        /// <summary>
        /// Runs after CurrentArea is set, since the header text uses the area's name. A failure
        /// here, for example a null area, is logged and the container stays partly filled.
        /// </summary>
        private void InitializeTrackingItemContainer()
        {
            try
            {
                dpTrackingItemsContainer_CurrentAreaName.Text = (Application.Current.Resources["rKeyroom"] as string) + " : " + Model.CurrentArea.Name + " " + Application.Current.Resources["rKeytrackitems"]?.ToString(); 
                this.cboMaterials.DataContext = Model.Materials;
                this.cboMaterials.SelectedItem = Model.GetDefaultItem();
                FillTrackingItems();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        private void FillTrackingItems()
        {
            try
            {
                // The list is bound through a collection view and only when TrackingItems exists;
                // otherwise the previous binding stays.
                if (Model.TrackingItems != null)
                    lstTrackingItems.DataContext = Model.GetCollectionView(Model.TrackingItems);
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Only one item is checked at a time: the previous one is unchecked before the new
        /// selection becomes current. If the selection is cleared, SelectedItem is null and the
        /// exception that follows is logged.
        /// </summary>
        private void lstTrackingItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Model.CurrentTrackingItems != null)
                    Model.CurrentTrackingItems.IsChecked = false;
                Model.CurrentTrackingItems = lstTrackingItems.SelectedItem as TrackingDataItem;
                // Each selection flips IsOpen instead of setting it, so picking the same item
                // again closes it.
                Model.CurrentTrackingItems.IsOpen = !Model.CurrentTrackingItems.IsOpen;
                Model.CurrentTrackingItems.IsChecked = true;
                cboMaterials.IsEnabled = true;
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
        }
        private void btnSaveTrackingItems_Click(object sender, RoutedEventArgs e)
        {
            // Saving requires at least one checked item.
            bool HasItemsChecked = Model.TrackingItems.Any(item => item.IsChecked == true);

                if (!HasItemsChecked)
                {
                    OnInvokeMessage("Please select at least 1 item to save", MessageSensitivity.Medium);
                    return;
                }
                Model.SaveTrackingItems();
            // Items still checked after SaveTrackingItems are treated as not saved, so the
            // validation message is shown for them.
            HasItemsChecked = Model.TrackingItems.Any(item => item.IsChecked == true);
            if (HasItemsChecked)
            {
                string message = (Application.Current.Resources["rKeyvaluevalidationmsg"] as string) + "\n\r" + Application.Current.Resources["rKeyitemnotsavedmsg"]?.ToString();
                OnInvokeMessage(message, MessageSensitivity.Medium);
            }
            // Rebinds to the raw collection, not to the collection view that FillTrackingItems
            // uses.
            lstTrackingItems.DataContext = Model.TrackingItems;
        }
        private void btnDeleteTrackingItems_Click(object sender, RoutedEventArgs e)
        {
            bool HasItemsChecked = Model.TrackingItems.Any(item => item.IsChecked == true);

                if (!HasItemsChecked)
                {
                    OnInvokeMessage("Please select at least 1 item to delete", MessageSensitivity.Medium);
                    return;
                }
                var result = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydeleteitemmsg"] as string, WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Default);
                // ShowDialog returns a nullable bool; a closed dialog gives no value, and that
                // counts as No.
                if (result.HasValue && true == result.Value)
                {
                    Model.DeleteTrackingItems();
                }
                lstTrackingItems.DataContext = Model.TrackingItems;
            
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(Model.CurrentTrackingItems != null)
                Model.CurrentTrackingItems.IsOpen = !Model.CurrentTrackingItems.IsOpen;
        }
        #endregion

        #region Add Area
        /// <summary>
        /// The licence and floor-plan checks run only when a host has set LicenceException.
        /// PopulateAreas runs either way.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("ucTrackingItems loaded called");
            if (LicenceException != null)
            {
                this.grdMain.IsEnabled = PAD.DataAccessors.Utils.IsMitigationInstalled;
                this.LicenceException(LicenceOptions.Mitigation, PAD.DataAccessors.Utils.IsMitigationInstalled);
                    // The grid and the no-floor-plan message are shown in turn, so exactly one of
                    // them is visible.
                    this.grdMain.Visibility = this.IsFloorPlanCreated ? Visibility.Visible : Visibility.Collapsed;
                this.spNoFPMessage.Visibility = IsFloorPlanCreated ? Visibility.Collapsed : Visibility.Visible;

            }

            PopulateAreas();
        }

        /// <summary>
        /// Runs a fresh area query on every read. The property is true when that query returns at
        /// least one row.
        /// </summary>
        public bool IsFloorPlanCreated
        {
            get
            {
                return PAD.DataAccessors.PADDataManager.DataUtil.AreaUtil.GetAreasForClassCategory(this.Loss.GlobalId).Rows.Count >0;
            }
        }

        private void lstAreas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            Model.CurrentArea = lstAreas.SelectedItem as Area;
            InitializeTrackingItemContainer();
            spPanel.Visibility = Visibility.Visible;
        }
        #endregion
        /// <summary>
        /// The local list shadows the lstAreas control, so the control is reached through
        /// this.lstAreas.
        /// </summary>
        private void PopulateAreas()
        {
            var lstAreas = new List<Area>();
            try
            {
                this.lstAreas.Items.Clear();

                var levels = PAD.DataAccessors.PADDataManager.DataUtil.LossExplorer.LevelUtils.GetLevels(LossId);
                foreach (var level in levels)
                {
                    var areasInLevel = PAD.DataAccessors.PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreas(level.Id);
                    if (areasInLevel.Count > 0)
                        lstAreas.AddRange(areasInLevel);
                }
                PAD.DataAccessors.PADDataManager.DataUtil.LossExplorer.CurrentLossId = this.Loss.GlobalId;
                var collectionViewSource = CollectionViewSource.GetDefaultView(lstAreas);
                // Groups the areas under their level name in the list.
                collectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
                this.lstAreas.DataContext = collectionViewSource;
                
                // Selecting index 0 raises lstAreas_SelectionChanged, which loads the first area's
                // tracking items. With no areas, nothing is selected and the item panel stays as
                // it was.
                if (lstAreas.Count > 0)
                    this.lstAreas.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnAddTrackingItem_Click(object sender, RoutedEventArgs e)
        { 
            LogExtensions.LogThis("saving tracking item called");
            AddTrackingItem();
        }
        /// <summary>
        /// Returns early when no material is chosen; that path skips the workflow status update.
        /// </summary>
        private void AddTrackingItem()
        {
            MoistureContent Material = this.cboMaterials.SelectedItem as MoistureContent;
            if (Material == null)
            {
                OnInvokeMessage(Application.Current.Resources["rKeyselectmaterialmsg"] as string, MessageSensitivity.Low);
                return;
            }
            try
            {
                try
                {
                    // Values are parsed from the calculator text with the current culture. Text
                    // that can't be parsed throws, and the inner catch logs it.
                    float AffectedVal = Convert.ToSingle(tcAffectedVal.Message);
                    float DemolitionVal = Convert.ToSingle(tcDemolition.Message);
                    // Example: affected 120 and demolition 40 adds the item and resets both fields
                    // to "0". Affected 30 and demolition 40, or affected 0, shows the validation
                    // message instead.
                    if (AffectedVal != 0 && AffectedVal >= DemolitionVal)
                    {
                        this.Model.AddTrackingItem(Material, tcAffectedVal.Message, tcDemolition.Message);
                        tcAffectedVal.Message = "0";
                        tcDemolition.Message = "0";
                    }
                    else
                    {
                        OnInvokeMessage(Application.Current.Resources["rKeyvaluevalidationmsg"] as string, MessageSensitivity.Medium);
                    }
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }
            }
            finally
            {
                // Runs once a material is chosen, whether the item was added, rejected or failed
                // to parse.
                this.OnUpdateWorkflowStatus();
            }
           
            lstTrackingItems.DataContext = Model.TrackingItems;
        }
        /// <summary>
        /// The clicked button's Tag holds the item to save.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
                try
                {
                    Button button = sender as Button;
                    var item = button.Tag as TrackingDataItem;
                    // The "indv" argument is passed as is. A result whose Status is false has its
                    // ExceptionMessage shown to the user.
                    var saveMessage = Model.SaveCurrentTrackingItems(item, "indv");
                    if (!saveMessage.Status)
                        OnInvokeMessage(saveMessage.ExceptionMessage, MessageSensitivity.Low);

                    // The popup closes and the list refreshes even when the save reported a
                    // failure.
                    item.IsOpenPopup = false;
                    FillTrackingItems();

                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                finally
                {
                    this.OnUpdateWorkflowStatus();
                }
         
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
                var button = sender as Button;
                var item = button.Tag as TrackingDataItem;
                // The Model handles the item's edits here before the popup closes and the list
                // refreshes.
                Model.CancelTrackingItems(item);
                item.IsOpenPopup = false;
                this.FillTrackingItems();
        }
        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        {

        }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks for confirmation before leaving when there is pending input or CheckAll is set, and
        /// saves only on Yes.
        /// </summary>
        private void trackingItems_Unloaded(object sender, RoutedEventArgs e)
        {
                try
                {
                bool checkAll = Model.CheckAll;
                    // There is pending input when a material is named and at least one value is
                    // not "0". Example: a material with both values "0" counts as no edit.
                    bool HasEdit = !(this.cboMaterials.Text.Equals(string.Empty) || (this.tcAffectedVal.Message.Equals("0") && this.tcDemolition.Message.Equals("0")));
                if (HasEdit | checkAll)
                {

                    
                        var result = wndMessageBox.Instance.ShowConfirm(this, ZenveTo.Common.Utils.PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                        if (result.HasValue && true == result.Value)
                        {
                            // A pending item goes through the same validation as the Add button,
                            // so invalid values show a message and are not saved.
                            if (HasEdit)
                                AddTrackingItem();
                            if (checkAll)
                                Model.SaveTrackingItems();
                        }
                    }
                }
                catch(Exception ex)
                {
                        ex.LogThis();
                }
        }

        /// <summary>
        /// Called after adding and after individual saves; the Model also gets a copy when it is
        /// first created.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
        public PAD.Loss.ucLossExplorer LossModule { get; set; }
        public Action<string> LoadContentMethod { get; set; }
        
        public event InvokeMessageDelegate InvokeMessage;

    /// <summary>
    /// Raises the message only when the host has subscribed; otherwise the text is dropped.
    /// </summary>
    protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
    {
      if (InvokeMessage != null)
        InvokeMessage(message, sensitivity);
    }
    } //end of class

}
