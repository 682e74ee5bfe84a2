/*
 * Drives a two-step asset transfer screen. On the first step the user picks a source (truck, loss
 * or direct scan) and a target (truck, loss or inventory); on the second step assets are moved
 * between two lists. All state lives in an AssetModel that is held in a dependency property and
 * created on first use, and the handlers set its SourceType and TargetType and call its save, sync
 * and refresh methods. Progress is driven by text: naming a source writes txtSourceBarcode, whose
 * TextChanged handler reveals the target chooser, and naming a target writes txtTargetBarcode,
 * whose handler calls GoToNextScreen. Status text reaches the host through InvokeMessage, and Back
 * calls Initialize to return to the first step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PADViewModel;
using ZenveTo.FloorPlanner.ObjectClasses.CoreClasses;
using PAD.DataAccessors;
using PAD.Mitigation;

namespace PAD
{
    /// <summary>
    /// Interaction logic for ucAssetTracking.xaml
    /// </summary>
    public partial class ucAssetTracking : UserControl, ILoss
    {
        public DockPanel dpDataBlock;
        public TextBox txt;

        /// <summary>
        /// Reads the model from dpModel and builds one on first access from Loss, the shared data
        /// utility and this control's Dispatcher. Loss is passed only at that moment, so set it
        /// before anything reads Model; Window_Loaded is the first reader in this code.
        /// </summary>
        public AssetModel Model
        {
            get
            {
                AssetModel _model = this.GetValue(ucAssetTracking.dpModel) as AssetModel;
                if (_model == null)
                {
                    _model = new AssetModel(Loss, PADDataManager.DataUtil, Dispatcher);
                    // Storing the new instance through the setter means the null branch runs only
                    // once, and later reads return the same model until something assigns Model
                    // again.
                    Model = _model;
                }
                return _model;
            }
            set { this.SetValue(ucAssetTracking.dpModel, value); }
        }

        /// <summary>
        /// Handed to the AssetModel constructor when Model is first read; it is not read anywhere
        /// else in this control.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        private event PAD.Mitigation.InvokeMessageDelegate _invokeMessage;

        /// <summary>
        /// The explicit accessors forward to the private event, so outside code can subscribe but
        /// only OnInvokeMessage can raise it.
        /// </summary>
        public event PAD.Mitigation.InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        /// <summary>
        /// Sends status text and its sensitivity to any subscriber and does nothing when none is
        /// attached. Handlers here pass an empty string with Low sensitivity after a step succeeds,
        /// for example at the end of GoToNextScreen.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }
        /// <summary>
        /// Backing store for Model. It is registered without metadata, so its default is null, and
        /// that null is what makes Model's getter build the instance lazily.
        /// </summary>
        private static readonly DependencyProperty dpModel = DependencyProperty.Register("dpModel", typeof(PADViewModel.AssetModel),
            typeof(PAD.ucAssetTracking));

        /// <summary>
        /// Optional host callback. Window_Loaded calls it with the premium-line option and whether
        /// the asset feature is installed, so the host can decide how to handle licensing.
        /// </summary>
        public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }
        /// <summary>
        /// When the shared style dictionary is available it is merged in, so later
        /// this.Resources[...] lookups for templates, images and glow effects can also find keys
        /// defined there; when it is null, only the control's own XAML resources are used.
        /// </summary>
        public ucAssetTracking()
        {
            this.InitializeComponent();
            System.Windows.ResourceDictionary rd = DataAccessors.Utils.GetStyleResource();
            if (rd != null)
                this.Resources.MergedDictionaries.Add(rd);
        }

        /// <summary>
        /// Setting the DataContext reads Model, which creates the model here if nothing has read it
        /// yet. Loaded can fire again when the control is re-attached, so the licence callback may
        /// run more than once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MyGrid.DataContext = Model;
            if (LicenceException != null)
                LicenceException(PredictADry.BizLogic.Services.LicenceOptions.PremiumLine, DataAccessors.Utils.IsAssetInstalled);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            GoToNextScreen();
        }

        /// <summary>
        /// Switches from the chooser panel to the transfer panel and binds both asset lists to
        /// match the chosen source and target types. The direct-scan panel is collapsed first and
        /// shown again only when the source is DirectScan.
        /// </summary>
        private void GoToNextScreen()
        {
            try
            {
                dpAssetSelectType.Visibility = System.Windows.Visibility.Collapsed;
                dpAssetTransfer.Visibility = System.Windows.Visibility.Visible;
                dpDirectScan.Visibility = System.Windows.Visibility.Collapsed;
                // For truck and loss sources, the list property is set to null and then read back,
                // so the ListBox shows whatever the getter yields after the reset; the model's
                // current item is then restored as the selection.
                switch (Model.SourceType)
                {
                    case AssetModel.AssetSourceType.Truck:
                        // Source Truck selected
                        Model.AssetListForOtherTruck = null;
                        lstSourceAsset.ItemsSource = Model.AssetListForOtherTruck;
                        lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherTruckItem;
                        lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                        break;
                    case AssetModel.AssetSourceType.Loss:
                        // Source Loss selected
                        Model.AssetListForOtherLoss = null;
                        lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
                        lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
                        lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        break;
                    case AssetModel.AssetSourceType.DirectScan:
                        // Direct Scan selected
                        lstSourceAsset.ItemsSource = Model.AssetTempSourceList;
                        lstSourceAsset.SelectedItem = Model.CurrentAssetTempSourceListItem;
                        // Scanned items are shown with the loss template; there is no separate
                        // direct-scan template.
                        lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        dpDirectScan.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                // Target binding follows the same null-then-read pattern as the source; for
                // Inventory no list is bound.
                switch (Model.TargetType)
                {
                    case AssetModel.AssetTargetType.Truck:
                        // Target Truck selected
                        Model.AssetListForCurrentTruck = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentTruck;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                        break;
                    case AssetModel.AssetTargetType.Loss:
                        // Target Loss Selected
                        Model.AssetListForCurrentLoss = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentLoss;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        break;
                    case AssetModel.AssetTargetType.Inventory:
                        // Target Inv Selected
                        lstTargetAsset.ItemsSource = null;
                        break;
                }
                // The caption is the enum name in lower case, so a TargetType of Inventory gives
                // "Load to inventory" and Truck gives "Load to truck".
                btnAddToTarget.Content = "Load to " + Model.TargetType.ToString().ToLower();
                cnvPointer.Visibility = System.Windows.Visibility.Collapsed;
                tbInstruction.Text = "Check your assets and move them to " + Model.TargetType.ToString().ToLower();
                // The temporary scan list is cleared for every source type, so scans left from an
                // earlier pass are dropped before any new ones are entered.
                Model.AssetTempSourceList.Clear();
                OnInvokeMessage("", MessageSensitivity.Low);
                // Focus goes to the direct-scan box so the next entry lands there; that box is
                // visible only for a DirectScan source.
                txtDirectScanBarcode.Focus();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Takes the claim chosen in the search results through ClaimItem.GetSelectedLoss, stores
        /// its Id as SourceLossId (btnSourceSync_Click later uses that id to refresh the source
        /// list), and labels the source. Writing the label fires txtSourceBarcode_TextChanged,
        /// which advances to the target choice. If nothing is selected, the resulting exception is
        /// logged.
        /// </summary>
        private void SetSourceLossID()
        {
            try
            {
                PADViewModel.ClaimItem lossitem = PADViewModel.ClaimItem.GetSelectedLoss();
                Model.SourceLossId = lossitem.Id;
                txtSourceBarcode.Text = "Source Loss : " + lossitem.ContactName;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Restores the first step: transfer panel collapsed, target chooser hidden, default images
        /// and glows, both types None, and every selector and text box emptied. The order matters
        /// because several of these assignments fire handlers that read the same controls.
        /// </summary>
        private void Initialize()
        {
            try
            {
                dpAssetTransfer.Visibility = System.Windows.Visibility.Collapsed;
                dpTarget.Visibility = System.Windows.Visibility.Hidden;
                brdSourceImg.BitmapEffect = this.Resources["glowEffectAssetNormal"] as System.Windows.Media.Effects.BitmapEffect;
                brdTargetImg.BitmapEffect = this.Resources["glowEffectAssetNormal"] as System.Windows.Media.Effects.BitmapEffect;
                imgSource.Source = this.Resources["img_asset"] as ImageSource;
                imgTarget.Source = this.Resources["img_asset"] as ImageSource;
                // The types are reset before the text boxes are cleared, so the TextChanged
                // handlers fired below see None and leave the source and target images unchanged.
                Model.SourceType = AssetModel.AssetSourceType.None;
                Model.TargetType = AssetModel.AssetTargetType.None;
                tbSourceType.Text = "NONE";
                tbTargetType.Text = "NONE";
                // When the box held text, clearing it fires txtSourceBarcode_TextChanged.
                // dpAssetSelectType is still collapsed if we came from the transfer screen, so the
                // target chooser is not revealed; the pointer margin that handler sets is
                // overwritten further down.
                txtSourceBarcode.Text = string.Empty;
                // Each SelectedIndex of -1 raises a SelectionChanged handler with no selected
                // item, and every one of those handlers returns without changes in that case.
                cmbSourceTruck.SelectedIndex = -1;
                cmbSourceLoss.SelectedIndex = -1;
                lstSource.SelectedIndex = -1;
                cmbTargetTruck.SelectedIndex = -1;
                cmbTargetLoss.SelectedIndex = -1;
                lstTarget.SelectedIndex = -1;
                txtTargetInv.Text = string.Empty;
                // Its TextChanged handler acts only while dpTarget is visible, and dpTarget was
                // hidden above, so clearing this box does not trigger GoToNextScreen.
                txtTargetBarcode.Text = string.Empty;
                Model.InventoryId = string.Empty;
                cnvPointer.Visibility = System.Windows.Visibility.Visible;
                // Puts the pointer back at its first position. txtSourceBarcode_TextChanged later
                // moves it to top 470 once a source is named, and txtTargetBarcode_TextChanged
                // moves it to left 400, top 620 once a target is named.
                cnvPointer.Margin = new Thickness(90, 50, 300, 0);
                // The chooser panel becomes visible only after the text boxes have been cleared,
                // which is what kept the source handler from revealing dpTarget.
                dpAssetSelectType.Visibility = System.Windows.Visibility.Visible;
                lstTargetAsset.Visibility = System.Windows.Visibility.Visible;
                tbInstruction.Text = "Please choose source and target before moving the asset";
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Maps the chosen ListBoxItem's Name to a SourceType. Truck and loss only set the type;
        /// their popups supply the actual item. Direct scan needs no item, so it writes the source
        /// label at once, and that text change advances the screen.
        /// </summary>
        private void lstSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBoxItem selectedItem = lstSource.SelectedItem as ListBoxItem;
                if (selectedItem != null)
                {
                    // A name not listed leaves SourceType unchanged.
                    switch (selectedItem.Name.ToString())
                    {
                        case "lstItemSourceTruck":
                            Model.SourceType = AssetModel.AssetSourceType.Truck;
                            break;
                        case "lstItemSourceLoss":
                            Model.SourceType = AssetModel.AssetSourceType.Loss;
                            break;
                        case "lstItemSourceDirectly":
                            Model.SourceType = AssetModel.AssetSourceType.DirectScan;
                            // TextChanged fires only if the text actually changes, so choosing
                            // Direct Scan again while the label already reads "Direct Scan" does
                            // not rerun the source handler.
                            txtSourceBarcode.Text = "Direct Scan";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Maps the chosen ListBoxItem's Name to a TargetType and moves focus to the input for
        /// truck and inventory targets. Loss targets are picked from a search popup, so no focus is
        /// moved for them.
        /// </summary>
        private void lstTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBoxItem selectedItem = lstTarget.SelectedItem as ListBoxItem;
                if (selectedItem != null)
                {
                    switch (selectedItem.Name.ToString())
                    {
                        case "lstItemTargetTruck":
                            Model.TargetType = AssetModel.AssetTargetType.Truck;
                            txtTargetTruck.Focus();
                            break;
                        case "lstItemTargetLoss":
                            Model.TargetType = AssetModel.AssetTargetType.Loss;
                            break;
                        case "lstItemTargetInv":
                            Model.TargetType = AssetModel.AssetTargetType.Inventory;
                            txtTargetInv.Focus();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Enter with non-blank text adds the typed truck as the target. The sender is assumed to
        /// be a TextBox.
        /// </summary>
        private void txtTargetTruck_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Enter && t.Text.Trim().Length != 0)
            {
                AddTargetTruck(t);
            }
        }

        /// <summary>
        /// Saves the typed container as "Target", shows it in the combo box, and labels the target.
        /// The input is cleared last because t is the same box, and the earlier lines all read its
        /// text.
        /// </summary>
        private void AddTargetTruck(TextBox t)
        {
            Model.SaveContainer(t.Text, "Target");
            cmbTargetTruck.Text = t.Text;
            SetTargetTruckBarcode(t.Text);
            txtTargetTruck.Text = "";
        }

        private void cmbTargetTruck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbTargetTruck.SelectedItem != null)
                SetTargetTruckBarcode(cmbTargetTruck.SelectedItem.ToString());
        }

        /// <summary>
        /// Writing txtTargetBarcode fires its TextChanged handler, which jumps to the transfer
        /// screen. The visibility check keeps that from happening while the target chooser is
        /// hidden. The popup closes in either case.
        /// </summary>
        private void SetTargetTruckBarcode(string targettruckbarcode)
        {
            if (dpTarget.Visibility == System.Windows.Visibility.Visible)
                txtTargetBarcode.Text = "Target Truck ID : " + targettruckbarcode;
            pupTargetTruck.IsOpen = false;
        }

        /// <summary>
        /// Falls back to the model's current container barcode for the label. The popup is closed
        /// first, so if CurrentContentHolderItem is null the exception is logged with the popup
        /// already shut.
        /// </summary>
        private void btnTargetTruckClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                pupTargetTruck.IsOpen = false;
                txtTargetBarcode.Text = "Target Truck ID : " + Model.CurrentContentHolderItem.ContentHolderBarcode;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Ignores the loss that matches LossExplorer.CurrentLoss by GlobalId; in that case the
        /// popup stays open and nothing changes. With no current loss the comparison is against an
        /// empty string, so any loss with a non-empty GlobalId is accepted.
        /// </summary>
        private void cmbTargetLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbTargetLoss.SelectedItem != null)
                {
                    PredictADry.BizLogic.Loss lossitem = cmbTargetLoss.SelectedItem as PredictADry.BizLogic.Loss;
                    string globalid = string.Empty;
                    if (PADDataManager.DataUtil.LossExplorer.CurrentLoss != null)
                        globalid = PADDataManager.DataUtil.LossExplorer.CurrentLoss.GlobalId;
                    if (!lossitem.GlobalId.Equals(globalid))
                    {
                        Model.SetCurrentTargetLossItem(lossitem.GlobalId);
                        txtTargetBarcode.Text = "Target Loss : " + lossitem.OwnerName.ToString();
                        pupTargetLoss.IsOpen = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }
        /// <summary>
        /// Closes the popup and, if the model has a selected loss, writes its owner into the target
        /// label; that label change can advance the screen through txtTargetBarcode_TextChanged.
        /// </summary>
        private void btnTargetLossClose_Click(object sender, RoutedEventArgs e)
        {
            pupTargetLoss.IsOpen = false;
            if (Model.SelectedLossItem != null)
                txtTargetBarcode.Text = "Target Loss : " + Model.SelectedLossItem.OwnerName;
        }
        /// <summary>
        /// Enter saves the code only for a DirectScan source. The box is cleared for every type, so
        /// entries made under a truck or loss source are discarded.
        /// </summary>
        private void txtDirectScanBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && txtDirectScanBarcode.Text.Trim().Length != 0)
            {
                switch (Model.SourceType)
                {
                    case AssetModel.AssetSourceType.Truck:
                        break;
                    case AssetModel.AssetSourceType.Loss:
                        break;
                    case AssetModel.AssetSourceType.DirectScan:
                        Model.SaveSourceAssetToTempList(txtDirectScanBarcode.Text);
                        break;
                }
                txtDirectScanBarcode.Text = "";
            }
        }
        /// <summary>
        /// Shows the target list again, because an earlier inventory load may have collapsed it. It
        /// then saves through the model and rebinds both lists the same way GoToNextScreen does.
        /// </summary>
        private void btnAddToTarget_Click(object sender, RoutedEventArgs e)
        {
            lstTargetAsset.Visibility = System.Windows.Visibility.Visible;
            Model.SaveAll();
            switch (Model.SourceType)
            {
                case AssetModel.AssetSourceType.Truck:
                    // Source Truck selected
                    Model.AssetListForOtherTruck = null;
                    lstSourceAsset.ItemsSource = Model.AssetListForOtherTruck;
                    lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherTruckItem;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                    break;
                case AssetModel.AssetSourceType.Loss:
                    // Source Loss selected
                    Model.AssetListForOtherLoss = null;
                    lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
                    lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
                    lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                    break;
                // The DirectScan source list keeps its binding to the temporary scan collection,
                // so it is not rebound here.
                case AssetModel.AssetSourceType.DirectScan:
                    // Direct Scan selected
                    break;
            }

            switch (Model.TargetType)
            {
                case AssetModel.AssetTargetType.Truck:
                    // Target Truck selected
                    Model.AssetListForCurrentTruck = null;
                    lstTargetAsset.ItemsSource = Model.AssetListForCurrentTruck;
                    lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                    lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                    break;
                case AssetModel.AssetTargetType.Loss:
                    // Target Loss Selected
                    Model.AssetListForCurrentLoss = null;
                    lstTargetAsset.ItemsSource = Model.AssetListForCurrentLoss;
                    lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                    lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                    break;
                // For inventory the model's direct-scan save runs after SaveAll, and the target
                // list is hidden because no list is bound for inventory.
                case AssetModel.AssetTargetType.Inventory:
                    // Target Inv Selected
                    Model.SaveDirectAssetsToInv();
                    lstTargetAsset.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Button counterpart of pressing Enter in the direct-scan box, with the same per-type
        /// behaviour and the same clearing.
        /// </summary>
        private void btnSourceBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (txtDirectScanBarcode.Text.Trim().Length != 0)
            {
                switch (Model.SourceType)
                {
                    case AssetModel.AssetSourceType.Truck:
                        break;
                    case AssetModel.AssetSourceType.Loss:
                        break;
                    case AssetModel.AssetSourceType.DirectScan:
                        Model.SaveSourceAssetToTempList(txtDirectScanBarcode.Text);
                        break;
                }
                txtDirectScanBarcode.Text = "";
            }
        }

        private void btnTargetInvClose_Click(object sender, RoutedEventArgs e)
        {
            SetInventoryID();
        }

        /// <summary>
        /// Non-blank text sets both the label and InventoryId; the popup closes either way. The
        /// check trims but the stored value does not, so " 42 " passes and is stored as " 42 ".
        /// Setting the label can trigger GoToNextScreen through txtTargetBarcode_TextChanged.
        /// </summary>
        private void SetInventoryID()
        {
            if (txtTargetInv.Text.Trim().Length > 0)
            {
                txtTargetBarcode.Text = "Inventory ID : " + txtTargetInv.Text;
                Model.InventoryId = txtTargetInv.Text;
            }
            pupTargetInv.IsOpen = false;
        }

        /// <summary>
        /// Mirror of cmbTargetLoss_SelectionChanged for the source side: the current loss is
        /// skipped, and any other loss becomes the model's source loss and is written into the
        /// source label.
        /// </summary>
        private void cmbSourceLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbSourceLoss.SelectedItem != null)
                {
                    PredictADry.BizLogic.Loss lossitem = cmbSourceLoss.SelectedItem as PredictADry.BizLogic.Loss;
                    string globalid = string.Empty;
                    if (PADDataManager.DataUtil.LossExplorer.CurrentLoss != null)
                        globalid = PADDataManager.DataUtil.LossExplorer.CurrentLoss.GlobalId;
                    if (!lossitem.GlobalId.Equals(globalid))
                    {
                        Model.SetCurrentSourceLossItem(lossitem.GlobalId);
                        txtSourceBarcode.Text = "Source Loss : " + lossitem.OwnerName.ToString();
                        pupSourceLoss.IsOpen = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Closes the popup and labels the source from the model's selected source loss if there is
        /// one, then sends an empty message.
        /// </summary>
        private void btnSourceLossClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                pupSourceLoss.IsOpen = false;
                if (Model.SelectedSourceLossItem != null)
                    txtSourceBarcode.Text = "Source Loss : " + Model.SelectedSourceLossItem.OwnerName;
                OnInvokeMessage("", MessageSensitivity.Low);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Only closes the source truck popup; callers write the source label themselves.
        /// </summary>
        private void SetSourceTruckBarcode(string sourcetruckbarcode)
        {
            pupSourceTruck.IsOpen = false;
        }

        private void txtSourceTruck_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (e.Key == Key.Enter && t.Text.Trim().Length != 0)
            {
                AddSourceTruck(t);
            }
        }

        /// <summary>
        /// Closes the popup, saves the container as "Source", and writes the label, which fires
        /// txtSourceBarcode_TextChanged and reveals the target chooser. The input is cleared last
        /// for the same reason as in AddTargetTruck.
        /// </summary>
        private void AddSourceTruck(TextBox t)
        {
            SetSourceTruckBarcode(t.Text);
            Model.SaveContainer(t.Text, "Source");
            cmbSourceTruck.Text = t.Text;
            txtSourceBarcode.Text = "Source Truck ID : " + t.Text;
            txtSourceTruck.Text = "";
        }

        /// <summary>
        /// Uses the item's ToString as the truck id for the source label.
        /// </summary>
        private void cmbSourceTruck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbSourceTruck.SelectedItem != null)
                {
                    SetSourceTruckBarcode(cmbSourceTruck.SelectedItem.ToString());
                    txtSourceBarcode.Text = "Source Truck ID : " + cmbSourceTruck.SelectedItem.ToString();
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Labels the source from the model's current source container; a null item is caught and
        /// logged after the popup has closed.
        /// </summary>
        private void btnSourceTruckClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                pupSourceTruck.IsOpen = false;
                txtSourceBarcode.Text = "Source Truck ID : " + Model.CurrentSourceContentHolderItem.ContentHolderBarcode;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void pupSourceTruck_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs whenever the source label changes, including when Initialize clears it. It reveals
        /// the target chooser only while the chooser panel is visible, moves the pointer down to
        /// the target step, highlights the target image, and picks the source image from
        /// SourceType.
        /// </summary>
        private void txtSourceBarcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (dpAssetSelectType.Visibility == System.Windows.Visibility.Visible)
                    dpTarget.Visibility = System.Windows.Visibility.Visible;
                cnvPointer.Margin = new Thickness(90, 470, 300, 0);
                brdSourceImg.BitmapEffect = this.Resources["glowEffectAssetNormal"] as System.Windows.Media.Effects.BitmapEffect;
                brdTargetImg.BitmapEffect = this.Resources["glowEffectAssetHighlight"] as System.Windows.Media.Effects.BitmapEffect;
                switch (Model.SourceType)
                {
                    case AssetModel.AssetSourceType.Truck:
                        imgSource.Source = this.Resources["img_assettruck"] as ImageSource;
                        break;
                    case AssetModel.AssetSourceType.Loss:
                        imgSource.Source = this.Resources["img_assetloss"] as ImageSource;
                        break;
                    case AssetModel.AssetSourceType.DirectScan:
                        imgSource.Source = this.Resources["img_scandirect"] as ImageSource;
                        break;
                }
                tbSourceType.Text = Model.DisplaySourceType;
                // The model's display text for direct scan comes back without a space, for example
                // "DIRECTSCAN", and is shown as "DIRECT SCAN".
                if (tbSourceType.Text.Equals("DIRECTSCAN"))
                    tbSourceType.Text = "DIRECT SCAN";
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Acts only while the target chooser is visible. Any change there, blank text included,
        /// sets the target image and label and then calls GoToNextScreen, so naming a target moves
        /// straight to the transfer screen. A blank label only disables Next.
        /// </summary>
        private void txtTargetBarcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (dpTarget.Visibility == System.Windows.Visibility.Visible)
            {
                btnNext.IsEnabled = txtTargetBarcode.Text.Trim().Length > 0;
                brdSourceImg.BitmapEffect = this.Resources["glowEffectAssetNormal"] as System.Windows.Media.Effects.BitmapEffect;
                brdTargetImg.BitmapEffect = this.Resources["glowEffectAssetNormal"] as System.Windows.Media.Effects.BitmapEffect;
                cnvPointer.Margin = new Thickness(400, 620, 300, 0);
                switch (Model.TargetType)
                {
                    case AssetModel.AssetTargetType.Truck:
                        imgTarget.Source = this.Resources["img_assettruck"] as ImageSource;
                        break;
                    case AssetModel.AssetTargetType.Loss:
                        imgTarget.Source = this.Resources["img_assetloss"] as ImageSource;
                        break;
                    case AssetModel.AssetTargetType.Inventory:
                        imgTarget.Source = this.Resources["img_assetinv"] as ImageSource;
                        break;
                }
                tbTargetType.Text = Model.DisplayTargetType;
                GoToNextScreen();
                cnvPointer.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enter with non-blank text sets the inventory id as if the close button were pressed.
        /// </summary>
        private void txtTargetInv_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && txtTargetInv.Text.Trim().Length != 0)
                SetInventoryID();
        }

        /// <summary>
        /// Focus goes to the typed-truck box each time the popup opens, so Enter can add a truck
        /// without clicking.
        /// </summary>
        private void pupSourceTruck_Opened(object sender, EventArgs e)
        {
            txtSourceTruck.Focus();
        }

        private void pupTargetTruck_Opened(object sender, EventArgs e)
        {
            txtTargetTruck.Focus();
        }

        /// <summary>
        /// refreshok starts true, and a failed SyncSourceFromServer sets it to false. In the truck
        /// and loss branches a refresh call, when made, overwrites it with its own result. So a
        /// failed sync followed by a successful truck refresh still reports completion, while a
        /// DirectScan source reports only the sync result.
        /// </summary>
        private void btnSourceSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool refreshok = true;
                OnInvokeMessage("Synchronizing with server", MessageSensitivity.Low);
                try
                {
                    Model.SyncSourceFromServer();
                }
                catch
                {
                    refreshok = false;
                }

                switch (Model.SourceType)
                {
                    case AssetModel.AssetSourceType.Truck:
                        // Source Truck selected
                        if (cmbSourceTruck.SelectedItem != null)
                            refreshok = Model.RefreshTruckListFromServer(cmbSourceTruck.SelectedItem.ToString());
                        Model.AssetListForOtherTruck = null;
                        lstSourceAsset.ItemsSource = Model.AssetListForOtherTruck;
                        lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherTruckItem;
                        lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                        break;
                    case AssetModel.AssetSourceType.Loss:
                        // Source Loss selected
                        if (Model.SourceLossId.Trim().Length > 0)
                            refreshok = Model.RefreshLossAssetListFromServer(Model.SourceLossId);
                        Model.AssetListForOtherLoss = null;
                        lstSourceAsset.ItemsSource = Model.AssetListForOtherLoss;
                        lstSourceAsset.SelectedItem = Model.CurrentAssetlistForOtherLossItem;
                        lstSourceAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        break;
                }

                if (refreshok)
                    OnInvokeMessage("Synchronization complete", MessageSensitivity.Low);
                else
                    OnInvokeMessage("Error in operation", MessageSensitivity.Low);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// refreshok starts false, so completion is reported only after a truck or loss refresh
        /// returns true. An Inventory target, or a truck target with nothing selected in the combo,
        /// always reports an error. An exception from SyncTargetFromServer goes to the outer catch,
        /// and no second message is sent.
        /// </summary>
        private void btnTargetSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool refreshok = false;
                OnInvokeMessage("Synchronizing with server", MessageSensitivity.Low);
                Model.SyncTargetFromServer();
                switch (Model.TargetType)
                {
                    case AssetModel.AssetTargetType.Truck:
                        // Target Truck selected
                        if (cmbTargetTruck.SelectedItem != null)
                            refreshok = Model.RefreshTruckListFromServer(cmbTargetTruck.SelectedItem.ToString());
                        Model.AssetListForCurrentTruck = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentTruck;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentTruckItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromTruckTemplate"] as DataTemplate;
                        break;
                    case AssetModel.AssetTargetType.Loss:
                        // Target Loss Selected
                        if (Model.WorkingLossId.Trim().Length > 0)
                            refreshok = Model.RefreshLossAssetListFromServer(Model.WorkingLossId);
                        Model.AssetListForCurrentLoss = null;
                        lstTargetAsset.ItemsSource = Model.AssetListForCurrentLoss;
                        lstTargetAsset.SelectedItem = Model.CurrentAssetlistForCurrentLossItem;
                        lstTargetAsset.ItemTemplate = this.Resources["MyAssetFromLossTemplate"] as DataTemplate;
                        break;
                }
                if (refreshok)
                    OnInvokeMessage("Synchronization complete", MessageSensitivity.Low);
                else
                    OnInvokeMessage("Error in operation", MessageSensitivity.Low);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Fills the franchise list by splitting the user's comma-separated list. Only the whole
        /// string is trimmed, so "A, B" gives "A" and " B". The first entry is selected, the
        /// current loss is preset as the source when none is chosen, and the result headers stay
        /// hidden until a search returns rows.
        /// </summary>
        private void pupSourceLoss_Opened(object sender, EventArgs e)
        {
            string franlist = PredictADry.GlobalShare.UserData.FranList;
            cmbFranchises.ItemsSource = franlist.Trim().Split(new char[] { ',' });
            cmbFranchises.SelectedIndex = 0;
            if (cmbSourceLoss.SelectedItem == null && PADDataManager.DataUtil.LossExplorer.CurrentLoss != null)
                Model.SetCurrentSourceLossItem(PADDataManager.DataUtil.LossExplorer.CurrentLoss.GlobalId);
            grdHeaders.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// True when at least one of the five search fields has text; all five empty means no
        /// search is run.
        /// </summary>
        private bool ValidateEntries()
        {
            bool valid = false;
            valid = tcLossNm.Message.Length > 0 || txtClaim.Text.Length > 0 || txtOwner.Text.Length > 0 || tcPhone.Message.Length > 0 || txtZip.Text.Length > 0;
            return valid;
        }

        /// <summary>
        /// Posts a wait message and calls UpdateLayout before LoadItems runs on this thread. With
        /// no results the message changes but the list keeps its previous DataContext.
        /// </summary>
        private void btnShowloss_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateEntries())
            {
                OnInvokeMessage(App.Current.Resources["rKeygetlosslistwait"] as string, MessageSensitivity.Low);
                this.UpdateLayout();
                System.Collections.ObjectModel.ObservableCollection<PADViewModel.ClaimItem> itemresult = PADViewModel.ClaimItem.LoadItems(tcLossNm.Message, txtClaim.Text, txtOwner.Text, tcPhone.Message, 
                    txtZip.Text, cmbFranchises.Text, PADDataManager.DataUtil);
                if (itemresult.Count <= 0)
                {
                    OnInvokeMessage(App.Current.Resources["rKeynosearchcriteria"] as string, MessageSensitivity.Moderate);
                }
                else
                {
                    lstLossList.DataContext = itemresult;
                    // Header visibility follows the static ClaimItem.HasItems flag rather than the
                    // count just checked.
                    if (PADViewModel.ClaimItem.HasItems)
                        grdHeaders.Visibility = System.Windows.Visibility.Visible;
                    else
                        grdHeaders.Visibility = System.Windows.Visibility.Hidden;
                    OnInvokeMessage("", MessageSensitivity.Low);
                }
            }
            else
                OnInvokeMessage(App.Current.Resources["rKeynocriteriagiven"] as string, MessageSensitivity.Moderate);
        }
        /// <summary>
        /// Drops the search results and closes the source loss popup.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            lstLossList.DataContext = null;
            pupSourceLoss.IsOpen = false;
        }

        /// <summary>
        /// Presets the current loss as the target only when no target loss is chosen. It is skipped
        /// when the source is Loss and the selected source loss is that same loss; for example, a
        /// source loss equal to the current loss leaves the target empty.
        /// </summary>
        private void pupTargetLoss_Opened(object sender, EventArgs e)
        {
            string franlist = PredictADry.GlobalShare.UserData.FranList;
            cmbTargetFranchises.ItemsSource = franlist.Trim().Split(new char[] { ',' });
            cmbTargetFranchises.SelectedIndex = 0;
            if (cmbTargetLoss.SelectedItem == null && PADDataManager.DataUtil.LossExplorer.CurrentLoss != null)
            {
                string globalid = string.Empty;
                if (Model.SelectedSourceLossItem != null)
                    globalid = Model.SelectedSourceLossItem.GlobalId;
                if(Model.SourceType != AssetModel.AssetSourceType.Loss || !globalid.Equals(PADDataManager.DataUtil.LossExplorer.CurrentLoss.GlobalId ))
                    Model.SetCurrentTargetLossItem(PADDataManager.DataUtil.LossExplorer.CurrentLoss.GlobalId );
            }
            grdTargetHeaders.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Same any-field rule as ValidateEntries, applied to the target search fields.
        /// </summary>
        private bool ValidateTargetEntries()
        {
            bool valid = false;
            valid = tcTargetLossNm.Message.Length > 0 || txtTargetClaim.Text.Length > 0 || txtTargetOwner.Text.Length > 0 || tcTargetPhone.Message.Length > 0 || txtTargetZip.Text.Length > 0;
            return valid;
        }

        /// <summary>
        /// Target counterpart of btnShowloss_Click. It differs in that it sends no empty message
        /// after a successful search.
        /// </summary>
        private void btnTargetShowloss_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateTargetEntries())
            {
                OnInvokeMessage(App.Current.Resources["rKeygetlosslistwait"] as string, MessageSensitivity.Low);
                this.UpdateLayout();
                System.Collections.ObjectModel.ObservableCollection<PADViewModel.ClaimItem> itemresult = PADViewModel.ClaimItem.LoadItems(tcTargetLossNm.Message, txtTargetClaim.Text, txtTargetOwner.Text, tcTargetPhone.Message, 
                    txtTargetZip.Text, cmbTargetFranchises.Text, PADDataManager.DataUtil);
                if (itemresult.Count <= 0)
                {
                    OnInvokeMessage(App.Current.Resources["rKeynosearchcriteria"] as string, MessageSensitivity.Moderate);
                }
                else
                {
                    lstTargetLossList.DataContext = itemresult;
                    if (PADViewModel.ClaimItem.HasItems)
                    {
                        grdTargetHeaders.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        grdTargetHeaders.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            else
                OnInvokeMessage(App.Current.Resources["rKeynocriteriagiven"] as string, MessageSensitivity.Moderate);
        }
        /// <summary>
        /// Drops the target search results and closes the target loss popup.
        /// </summary>
        private void btnTargetLoss_Click(object sender, RoutedEventArgs e)
        {
            lstTargetLossList.DataContext = null;
            pupTargetLoss.IsOpen = false;
        }

        /// <summary>
        /// Stores the chosen claim's Id as WorkingLossId, which btnTargetSync_Click later uses, and
        /// labels the target. That label change can advance the screen. A missing selection is
        /// logged.
        /// </summary>
        private void SetTargetLossID()
        {
            try
            {
                PADViewModel.ClaimItem lossitem = PADViewModel.ClaimItem.GetSelectedLoss();
                Model.WorkingLossId = lossitem.Id;
                txtTargetBarcode.Text = "Target Loss : " + lossitem.ContactName;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Checking a row in the target results takes it as the target loss and closes the popup.
        /// </summary>
        private void chkTargetLoss_Checked(object sender, RoutedEventArgs e)
        {
            SetTargetLossID();
            pupTargetLoss.IsOpen = false;
        }

        private void chkSourceLoss_Checked(object sender, RoutedEventArgs e)
        {
            SetSourceLossID();
            pupSourceLoss.IsOpen = false;
        }

        /// <summary>
        /// Binds the search combo box to the model only when the popup opens, by which point Model
        /// exists.
        /// </summary>
        private void pupAssetSearch_Opened(object sender, EventArgs e)
        {
            cmbSearchAsset.DataContext = Model;
        }

        private void btnSearchClose_Click(object sender, RoutedEventArgs e)
        {
            pupAssetSearch.IsOpen = false;
        }

        /// <summary>
        /// Button counterpart of pressing Enter in the source truck box; blank input is ignored.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtSourceTruck.Text.Trim().Length != 0)
                AddSourceTruck(txtSourceTruck);
        }

        /// <summary>
        /// Button counterpart of pressing Enter in the target truck box; blank input is ignored.
        /// </summary>
        private void btnTargetOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtTargetTruck.Text.Trim().Length != 0)
                AddTargetTruck(txtTargetTruck);
        }
    }
}
