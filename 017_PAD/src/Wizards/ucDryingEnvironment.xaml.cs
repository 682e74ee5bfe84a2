/*
 * Lets the user pick five drying-environment factors (build-out density, building construction,
 * HVAC, building tightness and weather) for the current loss, through a DryingChamberModel that is
 * bound as the DataContext. On load, the selections are restored from the index columns of the
 * loss row, but only when that row's DTL_DEHHU_CALC flag is already set; otherwise the defaults
 * button is shown. Saving requires all five factors. It writes each factor's id and value to the
 * loss row, then to every chamber in DCList and every area in AllChamberAreas, looking up the
 * weather and class factors in DEHU_CALC_FACTOR_DETAILS. Unloading with unsaved changes asks
 * whether to save, and results go out through the InvokeMessage event.
 */
using ZenveTo.BaseClasses;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PADViewModel;
using PADViewModel.Estimates;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFWindow;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucDryingEnvironment.xaml
    /// </summary>
    public partial class ucDryingEnvironment : UserControl, ILoss, IUpdateStatus
    {
        /// <summary>
        /// Created on first read of DCModel; the setter can replace it.
        /// </summary>
        DryingChamberModel _dcModel;
        private PredictADry.BizLogic.Loss _loss;

        public DryingChamberModel DCModel
        {
            get
            {
                // Built lazily from CurrentLoss, which depends on Loss, so Loss must already be
                // assigned; the constructor does this before any binding can read DCModel.
                if (_dcModel == null)
                {
                    _dcModel = new DryingChamberModel(CurrentLoss, DataUtil);
                }
                return _dcModel;
            }
            set { _dcModel = value; }
        }
        
        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public ucDryingEnvironment()
        {
            InitializeComponent();

            // Shared styles are merged only when the lookup returns a dictionary; otherwise the
            // control keeps its own resources.
            ResourceDictionary resourceDictionary = Utils.GetStyleResource();
            if (resourceDictionary != null)
                this.Resources.MergedDictionaries.Add(resourceDictionary);

            // The loss is captured once, at construction, from whatever the explorer holds as
            // current at that moment.
            Loss = PADDataManager.DataUtil.LossExplorer.CurrentLoss;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding happens here rather than in the constructor, so the lazily built model is
            // created only when the control is shown.
            this.DataContext = DCModel;
            try
            {
                // When the loss has never had a drying-environment calculation saved, there are no
                // stored indices to restore, so only the defaults button is offered.
                if (!Loss.Row.DTL_DEHHU_CALC)
                {
                    btnDef.Visibility = Visibility.Visible;
                    return;
                }
            }
            catch
            {
                // If reading the flag throws, the button is shown but restoring still continues;
                // each block below is guarded on its own, so one failing factor does not stop the
                // others.
                btnDef.Visibility = Visibility.Visible;
            }
            try
            {
                // The stored numeric index is turned into text to match the string FactorItemId;
                // for example, an index of 2 selects the item whose id is "2", and no match leaves
                // the selection null.
                DCModel.CurrentDFBuildOutDensity = DCModel.DFBuildOutDensity.FirstOrDefault(dcf => dcf.FactorItemId.Equals(Loss.Row.BOD_INDEX.ToString()));
                // The change is raised explicitly so the bound selector picks up the restored
                // item.
                DCModel.OnPropertyChanged("CurrentDFBuildOutDensity");
            }
            catch { }
            try
            {
                DCModel.CurrentDFBuildingConstruction = DCModel.DFBuildingConstruction.FirstOrDefault(dcf => dcf.FactorItemId.Equals(Loss.Row.BC_INDEX.ToString()));
                DCModel.OnPropertyChanged("CurrentDFBuildingConstruction");
            }
            catch { }
            try
            {
                var hvac = Loss.Row.HVAC_INDEX.ToString();
                DCModel.CurrentDFHVAC = DCModel.DFHVAC.FirstOrDefault(dcf => dcf.FactorItemId.Equals(Loss.Row.HVAC_INDEX.ToString()));
                DCModel.OnPropertyChanged("CurrentDFHVAC");
                // An HVAC index of 0 checks Yes and anything else checks No; text that is not an
                // integer throws, which leaves the radios unchanged even though CurrentDFHVAC was
                // already set.
                rbtnHvacY.IsChecked = Convert.ToInt32(hvac) == 0 ? true : false;
                rbtnHvacN.IsChecked = !rbtnHvacY.IsChecked;
            }
            catch { }
            try
            {
                DCModel.CurrentDFBuildingTightness = DCModel.DFBuildingTightness.FirstOrDefault(dcf => dcf.FactorItemId.Equals(Loss.Row.TBE_INDEX.ToString()));
                DCModel.OnPropertyChanged("CurrentDFBuildingTightness");
            }
            catch { }
            try
            {
                DCModel.CurrentDFWeather = DCModel.DFWeather.FirstOrDefault(dcf => dcf.FactorItemId.Equals(Loss.Row.WC_INDEX.ToString()));
                DCModel.OnPropertyChanged("CurrentDFWeather");
            }
            catch { }
            // Cleared after the restore so these programmatic selections do not trigger the save
            // prompt on unload.
            DCModel.IsDirty = false;
        }


        public PredictADry.BizLogic.Loss Loss
        {
            get { return _loss; }
            set { _loss = value; }
        }


        private event InvokeMessageDelegate _invokeMessage;

        /// <summary>
        /// Explicit accessors over the private field let OnInvokeMessage raise the event from
        /// inside the class.
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        public string LossId
        {
            get
            {
                return Loss.GlobalId;
            }
        }

        /// <summary>
        /// Looks the loss up again by the GlobalId of Loss on every read, so it throws if Loss is
        /// null.
        /// </summary>
        private PredictADry.BizLogic.Loss CurrentLoss
        {
            get
            {
                return PADDataManager.DataUtil.LossExplorer.GetLoss(Loss.GlobalId);
            }
        }

        protected DataManager DataUtil
        {
            get
            {
                return PADDataManager.DataUtil;
            }
        }

        protected PredictADry.BizLogic.DryArea AreaUtil
        {
            get
            {
                return DataUtil.AreaUtil;
            }
        }

        public Action UpdateWorkflowStatus
        {
            get; set;
        }

        public PAD.Loss.ucLossExplorer LossModule
        {
            get;
            set;
        }

        public Action<string> LoadContentMethod
        {
            get;
            set;
        }

        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        ClassCategoryModel _classcategorymodel = null;

        public ClassCategoryModel ClassCategoryAreasModel
        {
            get
            {
                if (_classcategorymodel == null)
                {
                    // Built once, with Loss, the message callback and this control's Dispatcher.
                    // The UpdateWorkflowStatus delegate is copied at creation, so assigning a new
                    // delegate later does not reach an existing model.
                    _classcategorymodel = new ClassCategoryModel(Loss, OnInvokeMessage, this.Dispatcher, PADDataManager.DataUtil);
                    _classcategorymodel.UpdateWorkflowStatus = UpdateWorkflowStatus;
                }
                return _classcategorymodel;
            }
            set { _classcategorymodel = value; }
        }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        private void rbtnHvacY_Click(object sender, RoutedEventArgs e)
        {
            // Choosing Yes selects the HVAC item with id "0"; if none exists, the selection
            // becomes null and saving will refuse.
            DCModel.CurrentDFHVAC = DCModel.DFHVAC.FirstOrDefault(dcf => dcf.FactorItemId.Equals("0"));
        }

        private void rbtnHvacN_Click(object sender, RoutedEventArgs e)
        {
            // Choosing No selects the HVAC item with id "1", with the same null outcome when it is
            // missing.
            DCModel.CurrentDFHVAC = DCModel.DFHVAC.FirstOrDefault(dcf => dcf.FactorItemId.Equals("1"));
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveDryEnvData();
        }

        private void SaveDryEnvData()
        {
            try
            {
                // All five factors are required; if any is missing, nothing is written, and the
                // user is told and returns to the form.
                if (DCModel.CurrentDFBuildingConstruction == null ||
                    DCModel.CurrentDFBuildOutDensity == null ||
                    DCModel.CurrentDFHVAC == null ||
                    DCModel.CurrentDFBuildingTightness == null ||
                    DCModel.CurrentDFWeather == null)
                {
                    wndMessageBox.Instance.ShowMessage("Please enter all the values and click on save.");
                    return;
                }
                if (DCModel.CurrentDFBuildingConstruction != null)
                {
                    // Each factor stores its item id as the index and its item value as the
                    // factor, both converted to double; text that is not numeric throws into the
                    // catch below.
                    Loss.Row.BC_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildingConstruction.FactorItemId);
                    Loss.Row.BC_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildingConstruction.FactorItemValue);
                }
                if (DCModel.CurrentDFBuildOutDensity != null)
                {
                    Loss.Row.BOD_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildOutDensity.FactorItemId);
                    Loss.Row.BOD_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildOutDensity.FactorItemValue);
                }
                if (DCModel.CurrentDFHVAC != null)
                {
                    Loss.Row.HVAC_INDEX = Convert.ToDouble(DCModel.CurrentDFHVAC.FactorItemId);
                    Loss.Row.HVAC_FACTOR = Convert.ToDouble(DCModel.CurrentDFHVAC.FactorItemValue);
                }
                if (DCModel.CurrentDFBuildingTightness != null)
                {
                    Loss.Row.TBE_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildingTightness.FactorItemId);
                    Loss.Row.TBE_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildingTightness.FactorItemValue);
                }
                if (DCModel.CurrentDFWeather != null)
                {
                    Loss.Row.WC_INDEX = Convert.ToDouble(DCModel.CurrentDFWeather.FactorItemId);
                    // The weather factor is not the item value. It is looked up from the weather
                    // and tightness indices, which is why TBE_INDEX has to be written before this
                    // line.
                    Loss.Row.WEATHER_FACTOR = SetWeatherValue(Loss.Row.WC_INDEX, Loss.Row.TBE_INDEX);
                }
                Loss.Row.DTL_DEHHU_CALC = true;

                // Both recommendation flags are first cleared and then set back to true only when
                // drying-environment data is reported unavailable, so the two always end up
                // holding the same value.
                PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation = false;
                PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsSimpleRecommendation = false;
                if (!PADDataManager.DataUtil.CommonDataUtils.IsDryingenvAvailable)
                {
                    PADDataManager.DataUtil.CommonDataUtils.IsSimpleRecommendation = true;
                    PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.IsSimpleRecommendation = true;
                }

                // The loss is saved before the chambers and areas. If a later step throws, the
                // loss changes are already stored while the remaining rows are not.
                Loss.Save();
                foreach (Chamber chm in DCModel.DCList)
                {
                    if (DCModel.CurrentDFBuildingConstruction != null)
                    {
                        chm.Row.BC_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildingConstruction.FactorItemId);
                        chm.Row.BC_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildingConstruction.FactorItemValue);
                    }
                    if (DCModel.CurrentDFBuildOutDensity != null)
                    {
                        chm.Row.BOD_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildOutDensity.FactorItemId);
                        chm.Row.BOD_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildOutDensity.FactorItemValue);
                    }
                    if (DCModel.CurrentDFHVAC != null)
                    {
                        chm.Row.HVAC_INDEX = Convert.ToDouble(DCModel.CurrentDFHVAC.FactorItemId);
                        chm.Row.HVAC_FACTOR = Convert.ToDouble(DCModel.CurrentDFHVAC.FactorItemValue);
                    }
                    if (DCModel.CurrentDFBuildingTightness != null)
                    {
                        chm.Row.TBE_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildingTightness.FactorItemId);
                        chm.Row.TBE_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildingTightness.FactorItemValue);
                    }
                    if (DCModel.CurrentDFWeather != null)
                    {
                        chm.Row.WC_INDEX = Convert.ToDouble(DCModel.CurrentDFWeather.FactorItemId);
                        // Chambers reuse the weather factor already computed for the loss instead
                        // of querying again.
                        chm.Row.WEATHER_FACTOR = Loss.Row.WEATHER_FACTOR;
                    }
                    // The class factor is per chamber, derived from that chamber's highest class
                    // id.
                    chm.Row.CLASS_FACTOR = SetClassFactorValue(chm.ChamberId);
                    chm.Row.DTL_DEHHU_CALC = true;
                    chm.Save();
                }
                foreach (ChamberAreaItem chamarr in DCModel.AllChamberAreas)
                {
                    // Each area is loaded afresh by its id rather than taken from the model, and
                    // is saved separately.
                    Area areai = new Area(chamarr.AreaId, PADDataManager.DataUtil.DBFactory);
                    if (DCModel.CurrentDFBuildingConstruction != null)
                    {
                        areai.Row.BC_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildingConstruction.FactorItemId);
                        areai.Row.BC_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildingConstruction.FactorItemValue);
                    }
                    if (DCModel.CurrentDFBuildOutDensity != null)
                    {
                        areai.Row.BOD_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildOutDensity.FactorItemId);
                        areai.Row.BOD_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildOutDensity.FactorItemValue);
                    }
                    if (DCModel.CurrentDFHVAC != null)
                    {
                        areai.Row.HVAC_INDEX = Convert.ToDouble(DCModel.CurrentDFHVAC.FactorItemId);
                        areai.Row.HVAC_FACTOR = Convert.ToDouble(DCModel.CurrentDFHVAC.FactorItemValue);
                    }
                    if (DCModel.CurrentDFBuildingTightness != null)
                    {
                        areai.Row.TBE_INDEX = Convert.ToDouble(DCModel.CurrentDFBuildingTightness.FactorItemId);
                        areai.Row.TBE_FACTOR = Convert.ToDouble(DCModel.CurrentDFBuildingTightness.FactorItemValue);
                    }
                    if (DCModel.CurrentDFWeather != null)
                    {
                        areai.Row.WC_INDEX = Convert.ToDouble(DCModel.CurrentDFWeather.FactorItemId);
                        areai.Row.WEATHER_FACTOR = Loss.Row.WEATHER_FACTOR;
                    }
                    // An area's class factor comes from the chamber it belongs to, so areas in the
                    // same chamber get the same value.
                    areai.Row.CLASS_FACTOR = SetClassFactorValue(chamarr.ChamberId);
                    areai.Row.DTL_DEHHU_CALC = true;
                    areai.Save();
                }
                // Errors from hiding the button or from the workflow callback are swallowed, so
                // they cannot turn a completed save into the failure message below.
                try
                {
                    btnDef.Visibility = Visibility.Collapsed;
                    OnUpdateWorkflowStatus();
                }
                catch { }
                // Reset only after every row is saved; a failure leaves the model dirty, so
                // leaving the control will prompt again.
                DCModel.IsDirty = false;
                OnInvokeMessage("Data saved successfully", MessageSensitivity.Low);
            }
            catch (Exception ex)
            {
                // The exception text is appended so the user sees why the save stopped.
                wndMessageBox.Instance.ShowMessage("Unable to save the dry environment data. " + ex.Message);
            }
        }

        private double SetWeatherValue(double wcindex, double tbeindex)
        {
            try
            {
                // The lookup key combines both indices, e.g. a weather index of 2 and a tightness
                // index of 1 give 2 + 1 * 3 = 5, so FACTOR_ITEM_ID=5 is queried among active
                // WEATHER rows.
                var dblweatherfactor = wcindex + (tbeindex * 3);
                var ret = PADDataManager.DataUtil.DBFactory.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS WHERE DEHU_FACTOR='WEATHER'" +
                                                                    " AND FACTOR_ITEM_ID=" + dblweatherfactor.ToString() + " AND ACTIVE=1");
                return Convert.ToDouble(ret);
            }
            catch
            {
                // Any failure in the query or the conversion yields a neutral factor of 1 instead
                // of stopping the save.
                return 1;
            }
        }

        private double SetClassFactorValue(string dcId)
        {
            try
            {
                // The chamber's highest class id selects which active CLASS row supplies the
                // factor.
                int maxcls = PADDataManager.DataUtil.ChamberUtil.GetMaxClassId(dcId);
                var ret = PADDataManager.DataUtil.DBFactory.ExecuteScalar("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS " +
                                  " WHERE DEHU_FACTOR='CLASS' AND FACTOR_ITEM_ID=" + maxcls.ToString() + " AND ACTIVE=1");
                return Convert.ToDouble(ret);
            }
            catch
            {
                // As with weather, a failed lookup falls back to 1.
                return 1;
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only unsaved changes prompt; answering Yes runs the full save, including its check
            // that all five factors are chosen.
            if (DCModel.IsDirty)
            {
                bool? result = wndMessageBox.Instance.ShowDialog(this, "Do you want to save the dry environment data?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                // A closed dialog gives no value or false, and both skip saving.
                if (result.HasValue && result == true)
                {
                    SaveDryEnvData();
                }
            }
        }

        private void btnDef_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                    try
                    {
                        // Fills only an empty selection and prefers the third density item; with
                        // fewer than three items the indexer throws and the first item is used
                        // instead.
                        DCModel.CurrentDFBuildOutDensity = DCModel.CurrentDFBuildOutDensity ?? DCModel.DFBuildOutDensity[2];
                    }
                    catch
                    {
                        DCModel.CurrentDFBuildOutDensity = DCModel.CurrentDFBuildOutDensity ?? DCModel.DFBuildOutDensity[0];
                    }
                    // Construction, tightness and weather likewise keep an existing choice and
                    // fall back to their first item.
                    DCModel.CurrentDFBuildingConstruction = DCModel.CurrentDFBuildingConstruction ?? DCModel.DFBuildingConstruction[0];
                    var hvac = "0";
                    // Unlike the others, HVAC is always reset to the first item, and the change is
                    // raised explicitly so the binding updates.
                    DCModel.CurrentDFHVAC = DCModel.DFHVAC[0];
                    DCModel.OnPropertyChanged("CurrentDFHVAC");
                    // The Yes radio is checked and No cleared to match the HVAC reset.
                    rbtnHvacY.IsChecked = Convert.ToInt32(hvac) == 0 ? true : false;
                    rbtnHvacN.IsChecked = !rbtnHvacY.IsChecked;
                    DCModel.CurrentDFBuildingTightness = DCModel.CurrentDFBuildingTightness ?? DCModel.DFBuildingTightness[0];
                    DCModel.CurrentDFWeather = DCModel.CurrentDFWeather ?? DCModel.DFWeather[0];
                    // Hidden only when every default was applied; an empty list throws to the
                    // outer catch, which leaves the button visible.
                    btnDef.Visibility = Visibility.Collapsed;
            }
            catch { }
        }
    }
}
