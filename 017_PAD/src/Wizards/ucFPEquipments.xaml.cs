/*
 * Manages the drying equipment of the current loss in a WPF control. On Loaded it builds a new
 * EquipmentsModel, makes it the DataContext and Model, and then the handlers below mostly switch
 * panel visibility and push choices into that model. The model covers recommendation views
 * (dehumidifier, desiccant, air mover) with simple or detailed modes, moving equipment by saving
 * checked items again as new ones, a picture popup, usage lists, and adding internal or external
 * equipment by barcode or by list. The external equipment list is downloaded on a background
 * thread. Static CommonDataUtils flags are shared with other code: IsSimpleRecommendation is read
 * and set here, and IsDehuTypeDesiccant is flipped for a move and then restored. Handlers that use
 * Model depend on Loaded having run first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Automation;
using PAD.Mitigation;
using PAD.Loss;
using PAD.DataAccessors;
using PredictADry.BizLogic;
using WPFWindow;
using ZenveTo.Common.Utils;
using ZenveTo.BaseClasses;
using PADViewModel;
using PADViewModel.Pictures;
using ZenveTo.Common;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucFPEquipments.xaml
    /// </summary>
    public partial class ucFPEquipments : UserControl, ILoss, IUpdateStatus
    {
        /// <summary>
        /// Cache for VendorCode. An empty value means the pricing lookup runs again on the next
        /// read.
        /// </summary>
        private string vendorCode = string.Empty;
        /// <summary>
        /// Set by the description box's TextChanged just before it writes Model.AddDescription.
        /// This stops model_PropertyChanged from writing that same text back into the box.
        /// </summary>
        private bool isCurrentDescriptionSet = false;
        /// <summary>
        /// Lazily created line-item model used by the usage view. It is separate from the
        /// EquipmentsModel that Loaded creates.
        /// </summary>
        LineItemModel model = null;    
        /// <summary>
        /// Holds the previous IsDehuTypeDesiccant value while one equipment is moved. Null means
        /// there is nothing to restore after the save.
        /// </summary>
        private bool? _isDehuTempVal = false;
        /// <summary>
        /// Picture control, built on the first read of MMPicCtrl and reused afterwards.
        /// </summary>
        private ucPicWizQE _mmPicCtrl = null;


        
        /// <summary>
        /// Becomes true after one successful server refresh of the external list. Later checks of
        /// the external-add option then skip the download.
        /// </summary>
        private bool _isExtEqpDownloaded = false;

        public ucFPEquipments()
        {
            // Any style dictionary returned by the helper is merged after InitializeComponent.
            // When it returns null, the control keeps only its own resources.
            InitializeComponent();

            System.Windows.ResourceDictionary LightningStyles = Utils.GetStyleResource();
            if (LightningStyles != null)
                this.Resources.MergedDictionaries.Add(LightningStyles);
        }

        #region ILoss Members

        /// <summary>
        /// The host has to set this before Loaded, because the model, vendor code and picture
        /// control are all built from it.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        #endregion ILoss Members

        public event PAD.Mitigation.InvokeMessageDelegate InvokeMessage;
        /// <summary>
        /// Forwards status text to whoever subscribed to InvokeMessage. With no subscriber the call
        /// does nothing.
        /// </summary>
        private void OnInvokeMessage(string message,
            PAD.Mitigation.MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Host callback invoked once per load with the EquipmentStatus option and whether
        /// mitigation is installed.
        /// </summary>
        public Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }
        public EquipmentsModel Model { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The loss's dirty flag is captured before any model setup and written back at the
            // end, so that loading the view does not leave the loss marked dirty.
            bool bDirty = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Dirty;
            DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModuleUI = sender;
            "ucFPEquipments loaded called".LogThis();
            if (LicenceException != null)
                LicenceException.Invoke(PredictADry.BizLogic.Services.LicenceOptions.EquipmentStatus,
                        DataAccessors.Utils.IsMitigationInstalled);

            // A fresh model is built on every load, replacing the one from any earlier load. This
            // local shadows the LineItemModel field of the same name.
            EquipmentsModel model = new EquipmentsModel(this.Loss, this.Dispatcher,
                    DataAccessors.PADDataManager.DataUtil);
            model.PropertyChanged += new PropertyChangedEventHandler(model_PropertyChanged);
            model.UpdateWorkflowStatus = UpdateWorkflowStatus;

            // A floor object takes precedence over a level id. The level id is used only when no
            // floor object is given and the id is non-empty.
            if (WindowFactory.CurrentFloorSelection != null)
            {
                var args = WindowFactory.CurrentFloorSelection;
                if (args.CurrentFloorObject != null)
                    model.SetCurrentFloorObject(args.CurrentFloorObject);
                else if (!string.IsNullOrEmpty(args.LevelId))
                    model.SetCurrentLevelId(args.LevelId);

                int selectedTag = -1;
                // A Tag that cannot be converted to an int is only logged. Loading goes on and the
                // selection arguments are still stored.
                try
                {
                    selectedTag = Convert.ToInt32(args.Tag);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }

                CurrentFloorSelectionEventArgs = args;
            }

            model.MethodInvoker = new Action<string, MessageSensitivity>(OnInvokeMessage);
            this.DataContext = model;
            Model = model;

            // With no areas, the main panel collapses and only the no-floor-plan message shows.
            bool IsAreaExists = model.AvailableAreas.Count > 0;
            // When validations are off, both date pickers start at the loss's first onsite date.
            // In either case they end at the current time.
            if (Model.DisableValidations)
            {
                dpStartDate.DisplayDateStart = dpEndDate.DisplayDateStart =
                Model.CurrentLoss.FirstOnsiteDate;
            }
            dpStartDate.DisplayDateEnd = dpEndDate.DisplayDateEnd = System.DateTime.Now;

            rdAddEquipment.Visibility = Visibility.Visible;

            dpMain.Visibility = IsAreaExists ? Visibility.Visible : Visibility.Collapsed;
            spNoFPMessage.Visibility = IsAreaExists ? Visibility.Collapsed : Visibility.Visible;

            try { Utils.ResetAllClassFactors(); }
            catch { }

            SetSLARecommendationMode();

            DataAccessors.PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(bDirty);
            
            
        }

        /// <summary>
        /// Reads the per-loss SLA setting. True or false copies it into the shared
        /// IsSimpleRecommendation flag; null leaves the flag as it was. Any exception leaves the
        /// opacities and the flag wherever they had got to.
        /// </summary>
        private void SetSLARecommendationMode()
        {
            try
            {
                bool? isSimpleSLA = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.GetSLARecommendation(this.Loss.GlobalId);
                
                rbtnDetailed.Opacity = 1;
                rbtnDetailedadd.Opacity = 1;
                rbtnSimple.Opacity = 1;
                rbtnSimpleadd.Opacity = 1;
                
                
                switch (isSimpleSLA)
                {
                    case true:
                        DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation = true;                       
                        break;
                    case false:
                        DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation = false;                        
                        break;
                    default:
                        break;
                }


            }
            catch
            {
            }
        }
        public string VendorCode
        {
            get
            {
                // Queried lazily from the loss's insurance company and cached. The query repeats
                // only while the result is null or empty.
                if (string.IsNullOrEmpty(vendorCode))
                    vendorCode = DataAccessors.PADDataManager.DataUtil.PricingUtil.GetVendorCode(this.Loss.InsuranceCompany);
                return vendorCode;
            }
        }

        public LineItemModel LItemModel
        {
            get
            {
                // Created on first use with the vendor code, so VendorCode is resolved at that
                // point too.
                model = model ?? new LineItemModel(DataAccessors.PADDataManager.DataUtil, this.Loss, VendorCode);
                return model;
            }
        }

        public bool IsAddEquipmentRequired { get; set; }

        /// <summary>
        /// Syncs the view with two model properties. AddDescription is copied into the description
        /// box unless the box itself caused the change. WaitMe shows or hides the progress bar,
        /// using Hidden so the bar keeps its layout space.
        /// </summary>
        void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("AddDescription") && !isCurrentDescriptionSet)
            {
                dsAddAreaDescription.SetText(Model.AddDescription);
            }

            if (e.PropertyName.Equals("WaitMe"))
            {
                if (Model.WaitMe) 
                {
                    cpb.Visibility = Visibility.Visible;                
                }
                else this.cpb.Visibility = Visibility.Hidden;
            }

            // Cleared after every notification, whatever its name, so a box edit suppresses at
            // most one write-back.
            isCurrentDescriptionSet = false;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            "setup new equipment called".LogThis();
            // Navigation goes through the host's LoadContentMethod with the floor planner key.
            LoadContentMethod.Invoke("FLOORPLANNER");
        }

        /// <summary>
        /// When the model reports CheckAll, asks whether to save. Only an explicit yes saves the
        /// equipment data and, if any air mover item is dirty, the air mover equipment; a closed
        /// dialog (null) counts as no. The recommendation mode is reset afterwards in every case,
        /// and any exception is logged and shown.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                EquipmentsModel model = this.DataContext as EquipmentsModel;

                if (model != null && model.CheckAll)
                {
                    bool? save = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                    
                    if (save != null && save.Value)
                    {
                        model.OnSaveEquipmentData();
                        if (model.AMModel.HasDirtyElements)
                            model.AMModel.SaveEquipment();
                    }
                }

                DataAccessors.PADDataManager.DataUtil.CommonDataUtils.SetLossRecommendationMode();
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowMessage(ex.Message);
            }
        }

        public PADViewModel.CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        public Action<string> LoadContentMethod { get; set; }

        public ucLossExplorer LossModule { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Invokes the host's workflow callback if one is set. Loaded also passes the same callback
        /// to the model.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private void ucDescriptionBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            isCurrentDescriptionSet = true;
            Model.AddDescription = dsAddAreaDescription.GetText();
        }

        /// <summary>
        /// Shows one recommendation grid for the list index. Index 0 shows dehumidifiers with
        /// IsDesiccant false, 1 shows the same grid with IsDesiccant true, and 2 shows air movers
        /// after clearing AMModel.Equipments. Any other index leaves every grid hidden, and this
        /// method never shows the air scrubbers grid.
        /// </summary>
        private void ResetRecommendationsList()
        {
            // With nothing selected (-1), the first entry is selected. That assignment raises
            // SelectionChanged, which runs this method again before the rest continues.
            if (lstRecommendations.SelectedIndex == -1)
                lstRecommendations.SelectedIndex = 0;

            grdDehuRecommendation.Visibility = Visibility.Hidden;
            grdAirMovers.Visibility = Visibility.Hidden;
            grdAirScrubbers.Visibility = Visibility.Hidden;


            switch (lstRecommendations.SelectedIndex)
            {
                case 0:
                    grdDehuRecommendation.Visibility = Visibility.Visible;
                    try { Model.DCModel.IsDesiccant = false; }
                    catch { }
                    break;
                case 1:
                    grdDehuRecommendation.Visibility = Visibility.Visible;
                    try { Model.DCModel.IsDesiccant = true; }
                    catch { }
                    break;
                case 2:
                    grdAirMovers.Visibility = Visibility.Visible;
                    try { Model.AMModel.Equipments = null; }
                    catch { }
                    break;
                default:
                    break;
            }
        }

        private void lstRecommendations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetRecommendationsList();
        }

        /// <summary>
        /// Leaving recommendations hides all three grids and recomputes the temporary dehumidifier
        /// messages for the equipment type currently loaded.
        /// </summary>
        private void rdRecommendations_Unchecked(object sender, RoutedEventArgs e)
        {
            grdDehuRecommendation.Visibility = Visibility.Hidden;
            grdAirMovers.Visibility = Visibility.Hidden;
            grdAirScrubbers.Visibility = Visibility.Hidden;

            try { Model.GetTemporaryDehuMessages(Model.CurrentLoadedEquipmentType); }
            catch { }
        }

        /// <summary>
        /// Switches out of add mode and picks the list entry from the desiccant flag. Setting
        /// SelectedIndex raises SelectionChanged only if the index actually changes, so
        /// ResetRecommendationsList is also called directly. Assigning the two radio buttons runs
        /// their Checked handlers, which copy the mode into DCModel.
        /// </summary>
        private void rdRecommendations_Checked(object sender, RoutedEventArgs e)
        {
            Model.IsEquipAdd = false;
            DataAccessors.PADDataManager.DataUtil.CommonDataUtils.SetLossRecommendationMode();

            //set display item index
            if (Model.DCModel.IsDesiccant)
                lstRecommendations.SelectedIndex = 1;
            else
                lstRecommendations.SelectedIndex = 0;

            ResetRecommendationsList();

            rbtnSimple.IsChecked = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation;
            rbtnDetailed.IsChecked = !DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation;
        }

        /// <summary>
        /// The start and stop time panels work alike. The toggle reveals the edit panel and
        /// collapses itself, and the matching update button only unchecks the toggle.
        /// </summary>
        private void tbtnUpdStartTime_Click(object sender, RoutedEventArgs e)
        {
            spStarttime.Visibility = System.Windows.Visibility.Visible;
            tbtnUpdStartTime.Visibility = Visibility.Collapsed;
        }

        private void btnUpdStartTime_Click(object sender, RoutedEventArgs e)
        {
            tbtnUpdStartTime.IsChecked = false;
        }

        private void tbtnUpdStoptime_Click(object sender, RoutedEventArgs e)
        {
            spStoptime.Visibility = System.Windows.Visibility.Visible;
            tbtnUpdStoptime.Visibility = Visibility.Collapsed;
        }

        private void btnUpdStoptime_Click(object sender, RoutedEventArgs e)
        {
            tbtnUpdStoptime.IsChecked = false;
        }

        /// <summary>
        /// Checking rdRecommendations runs its Checked handler at once, which picks index 0 or 1
        /// from the desiccant flag. The next line then forces dehumidifiers (index 0) regardless.
        /// </summary>
        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            rdRecommendations.IsChecked = true;
            lstRecommendations.SelectedIndex = 0;
        }

        /// <summary>
        /// Same jump as above, but lands on the air movers entry (index 2).
        /// </summary>
        private void txtAMMsg_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            rdRecommendations.IsChecked = true;
            lstRecommendations.SelectedIndex = 2;
        }

        /// <summary>
        /// Acts only on Return with non-blank text. In external mode the trimmed barcode is matched
        /// against the external list. For example, a barcode found on two rows opens the picker
        /// popup, one match loads that equipment, and no match loads nothing. In internal mode the
        /// text only becomes AddedEquipBarcode.
        /// </summary>
        private void txBarcode_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (e.Key == Key.Return && txt.Text.Trim().Length != 0)
            {
                if (Model.IsExternalAdd)
                {
                    Model.AddBarcode = txt.Text.Trim();
                    // The list is set to null just before it is read again for counting.
                    Model.ExternalEquipmentList = null;
                    int count = Model.ExternalEquipmentList.Count(eq => eq.BarCodeText.Equals(txt.Text.Trim()));

                    if (count > 1)
                    {
                        pupAddExtEqp.IsOpen = true;
                    }
                    else
                    {
                        Model.CurrentLoadedExternalEquipment = Model.ExternalEquipmentList.FirstOrDefault(eq => eq.BarCodeText.Equals(txt.Text.Trim()));
                        if (Model.CurrentLoadedExternalEquipment != null)
                            LoadExtEqpProperties();
                    }
                }
                else
                {
                    Model.AddedEquipBarcode = txt.Text.Trim();
                }
            }
        }

        private void rdEquiment_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the desiccant radio button's state into DCModel. A null IsChecked makes .Value
        /// throw, and the catch leaves the flag unchanged.
        /// </summary>
        private void rbtnLgr_Click(object sender, RoutedEventArgs e)
        {
            try { Model.DCModel.IsDesiccant = rbtnDesicant.IsChecked.Value; }
            catch { }
        }

        public bool? IsDehuTempVal
        {
            get { return _isDehuTempVal; }
            set { _isDehuTempVal = value; }
        }

        /// <summary>
        /// Moves each checked equipment that has no stop time yet. Selected equipment is
        /// deactivated first, and then each one is saved again as a new equipment carrying the old
        /// one's name, label, barcode, description and type. The ids are gathered first and looked
        /// up again by id, so the loop works from the selection as it stood before
        /// OnDeactivateSelected ran.
        /// </summary>
        private void btnMoveSave_Click(object sender, RoutedEventArgs e)
        {
            List<string> eqps = new List<string>();
            foreach (var item in Model.Equipments)
            {
                if (item.IsChecked && !item.HasStoppedTime )
                {
                    eqps.Add(item.EquipmentId);
                }                
            }

            if (eqps.Count > 0)
            {
                Model.OnDeactivateSelected();
            }
            else
            {
                OnInvokeMessage("Please select the equipment you want to move",
                    PAD.Mitigation.MessageSensitivity.Info);
            }            
           
            foreach (var eq in eqps)
            {
                // Reset for each item, so only a flip made for this item is undone after its save.
                IsDehuTempVal = null;
                EquipmentDataItem equip =
                    Model.Equipments.FirstOrDefault(eqp => eqp.EquipmentId.Equals(eq));
                if (equip != null)
                {
                    //save these parameters, newly moved equipment, 
                    //they selected a new are, does not have to be same area as
                    //the equipment being moved
                    //if same, the selection happens automatically
                    Model.EquipmentId = string.Empty; ;
                    // An empty EquipmentId makes the save create a new record, and PrevEquipmentId
                    // keeps the id being moved.
                    Model.PrevEquipmentId = eq;
                    Model.EquipmentName = equip.EquipmentName;
                    Model.AddLabel = equip.Label;
                    Model.AddBarcode = equip.BarCode;
                    Model.AddDescription = equip.ErrorDescription;
                    Model.CurrentLoadedEquipmentType = equip.EquipmentType;
                    // Type names are upper-cased and accepted with or without a space. Air mover,
                    // rescue mat, air scrubber and unknown types all copy the subtype into
                    // CurrentAddAirMoversType.
                    switch (Model.CurrentLoadedEquipmentType.ToUpper())
                    {
                        case "AIRMOVER":
                        case "AIR MOVER":
                            Model.CurrentAddAirMoversType = equip.CurrentAirmoverType;
                            break;
                        case "DEHUMIDIFIER":
                        case "DEHU":
                        case "DESICCANT":
                            // The dehumidifier type is looked up by name among the model's LGR
                            // types. If none matches, the loop below builds a DehuItem from the
                            // franchise and account humidity list using a case-insensitive name
                            // match.
                            Model.CurrentLgrType = Model.DCModel.LgrTypes.FirstOrDefault(d => d.DehuName.Equals(equip.CurrentAirmoverType));
                            try
                            {
                                if (Model.CurrentLgrType == null)
                                {
                                    PADViewModel.DehuItem item = new PADViewModel.DehuItem(DataAccessors.PADDataManager.DataUtil.DBFactory);
                                    PredictADry.BizLogic.LGRHumidities list = new PredictADry.BizLogic.LGRHumidities(
                                        this.Loss.FranId, this.Loss.PrimaryAccount, DataAccessors.PADDataManager.DataUtil.DBFactory);
                                    foreach (LGRHumidity dh in list)
                                    {
                                        if (dh.DehumidifierName.ToUpper().Equals(equip.CurrentAirmoverType.ToUpper()))
                                        {
                                            item.Dehumidifier = dh;
                                            item.DehuName = dh.DehumidifierName;
                                            item.Aham = dh.AHAM;
                                            Model.CurrentLgrType = item;
                                            
                                            // When the global desiccant flag disagrees with the
                                            // equipment, it is flipped for this save and the old
                                            // value is kept in IsDehuTempVal. For example, with
                                            // the flag false and type DESICCANT, IsDehuTempVal
                                            // becomes false, the flag becomes true, and after
                                            // OnSaveEquipment the flag is set back to false. A
                                            // DEHU type never triggers this flip.
                                            if (!PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant && Model.CurrentLoadedEquipmentType.ToUpper() == "DESICCANT")
                                            {
                                                IsDehuTempVal = PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant;                                                
                                                PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant = true;
                                            }
                                            else if (PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant && Model.CurrentLoadedEquipmentType.ToUpper() == "DEHUMIDIFIER")
                                            {
                                                IsDehuTempVal = PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant;                                                
                                                PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant = false;
                                            }

                                            break;
                                        }
                                    }
                                }
                            }
                            catch { }
                            break;
                        case "RESCUEMAT":
                        case "RESCUE MAT":
                            Model.CurrentAddAirMoversType = equip.CurrentAirmoverType;
                            break;
                        case "AIRSCRUBBER":
                        case "AIR SCRUBBER":
                            Model.CurrentAddAirMoversType = equip.CurrentAirmoverType;
                            break;
                        default:
                            try
                            {
                                Model.CurrentAddAirMoversType = equip.CurrentAirmoverType;
                            }
                            catch { }
                            break;
                    }
                    //save the equipment as a new equipment
                    Model.OnSaveEquipment();

                    if (IsDehuTempVal != null)
                    {
                        PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant = IsDehuTempVal.Value;                        
                        IsDehuTempVal = null;
                    }

                    // An empty Info message goes out after each saved item.
                    OnInvokeMessage("", PAD.Mitigation.MessageSensitivity.Info);
                }
            }

            // The popup closes whether or not anything was moved.
            pupMove.IsOpen = false;


        }

        private void tbMove_Click(object sender, RoutedEventArgs e)
        {
            pupMove.IsOpen = true;
        }

        private void btnMoveClose_Click(object sender, RoutedEventArgs e)
        {
            pupMove.IsOpen = false;
        }

        #region Pictures module methods

        /// <summary>
        /// Opens the picture popup for the equipment in the button's Tag. The type shown falls back
        /// to CurrentAirmoverType when TypeCaption is empty. The image name is area, level and type
        /// joined by dots: "Kitchen.Main.Dehumidifier" with both names present, or
        /// "External.Dehumidifier" with neither, since a missing level becomes "External".
        /// </summary>
        private void tbtnMMImage_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as System.Windows.Controls.Primitives.ToggleButton;
            EquipmentDataItem item = btn.Tag as EquipmentDataItem;
            string eqpType = item.TypeCaption;
            if (string.IsNullOrEmpty(eqpType))
            {
                eqpType = item.CurrentAirmoverType;
            }
            var tree = new PhotoTree();
            tree.ItemType = "EQP";
            Model.PicModel.CurrentImage = null;
            // Without a selected tag, the first tag becomes the default.
            if (Model.PicModel.SelectedTag == null)
                Model.PicModel.SelectedTag = Model.PicModel.Tags[0];

            tree.Identifier = item.EquipmentId;
            tree.Name = string.Format("Images in {0}", eqpType);
            string area ="";

            string level = "External.";            

            if (!string.IsNullOrEmpty(item.AreaName))
                area = item.AreaName + ".";
            if (!string.IsNullOrEmpty(item.LevelName))
                level = item.LevelName + ".";            

            string imgName = area + level + eqpType;
            tree.ImageName = imgName;

            Model.PicModel.CurrentTreeItem = tree;
            Model.PicModel.MoisturePointId = item.EquipmentId;
            // The equipment id and the type EQP are recorded as the current camera parent. The
            // cached image lists are then cleared and the view refreshed before being bound to the
            // picture control.
            DataAccessors.PADDataManager.DataUtil.ImageUtils.CurrentCameraParentGuid = item.EquipmentId;
            DataAccessors.PADDataManager.DataUtil.ImageUtils.CurrentCameraParentType = "EQP";
            Model.PicModel.ImageList = null;
            DataAccessors.PADDataManager.DataUtil.ImageUtils.CameraImages = null;
            Model.PicModel.ImageListview.Refresh();
            MMPicCtrl.lstPhotos.ItemsSource = Model.PicModel.ImageListview;
            
            ShowPicWindow();
        }
        
        private void ShowPicWindow()
        {
            // The picture control is added to the grid only once. Later opens only make the canvas
            // visible.
            if (grdPic.Children.Count == 0)
            {
                grdPic.Children.Add(MMPicCtrl);
            }
            this.cvPic.Visibility = Visibility.Visible;
        }

        private void ClosePicWindow()
        {
            if (this.cvPic.Visibility == System.Windows.Visibility.Visible)
            {
                this.cvPic.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void btnClosePic_Click(object sender, RoutedEventArgs e)
        {
            ClosePicWindow();
        }
        /// <summary>
        /// Built on the first read with the current model's picture model and loss. Later reads
        /// only update its Loss.
        /// </summary>
        public ucPicWizQE MMPicCtrl
        {
            get
            {
                if (_mmPicCtrl == null)
                {
                    _mmPicCtrl = new ucPicWizQE(Model.PicModel,this.Loss);
                }
                else _mmPicCtrl.Loss = this.Loss;

                return _mmPicCtrl;
            }
            set
            {
                _mmPicCtrl = value;
            }


        }

        /// <summary>
        /// Marks the air mover item checked and opens the determination helper as a modal dialog.
        /// The toggle is unchecked afterwards, so it acts like a push button.
        /// </summary>
        private void tbtnQ_Checked(object sender, RoutedEventArgs e)
        {
            var btn = sender as System.Windows.Controls.Primitives.ToggleButton;

            AirMoverDataItem item = btn.Tag as AirMoverDataItem;

            item.IsChecked = true;
            ucAreaHelper helper = new ucAreaHelper(this.Loss, Model.AMModel, item, "AIRMOVER");
            HelperWindow win = new HelperWindow("Airmover Determination Helper", helper);
            win.ShowDialog();
            btn.IsChecked = false;
        }

        private void tbtnQ1_Checked(object sender, RoutedEventArgs e)
        {
            // Uses the first air mover entry in the current area. Nothing opens when the area has
            // none.
            AirMoverDataItem air = Model.AMModel.Equipments.FirstOrDefault(a => a.AreaId.Equals(Model.CurrentArea.AreaId));
            if (air != null)
            {
                ucAreaHelper helper = new ucAreaHelper(this.Loss, Model.AMModel, air, "AIRMOVER");
                HelperWindow win = new HelperWindow("Airmover Determination Helper", helper);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Sets simple mode in DCModel. If the loss has an SLA recommendation that requires
        /// detailed mode, a message says so, but the simple choice stays selected.
        /// </summary>
        private void rbtnSimple_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.DCModel.IsSimpleRecommendation = true;
                Model.DCModel.IsDetailedRecommendation = false;

                if (DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationPresent &&
                        DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationSimple == false)
                {
                    wndMessageBox.Instance.ShowMessage("Please use detailed recommendation method to comply " +
                    "with the recommendation standard prescribed by the program for this loss.");
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirror of the simple handler: sets detailed mode and warns when the SLA requires simple
        /// mode.
        /// </summary>
        private void rbtnDetailed_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.DCModel.IsSimpleRecommendation = false;
                Model.DCModel.IsDetailedRecommendation = true;

                if (DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationPresent &&
                    DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationSimple == true)
                {
                    wndMessageBox.Instance.ShowMessage("Please use simple recommendation method to comply " +
                    "with the recommendation standard prescribed by the program for this loss.");
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// The add-panel variant also recomputes the temporary dehumidifier messages for the loaded
        /// type before the SLA check.
        /// </summary>
        private void rbtnSimpleadd_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.DCModel.IsSimpleRecommendation = true;
                Model.DCModel.IsDetailedRecommendation = false;
                Model.GetTemporaryDehuMessages(Model.CurrentLoadedEquipmentType);

                if(DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationPresent && 
                        DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationSimple == false)
                {
                    wndMessageBox.Instance.ShowMessage("Please use detailed recommendation method to comply " +
                    "with the recommendation standard prescribed by the program for this loss.");
                }
            }
            catch { }
        }

        /// <summary>
        /// Add-panel variant of detailed mode, likewise recomputing the temporary dehumidifier
        /// messages before the SLA check.
        /// </summary>
        private void rbtnDetailedadd_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.DCModel.IsSimpleRecommendation = false;
                Model.DCModel.IsDetailedRecommendation = true;
                Model.GetTemporaryDehuMessages(Model.CurrentLoadedEquipmentType);

                if (DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationPresent &&
                    DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSLARecommendationSimple == true)
                {
                    wndMessageBox.Instance.ShowMessage("Please use simple recommendation method to comply " +
                    "with the recommendation standard prescribed by the program for this loss.");
                }
            }
            catch { }
        }
        
        #region airmover usage methods

        /// <summary>
        /// Leaves add mode, clears EquipUsageAreas, and binds both usage lists to fresh collection
        /// views from the line-item model. Any failure is swallowed, leaving the previous bindings.
        /// </summary>
        private void rdUsage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Model.IsEquipAdd = false;
                LItemModel.EquipUsageAreas = null;
                lstUsage.DataContext = LItemModel.GetCollectionViewEquipUsageArea();
                lstUsageSummary.DataContext = LItemModel.GetCollectionViewEquipUsageSummary();
            }
            catch { }

        }
        #endregion airmover usage methods


        /// <summary>
        /// Parses the quantity, where any non-numeric text counts as 0. For example, "30" shows the
        /// 25 limit message and clears the field, "3" clears the add barcode, and "1" leaves the
        /// barcode as it is.
        /// </summary>
        private void txtCalc_MessageChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextCalc.txtCalc txt = sender as TextCalc.txtCalc;
            int value;
            int.TryParse(Convert.ToString(txt.Message), out value);
            if (value > 25)
            {
                wndMessageBox.Instance.ShowMessage("the maximum allowed value is 25");
                txt.Message = string.Empty;
                value = 0;
            }

            if (value > 1)
            {
                Model.AddBarcode = string.Empty;
            }
        }
        
        /// <summary>
        /// For an internal add with no type chosen yet, focusing the barcode box defaults to the
        /// first allowed type and the first other type. An empty list throws, and the catch leaves
        /// both unset.
        /// </summary>
        private void txBarcode_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Model.IsExternalAdd && Model.CurrentLoadedEquipmentType == null)
                {
                    Model.CurrentLoadedEquipmentType = Model.EquipmentAllowed[0];
                    Model.CurrentOtherType = Model.OtherTypes[0]; 
                }
            }
            catch { }
        }        

        #region airmover 'Q' determination

        /// <summary>
        /// Internal add mode shows the subtype panel, then resets the shared add panel.
        /// </summary>
        private void rdAddEquipment_Checked(object sender, RoutedEventArgs e)
        {            
            Model.IsEquipAdd = true;
            Model.IsExternalAdd = false;
            spExtSubType.Visibility = System.Windows.Visibility.Visible;
            ShowCommonAddEquipPanel();
        }


        /// <summary>
        /// Resets recommendation mode and syncs the add-panel radio buttons, which runs their
        /// Checked handlers. It keeps the current area or picks the first available one, then
        /// clears the area equipment, both equipment types and the external picker.
        /// </summary>
        private void ShowCommonAddEquipPanel()
        {
            DataAccessors.PADDataManager.DataUtil.CommonDataUtils.SetLossRecommendationMode();
            rbtnSimpleadd.IsChecked = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation;
            rbtnDetailedadd.IsChecked = !DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation;

            try
            {
                try
                {
                    //preserve the selected index

                    if (Model.CurrentArea == null)
                    {
                        Model.CurrentArea = Model.AvailableAreas[0];
                    }
                    else
                    {
                        Model.CurrentArea = Model.CurrentArea;
                    }
                }
                catch { }

                //clear selections.
                Model.DCModel.GetDehumessage();
                Model.AreaEquipments = null;
                Model.CurrentLoadedEquipmentType = string.Empty;
                Model.CurrentLoadedExternalEquipmentType = string.Empty;
                pupAddExtEqp.IsOpen = false;                

            }
            catch { }
        }
        
        /// <summary>
        /// External add mode clears the global desiccant flag and resets the add panel with the
        /// subtype panel hidden. When online and not yet downloaded, it keeps the progress bar
        /// showing and refreshes the external list on a worker thread.
        /// </summary>
        private void rdAddExtEquipment_Checked(object sender, RoutedEventArgs e)
        {
            this.cpb.Visibility = Visibility.Visible;
            PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsDehuTypeDesiccant = false;
            Model.IsEquipAdd = true;
            Model.IsExternalAdd = true;
           
            ShowCommonAddEquipPanel();

            spExtSubType.Visibility = Visibility.Hidden;
            this.cpb.Visibility = Visibility.Hidden;

            if(DataAccessors.Utils.IsConnectedToInternet && !IsExtEqpDownloaded)
            {
                cpb.Visibility = Visibility.Visible;
                RunThread.CallBackSubmitted1Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
                RunThread.Start(CallServer);
            }
        }

        /// <summary>
        /// Runs on the worker thread started by RunThread and hands the refresh result to the
        /// subscribed callback.
        /// </summary>
        private void CallServer()
        {
            ReturnMessage<bool> msg = Model.RefreshExternalEquipmentList();            
            RunThread.OnInvokeCallBack(msg);
        }

        /// <summary>
        /// Called off the UI thread, so the UI work is marshalled through Dispatcher.Invoke.
        /// Success marks the list downloaded and nulls ExternalEquipmentList; failure only hides
        /// the progress bar, so the next external-add check tries again.
        /// </summary>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> e)
        {
            if(e.Status)
            {

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
                {
                    this.cpb.Visibility = Visibility.Hidden;
                    IsExtEqpDownloaded = true;
                    Model.ExternalEquipmentList = null;
                    OnInvokeMessage("External equipment list updated from server.",
                    PAD.Mitigation.MessageSensitivity.Info);
                }));
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
                {
                    this.cpb.Visibility = Visibility.Hidden;
                }));
            }
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added before the download.
            RunThread.CallBackSubmitted1Arg -= new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);            
        }

        public bool IsExtEqpDownloaded
        {
            get { return  _isExtEqpDownloaded; }
            set { _isExtEqpDownloaded = value; }
        }

        private void rdEquiment_Click(object sender, RoutedEventArgs e)
        {
            Model.IsEquipAdd = false;
        }

        private void txtEqpNameSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke pushes the search text into the model.
            Model.SearchString = txtEqpNameSearch.Text;
        }

        private void cmbExtEquipType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Loads the clicked external equipment only when a selection exists and has a unique id.
        /// </summary>
        private void lstExtEqpList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Model.CurrentLoadedExternalEquipment != null
                    && Model.CurrentLoadedExternalEquipment.EquipmentUniqueId != null)
            {
                pupAddExtEqp.IsOpen = false;
                LoadExtEqpProperties();
            }
        }

        /// <summary>
        /// Fills the add fields from the chosen external equipment. IsLoadingfromBarcode stays true
        /// throughout and is cleared on both the success and failure paths. Air mover subtypes are
        /// matched by upper-casing the list entries, so the stored subtype must already be upper
        /// case to match; for other types an unmatched subtype is used as given.
        /// </summary>
        private void LoadExtEqpProperties()
        {
            try
            {
                Model.IsLoadingfromBarcode = true;
                Model.CurrentLoadedEquipmentType = Model.CurrentLoadedExternalEquipment.TORRERIOEquipmentType;
                Model.CurrentLoadedExternalEquipmentType = Model.CurrentLoadedExternalEquipment.EquipmentType;
                Model.AddBarcode = Model.CurrentLoadedExternalEquipment.BarCodeText;

                Model.SelectedJob = null;                
                string selectProp = string.Empty;
                switch (DataAccessors.PADDataManager.DataUtil.CommonDataUtils.GetMappingTORRERIOEqpType(Model.CurrentLoadedEquipmentType))
                {
                    case "AIRMOVER":
                        selectProp = Model.AirMoversTypes.Find(x => x.ToUpper() == Model.CurrentLoadedExternalEquipment.TORRERIOEquipmentSubType);
                        Model.CurrentAddAirMoversType = selectProp;
                        break;
                    default:
                        selectProp = Model.OtherTypes.FirstOrDefault(x => x.ToUpper() == Model.CurrentLoadedExternalEquipment.TORRERIOEquipmentSubType);
                        Model.CurrentOtherType = selectProp ?? Model.CurrentLoadedExternalEquipment.TORRERIOEquipmentSubType;
                        break;
                }

                // The generic OTHER type is replaced by the equipment's subtype.
                if (Model.CurrentLoadedEquipmentType.Equals("OTHER"))
                {
                    Model.CurrentLoadedEquipmentType = Model.CurrentLoadedExternalEquipment.TORRERIOEquipmentSubType;
                }
                //if count (1 account will mostly resutl 1), update text, id, search for linked jbs for the equipment
                PADViewModel.LossLinkedJobs linkedJob = Model.ExternalJobList.FirstOrDefault(j => j.Id.Equals(Model.CurrentLoadedExternalEquipment.SiteUniqueId));
                // A job whose id equals the equipment's site id is selected and copied back onto
                // the equipment. Otherwise a single available job is selected, and with several
                // jobs none is selected, because SelectedJob was cleared above.
                if (linkedJob != null)
                {
                    Model.SelectedJob = linkedJob;
                    Model.CurrentLoadedExternalEquipment.SiteUniqueId = linkedJob.Id;
                    Model.CurrentLoadedExternalEquipment.SiteText = linkedJob.LinkedJobName;
                }
                else if (Model.ExternalJobList.Count == 1)
                {
                    Model.SelectedJob = Model.ExternalJobList[0];
                }
                pupAddExtEqp.IsOpen = false;
                spExtSubType.Visibility = System.Windows.Visibility.Visible;
                Model.IsLoadingfromBarcode = false;

            }
            catch { Model.IsLoadingfromBarcode = false; }
        }

        private void btnExtEqpPupClose_Click(object sender, RoutedEventArgs e)
        {
            pupAddExtEqp.IsOpen = false;
        }

        private void cmbExtEquipType_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
   
        }

        /// <summary>
        /// Return with non-blank text in the external type box opens the picker and hides the
        /// subtype panel. Closing the drop-down does the same, whatever the text.
        /// </summary>
        private void cmbExtEquipType_KeyUp(object sender, KeyEventArgs e)
        {
            var cbo = sender as ComboBox;
            string text = cbo.Text;
            if (e.Key == Key.Return && text.Trim().Length != 0)
            {
                pupAddExtEqp.IsOpen = true;
                spExtSubType.Visibility = Visibility.Hidden;
            }
        }

        private void cmbExtEquipType_DropDownClosed(object sender, EventArgs e)
        {
            pupAddExtEqp.IsOpen = true;
            spExtSubType.Visibility = Visibility.Hidden;
        }

        #endregion airmover 'Q' determination
    }
}
