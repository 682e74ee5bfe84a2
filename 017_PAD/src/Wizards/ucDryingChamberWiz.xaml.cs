/*
 * A WPF user control that runs the drying-chamber part of a loss. It switches between an
 * outside/unaffected readings view and a drying-chamber view, keeps each chamber's list of rooms,
 * works out a pints-per-day dehumidification target with matching dehumidifier recommendations,
 * and records psychrometric readings, meter readings, barcodes and labels for each log. Most
 * working state sits in the controls themselves: the chamber selected in lstDringChambers, the log
 * in SelectedLog and the reading row in lstLogDetails, and properties read these back on demand.
 * Data goes through PADDataManager.DataUtil and its ChamberUtil. After most changes the control
 * raises UpdateWorkflowStatus, and many paths refresh the alert list through PopulateExceptions.
 * Loss is read by most data calls, so it has to be set before the control loads.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.ObjectClasses;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PADViewModel;
using System.Text;
using PAD.DataAccessors;
using WPFWindow;
using PAD.Loss;
using ZenveTo.CommonUtils;
using System.Windows.Input;
using PAD.Mitigation;
using PredictADry.GlobalShare;
using System.Linq;
using System.ComponentModel;
using System.Data;
using TextCalc;

namespace PAD.Wizards
{
    public partial class ucDryingChamberWiz : UserControl, PAD.Mitigation.ILoss
    {
        /// <summary>
        /// Records which download button started the background download, so the shared completion
        /// callback knows whether to refresh the dehumidifier lists (true) or only report the
        /// outcome (false).
        /// </summary>
        private bool _downloadSource = false;
        private ListBoxItem _selectedLog;
        /// <summary>
        /// Sentinel returned by Temparature and RelativeHumidity when their text cannot be
        /// converted to a double; ValidateReading compares against it to reject the input.
        /// </summary>
        private const double CON_ERROR_VALUE = -99999999.99999999;
        /// <summary>
        /// Mode codes compared with the upper-cased Tag of the add/edit button and stored in
        /// DryingChamberMode; only "E" makes btnSaveDryingChamber_Click pass the current chamber
        /// id, any other mode saves with an empty id.
        /// </summary>
        private const string CON_DRYINGCHAMBER_MODE_ADD = "A";
        private const string CON_DRYINGCHAMBER_MODE_EDIT = "E";
        /// <summary>
        /// Backing field for DryChamberColor, created on first read of that property.
        /// </summary>
        private DryChamberColors _dryChamberColor;

        /// <summary>
        /// Host callback raised after operations that change stored data, so the host can refresh
        /// its workflow status; when it is null nothing is notified.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }
        private void OnUpdateWorkflowStatus()
        {
            if(UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
        /// <summary>
        /// Snapshot of the reading editor fields taken when a saved row is selected;
        /// btnSaveReading_Click compares the current field text against it to decide which parts
        /// changed and need saving.
        /// </summary>
        private Reading CurrentReading { get; set; }
        /// <summary>
        /// Holds the view over the odometer history table built in FillHistory.
        /// </summary>
        private ICollectionView currentView = null;

        /// <summary>
        /// Merges the shared style dictionary into this control's resources, so resource lookups on
        /// Resources, such as the brush used in AddToLogToolBar, can find entries defined there.
        /// </summary>
        public ucDryingChamberWiz()
        {
            InitializeComponent();
            ResourceDictionary dictionary = Utils.GetStyleResource();
            if (dictionary != null)
                Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// True only when a chamber is selected and its dryout has been confirmed; LoadChamberAreas
        /// uses it to lock room editing.
        /// </summary>
        public bool IsCurrentChamberDriedOutConfirmed
        {
            get
            {
                return CurrentChamber != null && CurrentChamber.IsDryoutConfirmed;
            }
        }
        /// <summary>
        /// Invoked on load with the mitigation licence option and whether it is installed; the main
        /// grid is disabled for an uninstalled option only when this handler is set.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }
        public PredictADry.BizLogic.Loss Loss { get; set; }
        /// <summary>
        /// Backing delegate for the explicit InvokeMessage accessors; OnInvokeMessage checks it for
        /// null before calling it.
        /// </summary>
        event InvokeMessageDelegate _invokeMessage;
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
        /// Passes a message to the host's subscribers; without subscribers the message is dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }
        /// <summary>
        /// Turns an exception into "Exception : &lt;message&gt;, Target: &lt;method name&gt;",
        /// using "Unknown" when the exception has no TargetSite, and raises it like any other
        /// message.
        /// </summary>
        protected void OnInvokeMessage(Exception ex, MessageSensitivity sensitivity)
        {
            string target = "Unknown";
            if (ex.TargetSite != null)
                target = ex.TargetSite.Name;

            string msg = string.Format("Exception : {0}, Target: {1}", ex.Message, target);
            OnInvokeMessage(msg, sensitivity);
        }

        /// <summary>
        /// Set by the two download buttons before the download starts and read in the shared
        /// completion callback.
        /// </summary>
        bool DownloadSource
        {
            get
            {
                return _downloadSource;
            }
            set
            {
                _downloadSource = value;
            }
        }

        #region =================Event Methods=========
        /// <summary>
        /// On load the control gates on the licence, starts in the outside readings view, and then
        /// may jump to a chamber and log requested through WindowFactory.CurrentInvokerData and to
        /// a sub-step requested by WindowFactory.DryingChamberStatus. Both are cleared after use,
        /// so each request applies to one load only.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LicenceException != null)
                {
                    ParentGrid_Dryingchamber.IsEnabled = Utils.IsMitigationInstalled;
                    LicenceException(LicenceOptions.MITIGATION, Utils.IsMitigationInstalled);
                }

                // Checking the outside radio runs its Checked handler, which builds the outside
                // log tabs; the drying-chamber radio is left enabled so the user can switch views.
                radFlowOutsideUnaffectedReadings.IsChecked = true;
                radFlowDryingChambers.IsEnabled = true;
                lstLogDetails.UpdateLayout();
                btnDeleteReading.IsEnabled = false;

                if (WindowFactory.CurrentInvokerData != null)
                {
                    // Selects the chamber by the invoker's ParentId, then checking the radio and
                    // selecting the psychrometric step build that chamber's log tabs, so the loop
                    // below can select the log whose LogId matches ItemId.
                    PopulateDryingChambers(WindowFactory.CurrentInvokerData.ParentId);
                    radFlowDryingChambers.IsChecked = true;
                    lstSubFlow_PsychrometricLogs.IsSelected = true;

                    if (lstPsychrometricSteps.Items.Count > 0)
                    {
                        foreach (ListBoxItem lbi in lstPsychrometricSteps.Items)
                        {
                            ILog log = lbi.Tag as PredictADry.BizLogic.Log;
                            if (log.LogId.Equals(WindowFactory.CurrentInvokerData.ItemId))
                                lbi.IsSelected = true;
                        }
                    }

                    WindowFactory.CurrentInvokerData = null;
                }

                if (!string.IsNullOrEmpty(WindowFactory.DryingChamberStatus))
                {
                    // Each status code only sets up the view: "1" opens the drying-chamber view,
                    // "2" also opens the dehumidifier recommendation step, "4" opens the
                    // psychrometric logs step, and "3" leaves the view as it is.
                    switch (WindowFactory.DryingChamberStatus)
                    {
                        case "1":
                            radFlowDryingChambers.IsChecked = true;
                            break;
                        case "2":
                            radFlowDryingChambers.IsChecked = true;
                            lstSubFlow_DehuRecomendation.IsSelected = true;
                            break;
                        case "3":
                            break;
                        case "4":
                            radFlowDryingChambers.IsChecked = true;
                            lstSubFlow_PsychrometricLogs.IsSelected = true;
                            break;
                    }

                    WindowFactory.DryingChamberStatus = string.Empty;
                }

                // Neither date picker can display a date past the moment the control loaded.
                dpStartdate.DisplayDateEnd = dpEnddate.DisplayDateEnd = DateTime.Now;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public PADViewModel.AlertModel Alerts { get; set; }
        /// <summary>
        /// Fills the alert list for the selected chamber, creating the AlertModel once and reusing
        /// it afterwards; without a chamber it does nothing, and any failure is swallowed so
        /// callers in finally blocks keep running.
        /// </summary>
        private void PopulateExceptions()
        {
            try
            {
                if(CurrentChamber!=null)
                {
                    lstAlerts.Loss = Loss;
                    Alerts = Alerts ?? new AlertModel(Loss, PADDataManager.DataUtil);
                    lstAlerts.DataContext = Alerts;
                    Alerts.PopulateExceptions_Chambers(CurrentChamberId);
                }
            }
            catch { }
        }

        #region =======Dehu Recomendation============
        /// <summary>
        /// Opening the recommendation step runs the recommendation twice on purpose: the
        /// calculation inside ResetDehumidifierRecomendation may subtract a stale or null
        /// CurrentDehus, so after PopulateCurrentDehumidifiers refreshes it the recommended list is
        /// rebuilt and reduced again by the units already placed in this chamber.
        /// </summary>
        private void lstSubFlow_DehuRecomendation_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowPanel(dpDehuRecommendations);
                ResetDehumidifierRecomendation();
                PopulateCurrentDehumidifiers();
                ResetAddDehumidifier();
                PopulateRecomendedDehumidifiers();
                ResetDehuRecommendation();
                PopulateAssignedDehumidifiers();
                PopulateCurrentDehumidifiers();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Fills the class list once, allows calculation, loads the outside GPP and the chamber's
        /// cubic feet, selects the chamber's class (its SelectionChanged handler copies the
        /// conversion factor) and then calculates pints per day with all inputs in place.
        /// </summary>
        private void ResetDehumidifierRecomendation()
        {
            LoadClasses();
            IsCalculatePintsPerDay = true;
            SetOutsideGPP();
            SetCubicFeet();
            SetClass();
            CalculatePintsPerDay();
        }

        /// <summary>
        /// Treats the chamber's highest class id as one-based and turns it into a combo index:
        /// class 3 selects index 2, and a result of 0 or less clamps to the first class.
        /// </summary>
        private void SetClass()
        {
            try
            {
                int classid = PADDataManager.DataUtil.ChamberUtil.GetMaxClassId(CurrentChamberId);
                classid = classid - 1;
                if (classid < 0) classid = 0;
                IsCalculatePintsPerDay = true;
                cboClass.SelectedIndex = classid;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Gate checked by CalculatePintsPerDay; it is set to true before the inputs are loaded.
        /// </summary>
        bool IsCalculatePintsPerDay { get; set; }
        /// <summary>
        /// The getter parses the text box as an integer, falls back to 0 and writes the value back,
        /// so the text is normalised: "abc" or "12.5" both read as 0 and the box then shows "0".
        /// </summary>
        int ConversionFactor 
        { 
            get
            {
                int factor = 0;
                try 
                { 
                    int.TryParse(txtConversionFactor.Text, out factor);
                    ConversionFactor = factor;
                }
                catch { }
                return factor;
            }
            set
            {
                txtConversionFactor.Text = value.ToString();
            }
        }
        /// <summary>
        /// Reads the calculator box's Message as a number. If Message is not numeric but still
        /// non-blank, the last value stored through the setter in Tag is used: after CubicFeet =
        /// 1200, non-numeric text reads back as 1200. A blank Message reads as 0, and whatever is
        /// read is written back to both Message and Tag.
        /// </summary>
        double CubicFeet
        {
            get
            {
                double cf = 0;
                txtCalc txtCalculate = txtCubicFeet;
                try
                {
                    if (double.TryParse(txtCalculate.Message, out cf))
                        CubicFeet = cf;
                    else if (txtCalculate.Tag != null && !txtCalculate.Message.Trim().Equals(""))
                    {
                        cf = Convert.ToDouble(txtCalculate.Tag);
                        CubicFeet = cf;
                    }
                }
                catch { }
                return cf;
            }
            set
            {
                txtCubicFeet.Message = value.ToString();
                txtCubicFeet.Tag = value;
            }
        }
        /// <summary>
        /// Works like CubicFeet for the outside grains per pound: numeric Message first, then the
        /// Tag kept by the setter for non-blank text that is not a number, else 0.
        /// </summary>
        double OutsideGpp
        {
            get
            {
                double gpp = 0;
                txtCalc txtCalculate = txtOutsideGPP;
                try 
                {
                    if (double.TryParse(txtCalculate.Message, out gpp))
                        OutsideGpp = gpp;
                    else if (txtCalculate.Tag != null && !txtCalculate.Message.Trim().Equals(""))
                    {
                        gpp = Convert.ToDouble(txtCalculate.Tag);
                        OutsideGpp = gpp;
                    }
                }
                catch { }
                return gpp;
            }
            set
            {
                txtOutsideGPP.Message = value.ToString();
                txtOutsideGPP.Tag = value;
            }
        }
        /// <summary>
        /// Parses the load factor text with a fallback of 0 and writes it back; the setter does
        /// nothing while txtLoadFactor is null.
        /// </summary>
        double LoadFactor
        {
            get
            {
                double factor = 0;
                try
                {
                    Double.TryParse(txtLoadFactor.Text, out factor);
                    LoadFactor = factor;
                }
                catch { }
                return factor;
            }
            set
            {
                if (txtLoadFactor != null)
                    txtLoadFactor.Text = value.ToString();
            }
        }
        /// <summary>
        /// Parses the shown pints-per-day value, 0 when it is not a number, and writes it back; the
        /// recommendation query reads the target from here.
        /// </summary>
        double PintsPerDay
        {
            get
            {
                double result = 0;
                try
                {
                    Double.TryParse(txtPintsPerDay.Text, out result);
                    PintsPerDay = result;
                }
                catch { }
                return result;
            }
            set
            {
                txtPintsPerDay.Text = value.ToString();
            }
        }
        /// <summary>
        /// Zeroes the field first so that when the chamber lookup fails, for example with no
        /// chamber selected, the box shows 0 rather than the previous chamber's volume.
        /// </summary>
        private void SetCubicFeet()
        {
            try
            {
                CubicFeet = 0;
                Chamber chamber = PADDataManager.DataUtil.ChamberUtil.GetChamber(CurrentChamberId);
                CubicFeet = chamber.TotalCubicFeet;
            }
            catch { }
        }
        /// <summary>
        /// Returns an empty string when Loss is not set, because the resulting exception is caught,
        /// so callers pass an empty id to their queries instead of failing.
        /// </summary>
        string LossId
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
        /// Loads the latest outside GPP recorded for the loss up to the current time, formatted
        /// with Formats.DateTime for the query.
        /// </summary>
        void SetOutsideGPP()
        {
            OutsideGpp = OutsideLogDetails.GetLatestOutsideGpp(LossId, DateTime.Now.ToString(Formats.DateTime), PADDataManager.DataUtil.DBFactory);
        }

        /// <summary>
        /// Adds the dry classes only while the combo is empty, so revisiting the step keeps the
        /// existing items and selection.
        /// </summary>
        void LoadClasses()
        {
            try
            {
                if (cboClass.Items.Count.Equals(0))
                {
                    cboClass.Items.Clear();
                    Classes classes = PADDataManager.DataUtil.ChamberUtil.DryClasses;
                    foreach (DryClass dryclass in classes)
                        cboClass.Items.Add(dryclass);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Copies the selected class's conversion factor and recalculates; with no selection the
        /// cast yields null and the resulting exception is logged.
        /// </summary>
        private void cboClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DryClass selectedItem = (DryClass)cboClass.SelectedItem;
                ConversionFactor = selectedItem.ConversionFactor;
                CalculatePintsPerDay();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Asks ChamberUtil for pints per day from cubic feet, load factor and conversion factor,
        /// rounding with Math.Round's to-even rule (42.5 gives 42, 43.5 gives 44), then rebuilds
        /// the recommendation, subtracts units already present and reloads the assigned list.
        /// </summary>
        private void CalculatePintsPerDay()
        {
            try
            {
                if(IsCalculatePintsPerDay)
                {
                    PintsPerDay = Math.Round(PADDataManager.DataUtil.ChamberUtil.GetPintsPerDay(CubicFeet, LoadFactor, ConversionFactor));
                    PopulateRecomendedDehumidifiers();
                    ResetDehuRecommendation();
                    PopulateAssignedDehumidifiers();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// ActualRecommendation keeps every recommended item, while RecommendedDehumidifiers loses
        /// items whose count drops to zero in ResetDehuRecommendation.
        /// </summary>
        internal ObservableCollection<DehuItem> ActualRecommendation { get; set; }
        internal ObservableCollection<DehuItem> RecommendedDehumidifiers { get; set; }
        internal ObservableCollection<DehuItem> AssignedDehumidifiers { get; set; }
        /// <summary>
        /// Maps a dehumidifier name to the number of units counted in the current chamber; filled
        /// by PopulateCurrentDehumidifiers and read by ResetDehuRecommendation.
        /// </summary>
        internal Dictionary<string, int> CurrentDehus { get; set; }
        
        /// <summary>
        /// Clears both lists and unbinds the list box before querying, so an empty or failed query
        /// leaves nothing shown. The query receives sortedList and the counts are then read from it
        /// by dehumidifier Id; an Id missing there defaults to one unit. Every item starts checked,
        /// and the asset list is unbound only when results exist.
        /// </summary>
        private void PopulateRecomendedDehumidifiers()
        {
            try
            {
                RecommendedDehumidifiers = RecommendedDehumidifiers ?? new ObservableCollection<DehuItem>();
                ActualRecommendation = ActualRecommendation ?? new ObservableCollection<DehuItem>();
                ActualRecommendation.Clear();
                RecommendedDehumidifiers.Clear();
                lstRecommendedDehus.DataContext = null;
                string franId = Loss.FranId;
                string accountId = UserData.PrimaryAccount;

                SortedList<long, int> sortedList = new SortedList<long, int>();

                LGRHumidities lgrs = LGRHumidities.GetRecomendedDehumidifiers(franId, accountId, PintsPerDay, sortedList, false, PADDataManager.DataUtil.DBFactory);

                if(lgrs != null && lgrs.Count > 0)
                {
                    foreach (LGRHumidity item in lgrs)
                    {
                        int dehuCount = 1;
                        try
                        {
                            dehuCount = sortedList[item.Id];
                        }
                        catch { }
                        DehuItem dehu = new DehuItem() { Dehumidifier = item, DehumidifierName = item.DehumidifierName, AHAM = item.AHAM, Count = dehuCount, IsChecked = true,Temp1=item.Row.TEMP1,Temp2=item.Row.TEMP2 };

                        RecommendedDehumidifiers.Add(dehu);
                        ActualRecommendation.Add(dehu);
                    }
                    lstRecommendedDehus.DataContext = RecommendedDehumidifiers;
                    lstFromAsset.DataContext = null;
                }
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Builds the asset list from the loss's assigned dehumidifiers, using the user's franchise
        /// unless the loss provides one. Rows with a model name become unchecked one-unit items
        /// with AHAM and temperatures; rows without a name carry only the barcode and no
        /// Dehumidifier, so AddDehus skips them. A row that fails to convert is dropped on its own.
        /// </summary>
        private void PopulateAssignedDehumidifiers()
        {
            try
            {
                string franId = UserData.FranId;
                try
                {
                    franId = Loss.FranId;
                }
                catch { }
                string accountId = UserData.PrimaryAccount;
                SortedList<long, int> sortedList = new SortedList<long, int>();

                DataTable assets = ChamberUtil.GetAssignedDehumidifiers(LossId, accountId, franId, PADDataManager.DataUtil.DBFactory);

                AssignedDehumidifiers = AssignedDehumidifiers ?? new ObservableCollection<DehuItem>();
                AssignedDehumidifiers.Clear();
                foreach (DataRow row in assets.Rows)
                {
                    try
                    {
                        string name = row["LGR_NM"] as string;
                        string barcode = row["BARCODE"] as string;
                        DehuItem item = null;
                        if (!string.IsNullOrEmpty(name))
                        {
                            LGRHumidity lgr = new LGRHumidity(name, franId, accountId, PADDataManager.DataUtil.DBFactory);
                            item = new DehuItem() { Dehumidifier = lgr, AHAM = Convert.ToInt64(row["AHAM_NB"]), BarCode = barcode, Count = 1, IsChecked = false, DehumidifierName = row["LGR_NM"] as string, Temp1=Convert.ToSingle(row["TEMP1"]),Temp2=Convert.ToSingle(row["TEMP2"])};
                        }
                        else
                        {
                            item = new DehuItem() { BarCode = barcode };
                        }
                        AssignedDehumidifiers.Add(item);
                    }
                    catch { }
                }
                lstFromAsset.DataContext = AssignedDehumidifiers;
            }
            catch { }
        }

        /// <summary>
        /// Counts active dehumidifier logs of the chamber by model name. Logs marked removed add
        /// nothing, and logs without a linked dehu are counted under the localised "others" key
        /// whether removed or not. Example: three active logs, two linked to model X (one of them
        /// removed) and one unlinked, give {X: 1, Others: 1}.
        /// </summary>
        private void PopulateCurrentDehumidifiers()
        {
            try
            {
                string otherdehuname = Application.Current.Resources["rKeyOthers"] as string;
                if (CurrentChamber!=null)
                {
                    Logs logs = PADDataManager.DataUtil.ChamberUtil.GetChamberDehus(CurrentChamberId, "D");

                    Dictionary<string, int> currentDehus = new Dictionary<string, int>();

                    int otherCount = 0;
                    foreach (Log log in logs)
                    {
                        if (log.Active)
                        {
                            Dehu dehu = GetCurrentDehu(log.LogId);
                            int count = 0;
                            if (dehu != null)
                            {
                                if (currentDehus.ContainsKey(dehu.DehumidifierName))
                                {
                                    count = currentDehus[dehu.DehumidifierName];
                                    if (!log.IsRemoved)
                                    {
                                        count = count + 1;
                                        currentDehus[dehu.DehumidifierName] = count;
                                    }
                                }
                                else
                                {
                                    if (!log.IsRemoved)
                                    {
                                        count = count + 1;
                                        currentDehus.Add(dehu.DehumidifierName, count);
                                    }
                                }
                            }
                            else
                            {
                                otherCount++;
                                if (!currentDehus.ContainsKey(otherdehuname))
                                    currentDehus.Add(otherdehuname, otherCount);
                                else
                                    currentDehus[otherdehuname] = otherCount;
                            }
                        }
                    }

                    CurrentDehus = currentDehus;
                    lstCurrentDehus.DataContext = currentDehus;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Subtracts units already in the chamber from the recommendation by exact model name: a
        /// recommendation of 3 of model X with 1 present shows 2, and with 3 or more present the
        /// item is removed. Nothing happens before CurrentDehus has been filled.
        /// </summary>
        private void ResetDehuRecommendation()
        {
            if (CurrentDehus==null) return;
            if (RecommendedDehumidifiers != null && RecommendedDehumidifiers.Count > 0)
            {
                foreach (KeyValuePair<string, int> dehu in CurrentDehus)
                {
                    var dehuItem = RecommendedDehumidifiers.FirstOrDefault(ditem => ditem.DehumidifierName.Equals(dehu.Key));
                    if (dehuItem != null)
                    {
                        int count = dehu.Value;
                        dehuItem.Count -= count;
                        if (dehuItem.Count <= 0)
                            RecommendedDehumidifiers.Remove(dehuItem);
                    }
                }
            }
        }
        /// <summary>
        /// Empties the asset list box and unbinds it.
        /// </summary>
        private void ResetAssetRecommendation()
        {
            if (lstFromAsset.Items.Count > 0)
                lstFromAsset.Items.Clear();

            lstFromAsset.DataContext = null;
        }
        /// <summary>
        /// Derives the load factor from the outside GPP through the LoadFactors lookup and
        /// recalculates pints per day from it.
        /// </summary>
        private void CalculateLoadFactor()
        {
            LoadFactor = LoadFactors.GetLoadFactor(OutsideGpp, PADDataManager.DataUtil.DBFactory);
            CalculatePintsPerDay();
        }
        #region ======Recomendation Tabs=========
        /// <summary>
        /// Any edit of the cubic feet box recalculates the target and the recommendation lists.
        /// </summary>
        private void txtCubicFeet_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalculatePintsPerDay();
        }
        #endregion
        /// <summary>
        /// The accordion pane decides the source: index 1 saves from the recommended list, index 2
        /// from the asset list, which is then reloaded; other panes save nothing.
        /// </summary>
        private void btnSaveRecomendedDehumidifiers_Click(object sender, RoutedEventArgs e)
        {
            switch (acrdExpanded.SelectedIndex)
            {
                case 1 :
                    AddDehus(lstRecommendedDehus);
                    break;
                case 2:
                    AddDehus(lstFromAsset);
                    PopulateAssignedDehumidifiers();
                    break;
            }
        }
        /// <summary>
        /// Collects checked items that have a positive count and a Dehumidifier into two parallel
        /// lists, where index i in one matches index i in the other. An item's barcode is copied
        /// onto its dehumidifier so it can be stored after the add. A successful save moves the
        /// user to the psychrometric logs step.
        /// </summary>
        private void AddDehus(ListBox dehumidifierList)
        {
            try
            {
                List<LGRHumidity> dehumidifiers = new List<LGRHumidity>();
                List<int> dehu_count = new List<int>();

                foreach (DehuItem dehutem in dehumidifierList.Items)
                {
                    if (dehutem.IsChecked)
                    {
                        if (dehutem.Count > 0)
                        {
                            LGRHumidity item = dehutem.Dehumidifier;
                            if (item != null)
                            {
                                if (!string.IsNullOrEmpty(dehutem.BarCode))
                                    item.BarCode = dehutem.BarCode;
                                dehumidifiers.Add(item);
                                dehu_count.Add(dehutem.Count);
                            }
                        }
                    }
                }

                bool isDone = AddDehus(dehumidifiers, dehu_count);
                if (isDone)
                    lstSubFlow_PsychrometricLogs.IsSelected = true;
            }
            catch { }
        }
        /// <summary>
        /// Adds count units of each type to the chamber and stores a barcode against the latest
        /// dehu of the returned log. It returns true for any non-empty list even when single
        /// entries are skipped; an empty list shows a warning and returns false, as does an
        /// exception.
        /// </summary>
        private bool AddDehus(List<LGRHumidity> dehumidifiers, List<int> dehumidifierCount)
        {
            try
            {
                if (dehumidifiers.Count > 0)
                {
                    for (int i = 0; i < dehumidifiers.Count; i++)
                    {
                        LGRHumidity item = dehumidifiers[i];
                        int count = dehumidifierCount[i];
                        if (item != null && count > 0)
                        {
                            // Insert to Dry_Log and Dehus tables
                            ILog chamberLog = PADDataManager.DataUtil.ChamberUtil.AddDehu(CurrentChamberId, item, count);
                            if (!string.IsNullOrEmpty(item.BarCode))
                                SaveBarCode(chamberLog, item.BarCode);
                            OnUpdateWorkflowStatus();
                        }
                    }

                    return true;
                }
                else
                    OnInvokeMessage(Application.Current.Resources["rKeyalldehuerrorinfo"] as string, MessageSensitivity.WARNING);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex, MessageSensitivity.LOW);
            }
            return false;
        }

        /// <summary>
        /// Runs on the background thread. It downloads the dehumidifier list for the loss's
        /// franchise (the user's when Loss has none) and, when the asset module is installed, the
        /// equipment list, whose result then replaces the first. The result is handed to RunThread
        /// subscribers, which is how the UI learns the outcome.
        /// </summary>
        private bool DownloadDehumidifiers()
        {
            try
            {
                string franId = UserData.FranId;

                try
                {
                    franId = Loss.FranId;
                }
                catch { }


                ReturnMessage<bool> result = PADDataManager.DataUtil.DownLoadDataUtil.DownloadLGRHumidity(franId);

                if (Utils.IsAssetInstalled)
                    result = PADDataManager.DataUtil.DownLoadDataUtil.DownloadEquipmentDetailsList();

                RunThread.OnInvokeCallBack<bool>(result);

                if (result.Status)
                    return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }
        /// <summary>
        /// Download without refreshing lists afterwards: shows the progress indicator, starts the
        /// worker and subscribes the completion handler, which unsubscribes itself when it runs.
        /// </summary>
        private void btnDownloadDehuList_Click(object sender, RoutedEventArgs e)
        {
            DownloadSource = false;
            OnInvokeMessage(Application.Current.Resources["rKeygetdehu"] as string, MessageSensitivity.WARNING);
            cpb.Visibility = Visibility.Visible;
            RunThread.Start<bool>(CallServer, false);
            RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
        }

        /// <summary>
        /// Same download as btnDownloadDehuList_Click, but with DownloadSource true so the
        /// recommended, assigned and current lists are rebuilt after a successful download.
        /// </summary>
        private void btnDownloadDehumidifier_Click(object sender, RoutedEventArgs e)
        {
            DownloadSource = true;
            OnInvokeMessage(Application.Current.Resources["rKeygetdehu"] as string, MessageSensitivity.WARNING);
            cpb.Visibility = Visibility.Visible;
            RunThread.Start<bool>(CallServer, true);
            RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
        }

        /// <summary>
        /// Arrives off the UI thread, so every UI update is marshalled through Dispatcher.Invoke.
        /// Each branch hides the progress indicator; a failure shows the server's text, and only a
        /// successful download started with DownloadSource true reloads the lists. The handler
        /// removes itself so the next download subscribes afresh.
        /// </summary>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> e)
        {
            if (DownloadSource)
            {
                if (e.Status)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        OnInvokeMessage(Application.Current.Resources["rKeydehusuccessful"] as string, MessageSensitivity.WARNING);
                        PopulateRecomendedDehumidifiers();
                        PopulateAssignedDehumidifiers();
                        PopulateCurrentDehumidifiers();
                    }));
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        Cursor = Cursors.Arrow;
                        OnInvokeMessage(e.TextMessage, MessageSensitivity.LOW);
                    }));
                }
            }
            else
            {
                if (e.Status)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        OnInvokeMessage(Application.Current.Resources["rKeydehusuccessful"] as string, MessageSensitivity.WARNING);
                    }));
                }
                else
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        Cursor = Cursors.Arrow;
                        OnInvokeMessage(e.TextMessage, MessageSensitivity.LOW);
                    }));
                }
            }
            RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
        }

        /// <summary>
        /// Adapts DownloadDehumidifiers to RunThread's one-argument delegate; the argument is
        /// ignored.
        /// </summary>
        void CallServer(bool chk)
        {
            DownloadDehumidifiers();
        }

        /// <summary>
        /// Rebuilds the recommended list when this callback runs.
        /// </summary>
        private void RunThread_CallBackSubmitted(string lossname, ReturnMessage<string> e)
        {
            PopulateRecomendedDehumidifiers();
        }

        private void chkSelectAllRecomendedDehus_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region ===========Add Dehumidifier===========
        /// <summary>
        /// Shows the add-dehumidifier panel.
        /// </summary>
        private void lstSubFlow_AddDehu_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowPanel(dpAddDehus);
                ResetAddDehumidifier();
            }
            catch { }
        }

        private void ResetAddDehumidifier()
        {
        }

        /// <summary>
        /// Builds the choices for the dehumidifier type combo from the active dehumidifiers of the
        /// loss's franchise, each unchecked with a count of 0.
        /// </summary>
        List<DehuItem> GetLGRTypes()
        {
            List<DehuItem> lst = new List<DehuItem>();
            LGRHumidities lgrs = PADDataManager.DataUtil.ChamberUtil.GetActiveDehumidifiers(Loss.FranId);
            foreach (LGRHumidity lgr in lgrs)
            {
                DehuItem item = new DehuItem() { Dehumidifier = lgr, DehumidifierName = lgr.DehumidifierName, AHAM = lgr.AHAM, Count = 0, IsChecked = false,Temp1=lgr.Row.TEMP1,Temp2=lgr.Row.TEMP2 };
                lst.Add(item);
            }
            return lst;
        }


        private void btnAddDehumidifier_Click(object sender, RoutedEventArgs e)
        {
        }

        private void chkSelectAllFromDehuList_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the template checkbox of each item. An item whose container has not been generated
        /// throws when its template is searched, and that item is skipped through the caught
        /// exception.
        /// </summary>
        private void SelectAllDehumidifiers(ListBox dehumidifierList, bool? value)
        {
            try
            {
                foreach (DehuItem dehutem in dehumidifierList.Items)
                {
                    try
                    {
                        ListBoxItem listBoxItem = dehumidifierList.ItemContainerGenerator.ContainerFromItem(dehutem) as ListBoxItem;
                        ContentPresenter contentPresenter = Utils.FindVisualChild<ContentPresenter>(listBoxItem);
                        CheckBox chkDehu = listBoxItem.ContentTemplate.FindName("chkDehumidifier", contentPresenter) as CheckBox;
                        chkDehu.IsChecked = value;
                    }
                    catch { }
                }
            }
            catch { }
        }
        #endregion

        #region ===========Psychrometric Readings==========
        private ListBoxItem SelectedLog
        {
            get
            {
                return _selectedLog;
            }
            set
            {
                _selectedLog = value;
            }
        }

        /// <summary>
        /// Converts the temperature text; empty or non-numeric text gives CON_ERROR_VALUE instead
        /// of an exception, which ValidateReading detects.
        /// </summary>
        private double Temparature
        {
            get
            {
                double dblTemp;

                try
                {
                    dblTemp = System.Convert.ToDouble(txtTemparature.Message);
                }
                catch
                {
                    dblTemp = CON_ERROR_VALUE;
                }

                return dblTemp;
            }
            set
            {
                txtTemparature.Message = value.ToString();
            }
        }

        /// <summary>
        /// Converts the relative humidity text in the same way as Temparature, with CON_ERROR_VALUE
        /// for text that will not convert.
        /// </summary>
        private double RelativeHumidity
        {
            get
            {
                double dblRH;

                try
                {
                    dblRH = System.Convert.ToDouble(txtRH.Message);
                }
                catch
                {
                    dblRH = CON_ERROR_VALUE;
                }

                return dblRH;
            }
            set
            {
                txtRH.Message = value.ToString();
            }
        }

        /// <summary>
        /// Checks temperature before humidity, so with both invalid only the temperature message is
        /// shown and that box gets focus; returns true only when both convert.
        /// </summary>
        private bool ValidateReading()
        {
            if (CON_ERROR_VALUE.Equals(Temparature))
            {
                wndMessageBox.Instance.ShowMessage(this, Application.Current.Resources["rKeytemperatureerror"] as string);
                txtTemparature.Focus();
                return false;
            }
            else if (CON_ERROR_VALUE.Equals(RelativeHumidity))
            {
                wndMessageBox.Instance.ShowMessage(this, Application.Current.Resources["rKeyrherror"] as string);
                txtRH.Focus();
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The selected reading row, or null when nothing is selected or the selection is not a
        /// LogDetailItem.
        /// </summary>
        private LogDetailItem CurrentLogDetailItem
        {
            get
            {
                return lstLogDetails.SelectedItem as LogDetailItem;
            }
        }

        /// <summary>
        /// Detail object of the selected row; null when no row is selected, because the resulting
        /// exception is caught.
        /// </summary>
        private ILogDetail CurrentLogDetail
        {
            get
            {
                ILogDetail currentLogDetail;
                try
                {
                    currentLogDetail = CurrentLogDetailItem.LogDetail;
                }
                catch
                {
                    currentLogDetail = null;
                }

                return currentLogDetail;
            }
        }

        /// <summary>
        /// Log stored in the selected log item's Tag; null when no log is selected or the Tag is
        /// not an ILog.
        /// </summary>
        private PredictADry.BizLogic.ILog CurrentLog
        {
            get
            {
                PredictADry.BizLogic.ILog currentLog;
                try
                {
                    currentLog = (PredictADry.BizLogic.ILog)SelectedLog.Tag;
                }
                catch
                {
                    currentLog = null;
                }

                return currentLog;
            }
        }

        /// <summary>
        /// Value stamped on a detail and compared with the dehu's start and end readings in
        /// SetCurrentDehuInfo.
        /// </summary>
        private float CurrentDehuReading
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Rebuilds the reading rows for one log. Row 0 is an "add new record" placeholder holding
        /// a fresh detail from GetNewLogDetail with LogDetailType 0, followed by the saved details
        /// with type 1, and the placeholder is selected. The editing controls are enabled only when
        /// the log is not removed and, for chamber log types, the chamber is not dried out.
        /// </summary>
        private void LoadLogDetails(PredictADry.BizLogic.ILog log)
        {
            try
            {
                bool isEnabled = true;

                lstLogDetails.Items.Clear();

                if (log != null)
                {
                    CreateGDColumn(log);
                    CreateOdometerColumn(log);
                    lblLogType.Text = string.Format("{0} " + Application.Current.Resources["rKeyreading"]?.ToString(), GetCurrentDehuName(log));
                    ILogDetails<ILogDetail> logDetails = null;
                    Visibility psycColumnVisible = Visibility.Collapsed;
                    btnDeleteDehu.Visibility = Visibility.Collapsed;
                    tbPsychrometricReadingNotesHeader.Visibility = Visibility.Collapsed;
                    txtComment.Visibility = Visibility.Collapsed;
                    btnSaveBarcode.Visibility = Visibility.Collapsed;
                    Visibility colMeterVisible = Visibility.Collapsed;
                    spDehuChoose.Visibility = Visibility.Collapsed;

                    // Chooses the detail source and extra controls by log type: outside and
                    // unaffected logs read the outside detail table and stay editable; "D" logs
                    // show notes, the activate/deactivate button, the grains-depression and meter
                    // columns, the type chooser and, when no dehu is linked, the type chooser
                    // panel; "A" logs show notes and the grains-depression column.
                    switch (log.LogType.Trim().ToUpper())
                    {
                        case "O": // Outside
                        case "U": // Unaffected
                            logDetails = PADDataManager.DataUtil.ChamberUtil.GetOutsideLogDetail(log.LogId);
                            break;
                        case "D": // Dehus
                            tbPsychrometricReadingNotesHeader.Visibility = Visibility.Visible;
                            txtComment.Visibility = Visibility.Visible;

                            if (log.Active)
                                btnDeleteDehu.Visibility = Visibility.Visible;

                            // The log is kept on the button's Tag for btnDeleteDehu_Click and
                            // FillHistory, even when the button itself stays hidden.
                            btnDeleteDehu.Tag = log;
                            psycColumnVisible = Visibility.Visible;
                            colMeterVisible = Visibility.Visible;

                            cmbLgrType.DataContext = GetLGRTypes();
                            logDetails = PADDataManager.DataUtil.ChamberUtil.GetLogDetail(log.LogId);
                            isEnabled = !CurrentChamber.IsDryoutConfirmed;

                            if (!Utils.IsAssetInstalled)
                                tabItemBarcode.IsEnabled = false;

                            Dehu dehu = GetCurrentDehu(log.LogId);
                            if (dehu == null)
                                spDehuChoose.Visibility = Visibility.Visible;
                            break;
                        case "A": // RAD AMD
                            tbPsychrometricReadingNotesHeader.Visibility = Visibility.Visible;
                            txtComment.Visibility = Visibility.Visible;
                            psycColumnVisible = Visibility.Visible;
                            logDetails = PADDataManager.DataUtil.ChamberUtil.GetLogDetail(log.LogId);
                            isEnabled = !CurrentChamber.IsDryoutConfirmed;
                            break;
                        default:
                            tbPsychrometricReadingNotesHeader.Visibility = Visibility.Visible;
                            txtComment.Visibility = Visibility.Visible;
                            logDetails = PADDataManager.DataUtil.ChamberUtil.GetLogDetail(log.LogId);
                            if (CurrentChamber != null)
                                isEnabled = !CurrentChamber.IsDryoutConfirmed;
                            break;
                    }

                    // Placeholder row that starts a new reading; its detail is not saved yet, so
                    // IsExists stays false until SaveLogDetail runs.
                    LogDetailItem emptyItem = new LogDetailItem();
                    emptyItem.LogDetail = PADDataManager.DataUtil.ChamberUtil.GetNewLogDetail(log);
                    emptyItem.TimeStamp = Application.Current.Resources["rKeyaddnewrecord"] as string;
                    emptyItem.Temparature = "";
                    emptyItem.RelativeHumidity = "";

                    emptyItem.IsGDColumnVisible = psycColumnVisible;
                    emptyItem.IsORColumnVisible = colMeterVisible;
                    emptyItem.LogDetailType = 0;

                    lstLogDetails.Items.Add(emptyItem);

                    foreach (ILogDetail logDetail in logDetails)
                    {
                        LogDetail detail = logDetail as LogDetail;
                        LogDetailItem logDetailItem = new LogDetailItem()
                        {
                            LogDetail = logDetail,
                            TimeStamp = logDetail.TimeStamp,
                            Temparature = logDetail.Temparature.ToString(),
                            RelativeHumidity = logDetail.RelativeHumidity.ToString(),
                            GrainsPerPound = logDetail.GrainsPerPound.ToString(),
                            GrainsDepression = logDetail.GrainsDepression.ToString(),
                            Note = logDetail.LatestComment,
                            IsGDColumnVisible = psycColumnVisible,
                            IsORColumnVisible = colMeterVisible,
                            LogDetailType = 1
                        };
                        if (detail != null)
                            logDetailItem.MeterReading = detail.OdometerReading;
                        // Notes are shown only for "D", "I" and "A" logs; rows of other types show
                        // no note.
                        if (!log.LogType.Trim().ToUpper().Equals("D") && !log.LogType.Trim().ToUpper().Equals("I") && !log.LogType.Trim().ToUpper().Equals("A"))
                            logDetailItem.Note = string.Empty;

                        lstLogDetails.Items.Add(logDetailItem);
                    }
                }

                if(lstLogDetails.Items.Count > 0)
                    lstLogDetails.SelectedItem = lstLogDetails.Items[0];

                // A removed log offers activation, any other log deactivation; the text is used as
                // the button content.
                string tooltip = Application.Current.Resources["rKeyactivatedehu"] as string;
                if (!log.IsRemoved)
                    tooltip = Application.Current.Resources["rKeydeactivatedehu"] as string;

                bool isEditable = !log.IsRemoved && isEnabled;
                txtTemparature.IsEnabled = isEditable;
                txtRH.IsEnabled = isEditable;
                btnSaveReading.IsEnabled = isEditable;
                btnDeleteReading.IsEnabled = isEditable;
                tcOdometerReading.IsEnabled = isEditable;
                btnSaveOdometerReading.IsEnabled = isEditable;
                btnSaveBarcode.IsEnabled = isEditable;
                btnDeleteDehu.Content = tooltip;
                tbitemMeterReading.IsEnabled = isEditable;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// Builds the tab caption for a log. For "D" logs with a linked dehu, a non-empty label
        /// replaces the log name and the model name is appended in brackets: log "Dehu 1" with
        /// label "North" and model "X" gives "North [X]", without a label "Dehu 1 [X]". Failures
        /// return what was built so far.
        /// </summary>
        string GetCurrentDehuName(ILog log)
        {
            string name = "";
            try
            {
                name = log.LogName;
                if (log.LogType.Trim().ToUpper().Equals("D"))
                {
                    Dehu dehu = GetCurrentDehu(log.LogId);
                    if (dehu != null)
                    {
                        if (!string.IsNullOrEmpty(dehu.DehuLabel))
                            name = dehu.DehuLabel;
                        name = name + " [" + dehu.DehumidifierName + "]";
                    }
                }
            }
            catch { }
            return name;
        }

        /// <summary>
        /// Returns the most recent dehu record for the log, or null when it does not exist or the
        /// lookup fails.
        /// </summary>
        Dehu GetCurrentDehu(string parentId)
        {
            try
            {
                Dehu dehu = PADDataManager.DataUtil.ChamberUtil.GetLatestDehu(parentId);
                if (dehu != null && dehu.IsExists)
                    return dehu;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Shows the grains-depression header for "D" and "A" logs only; the column is hidden first
        /// so every other type leaves it hidden.
        /// </summary>
        private void CreateGDColumn(ILog log)
        {
            try
            {
                lstLogDetails_ColumnHeaderGD.Visibility = Visibility.Collapsed;

                switch (log.LogType.Trim().ToUpper())
                {
                    case "D":
                    case "A":
                        lstLogDetails_ColumnHeaderGD.Visibility = Visibility.Visible;
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows the odometer header only for "D" logs, hiding it first for all others.
        /// </summary>
        private void CreateOdometerColumn(ILog log)
        {
            try
            {
                lstLogDetails_ColumnHeaderOdometerReading.Visibility = Visibility.Collapsed;

                switch (log.LogType.Trim().ToUpper())
                {
                    case "D":
                        lstLogDetails_ColumnHeaderOdometerReading.Visibility = Visibility.Visible;
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Creates the colour set on first read so the combo always has a list to bind to.
        /// </summary>
        public DryChamberColors DryChamberColor
        {
            get
            {
                _dryChamberColor = _dryChamberColor ?? new DryChamberColors();
                return _dryChamberColor;
            }
            set
            {
                _dryChamberColor = value;
            }
        }


        /// <summary>
        /// Opens the chamber popup in edit mode, prefilled with name, description and colour; the
        /// header places the resource text first and the name in parentheses, followed by a colon.
        /// </summary>
        private void EditDehu(string chamberId, string name,string description, ColorElement chambercolor)
        {
            try
            {
                cmbColor.DataContext = DryChamberColor.ColorList;
                txtDryingChamberName.Text = name;
                txtDescription.Text = description;
                cmbColor.SelectedItem = chambercolor;
                DryingChamberMode = CON_DRYINGCHAMBER_MODE_EDIT;

                pupAddDehu.IsOpen = true;
                txtHeaderDryingChamber.Text = string.Format("{1}({0}):", name, Application.Current.Resources["rKeyeditdehumidifier"] as string);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// After the user confirms, adds a dehu log to the current chamber, rebuilds the log tabs
        /// and selects the new log by id.
        /// </summary>
        private void AddNewDehu()
        {
            try
            {
                if (CurrentChamber != null && wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydehuaddconfirm"] as string, WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Question,DialogStyle.Normal).Value)
                {
                    ILog log = PADDataManager.DataUtil.ChamberUtil.AddDehu(CurrentChamberId);
                    if (log != null)
                    {
                        CreateLogTabs();
                        SelectDefaultLog(log.LogId);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
        }

        /// <summary>
        /// Prepares the popup for a new chamber with a numbered default name made of "Drying
        /// Chamber" and one more than the current chamber count, with no space: two existing
        /// chambers give "Drying Chamber3".
        /// </summary>
        public void AddDryingChamber()
        {
            try
            {
                cmbColor.DataContext = DryChamberColor.ColorList;
                int index = PADDataManager.DataUtil.ChamberUtil.GetChambers(LossId).Count + 1;
                string dcname = "Drying Chamber" + index.ToString();
                txtDryingChamberName.Text = dcname;
                txtDescription.Text = "";
                cmbColor.SelectedItem = null;

                pupAddDehu.IsOpen = true;
                txtHeaderDryingChamber.Text = Application.Current.Resources["rKeyaddnewdehumidifier"] as string;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Scans lstDehuSteps in order and selects the first item whose log id matches; items whose
        /// Tag is not an ILog are skipped.
        /// </summary>
        private void SelectDefaultLog(string logId)
        {
            try
            {
                if (lstDehuSteps.Items.Count > 0)
                {
                    int index = 0;
                    while (index < lstDehuSteps.Items.Count)
                    {
                        try
                        {
                            ILog log = (ILog)((ListBoxItem)lstDehuSteps.Items[index]).Tag;
                            if (log.LogId.Equals(logId))
                            {
                                lstDehuSteps.SelectedItem = lstDehuSteps.Items[index];
                                break;
                            }
                        }
                        catch { }
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Records the clicked item as SelectedLog, reloads its readings and fills the label box;
        /// when the log has no linked dehu the label box keeps its previous text, because the
        /// exception is caught.
        /// </summary>
        private void OnLogClick(ListBoxItem listBoxItem)
        {
            try
            {
                SelectedLog = listBoxItem;
                ILog log = (ILog)listBoxItem.Tag;
                LoadLogDetails(log);
                Dehu dehu = GetCurrentDehu(log.LogId);
                txtDehuLabel.Text = dehu.DehuLabel;
            }
            catch { }
        }
        /// <summary>
        /// For "D" logs with a linked dehu, stamps the selected detail with the dehu id and
        /// reading. While the dehu's start reading is 0, a different reading becomes the start
        /// reading; otherwise a reading that differs from the end reading becomes the new end
        /// reading. Either change is saved before the workflow update.
        /// </summary>
        private void SetCurrentDehuInfo()
        {
            try
            {
                ILog log = CurrentLog;
                if (log.LogType.Trim().ToUpper().Equals("D"))
                {
                    Dehu dehu = GetCurrentDehu(log.LogId);
                    if (dehu != null)
                    {
                        ILogDetail detail = CurrentLogDetail;
                        detail.DehuId = dehu.Id;
                        detail.DehuReading = CurrentDehuReading;

                        float reading = CurrentDehuReading;

                        if (dehu.StartReading.Equals(0) && !reading.Equals(dehu.StartReading))
                        {
                            dehu.StartReading = reading;
                            dehu.Save();
                        }
                        else if (!reading.Equals(dehu.EndReading))
                        {
                            dehu.EndReading = reading;
                            dehu.Save();
                        }
                        OnUpdateWorkflowStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Runs the stored validation for an already saved reading. Each returned row becomes an
        /// instruction, and the Valid_Type values are joined with commas, so types "a" and "b" give
        /// "a,b". When data alerts are off, the user must accept the exceptions with a note;
        /// otherwise the reading is rejected.
        /// </summary>
        private bool ValidateCurrentReading(ILogDetail logDetail, bool isNewEntry, double temparature, double relativeHumidity, string currentComment)
        {
            try
            {
                if (logDetail != null && CurrentLog != null)
                {
                    DataTable exceptions = PADDataManager.DataUtil.ExceptionUtils.ValidatePsychrometricReading(Loss.GlobalId, logDetail.LogDetailId, CurrentChamber.ChamberId, CurrentLog.LogType);
                    ObservableCollection<InstructionObject> instructions = null;
                    StringBuilder sbValidationTypes = null;

                    foreach (DataRow row in exceptions.Rows)
                    {
                        instructions = instructions ?? new ObservableCollection<InstructionObject>();
                        sbValidationTypes = sbValidationTypes ?? new StringBuilder();

                        InstructionObject instruction = new InstructionObject()
                        {
                            Text = DataBlock.GetRowValue(row, "ErrorMessage"),
                            Value = DataBlock.GetRowValue(row, "Valid_Type")
                        };

                        if (sbValidationTypes.Length > 0)
                        {
                            sbValidationTypes.Append(",");
                            sbValidationTypes.Append(DataBlock.GetRowValue(row, "Valid_Type"));
                        }
                        else
                            sbValidationTypes.Append(DataBlock.GetRowValue(row, "Valid_Type"));

                        instructions.Add(instruction);
                    }

                    if (instructions != null)
                    {
                        // When data alerts are on, the exceptions are not shown here and the
                        // reading is accepted.
                        bool showDataAlerts = PredictADry.BizLogic.DataManager.ShowDataAlerts;
                        if (!showDataAlerts)
                        {
                            wndMessageBox wnd = wndMessageBox.Instance;
                            wnd.Instructions = instructions;
                            if (!string.IsNullOrEmpty(currentComment)) wnd.Notes = currentComment;
                            try
                            {
                                // Note macros come from the loss's franchise when available,
                                // otherwise from the user's franchise list; a failure only leaves
                                // the dialog without macros.
                                string _franId = UserData.FranListForQuery;
                                try
                                {
                                    _franId = Loss.FranId;
                                }
                                catch { }
                                NotesModel _notes = new NotesModel("LOSS_ALERTNOTE", _franId, PADDataManager.DataUtil);
                                Dictionary<string, string> _macros = new Dictionary<string, string>();
                                foreach (NoteMacro macro in _notes.Macros)
                                    _macros.Add(macro.NoteName, macro.NoteDescription);

                                wnd.NoteMacros = _macros;
                            }
                            catch { }

                            bool? hasStartedConfirmed = wnd.ShowDialog(this,
                                Application.Current.Resources["rKeyexceptioninfo"] as string,
                                WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Hand, DialogStyle.Custom);

                            // Accepting with a note stores it as a comment tagged with the
                            // validation types; the method then reports whether that comment was
                            // saved.
                            if (hasStartedConfirmed == true && wnd.Notes.Length > 0)
                            {
                                Comment comment = PADDataManager.DataUtil.CommonDataUtils.AddComment(logDetail.LogDetailId, sbValidationTypes.ToString(), Loss.GlobalId, wnd.Notes);
                                return comment.IsExists;
                            }

                            wndMessageBox.Instance.ShowMessage(this, Application.Current.Resources["rKeyunacceptedreading"] as string);
                            // Rejection resaves the detail with the values captured before the
                            // edit: a new entry gets Active false and disappears from the list,
                            // while an existing one is restored to its previous temperature and
                            // humidity.
                            SaveLogDetail(logDetail, temparature, relativeHumidity, !isNewEntry);
                            return false;
                        }
                        if (!string.IsNullOrEmpty(currentComment)) SaveComment(logDetail);
                        return true;
                    }

                    if (!string.IsNullOrEmpty(currentComment)) SaveComment(logDetail);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }

        /// <summary>
        /// Only "I" logs trigger the recalculation of the latest dehu and HVAC grains depression at
        /// the saved reading's timestamp.
        /// </summary>
        private void UpdateAssociatedReadings()
        {
            try
            {
                if (CurrentLog.LogType.Trim().ToUpper().Equals("I"))
                {
                    LogDetails.UpdateLatestDehuAndHVACGrainsDepression(Loss.GlobalId, CurrentChamberId, CurrentLogDetail.GetTimeStamp(), PADDataManager.DataUtil.DBFactory);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Selects the row whose detail id matches; if several match, the last one wins, and rows
        /// that fail to compare are skipped.
        /// </summary>
        private void SelectLogDetail(string logDetailId)
        {
            try
            {
                foreach (LogDetailItem item in lstLogDetails.Items)
                {
                    try
                    {
                        ILogDetail logDetail = item.LogDetail;
                        if (logDetail.LogDetailId.Equals(logDetailId))
                        {
                            lstLogDetails.SelectedItem = item;
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Deletes a saved reading by marking its detail inactive and removing its odometer
        /// reading, then reloads the log. The placeholder row is ignored because its detail does
        /// not exist, and alerts are refreshed in the finally block whatever happens.
        /// </summary>
        private void btnDeleteReading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    ILogDetail detail = CurrentLogDetail;
                    if (detail != null && detail.IsExists)
                    {
                        bool? delConfirmed = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyreadingconfirm"] as string, WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Question,DialogStyle.Normal);
                        if (delConfirmed == true)
                        {
                            detail.Active = false;
                            detail.Save();
                            PADDataManager.DataUtil.ChamberUtil.RemoveOdometerReading(detail.LogDetailId);
                            OnLogClick(SelectedLog);
                            OnUpdateWorkflowStatus();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
            finally
            {
                PopulateExceptions();
            }
        }

       
        /// <summary>
        /// Toggles the log between active and removed after confirmation, applies the same toggle
        /// to its floor-plan object, rebuilds the log tabs and rechecks the AHAM warning; the
        /// prompt wording follows the same rule as the button text in LoadLogDetails.
        /// </summary>
        private void btnDeleteDehu_Click(object sender, RoutedEventArgs e)
        {
            Button btnDeleteDehuTmp = sender as Button;
            try
            {
                Log log = btnDeleteDehuTmp.Tag as Log;
                string message = Application.Current.Resources["rKeyactivatedehu"] as string;
                if (!log.IsRemoved)
                    message = Application.Current.Resources["rKeydeactivatedehu"] as string;
                bool? delConfirmed = wndMessageBox.Instance.ShowDialog(this, string.Format(Application.Current.Resources["rKeyactdeactdehu"] as string, log.LogName, message), WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Question,DialogStyle.Normal);
                if (delConfirmed == true)
                {
                    log.ActivateOrDeactivate();

                    FloorPlannerDataUtil.ActivateOrDeActivateFloorObject(log.LogId, PADDataManager.DataUtil.DBFactory);
                    btnDeleteDehu.Visibility = Visibility.Collapsed;
                    CreateLogTabs();
                    SetAhamValidationMessage();
                    OnUpdateWorkflowStatus();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Resets the editor to "0" values with a read-only empty comment and a blank
        /// CurrentReading snapshot. For a saved row it loads the row's values, comment and odometer
        /// reading, enables delete only for an active log, and snapshots the fields through
        /// LoadReading so the next save can compare against them.
        /// </summary>
        private void ResetPsychrometricReadingsControls()
        {
            try
            {
                tcOdometerReading.Message = "0";
                txtTemparature.Message = "0";
                txtRH.Message = "0";
                btnDeleteReading.IsEnabled = false;

                txtComment.IsReadOnly = true;
                txtComment.Text = string.Empty;
                LogDetailItem item = CurrentLogDetailItem;
                ILog log = CurrentLog;

                CurrentReading = new Reading();
                if (item != null && item.LogDetail.IsExists)
                {
                    txtTemparature.Message = item.Temparature.Trim();
                    txtRH.Message = item.RelativeHumidity.Trim();

                    btnDeleteReading.IsEnabled = log.Active;
                    txtComment.Visibility = Visibility.Visible;
                    txtComment.IsReadOnly = false;
                    
                    txtComment.Text = item.LogDetail.LatestComment;

                    LogDetail detail = item.LogDetail as LogDetail;
                    if (detail != null)
                        tcOdometerReading.Message = detail.OdometerReading;
                   
                    LoadReading();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

        }

        /// <summary>
        /// Every field of the local struct is assigned before it is copied, which C# requires for
        /// an unassigned struct variable.
        /// </summary>
        private void LoadReading()
        {
            Reading reading;
            reading.barcode = txtBarCode.Text;
            reading.comment = txtComment.Text;
            reading.temperature = txtTemparature.Message;
            reading.rh = txtRH.Message;
            reading.reading = tcOdometerReading.Message;

            CurrentReading = reading;
        }

        /// <summary>
        /// Closes the comment popup and shows the chamber warning only when the chamber has an AHAM
        /// validation message and is not dried out; with no chamber the exception is swallowed and
        /// the warning stays hidden.
        /// </summary>
        private void SetAhamValidationMessage()
        {
            try
            {
                pupAddComment.IsOpen = false;
                spDryingChamberWarningInfo.Visibility = Visibility.Collapsed;
                string tempMessage = CurrentChamber.AhamValidationMessage;
                if (!string.IsNullOrEmpty(tempMessage) && !CurrentChamber.IsDryoutConfirmed)
                {
                    spDryingChamberWarningInfo.Visibility = Visibility.Visible;
                }
            }
            catch { }
        }
        /// <summary>
        /// Opening the psychrometric step refreshes the warning, shows the readings panel and
        /// rebuilds the log tabs.
        /// </summary>
        private void lstSubFlow_PsychrometricLogs_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                SetAhamValidationMessage();
                ShowPanel(dpPsychrometricReading);
                ResetPsychrometricLogPanel();
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the chamber's log tabs with captions from GetCurrentDehuName; the finally block
        /// selects the first tab even after a failure or when no chamber is selected.
        /// </summary>
        private void CreateLogTabs()
        {
            try
            {
                lstPsychrometricSteps.Items.Clear();

                if (CurrentChamber != null)
                {
                    Logs logs = PADDataManager.DataUtil.ChamberUtil.GetChamberLogs(CurrentChamberId);
                    foreach (Log log in logs)
                    {
                        string logName = GetCurrentDehuName(log);
                        AddToLogToolBar(logName, log, false);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                SelectDefaultLog();
            }
        }

        /// <summary>
        /// Selects the first tab when any exist.
        /// </summary>
        private void SelectDefaultLog()
        {
            try
            {
                if (lstPsychrometricSteps.Items.Count > 0)
                    lstPsychrometricSteps.SelectedItem = lstPsychrometricSteps.Items[0];
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Rebuilds the tabs like CreateLogTabs, but selects the tab whose log id matches selectLog
        /// instead of the first.
        /// </summary>
        private void CreateAndSelectLog(PredictADry.BizLogic.ILog selectLog)
        {
            try
            {
                lstPsychrometricSteps.Items.Clear();

                if (CurrentChamber != null)
                {
                    Logs logs = PADDataManager.DataUtil.ChamberUtil.GetChamberLogs(CurrentChamberId);
                    foreach (ILog log in logs)
                    {
                        string logName = GetCurrentDehuName(log);
                        AddToLogToolBar(logName, log, (selectLog.LogId.Equals(log.LogId)));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Shows the log tabs, resets the editor and rebuilds the tabs for the current chamber.
        /// </summary>
        private void ResetPsychrometricLogPanel()
        {
            try
            {
                lstPsychrometricSteps.Visibility = Visibility.Visible;
                ResetPsychrometricReadingsControls();
                CreateLogTabs();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each tab stores its log in Tag, which CurrentLog and the selection handlers read back;
        /// removed logs are drawn with the SoftBlackBrush8 brush.
        /// </summary>
        private void AddToLogToolBar(string logName, ILog log, bool doSelect)
        {
            try
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = logName;

                if (log.IsRemoved)
                    lbi.Foreground = Resources["SoftBlackBrush8"] as Brush;
                lbi.Tag = log;
                lstPsychrometricSteps.Items.Add(lbi);
                lbi.IsSelected = doSelect;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the newly selected log's readings; delete starts disabled until a saved row is
        /// chosen.
        /// </summary>
        private void onLog_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox listBox = sender as ListBox;
                ListBoxItem lbi = listBox.SelectedItem as ListBoxItem;
                OnLogClick(lbi);
                btnDeleteReading.IsEnabled = false;
            }
            catch { }
        }

        /// <summary>
        /// Shows the lowest and highest odometer values stored for the selected reading;
        /// btnSaveOdometerReading_Click rejects values below the highest one.
        /// </summary>
        private void ShowOdometerValueRange()
        {
            LogDetailItem item = CurrentLogDetailItem;
            if (item != null)
            {
                OdometerRange range = PADDataManager.DataUtil.ChamberUtil.GetOdometerRange(item.LogDetail.LogDetailId);
                tbOdometerInitialReading.Text = range.MinValue.ToString();
                tbOdometerCurrentReading.Text = range.MaxValue.ToString();
            }
        }

        /// <summary>
        /// An active save writes the values, saves the detail, marks it existing and recomputes the
        /// derived psychrometric values at its timestamp. An inactive save only stores the
        /// deactivated state. The workflow update is raised in both cases.
        /// </summary>
        private void SaveLogDetail(ILogDetail logDetail, double temparature, double relativeHumidity, bool active)
        {
            logDetail.Active = active;
            if (active)
            {
                logDetail.Temparature = temparature;
                logDetail.RelativeHumidity = relativeHumidity;
                logDetail.Save();
                logDetail.IsExists = true;
                DateTime timeStamp = logDetail.GetTimeStamp();
                ChamberUtil.SetPsychrometricReadingValues(LossId, CurrentLog, logDetail, timeStamp, PADDataManager.DataUtil.DBFactory);
            }
            else
            {
                logDetail.Save();
                logDetail.IsExists = true;
            }
            OnUpdateWorkflowStatus();
        }        
        /// <summary>
        /// Saves only what changed since the snapshot. The old temperature and humidity are read
        /// before the new values are written so that a rejected validation can restore them, and
        /// validation runs after the save because it checks the stored detail. Meter reading and
        /// barcode follow, then the log is reloaded and the saved row selected again.
        /// </summary>
        private void btnSaveReading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CurrentLog != null && ValidateReading())
                {
                    ChangeCase changes = CurrentReading.GetChanges(txtTemparature.Message, txtRH.Message, tcOdometerReading.Message, txtBarCode.Text, txtComment.Text);
                    // The warning is only informational; the method goes on, and with no change
                    // flags nothing below is saved.
                    if (changes == ChangeCase.NONE)
                        OnInvokeMessage("Data not saved", MessageSensitivity.WARNING);
                    ILogDetail logDetail = CurrentLogDetail;
                    if (logDetail != null)
                    {
                        double temperature = logDetail.Temparature;
                        double relativeHumidity = logDetail.RelativeHumidity;
                        bool isNewEntry = !logDetail.IsExists;

                        SetCurrentDehuInfo();

                        // Tests single bits of the flags value, so a temperature change together
                        // with a comment change, READING|COMMENT, takes this branch and passes the
                        // comment on to validation.
                        if ((changes & ChangeCase.READING) == ChangeCase.READING)
                        {
                            SaveLogDetail(logDetail, Temparature, RelativeHumidity, true);
                            string cmt = string.Empty;

                            if ((changes & ChangeCase.COMMENT) == ChangeCase.COMMENT)
                                cmt = txtComment.Text;

                            ValidateCurrentReading(logDetail, isNewEntry, temperature, relativeHumidity, cmt);
                            UpdateAssociatedReadings();
                        }
                        else if ((changes & ChangeCase.COMMENT) == ChangeCase.COMMENT)
                            SaveComment(logDetail);

                        // Reuses the odometer button handler, including its check against the
                        // highest stored value.
                        if ((changes & ChangeCase.METERREADING) == ChangeCase.METERREADING)
                            btnSaveOdometerReading_Click(sender, e);

                        if ((changes & ChangeCase.BARCODE) == ChangeCase.BARCODE)
                            SaveBarCode();

                        OnLogClick(SelectedLog);
                        SelectLogDetail(logDetail.LogDetailId);

                        btnDeleteReading.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
            finally
            {
                PopulateExceptions();
            }
        }

        /// <summary>
        /// Updates the text of the latest existing comment for the detail and mirrors it in the
        /// row; when no comment exists, nothing is created.
        /// </summary>
        private void SaveComment(ILogDetail detail)
        {
            Comment comment = PADDataManager.DataUtil.CommonDataUtils.GetLatestCommentItem(detail.LogDetailId);
            if (comment != null && comment.IsExists)
            {
                comment.CommentText = txtComment.Text;
                comment.Save();
                CurrentLogDetailItem.Note = comment.CommentText;
            }
        }
        /// <summary>
        /// Index 0 is the placeholder row, so delete is enabled only for saved rows at index 1 or
        /// above.
        /// </summary>
        private void lstLogDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetPsychrometricReadingsControls();

            bool isItemSelected = lstLogDetails.SelectedIndex >= 1;
            btnDeleteReading.IsEnabled = isItemSelected;
            
            ShowOdometerValueRange();
        }
        #region =========Outside Logs==========
        /// <summary>
        /// Switches to outside/unaffected readings: hides the chamber sub-steps and chamber info,
        /// builds the outside log tabs and swaps which radio is enabled, so only the other view can
        /// be chosen.
        /// </summary>
        private void radFlowOutsideUnaffectedReadings_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowPanel(dpPsychrometricReading);
                ResetPsychrometricReadingsControls();
                lstSubFlow.Visibility = Visibility.Collapsed;
                lstDehuSteps.Visibility = Visibility.Visible;
                lstPsychrometricSteps.Visibility = Visibility.Collapsed;
                CreateOutsideLogTabs();
                spDryingChamberInfo.Visibility = Visibility.Collapsed;

                tbInstruction.Text = Application.Current.Resources["rKeynotedryingchamberou"] as string;
                btnDeleteReading.IsEnabled = false;

                radFlowDryingChambers.IsEnabled = true;
                radFlowOutsideUnaffectedReadings.IsEnabled = false;

                spDryingChamberWarningInfo.Visibility = Visibility.Collapsed;
            }
            catch { }
        }

        /// <summary>
        /// Lists the loss's outside logs with duplicates removed by DehuStepComparer's equality;
        /// the finally block selects the first one even after a failure.
        /// </summary>
        private void CreateOutsideLogTabs()
        {
            try
            {
                lstDehuSteps.Items.Clear();

                OutsideLogs logs = PADDataManager.DataUtil.ChamberUtil.GetOutsideLogs(Loss.GlobalId);
                DehuStepComparer cmprObj = new DehuStepComparer();
                foreach (OutsideLog log in logs.Distinct(cmprObj))
                {
                    ListBoxItem lbi = new ListBoxItem();
                    lbi.Content = log.LogName;
                    lbi.Tag = log;
                    lstDehuSteps.Items.Add(lbi);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                SelectDefaultOutsideLog();
            }
        }

        /// <summary>
        /// Selects the first outside log when any exist.
        /// </summary>
        private void SelectDefaultOutsideLog()
        {
            try
            {
                if (lstDehuSteps.Items.Count > 0)
                    lstDehuSteps.SelectedItem = lstDehuSteps.Items[0];
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion
        #endregion

        #region =========DryingChamber============
        /// <summary>
        /// Chamber selected in the chamber list, or null when none is selected or the cast fails.
        /// </summary>
        private Chamber CurrentChamber
        {
            get
            {
                try
                {
                    if (lstDringChambers.SelectedIndex >= 0)
                        return (Chamber)lstDringChambers.SelectedItem;
                }
                catch { }
                return null;
            }
        }
        /// <summary>
        /// Empty string when no chamber is selected, so chamber queries run with an empty id
        /// instead of throwing.
        /// </summary>
        private string CurrentChamberId
        {
            get
            {
                if (CurrentChamber != null)
                    return CurrentChamber.ChamberId;
                else
                    return "";
            }
        }
        /// <summary>
        /// Opening the chamber step reloads the chambers while keeping the current selection.
        /// </summary>
        private void lstSubFlow_DryingChamber_Selected(object sender, RoutedEventArgs e)
        {
            PopulateDryingChambersInfo();
        }

        /// <summary>
        /// Switches to the chamber view, opens the chamber step and swaps which radio is enabled;
        /// the dryout button shows only for a selected chamber that is not dried out.
        /// </summary>
        private void radFlowDryingChambers_Checked(object sender, RoutedEventArgs e)
        {
            lstDehuSteps.Visibility = Visibility.Collapsed;
            lstSubFlow.Visibility = Visibility.Visible;
            tbInstruction.Text = Application.Current.Resources["rKeynotedryingchamber"] as string;
            SelectDryingChamberTab();
            btnDeleteReading.IsEnabled = false;
            spDryingChamberInfo.Visibility = Visibility.Visible;
            radFlowOutsideUnaffectedReadings.IsEnabled = true;
            radFlowDryingChambers.IsEnabled = false;

            DoChangeVisibility(CurrentChamber != null && !CurrentChamber.IsDryoutConfirmed);
            SetAhamValidationMessage();
        }



        /// <summary>
        /// Hidden rather than Collapsed keeps the button's layout space while it is not shown.
        /// </summary>
        private void DoChangeVisibility(bool isVisible)
        {
            if (isVisible)
                btnDryoutChamber.Visibility = Visibility.Visible;
            else
                btnDryoutChamber.Visibility = Visibility.Hidden;
        }
        private void SelectDryingChamberTab()
        {
            try
            {
                lstSubFlow_DryingChamber.IsSelected = true;
                PopulateDryingChambersInfo();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Shows the rooms panel and reloads the chambers, reselecting the current chamber by id
        /// when there is one.
        /// </summary>
        private void PopulateDryingChambersInfo()
        {
            try
            {
                ShowPanel(dpDryingChamberAreas);
                string chamberId = "";
                if (CurrentChamber != null)
                    chamberId = CurrentChamber.ChamberId;
                PopulateDryingChambers(chamberId);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Reloads the loss's chambers and reselects the one matching currentChamberId, falling
        /// back to the first. With no chambers a message replaces the list and the log tabs are
        /// cleared. The finally block resets the panel even after a failure.
        /// </summary>
        private void PopulateDryingChambers(string currentChamberId)
        {
            try
            {
                try
                {
                    tbCurrentChamberStatus.Text = "";
                    lstDringChambers.Items.Clear();

                    Chambers chambers = PADDataManager.DataUtil.ChamberUtil.GetChambers(Loss.GlobalId);
                    Chamber currentChamber = null;
                    foreach (Chamber chamber in chambers)
                    {
                        if (chamber.ChamberId.Equals(currentChamberId))
                            currentChamber = chamber;
                        lstDringChambers.Items.Add(chamber);
                    }

                    if (lstDringChambers.Items.Count > 0)
                    {
                        lstDringChambers.Visibility = Visibility.Visible;
                        tbDryingChamberMessage.Visibility = Visibility.Collapsed;
                        if (currentChamber != null)
                            lstDringChambers.SelectedItem = currentChamber;
                        else
                            lstDringChambers.SelectedItem = lstDringChambers.Items[0];
                    }
                    else
                    {
                        lstDringChambers.Visibility = Visibility.Collapsed;
                        tbDryingChamberMessage.Visibility = Visibility.Visible;
                        CreateLogTabs();
                    }
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
            finally
            {
                ResetDryingChamberPanel();
            }
        }

        /// <summary>
        /// Enables the chamber buttons and sub-steps only while a chamber is selected, then reloads
        /// its rooms.
        /// </summary>
        private void ResetDryingChamberPanel()
        {
            try
            {
                bool chamberSelected = lstDringChambers.SelectedIndex >= 0;
                btnDeleteDryingChamber.IsEnabled = chamberSelected;
                btnEditDryingChamber.IsEnabled = chamberSelected;
                lstSubFlow_AddDehu.IsEnabled = chamberSelected;
                lstSubFlow_DehuRecomendation.IsEnabled = chamberSelected;
                lstSubFlow_PsychrometricLogs.IsEnabled = chamberSelected;
                LoadChamberAreas();
            }
            catch { }
        }

        /// <summary>
        /// Lists the selected chamber's rooms, locking room editing once dryout is confirmed. The
        /// finally block adds a "Room(s) not found." placeholder and hides delete whenever the list
        /// ends up empty, including after a failure.
        /// </summary>
        private void LoadChamberAreas()
        {
            try
            {
                lstDryingChamberAreas.Items.Clear();
                btnAddRooms.IsEnabled = false;
                btnDeleteRooms.Visibility = Visibility.Visible;
                if (CurrentChamber != null)
                {
                    btnAddRooms.IsEnabled = !IsCurrentChamberDriedOutConfirmed;
                    lstDryingChamberAreas.IsEnabled = !IsCurrentChamberDriedOutConfirmed;
                    ChamberAreas areas = PADDataManager.DataUtil.ChamberUtil.GetChamberAreas(CurrentChamberId);
                    foreach (ChamberArea area in areas)
                        lstDryingChamberAreas.Items.Add(area);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
            finally
            {
                if (lstDryingChamberAreas.Items.Count.Equals(0))
                {
                    ListBoxItem lbi = new ListBoxItem();
                    lbi.Content = "Room(s) not found.";
                    lstDryingChamberAreas.Items.Add(lbi);
                    btnDeleteRooms.Visibility = Visibility.Hidden;
                }
            }
        }

        #region ========Drying Chamber Repeater Event========
        /// <summary>
        /// On a new chamber selection, updates the captions, loads the chamber's rooms, dryout
        /// state and status, and shows the dryout button only for a chamber that is not dried out.
        /// </summary>
        private void lstDringChambers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetDryingChamberName();
            OnDryingChamerSelected();
            btnDeleteReading.IsEnabled = false;
            DoChangeVisibility(CurrentChamber != null && !CurrentChamber.IsDryoutConfirmed);
        }

        /// <summary>
        /// Shows the chamber name in the headers of the readings, recommendation and
        /// add-dehumidifier panels.
        /// </summary>
        private void SetDryingChamberName()
        {
            if (CurrentChamber != null)
            {
                tbSelectedDryingChamberPsychrometricReading.Text = string.Format("Current DC : {0}", CurrentChamber.ChamberName);
                tbSelectedDryingChamberRecommendation.Text = string.Format("Current DC : {0}", CurrentChamber.ChamberName);
                tbSelectedDryingChamberAddDehus.Text = CurrentChamber.ChamberName;
            }
        }

        /// <summary>
        /// Resets ChamberUtil.Chambers and moves its current row to the selected chamber, which
        /// btnDeleteRooms_Click reads for the chamber GUID, then loads rooms, dryout state and the
        /// current dehumidifier text, refreshing alerts in the finally block.
        /// </summary>
        private void OnDryingChamerSelected()
        {
            try
            {
                tbCurrentChamberStatus.Text = "";
                if (CurrentChamber != null)
                {
                    PADDataManager.DataUtil.ChamberUtil.Chambers = null;
                    PADDataManager.DataUtil.ChamberUtil.Chambers.SetCurrentRow(CurrentChamberId);
                    LoadChamberAreas();
                    SetDryoutConfirmation();
                    tbCurrentChamberStatus.Text = PADDataManager.DataUtil.ChamberUtil.GetCurrentDehumidifierName(CurrentChamberId);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                wndMessageBox.Instance.ShowError(this, ex.Message);
            }
            finally
            {
                PopulateExceptions();
            }
        }

        /// <summary>
        /// Locks room, calculator and dehu editing while dryout is confirmed. The date text is
        /// always filled but shown only when confirmed, and the warning panel is hidden in that
        /// state.
        /// </summary>
        private void SetDryoutConfirmation()
        {
            bool value = CurrentChamber.IsDryoutConfirmed;
            btnDryoutChamber.IsChecked = value;
            btnAddRooms.IsEnabled = !value;
            btnDeleteRooms.IsEnabled = !value;
            lstDryingChamberAreas.IsEnabled = !value;
            gbPintsCalculator.IsEnabled = !value;
            btnDeleteDehu.IsEnabled = !value;
            spDryingChamberWarningInfo.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            DoChangeVisibility(!CurrentChamber.IsDryoutConfirmed);

            if (value)
                tbDryoutDate.Visibility = Visibility.Visible;
            else
                tbDryoutDate.Visibility = Visibility.Collapsed;

            tbDryoutDate.Text = string.Format("Dryout confirmed on : {0}", CurrentChamber.DryoutTimestamp);
        }



        #endregion
        /// <summary>
        /// Holds CON_DRYINGCHAMBER_MODE_ADD or CON_DRYINGCHAMBER_MODE_EDIT while the chamber popup
        /// is open; closing the popup clears it.
        /// </summary>
        private string DryingChamberMode { get; set; }

        /// <summary>
        /// A click on the grid closes the chamber popup.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pupAddDehu.IsOpen = false;
        }


        /// <summary>
        /// Cancels the chamber popup and the room picker and clears the mode.
        /// </summary>
        private void btnCloseDryingChamber_Click(object sender, RoutedEventArgs e)
        {
            DryingChamberMode = "";
            pupAddDehu.IsOpen = false;
            pupAddArea.IsOpen = false;
        }

        /// <summary>
        /// Edit mode saves under the current chamber id; any other mode saves with an empty id,
        /// which creates a chamber. On success the list is reloaded with the returned id selected,
        /// and a new chamber goes straight to the room picker with its available areas loaded.
        /// </summary>
        private void btnSaveDryingChamber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string chamberid = string.Empty;

                bool isEditMode = false;
                if (DryingChamberMode == CON_DRYINGCHAMBER_MODE_EDIT)
                {
                    chamberid = CurrentChamberId;
                    isEditMode = true;
                }

                ReturnMessage<string> results = SaveDryingChamber(chamberid);
                if (!results.Status)
                    OnInvokeMessage(results.TextMessage, MessageSensitivity.LOW);
                else
                {
                    chamberid = results.ReturnValue.ToString();
                    pupAddDehu.IsOpen = false;

                    //This will trigger the repeaters to be loaded.
                    PopulateDryingChambers(chamberid);

                    if (!isEditMode)
                        LoadAvailableAreas();
                    pupAddArea.IsOpen = !isEditMode;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex, MessageSensitivity.LOW);
            }
        }
        /// <summary>
        /// Uses white when no colour is chosen, converts the WPF colour through
        /// DryChamberColor.GetColor and saves under the loss's number and GUID; the workflow update
        /// is raised even when the save fails.
        /// </summary>
        private ReturnMessage<string> SaveDryingChamber(string chamberid)
        {
            ColorElement dcColor = new ColorElement() { ElementColor = Colors.White };
            if (cmbColor.SelectedItem != null)
                dcColor = (ColorElement)cmbColor.SelectedItem;

            System.Drawing.Color setColor = DryChamberColor.GetColor(dcColor.ElementColor);

            ReturnMessage<string> results = PADDataManager.DataUtil.ChamberUtil.SaveDryChamber(chamberid, Loss.Row.LOSS_ID_NB, Loss.GlobalId, txtDryingChamberName.Text, txtDescription.Text, setColor);

            OnUpdateWorkflowStatus();
            return results;
        }

        /// <summary>
        /// Adds every checked area in the picker whose GUID is still in the available-area table;
        /// areas missing from the table are skipped. Each failure is reported separately and does
        /// not stop the loop, after which rooms are reloaded and the picker closed.
        /// </summary>
        private void btnSaveDcArea_Click(object sender, RoutedEventArgs e)
        {
            DataTable dt = PADDataManager.DataUtil.ChamberUtil.AvailableAreasforDC(CurrentChamber.ChamberId, Loss.GlobalId);

            for (int i = 0; i < lstDcAreas.Items.Count; i++)
            {
                // The chamber current row is set again before each add.
                PADDataManager.DataUtil.ChamberUtil.Chambers.SetCurrentRow(CurrentChamber.ChamberId);

                DataRowView drv = lstDcAreas.Items[i] as DataRowView;
                ListBoxItem listBoxItem = lstDcAreas.ItemContainerGenerator.ContainerFromItem(drv) as ListBoxItem;
                if (listBoxItem != null)
                {
                    ContentPresenter contentPresenter = Utils.FindVisualChild<ContentPresenter>(listBoxItem);
                    CheckBox chk = listBoxItem.ContentTemplate.FindName("cbLevel", contentPresenter) as CheckBox;

                    string levelguid = chk.Tag as string;

                    if (chk.IsChecked.Value)
                    {
                        DataRow dr = dt.AsEnumerable().Where(itm => itm["GUID_TX"].ToString().Equals(levelguid)).FirstOrDefault();
                        if (dr != null)
                        {
                            string GUID_TXvariable = dr["GUID_TX"] as string;
                            ReturnMessage<string> result = PADDataManager.DataUtil.ChamberUtil.AddChamberArea(CurrentChamber.ChamberId, GUID_TXvariable);

                            if (!result.Status)
                            {
                                OnInvokeMessage(result.TextMessage, MessageSensitivity.WARNING);
                            }
                        }
                    }
                }


            }
            LoadChamberAreas();
            pupAddArea.IsOpen = false;
            OnUpdateWorkflowStatus();
        }

        /// <summary>
        /// Passes through to the loss explorer's levels.
        /// </summary>
        protected Levels Levels
        {
            get
            {
                return PADDataManager.DataUtil.LossExplorer.LevelUtils.Levels;
            }
            set
            {
                PADDataManager.DataUtil.LossExplorer.LevelUtils.Levels = value;
            }
        }

        /// <summary>
        /// Loads the areas the chamber can still take, grouped by level name in the picker, and
        /// shows an empty-state message when there are none.
        /// </summary>
        private void LoadAvailableAreas()
        {
            DataTable dt = PADDataManager.DataUtil.ChamberUtil.AvailableAreasforDC(CurrentChamber.ChamberId, Loss.GlobalId);
            if (dt.Rows.Count <= 0)
            {
                tbDryingChamberAreas.Visibility = Visibility.Visible;
                lstDcAreas.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbDryingChamberAreas.Visibility = Visibility.Collapsed;
                lstDcAreas.Visibility = Visibility.Visible;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(dt);
            view.GroupDescriptions.Add(new PropertyGroupDescription("LEVEL_NM"));
            lstDcAreas.DataContext = view;
        }
     
        #region =============Add/Edit Drying Chamber============ 
       
        /// <summary>
        /// The button's Tag selects the mode. Edit converts the stored System.Drawing colour to a
        /// WPF colour to find the matching entry in the colour list; with no match the combo shows
        /// no colour.
        /// </summary>
        private void btnAddDryingChamber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btnAdd = sender as Button;

                DryingChamberMode = (btnAdd.Tag as string).Trim().ToUpper();
                switch (DryingChamberMode)
                {
                    case CON_DRYINGCHAMBER_MODE_ADD:
                        AddDryingChamber();
                        break;
                    case CON_DRYINGCHAMBER_MODE_EDIT:
                        System.Drawing.Color dcColor = CurrentChamber.DryingChamberColor;
                        Color clr = Color.FromArgb(dcColor.A, dcColor.R, dcColor.G, dcColor.B);
                        DryChamberColor = DryChamberColor ?? new DryChamberColors();
                        cmbColor.DataContext = DryChamberColor.ColorList;
                        ColorElement edColor = DryChamberColor.ColorList.FirstOrDefault(celem => celem.ElementColor.Equals(clr));
                        EditDehu(lstDringChambers.SelectedItem.ToString(), CurrentChamber.ChamberName, CurrentChamber.Row.CHAMBER_DESC, edColor);
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the available areas and opens the room picker.
        /// </summary>
        private void btnAddRooms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadAvailableAreas();
                pupAddArea.IsOpen = true;
            }
            catch { }
        }

        /// <summary>
        /// After confirmation, marks the chamber inactive instead of deleting its row; the finally
        /// block reloads the list and raises the workflow update even when the save fails.
        /// </summary>
        private void btnDeleteDryingChamber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CurrentChamber != null)
                {
                    bool? delConfirmed = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydeletedehuconfirm"] as string, WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Question,DialogStyle.Normal);
                    if (delConfirmed == true)
                    {
                        try
                        {
                            Chamber chamber = PADDataManager.DataUtil.ChamberUtil.GetChamber(CurrentChamberId);
                            chamber.Row.ACTIVE = false;
                            chamber.Save();
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                            OnInvokeMessage(ex, MessageSensitivity.WARNING);
                        }
                        finally
                        {
                            PopulateDryingChambers(CurrentChamberId);
                            OnUpdateWorkflowStatus();
                        }
                    }
                }
            }
            catch
            { }
        }
        #endregion

        /// <summary>
        /// Joins the ids of the checked rooms with commas, so rooms "a" and "b" give "a,b"; the
        /// placeholder item is not a ChamberArea, so the cast fails and the outer catch logs it.
        /// </summary>
        private string GetSelectedAreaIds()
        {
            string name = "";
            try
            {
                foreach (ChamberArea area in lstDryingChamberAreas.Items)
                {
                    ListBoxItem listBoxItem = lstDryingChamberAreas.ItemContainerGenerator.ContainerFromItem(area) as ListBoxItem;

                    try
                    {
                        ContentPresenter contentPresenter = Utils.FindVisualChild<ContentPresenter>(listBoxItem);
                        CheckBox chk = listBoxItem.ContentTemplate.FindName("cbArea", contentPresenter) as CheckBox;

                        if (chk.IsChecked.Value)
                        {
                            string id = area.Id;
                            name += name.Equals("") ? id : "," + id;
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return name;
        }
        
        #region ========Reading Panel==============

        /// <summary>
        /// True only when the user confirms the delete with OK.
        /// </summary>
        private bool GetAreaDeleteConfirmation()
        {
            bool? delConfirmed = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydeleteroomconfirm"] as string, WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Question,DialogStyle.Normal);
            return delConfirmed == true;
        }
        /// <summary>
        /// Deletes the checked rooms of the chamber held in ChamberUtil's current row; nothing is
        /// asked when no room is checked, and rooms are reloaded only on success.
        /// </summary>
        private void btnDeleteRooms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string levelIds = GetSelectedAreaIds();
                if (!levelIds.Trim().Equals(""))
                {

                    if (GetAreaDeleteConfirmation() == true)
                    {
                        ReturnMessage<bool> result = PADDataManager.DataUtil.ChamberUtil.DeleteDryChamberAreas(PADDataManager.DataUtil.ChamberUtil.Chambers.CurrentRow.Row.GUID_TX, levelIds);
                        OnUpdateWorkflowStatus();
                        if (result.Status)
                            LoadChamberAreas();
                        else
                            OnInvokeMessage(result.TextMessage, MessageSensitivity.SUCCESS);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage(ex, MessageSensitivity.WARNING);
            }
        }
        #endregion

        /// <summary>
        /// Collapses all four panels and shows the requested one, so exactly one panel is visible.
        /// </summary>
        private void ShowPanel(Border dcPanel)
        {
            try
            {
                dpDryingChamberAreas.Visibility = Visibility.Collapsed;
                dpPsychrometricReading.Visibility = Visibility.Collapsed;
                dpDehuRecommendations.Visibility = Visibility.Collapsed;
                dpAddDehus.Visibility = Visibility.Collapsed;
                dcPanel.Visibility = Visibility.Visible;
            }
            catch { }
        }
        #endregion
        #region ======Text Box Event callback============
        /// <summary>
        /// Takes the calculator's text as the new cubic feet, when not empty, and recalculates the
        /// load factor and target.
        /// </summary>
        private void txtCubicFeet_txtChangeEvent(string textContent)
        {
            if (!string.IsNullOrEmpty(textContent))
                CubicFeet = System.Convert.ToDouble(textContent);
            CalculateLoadFactor();
        }

        /// <summary>
        /// Takes the calculator's text as the new outside GPP, when not empty, and recalculates the
        /// load factor and target.
        /// </summary>
        private void txtOutsideGPP_txtChangeEvent(string textContent)
        {
            if (!string.IsNullOrEmpty(textContent))
                OutsideGpp = System.Convert.ToDouble(textContent);
            CalculateLoadFactor();
        }
        #endregion
        #region =======TextBox Change Event/ txtCalc Events============
        /// <summary>
        /// Any edit of the GPP box recalculates the load factor and, through it, the target.
        /// </summary>
        private void txtOutsideGPP_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalculateLoadFactor();
        }
        #endregion
        #region ========Dryout Confirmation============
        /// <summary>
        /// Toggles dryout for the selected chamber. GetDryoutConfirmStatus returns a count, and any
        /// value above zero switches to an alert with a mandatory note. Notes are saved as an
        /// "MMNotMetAlertDC" comment whenever the dialog returns text, even on cancel. Confirming
        /// from the unconfirmed state first stops all unstopped equipment in the chamber's areas at
        /// the same timestamp.
        /// </summary>
        private void btnDryoutChamber_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentChamber != null)
            {
                bool value = CurrentChamber.IsDryoutConfirmed;
                string message;
                int failCities = PADDataManager.DataUtil.ExportDataUtils.GetDryoutConfirmStatus(Loss.GlobalId, CurrentChamberId, string.Empty);
                if (failCities > 0)
                    message = PADResources.GetItem("rKeymoisturemappinggoalsnotmet");
                else if (value)
                    message = PADResources.GetItem("rKeyunconfirmDryoutwarning");
                else
                    message = PADResources.GetItem("rKeyconfirmDryoutwarning");

                string stringtimestamp = DateTime.Now.ToString();
                string notes = string.Empty;
                DialogStyle dialogStyle = DialogStyle.Normal;
                wndMessageBox wng = wndMessageBox.Instance;

                if (failCities > 0)
                {
                    dialogStyle = DialogStyle.Alert;
                    wng.IsNoteMandatory = true;
                }

                bool? delConfirmed = wng.ShowDialog(this, message, WindowPopupBoxButton.OkCancel, System.Windows.MessageBoxImage.Question, dialogStyle);

                notes = wng.Notes;
                if (!string.IsNullOrEmpty(notes))
                {
                    Comment confirm = new Comment(string.Empty, PADDataManager.DataUtil.DBFactory);
                    confirm.CommentText = notes;
                    confirm.Row.ParentId = CurrentChamberId;
                    confirm.Row.ProjectId = Loss.GlobalId;
                    confirm.Row.ParentType = "MMNotMetAlertDC";
                    confirm.Save();

                }
                if (delConfirmed == true)
                {
                    if (!CurrentChamber.IsDryoutConfirmed) // Changed From false to true
                    {
                        EquipmentsModel equipmentsModel = new EquipmentsModel(Loss, Dispatcher, PADDataManager.DataUtil);
                        ObservableCollection<EquipmentDataItem> lstItems = equipmentsModel.LoadEquipments(new ObservableCollection<EquipmentDataItem>());

                        foreach (ChamberArea area in CurrentChamber.ChamberAreas)
                        {
                            foreach (EquipmentDataItem item in lstItems)
                            {
                                if (item.AreaId.Equals(area.AreaId) && !item.HasStoppedTime)
                                {
                                    item.StoppedAt = stringtimestamp;
                                    FloorPlannerDataUtil.UpdateEquipmentStoppedTimestamp(item.EquipmentId, stringtimestamp, false, PADDataManager.DataUtil.DBFactory);
                                }
                            }
                        }
                    }

                    // The timestamp is written on both confirm and unconfirm, so it always records
                    // the last toggle.
                    CurrentChamber.IsDryoutConfirmed = !CurrentChamber.IsDryoutConfirmed;
                    CurrentChamber.DryoutTimestamp = stringtimestamp;
                    CurrentChamber.Save();

                    SetDryoutConfirmation();
                    Alerts.PopulateExceptions_Chambers(CurrentChamberId);
                }
                else
                {
                    // Cancel flips the toggle button back so it matches the stored state.
                    btnDryoutChamber.IsChecked = !btnDryoutChamber.IsChecked;
                }
            }
        }
        #endregion
        #region ========Add/Edit Drying Chamber===========
        /// <summary>
        /// Clears the warning note box.
        /// </summary>
        private void btnAddComment_Click(object sender, RoutedEventArgs e)
        {
            txtNoteWarrning.Text = "";
        }

        /// <summary>
        /// Saves a non-empty warning note as a "DEHUNOTEWARNING" comment on the chamber and then
        /// recomputes the warning, which also closes the note popup.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (txtNoteWarrning.Text != "")
            {

                Comment comment = PADDataManager.DataUtil.CommonDataUtils.AddComment(CurrentChamberId, "DEHUNOTEWARNING", Loss.GlobalId, txtNoteWarrning.Text);
                if (comment != null)
                {
                    SetAhamValidationMessage();
                }
            }

        }
        #endregion
        #region =======Reading Panel===========
        /// <summary>
        /// Rejects a meter value below the highest stored one; an equal value is accepted. Values
        /// that will not convert are swallowed without a message.
        /// </summary>
        private void btnSaveOdometerReading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Convert.ToSingle(tcOdometerReading.Message) < Convert.ToSingle(tbOdometerCurrentReading.Text))
                {
                    OnInvokeMessage("Value must be greater than the last value", MessageSensitivity.LOW);
                    tcOdometerReading.Focus();
                }
                else
                {
                    LogDetailItem selectedItem = lstLogDetails.SelectedItem as LogDetailItem;
                    PADDataManager.DataUtil.ChamberUtil.SaveOdometerReading(selectedItem.LogDetail.LogDetailId, tcOdometerReading.Message);
                    ShowOdometerValueRange();
                }
            }
            catch { }
        }

        private void btnShowOdometerReadings_Click(object sender, RoutedEventArgs e)
        {

        }


        private void btnSaveBarcode_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stores the barcode box text on the log's latest dehu; logs without a dehu are left
        /// unchanged.
        /// </summary>
        private void SaveBarCode(ILog log)
        {
            Dehu dehu = GetCurrentDehu(log.LogId);
            if (dehu != null)
            {
                dehu.Row.BARCODE = txtBarCode.Text;
                dehu.Save();
            }
        }

        /// <summary>
        /// Stores the given barcode on the log's latest dehu; used after AddDehus creates a log.
        /// </summary>
        private void SaveBarCode(ILog log, string barcode)
        {
            Dehu dehu = GetCurrentDehu(log.LogId);
            if (dehu != null)
            {
                dehu.Row.BARCODE = barcode;
                dehu.Save();
            }
        }

        /// <summary>
        /// An empty barcode box saves nothing, so a barcode cannot be cleared through this path.
        /// </summary>
        private void SaveBarCode()
        {
            if (txtBarCode.Text.Length > 0)
            {
                ILog log = CurrentLog;
                SaveBarCode(log);
            }
        }

        private void btnComment_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Opens the dehu popup with the meter box reset and the history loaded.
        /// </summary>
        private void tbtnDehuRelated_Click(object sender, RoutedEventArgs e)
        {
            pupDehuRelated.IsOpen = true;
            tcOdometerReading.Message = "0";
            FillHistory();
        }

        /// <summary>
        /// Loads the odometer history of the log kept on btnDeleteDehu.Tag by LoadLogDetails.
        /// </summary>
        private void FillHistory()
        {
            ILog log = btnDeleteDehu.Tag as ILog;
            DataTable dt = PADDataManager.DataUtil.ChamberUtil.GetOdometerHistory(log.LogId.ToString());
            currentView = CollectionViewSource.GetDefaultView(dt);
            lstOdometerHistory.DataContext = currentView;
        }

        private void tbitemMeterHistory_GotFocus(object sender, RoutedEventArgs e)
        {
            FillHistory();
        }

        /// <summary>
        /// "---" makes the comment read-only. The comment panel is hidden for "---" or for blank
        /// text while the box has no focus, because &amp;&amp; binds tighter than ||.
        /// </summary>
        private void txtComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtComment.Text.Trim().Equals("---"))
                txtComment.IsReadOnly = true;
            else
                txtComment.IsReadOnly = false;

            if (txtComment.Text.Trim().Equals("---") || txtComment.Text.Trim().Length == 0 && !txtComment.IsFocused)
                spComment.Visibility = Visibility.Collapsed;
            else
                spComment.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Navigates like the invoker path in UserControl_Loaded: selects the alert's chamber,
        /// opens the psychrometric logs and selects the log whose id matches ItemId, then clears
        /// the shared invoker data. Alerts without an item id are ignored.
        /// </summary>
        private void lstAlerts_AlertSelectionChanged(object sender, AlertEventArgs e)
        {
            if (string.IsNullOrEmpty(e.ItemId))
                return;
            WindowFactory.CurrentInvokerData = e;
            PopulateDryingChambers(WindowFactory.CurrentInvokerData.ParentId);
            radFlowDryingChambers.IsChecked = true;
            lstSubFlow_PsychrometricLogs.IsSelected = true;
            if (lstPsychrometricSteps.Items.Count > 0)
            {
                foreach (ListBoxItem lbi in lstPsychrometricSteps.Items)
                {
                    ILog log = lbi.Tag as PredictADry.BizLogic.Log;
                    if (log.LogId.Equals(WindowFactory.CurrentInvokerData.ItemId))
                        lbi.IsSelected = true;
                }
            }
            WindowFactory.CurrentInvokerData = null;
        }
        /// <summary>
        /// Saves a non-empty label on the log's dehu and on its floor-plan equipment, then rebuilds
        /// the tabs with this log selected so the new caption shows; without a linked dehu the user
        /// is asked to choose a type first.
        /// </summary>
        private void btnSaveDehuLabel_Click(object sender, RoutedEventArgs e)
        {
            ILog log = CurrentLog;
            if (!string.IsNullOrEmpty(txtDehuLabel.Text))
            {
                Dehu dehu = GetCurrentDehu(log.LogId);
                if (dehu != null)
                {
                    dehu.DehuLabel = txtDehuLabel.Text;
                    dehu.Save();
                    FloorPlannerDataUtil.UpdateEquipmentLabel(log.LogId, txtDehuLabel.Text, PADDataManager.DataUtil.DBFactory);
                    CreateAndSelectLog(log);
                    OnInvokeMessage("Log name changed successfully", MessageSensitivity.WARNING);
                }
                else
                {
                    OnInvokeMessage("Please select dehu type before u add label", MessageSensitivity.SUCCESS);
                }
            }
        }

        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        {
        }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Links the chosen dehumidifier type to the current log and, on success, updates the
        /// selected tab's caption and hides the chooser.
        /// </summary>
        private void btnChooseDehuType_Click(object sender, RoutedEventArgs e)
        {
            DehuItem dehuItem = cmbLgrType.SelectedItem as DehuItem;
            if (dehuItem == null) return;
            bool result = PADDataManager.DataUtil.ChamberUtil.AssociateDehumidifier(CurrentLog, dehuItem.Dehumidifier); // To add the association of LGR-Types with Log

            if (result)
            {
                ListBoxItem listBoxItem = lstPsychrometricSteps.SelectedItem as ListBoxItem;
                listBoxItem.Content = GetCurrentDehuName(CurrentLog);
                spDehuChoose.Visibility = Visibility.Collapsed;
            }
        }

        private void txtDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Snapshot of the editor fields compared by GetChanges.
        /// </summary>
        private struct Reading
        {
            public string comment;
            public string barcode;
            public string temperature;
            public string rh;
            public string reading;

            /// <summary>
            /// Reports each changed field as a flag. A temperature or humidity change counts only
            /// when the new values are not both "0", so an untouched placeholder reports no
            /// reading. Example: a changed temperature and comment give READING|COMMENT, value 10.
            /// </summary>
            public ChangeCase GetChanges(string temperature, string rh, string reading, string barcode, string comment)
            {
                ChangeCase changes = ChangeCase.NONE;
                if (!Utils.IsEqual(this.temperature, temperature) || !Utils.IsEqual(this.rh, rh))
                    if (!temperature.Equals("0") || !rh.Equals("0"))
                        changes |= ChangeCase.READING;
                if (!Utils.IsEqual(this.reading, reading))
                    changes |= ChangeCase.METERREADING;
                if (!Utils.IsEqual(this.barcode, barcode))
                    changes |= ChangeCase.BARCODE;
                if (!Utils.IsEqual(this.comment, comment))
                    changes |= ChangeCase.COMMENT;
                return changes;
            }
        }

        /// <summary>
        /// Each member is a single bit apart from NONE, so several changes can be combined and
        /// tested with &amp;.
        /// </summary>
        [Flags]
        private enum ChangeCase
        {
            NONE = 0,
            READING = 2,
            BARCODE = 4,
            COMMENT = 8,
            METERREADING = 16,
            ALL = 32
        }
    }
}
