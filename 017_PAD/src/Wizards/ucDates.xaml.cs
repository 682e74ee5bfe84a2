/*
 * A WPF user control that shows and edits a loss's milestone dates and saves them after checking
 * them. Loading copies each date from `Loss` into a date picker and a paired time picker, and sets
 * the XA upload buttons and icons. Saving joins each picker pair into one full timestamp and
 * copies the results into the `Temp…` properties. It then checks date order (`CompareDates`) and
 * the loss's SLA rule table (`IsDateSLAValid`), which reads those `Temp…` values by two-letter
 * code, and writes through `LossExplorer.SaveDates`. A shared `IsDirty` flag is set by picker
 * changes and cleared after a load or a successful save; unloading while it is set offers to save.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using WPFWindow;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucDates.xaml
    /// </summary>
    public partial class ucDates : System.Windows.Controls.UserControl, Mitigation.ILoss, IUpdateStatus, PADViewModel.IUpdateAlert
    {
        public ucDates()
        {
            this.InitializeComponent();
            // Merges the shared style dictionary only when one is returned, so a missing style
            // resource leaves the control's own resources as they are.
            ResourceDictionary d = Utils.GetStyleResource();
            if (d != null) this.Resources.MergedDictionaries.Add(d);
            // Read once at construction. When true, date-order conflicts are gathered as warnings
            // the user may accept; when false, the first conflict is reported as critical and
            // stops the save.
            this.DisableValidation = PADDataManager.DataUtil.CommonDataUtils.DateValidation;
        }

        #region private fields

        private PredictADry.BizLogic.Loss _loss;
        private bool _isSavedwithErrors = false;
        
        /// <summary>
        /// Working copies of the dates being saved. `SaveAllDates` fills them before validation so
        /// that `GetTempDateValueFromCode` can look them up by code while the SLA rules run.
        /// </summary>
        private DateTime? _insuredContactedDate = null;
        private DateTime? _firstOnsiteDate = null;
        private DateTime? _lossDate = null;
        private DateTime? _inspectionDate = null;
        private DateTime? _targetStartDate = null;
        private DateTime? _targetCompletionDate = null;
        private DateTime? _vendorreceivedDate = null;
        private DateTime? _completionDate = null;
        /// <summary>
        /// Holds `DateTime.MinValue` when the dryout is not confirmed. `ValidateDates` and
        /// `GetTempDateValueFromCode` both treat that value as "no date".
        /// </summary>
        private DateTime? _dryoutconfirmDate = null;

        #endregion

        public System.Action<LicenceOptions, bool> LicenceException { get; set; }


        public PredictADry.BizLogic.Loss Loss
        {
            get { return _loss; }
            set { _loss = value; }
        }

        #region Events

        /// <summary>
        /// Private backing delegate for `InvokeMessage`; the explicit add/remove accessors below
        /// forward subscriptions to it.
        /// </summary>
        private event Mitigation.InvokeMessageDelegate _invokeMessage;

        public event Mitigation.InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        #endregion

        public bool DisableValidation { get; set; }

        /// <summary>
        /// Raises the message only when a handler is attached, so status and error text is silently
        /// dropped if the host never subscribes.
        /// </summary>
        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        //To validate dates
        private bool ValidateDates(DateTime? lossDate, DateTime? insuredContactedDate, DateTime? inspectionDate, DateTime? firstOnsiteDate, DateTime? targetStartDate, DateTime? targetCompletedDate, DateTime? startEquipment, DateTime? vendorreceivedDate, DateTime? dryoutconfirmDate, DateTime? completionDate)
        {
            // Collects warning texts from `CompareDates`, but only when `DisableValidation` is
            // true. Otherwise the first out-of-order pair returns false at once and the list stays
            // empty.
            ObservableCollection<InstructionObject> lstErrorMessages = new ObservableCollection<InstructionObject>();

            // Each check fails only when both dates are present and the first is later. Example: a
            // loss date of 5 March and an insured contacted date of 3 March fail here; a missing
            // insured contacted date passes, because the lifted `>` on a null gives false.
            if (!CompareDates(lossDate, insuredContactedDate, "Loss date should be prior to insured contacted date",
                lstErrorMessages))
                return false;

            if (!CompareDates(lossDate, inspectionDate, "Loss date should be prior to site inspection date",
                lstErrorMessages))
                return false;

            if (!CompareDates(lossDate, firstOnsiteDate, "Loss date should be prior to job start date",
                lstErrorMessages))
                return false;

            if (!CompareDates(lossDate, targetCompletedDate, "Loss date should be prior to target completion date",
                lstErrorMessages))
                return false;

            if (!CompareDates(insuredContactedDate, inspectionDate, "Insured contacted date should be prior to site inspection date",
                lstErrorMessages))
                return false;

            if (!CompareDates(insuredContactedDate, firstOnsiteDate, "Insured contacted date should be prior to job start date",
                lstErrorMessages))
                return false;
            
            if (!CompareDates(inspectionDate, firstOnsiteDate, "Site inspection date should be prior to job started date",
                lstErrorMessages))
                return false;

            if (!CompareDates(lossDate, targetStartDate, "Loss date should be prior to target start date",
                lstErrorMessages))
                return false;

            if (!CompareDates(targetStartDate, targetCompletedDate, "Target start date should be prior to target completion date",
                lstErrorMessages))
                return false;

            // `startEquipment` is the earliest equipment date read from the data layer in
            // `SaveAllDates`, so the job start date is checked against it.
            if (!CompareDates(firstOnsiteDate, startEquipment, "Job start date should be prior to equipment start date",
               lstErrorMessages))
                return false;

            if (!CompareDates(lossDate, vendorreceivedDate, "Loss date should be prior to vendor received date",
                lstErrorMessages))
                return false;

            // Skips both dryout checks when `SaveAllDates` left the sentinel `DateTime.MinValue`,
            // which means the dryout is not confirmed.
            if (dryoutconfirmDate != DateTime.MinValue)
            {
                if (!CompareDates(lossDate, dryoutconfirmDate, "Loss date should be prior to dryout confirm date",
                   lstErrorMessages))
                    return false;

                if (!CompareDates(firstOnsiteDate, dryoutconfirmDate, "Job start date should be prior to dryout confirm date",
                  lstErrorMessages))
                    return false;
            }

            if (!CompareDates(lossDate, completionDate, "Loss date should be prior to completion date",
               lstErrorMessages))
                return false;
            // SLA rules run only after every order check has passed or been collected as a
            // warning. A failed SLA rule stops the save before the user is ever asked about the
            // warnings.
            if (!IsDateSLAValid())
            {
                return false;
            }
            // The message box is one shared instance, and assigning `Instructions` here replaces
            // any list left on it by an earlier call.
            WPFWindow.wndMessageBox popup = WPFWindow.wndMessageBox.Instance;
            popup.Instructions = lstErrorMessages;
            if (lstErrorMessages.Count > 0)
            {
                bool? dialogResult =  popup.ShowDialog(this, "There are problems with dates, are you sure want to continue?",
                    WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Hand, DialogStyle.Warning);
                // A dialog closed with no answer (`null`) counts the same as No, so the save goes
                // ahead only on an explicit Yes.
                if (!dialogResult.HasValue || (dialogResult.HasValue && !dialogResult.Value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the loss's SLA rule rows in order and stops at the first failure the user does not
        /// override. A `NoteRequired` rule can be passed by answering Yes and giving a note; any
        /// other failure blocks the save. An empty table returns true.
        /// </summary>
        private bool IsDateSLAValid()
        {
            DataTable wsData = null;
             // One row per rule for this loss. The columns read below name the two date codes, a
             // threshold value, the message, the rule id and type, and whether a note can override
             // a failure.
             wsData = PADDataManager.DataUtil.CommonDataUtils.GetDateSLAForLoss(this.Loss.GlobalId);
            
            foreach(DataRow dataRow in wsData.Rows)
            {
                string type1 = dataRow["Type1"].ToString();
                string type2 = dataRow["Type2"].ToString();
                string value = dataRow["Value"].ToString();
                string message = dataRow["Message"].ToString();
                string code = dataRow["Code"].ToString();
                bool noteRequried = Convert.ToBoolean(dataRow["NoteRequired"]);
                string ruleId = dataRow["RuleId"].ToString();
                string ruleType = dataRow["RuleType"].ToString();
                // Starts as passing, so a row with an unknown `RuleType`, dates that are not
                // valid, or an exception while evaluating it never blocks the save.
                bool SLAResult = true;
                try
                {
                    string tempCode1 = string.Empty;
                    string tempCode2 = string.Empty;
                    // BACKDATE compares the date named by `Code` with the current time; SLA
                    // compares the two dates named by `Type1` and `Type2`. Each side is a string
                    // made by `GetTempDateValueFromCode`.
                    switch (ruleType.ToUpper())
                    {
                        case "BACKDATE":
                            tempCode1 = GetTempDateValueFromCode(code);
                            tempCode2 = System.DateTime.Now.ToString();
                            break;
                        case "SLA":
                            tempCode1 = GetTempDateValueFromCode(type1);
                            tempCode2 = GetTempDateValueFromCode(type2);
                            break;
                    }
                            

                    // The rule is evaluated only when both sides pass `IsDate`; otherwise
                    // `SLAResult` stays true.
                    if (tempCode1.IsDate() && tempCode2.IsDate())
                    {
                        SLAResult = PADDataManager.DataUtil.CommonDataUtils.IsDateSLARuleValid(tempCode1, tempCode2, value);
                    }
                }
                catch 
                {
                }
                                
                if (!SLAResult)
                {
                    WPFWindow.wndMessageBox popup = WPFWindow.wndMessageBox.Instance;

                    // Without a note requirement, a failed rule is only shown as a message and
                    // blocks the save.
                    if (!noteRequried)
                    { 
                        popup.ShowMessage(message);
                        return false;
                    }
                    
                    // With a note requirement, answering Yes and entering a note records the note
                    // against this rule, code and loss, and the loop moves on to the next rule. An
                    // empty note or any other answer blocks the save.
                    bool? dialogResult = popup.ShowDialog(message, WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Exclamation, DialogStyle.Reason);
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        if (!string.IsNullOrEmpty(popup.Notes))
                        {
                            string tempResult = string.Empty;
                            PADDataManager.DataUtil.CommonDataUtils.AddComment(ruleId, code, this.Loss.GlobalId, popup.Notes);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
       
        /// <summary>
        /// Maps a two-letter date code to the matching `Temp…` property and returns it as a string.
        /// It returns null when the date is the `MinValue` sentinel, or when it equals the
        /// timestamp already stored for that code. Unchanged dates are therefore not checked
        /// against SLA rules again.
        /// </summary>
        public string GetTempDateValueFromCode(string code)
        {
            DateTime? result = null;
            // An unrecognised code leaves `result` null, and a null `DateTime?` turns into an
            // empty string at the final `ToString`.
            switch (code)
            {
                case "ID":
                    result = TempinsuredContactedDate; break;
                case "SD":
                    result = TempfirstOnsiteDate; break;
                case "LD":
                    result = TemplossDate; break;
                case "AD":
                    result = TempinspectionDate; break;
                case "TS":
                    result = TemptargetStartDate; break;
                case "TC":
                    result = TemptargetCompletionDate; break;
                case "ND":
                    result = TempvendorreceivedDate; break;
                case "CC":
                    result = TempcompletionDate; break;
                case "DD":
                    result = TempdryoutconfirmDate; break;
            }
            if (result == DateTime.MinValue)
            {
                return null;
            }
            try
            {
                // Loads the stored record for this loss and code. These are the same codes
                // `SavePadDateData` writes, so a date just uploaded through an XA button is
                // treated as unchanged here.
                string tempDate = new PadDate(Loss.GlobalId, code, PAD.DataAccessors.PADDataManager.DataUtil.DBFactory).TimeStamp;
                if (tempDate.IsDate())
                {
                    // Example: a stored inspection timestamp of 5 March 10:00 and an unchanged
                    // picker giving 5 March 10:00 return null. Moving the picker to 11:00 returns
                    // the new value instead.
                    if (result == Convert.ToDateTime(tempDate))
                    {
                        return null;
                    }
                       
                }
            }
            catch
            {
            }
            // Formats with the current culture; the caller's `IsDate` check and
            // `IsDateSLARuleValid` then receive that text.
            return result.ToString();
        }
        /// <summary>
        /// Compare dates: To see if first date is not after second date
        /// </summary>
        private bool CompareDates(DateTime? firstDate, DateTime? secondDate, string errorMessage, ObservableCollection<InstructionObject> lstErrorMessages)
        {
            // The comparison on two nullable values is false when either side is null, so missing
            // dates are never reported as out of order.
            if (firstDate > secondDate)
            {
                if (DisableValidation)
                {
                    lstErrorMessages.Add(new InstructionObject() { Text = errorMessage, Value = errorMessage });
                    // Returns true after recording the warning so that `ValidateDates` carries on
                    // and gathers every conflict for one confirmation dialog.
                    return true;
                }
                else
                {
                    OnInvokeMessage(errorMessage, MessageSensitivity.Critical);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// PAD sql date requires full time stamps. Only dates is not good enough.
        /// The selected date is taken at 00:00:00 (midnight) and the selected time, if any, is added to it.
        /// </summary>
        private DateTime? GetPADDate(DateTime? selectedDate, DateTime? selectedTime)
        {
            // Returns null whenever no date is picked, even if a time is set.
            DateTime ? padDate = null;
            // `Now` is only a placeholder; it is overwritten whenever a date exists and never
            // reaches the result otherwise.
            DateTime dtm = DateTime.Now;

            if (selectedDate != null)
            {
                dtm = (DateTime)selectedDate;
                // Keeps only the date part of the picker value and takes the time of day from the
                // time picker. Example: 5 March with a time of 14:30:15.250 gives 5 March
                // 14:30:15.250.
                dtm = dtm.Date;
                if (selectedTime != null)
                {
                    DateTime dt = (DateTime)selectedTime;

                    dtm = dtm.AddHours(dt.Hour);
                    dtm = dtm.AddMinutes(dt.Minute);
                    dtm = dtm.AddSeconds(dt.Second);
                    dtm = dtm.AddMilliseconds(dt.Millisecond);
                }
                padDate = dtm;
            } 
            
            return padDate;
        }

        #region event handlers

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveAllDates();
        }

        #endregion
        public bool IsSavedWithErrors
        {
            get
            {
                return _isSavedwithErrors;
            }
            set
            {
                _isSavedwithErrors = value;
            }
        }

        

        /// <summary>
        /// Returns `dt` unchanged; `type` and `orgdate` do not affect the result.
        /// </summary>
        private DateTime? GetDateAfterStatusValidation(DateTime? dt, string type, DateTime? orgdate)
        {
            return dt;
        }

        public DateTime? TempinsuredContactedDate
        {
            get
            {
                return _insuredContactedDate;
            }
            set
            {
                _insuredContactedDate = value;
            }
        }
        public DateTime? TempfirstOnsiteDate
        {
            get
            {
                 return _firstOnsiteDate;
            }
            set
            {
                _firstOnsiteDate = value;
            }
        }
        public DateTime? TemplossDate
        {
            get
            {
                return _lossDate;
            }
            set
            {
                _lossDate = value;
            }
        }
        public DateTime? TempinspectionDate
        {
            get
            {
                return _inspectionDate;
            }
            set
            {
                _inspectionDate = value;
            }
        }
        public DateTime? TemptargetStartDate
        {
            get
            {
                 return _targetStartDate;
            }
            set
            {
                _targetStartDate = value; 
            }
        }
        public DateTime? TemptargetCompletionDate
        {
            get
            {
                 return  _targetCompletionDate;
            }
            set
            {
                _targetCompletionDate = value;
            }
        }
        public DateTime? TempvendorreceivedDate
        {
            get
            {
                return _vendorreceivedDate;
            }
            set
            {
                _vendorreceivedDate = value;
            }
        }
        public DateTime? TempcompletionDate
        {
            get
            {
                 return _completionDate;
            }
            set
            {
                _completionDate = value;
            }
        }
        public DateTime? TempdryoutconfirmDate
        {
            get
            {
                 return _dryoutconfirmDate;
            }
            set
            {
                _dryoutconfirmDate = value;
            }
        }

        /// <summary>
        /// Full save path: build the dates, store the working copies, validate, and only then
        /// persist and notify. When validation fails nothing is written and `IsDirty` stays as it
        /// was, so unloading will still offer to save.
        /// </summary>
        private void SaveAllDates()
        {
            IsSavedWithErrors = false;

            #region Get Date values
            // The earliest equipment date for the loss, used as the bound that the job start date
            // must not pass.
            DateTime? eqpStartDate = PADDataManager.DataUtil.CommonDataUtils.GetMinEquipmentDate(this.Loss.GlobalId);

            DateTime? insuredContactedDate = GetDateAfterStatusValidation(GetPADDate(dpInsuredContact.SelectedDate, tpicInsuredContact.SelectedDateTime), "INSUREDDT", Loss.InsuredContactectedDate);
            DateTime? firstOnsiteDate = GetDateAfterStatusValidation(GetPADDate(dpFirstOnsiteDt.SelectedDate, tpdpFirstOnsiteDt.SelectedDateTime), "STARTDT", Loss.FirstOnsiteDate);
            DateTime parsedLossDate;
            // `Loss.LossDate` is held as a string; if it does not parse, the original value passed
            // in is null.
            DateTime? lossDate = GetDateAfterStatusValidation(GetPADDate(dpLossDate.SelectedDate, tpicLossDate.SelectedDateTime), "LOSSDT", DateTime.TryParse(Loss.LossDate, out parsedLossDate) ? parsedLossDate : (DateTime?)null);
            DateTime? inspectionDate = GetDateAfterStatusValidation(GetPADDate(dpInspectionDate.SelectedDate, tpicInspectionDate.SelectedDateTime), "INSPECTIONDT", Loss.InspectionDate);
            DateTime? targetStartDate = GetDateAfterStatusValidation(GetPADDate(dpTargetStartDt.SelectedDate, tpdpTargetStartDt.SelectedDateTime), "TARSTARTDT", Loss.TargetStartDate);
            DateTime? targetCompletedDate = GetDateAfterStatusValidation(GetPADDate(dpTargetCompletionDt.SelectedDate, tpdpTargetCompletionDt.SelectedDateTime), "TARCOMPDT", Loss.TargetCompletionDate);
            DateTime? vendorreceivedDate = GetDateAfterStatusValidation(GetPADDate(dpVendorReceivedDt.SelectedDate, tpdpVendorReceivedDt.SelectedDateTime), "VR", Loss.VendorReceivedDate);
            DateTime? completionDate = GetDateAfterStatusValidation(GetPADDate(dpCompletionDt.SelectedDate, tpdpCompletionDt.SelectedDateTime), "COMPDT", Loss.CompletionDate);

            // Equals `DateTime.MinValue`, the sentinel for an unconfirmed dryout. It is replaced
            // only when the loss reports the dryout as confirmed.
            DateTime? dryoutconfirmDate = new DateTime(0001, 1, 1);
            if (this.Loss != null)
            {
                if (this.Loss.IsDryoutConfirmed)
                {
                    dryoutconfirmDate = this.Loss.DryOutDate;
                }
            }

            // These must be set before `ValidateDates`, because the SLA checks read them back
            // through `GetTempDateValueFromCode`.
            TempinsuredContactedDate = insuredContactedDate;
            TempfirstOnsiteDate = firstOnsiteDate;
            TemplossDate = lossDate;
            TempinspectionDate = inspectionDate;
            TemptargetStartDate = targetStartDate;
            TemptargetCompletionDate = targetCompletedDate;
            TempvendorreceivedDate = vendorreceivedDate;
            TempcompletionDate = completionDate;
            TempdryoutconfirmDate = dryoutconfirmDate;
            #endregion

            if (ValidateDates(lossDate, insuredContactedDate, inspectionDate, firstOnsiteDate, targetStartDate, targetCompletedDate, eqpStartDate, vendorreceivedDate, dryoutconfirmDate, completionDate))
            {
                PAD.DataAccessors.PADDataManager.DataUtil.LossExplorer.SaveDates(this.Loss.GlobalId, insuredContactedDate, firstOnsiteDate, inspectionDate,
                    lossDate, targetStartDate, targetCompletedDate, vendorreceivedDate, dryoutconfirmDate, completionDate);

                // Keeps the in-memory loss date string in step with what was saved; a null loss
                // date becomes an empty string.
                this.Loss.LossDate = lossDate.ToString();

                // The success message is suppressed only if `IsSavedWithErrors` became true during
                // this save; the flag is then reset for the next save.
                if (!IsSavedWithErrors)
                {
                    OnInvokeMessage("Saved successfully", MessageSensitivity.OK);
                }
                IsSavedWithErrors = false;
                OnUpdateWorkflowStatus();
                // Cleared last so that unloading after a successful save does not prompt again.
                IsDirty = false;
            }
        }

        /// <summary>
        /// Callback set by the host; `OnUpdateWorkflowStatus` calls it after each successful save,
        /// when it is set.
        /// </summary>
        public Action UpdateWorkflowStatus { get; set; }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }
        public Action<string> LoadContentMethod { get; set; }

        public bool IsStatusDirty { get; set; }

        /// <summary>
        /// Fixed to `DATESTIMES`, identifying this control's kind of update to whatever reads it
        /// through `IUpdateAlert`.
        /// </summary>
        public PADViewModel.UpdateType Type
        {
            get
            {
                return PADViewModel.UpdateType.DATESTIMES;
            }
        }

        /// <summary>
        /// Fills every picker pair from `Loss`, limits past-only calendars to today, and sets the
        /// XA display. It then clears `IsDirty` and hands the captured dirty state back to the data
        /// layer.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Captured before the pickers are filled, and passed to `ResetLossDirtyStatus` at the
            // end of loading.
            bool LOSSLatestIsDirty = PredictADry.BizLogic.DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;

            dpInsuredContact.SelectedDate = Loss.InsuredContactectedDate;
            tpicInsuredContact.SelectedDateTime = Loss.InsuredContactectedDate;
            // Stops the calendar from showing dates after today. The target start and completion
            // pickers get no such limit.
            dpInsuredContact.DisplayDateEnd = DateTime.Now;

            dpFirstOnsiteDt.SelectedDate = Loss.FirstOnsiteDate;
            tpdpFirstOnsiteDt.SelectedDateTime = Loss.FirstOnsiteDate;
            dpFirstOnsiteDt.DisplayDateEnd = DateTime.Now;

            dpInspectionDate.SelectedDate = Loss.InspectionDate;
            tpicInspectionDate.SelectedDateTime = Loss.InspectionDate;
            dpInspectionDate.DisplayDateEnd = DateTime.Now;

            dpTargetCompletionDt.SelectedDate = Loss.TargetCompletionDate;
            tpdpTargetCompletionDt.SelectedDateTime = Loss.TargetCompletionDate;
            
            dpTargetStartDt.SelectedDate = Loss.TargetStartDate;
            tpdpTargetStartDt.SelectedDateTime = Loss.TargetStartDate;

            dpVendorReceivedDt.SelectedDate = Loss.VendorReceivedDate;
            tpdpVendorReceivedDt.SelectedDateTime = Loss.VendorReceivedDate;
            dpVendorReceivedDt.DisplayDateEnd = DateTime.Now;

            dpCompletionDt.SelectedDate = Loss.CompletionDate;
            tpdpCompletionDt.SelectedDateTime = Loss.CompletionDate;
            dpCompletionDt.DisplayDateEnd = DateTime.Now;

            try
            {
                // The loss date is a string; if the conversion throws, the loss date pickers are
                // left as they were.
                DateTime ld = Convert.ToDateTime(Loss.LossDate);
                dpLossDate.SelectedDate = ld;
                tpicLossDate.SelectedDateTime = ld;
                dpLossDate.DisplayDateEnd = DateTime.Now;
            }
            catch
            {
            }

          

            // The same display rule is applied to the four dates that have XA upload buttons.
            SetDisplayForXA(this.Loss.IsExactimateLoss, this.Loss.InsuredContactedXASent, this.Loss.InsuredContactedXAStatus, this.Loss.InsuredContactedXAStatusDt, 
                this.btnXAInsuredContact, this.imgXAInsuredContact, this.imgXAInsuredContactP, this.tbXAInsuredContact);

            SetDisplayForXA(this.Loss.IsExactimateLoss, this.Loss.InspectionXASent, this.Loss.InspectionXAStatus, this.Loss.InspectionXAStatusDt,
                this.btnXAInspectionDate, this.imgXAInspectionDate, this.imgXAInspectionDateP, this.tbXAInspectionDate);

            SetDisplayForXA(this.Loss.IsExactimateLoss, this.Loss.JobStartedXASent, this.Loss.JobStartedXAStatus, this.Loss.JobStartedXAStatusDt,
                this.btnXAJobStartDate, this.imgXAJobStartDate, this.imgXAJobStartDateP, this.tbXAJobStartDate);

            SetDisplayForXA(this.Loss.IsExactimateLoss, this.Loss.CompletionDateXASent, this.Loss.CompletionDateXAStatus, this.Loss.CompletionDateXAStatusDt,
                this.btnXACompletionDate, this.imgXACompletionDate, this.imgXACompletionDateP, this.tbXACompletionDate);

            // Clears the flag set by the change handlers, which the picker assignments above can
            // trigger, so merely loading does not count as an edit.
            IsDirty = false;

            if (!string.IsNullOrEmpty(this.Loss.TimeZone))
            {
                tbTimeZone.Text = "Date timezone: " + this.Loss.TimeZone;
            }
            
            PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(LOSSLatestIsDirty);
        }

        /// <summary>
        /// The button is shown for any loss whose `IsExactimateLoss` flag is set. The "S" and "P"
        /// icons also need the date to have been sent and the matching status letter. An empty
        /// status date leaves the text block unchanged.
        /// </summary>
        private void SetDisplayForXA(bool isExactimate, bool isXASent, string status, string statusdt, System.Windows.Controls.Button btn, System.Windows.Controls.Image img, System.Windows.Controls.Image imgP, System.Windows.Controls.TextBlock tb)
        {
            btn.Visibility = isExactimate ? Visibility.Visible : Visibility.Collapsed;
            img.Visibility = isExactimate && isXASent && status == "S" ? Visibility.Visible : Visibility.Collapsed;
            imgP.Visibility = isExactimate && isXASent && status == "P" ? Visibility.Visible : Visibility.Collapsed;

            if (!string.IsNullOrEmpty(statusdt))
            {
                tb.Text = "Last upload time: " + statusdt;
            }
        }

        /// <summary>
        /// Each of these "now" handlers puts the current date and time into one picker pair; this
        /// one is the insured contacted date. Setting the pickers can fire the change handlers,
        /// which mark the control dirty.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = System.DateTime.Now;
            dpInsuredContact.SelectedDate = dt;
            tpicInsuredContact.DateTimeValue = dt;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = System.DateTime.Now;
            dpFirstOnsiteDt.SelectedDate = dt;
            tpdpFirstOnsiteDt.DateTimeValue = dt;
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = System.DateTime.Now;
            dpLossDate.SelectedDate = dt;
            tpicLossDate.DateTimeValue = dt;
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = System.DateTime.Now;
            dpInspectionDate.SelectedDate = dt;
            tpicInspectionDate.DateTimeValue = dt;
        }

        /// <summary>
        /// `Button5` fills the target completion pair and `Button4` the target start pair.
        /// </summary>
        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = DateTime.Now;
            dpTargetCompletionDt.SelectedDate = dt;
            tpdpTargetCompletionDt.DateTimeValue = dt;
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = DateTime.Now;
            dpTargetStartDt.SelectedDate = dt;
            tpdpTargetStartDt.DateTimeValue = dt;
        }

        private void Button6_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = DateTime.Now;
            dpVendorReceivedDt.SelectedDate = dt;
            tpdpVendorReceivedDt.DateTimeValue = dt;
        }
        private void Button8_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dt = DateTime.Now;
            dpCompletionDt.SelectedDate = dt;
            tpdpCompletionDt.DateTimeValue = dt;
        }

        /// <summary>
        /// Writes an active record for this loss and date code, including the upload flag, status
        /// and position. The record's timestamp is what `GetTempDateValueFromCode` later compares
        /// against.
        /// </summary>
        private void SavePadDateData(string type, string name, bool isSend, string dt, string status, DateTime statusts, string lat, string lon)
        {
            // The `lat`/`lon` arguments are used only when the geolocation lookup throws; a
            // successful lookup overwrites them.
            try
            {
                ZenveTo.CommonUtils.GeoLocation cs = new ZenveTo.CommonUtils.GeoLocation();
                ZenveTo.CommonUtils.GeoLoc2 gl = cs.GetAlternativeGeoLocation();
                lat = gl.Latitude.ToString();
                lon = gl.Longitude.ToString();
            }
            catch { }
            
            PadDate p = new PadDate(Loss.GlobalId, type, PAD.DataAccessors.PADDataManager.DataUtil.DBFactory);
            p.Name = name;
            p.TimeStamp = dt;
            p.Row.IS_TP_TS = isSend;
            p.Row.DT_LAT = lat;
            p.Row.DT_LON = lon;
            p.Row.TP_STATUS = status;
            p.Row.TP_UPDATE_TS = statusts;
            p.IsMaintainUpdateAndCreationUserInfo = true;
            p.Active = true;
            p.Save();
        }

        /// <summary>
        /// Returns the timestamp to record for an upload. With no date picked, both pickers are set
        /// to now and now is returned. Otherwise it takes the picked date plus the hour and minute
        /// from the time picker, or from now if the time picker is empty; seconds are dropped.
        /// Example: 5 March with no time, run at 16:42:10, gives 5 March 16:42:00.
        /// </summary>
        public string SetTimeStamp(Microsoft.Windows.Controls.DatePicker ds1, ucTimePicker ds2)
        {
            if (ds1.SelectedDate == null)
            {
                DateTime? dt = System.DateTime.Now;
                ds1.SelectedDate = dt;
                ds2.DateTimeValue = dt;
                return dt.ToString();
            }
            else
            {
                DateTime dt1 = DateTime.Now;
                DateTime dt2 = DateTime.Now;
                dt1 = ds1.SelectedDate.Value;
                if (ds2.DateTimeValue.HasValue)
                    dt2 = ds2.DateTimeValue.Value;
                return dt1.Date.Add(new TimeSpan(dt2.Hour, dt2.Minute, 0)).ToString();
            }
        }

        /// <summary>
        /// Asks for confirmation, shows the progress indicator, and stops with a warning when
        /// offline. It then uploads the "ID" date; only on a successful upload does it record the
        /// timestamp with status "P" and show the pending icon.
        /// </summary>
        private void btnXAInsuredContact_Click(object sender, RoutedEventArgs e)
        {
            bool? result = WPFWindow.wndMessageBox.Instance.ShowDialog("This action will update XactAnalysis with the current date and time. This field cannot be updated in XactAnalysis once saved. XactAnalysis only accepts current date and time. Do you want to continue?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Std);
            if (result.HasValue && result.Value)
            {
                cpb.Visibility = Visibility.Visible;
                if (!Utils.IsConnectedToInternetNoPING)
                {
                    cpb.Visibility = Visibility.Hidden;
                    OnInvokeMessage("The update action failed as there is no internet connection available.", MessageSensitivity.Warning);
                    return;
                }

                ReturnMessage<bool> result1 = PADDataManager.DataUtil.DownLoadDataUtil.UploadXADateData(this.Loss.GlobalId, "ID");
                if (result1.Status == true)
                {
                    string timestamp = SetTimeStamp(dpInsuredContact, tpicInsuredContact);
                    SavePadDateData("ID", "InsuredContacted Date", true, timestamp, "P", System.DateTime.Now, "0", "0");
                    tbXAInsuredContact.Text = "Last upload time: " + System.DateTime.Now.ToString();
                    imgXAInsuredContactP.Visibility = Visibility.Visible;
                }
            }
            // Hides the progress indicator on every path that reaches here, including a declined
            // dialog or a failed upload.
            cpb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same flow as the insured contacted upload, using code "AD" and the inspection picker
        /// pair.
        /// </summary>
        private void btnXAInspectionDate_Click(object sender, RoutedEventArgs e)
        {
            bool? result = WPFWindow.wndMessageBox.Instance.ShowDialog("This action will update XactAnalysis with the current date and time. This field cannot be updated in XactAnalysis once saved. XactAnalysis only accepts current date and time. Do you want to continue?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Std);
            if (result.HasValue && result.Value)
            {
                cpb.Visibility = Visibility.Visible;
                if (!Utils.IsConnectedToInternetNoPING)
                {
                    cpb.Visibility = Visibility.Hidden;
                    OnInvokeMessage("The update action failed as there is no internet connection available.", MessageSensitivity.Warning);
                    return;
                }

                ReturnMessage<bool> result1 = PADDataManager.DataUtil.DownLoadDataUtil.UploadXADateData(this.Loss.GlobalId, "AD");
                if (result1.Status == true)
                {
                    string timestamp = SetTimeStamp(dpInspectionDate, tpicInspectionDate);
                    SavePadDateData("AD", "Inspection Date", true, timestamp, "P", System.DateTime.Now, "0", "0");
                    tbXAInspectionDate.Text = "Last upload time: " + System.DateTime.Now.ToString();
                    imgXAInspectionDateP.Visibility = Visibility.Visible;
                }
            }
            cpb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same flow, using code "SD" and the first onsite (job start) picker pair.
        /// </summary>
        private void btnXAJobStartDate_Click(object sender, RoutedEventArgs e)
        {
            bool? result = WPFWindow.wndMessageBox.Instance.ShowDialog("This action will update XactAnalysis with the current date and time. This field cannot be updated in XactAnalysis once saved. XactAnalysis only accepts current date and time. Do you want to continue?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Std);
            if (result.HasValue && result.Value)
            {
                cpb.Visibility = Visibility.Visible;
                if (!Utils.IsConnectedToInternetNoPING)
                {
                    cpb.Visibility = Visibility.Hidden;
                    OnInvokeMessage("The update action failed as there is no internet connection available.", MessageSensitivity.Warning);
                    return;
                }

                ReturnMessage<bool> result1 = PADDataManager.DataUtil.DownLoadDataUtil.UploadXADateData(this.Loss.GlobalId, "SD");
                if (result1.Status == true)
                {
                    string timestamp = SetTimeStamp(dpFirstOnsiteDt, tpdpFirstOnsiteDt);
                    SavePadDateData("SD", "Start Date", true, timestamp, "P", System.DateTime.Now, "0", "0");
                    tbXAJobStartDate.Text = "Last upload time: " + System.DateTime.Now.ToString();
                    imgXAJobStartDateP.Visibility = Visibility.Visible;
                }
            }
            cpb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same flow, using code "CC" and the completion picker pair.
        /// </summary>
        private void btnXACompletionDate_Click(object sender, RoutedEventArgs e)
        {
            bool? result = WPFWindow.wndMessageBox.Instance.ShowDialog("This action will update XactAnalysis with the current date and time. This field cannot be updated in XactAnalysis once saved. XactAnalysis only accepts current date and time. Do you want to continue?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Std);
            if (result.HasValue && result.Value)
            {
                cpb.Visibility = Visibility.Visible;
                if (!Utils.IsConnectedToInternetNoPING)
                {
                    cpb.Visibility = Visibility.Hidden;
                    OnInvokeMessage("The update action failed as there is no internet connection available.", MessageSensitivity.Warning);
                    return;
                }
                ReturnMessage<bool> result1 = PADDataManager.DataUtil.DownLoadDataUtil.UploadXADateData(this.Loss.GlobalId, "CC");
                if (result1.Status == true)
                {
                    string timestamp = SetTimeStamp(dpCompletionDt, tpdpCompletionDt);
                    SavePadDateData("CC", "Completion Date", true, timestamp, "P", System.DateTime.Now, "0", "0");
                    tbXACompletionDate.Text = "Last upload time: " + System.DateTime.Now.ToString();
                    imgXACompletionDateP.Visibility = Visibility.Visible;
                }
            }
            cpb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set by any picker change, and cleared after loading, after a successful save, and on
        /// unload.
        /// </summary>
        private bool _isDirty = false;
        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        private void dpDate_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        private void tpicDate_SelectedTimeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Offers to save pending edits when the control is unloaded. A Yes still goes through full
        /// validation, which may refuse the save. The flag is cleared either way, so the prompt
        /// does not appear twice.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (IsDirty)
            {
                bool? result = WPFWindow.wndMessageBox.Instance.ShowDialog("You made changes to some dates. Do you want to save them?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.Std);
                if (result.HasValue && result.Value)
                    SaveAllDates();
            }
            IsDirty = false;
        }
    }
}
