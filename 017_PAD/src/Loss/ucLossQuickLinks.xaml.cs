/*
 * Hosts the quick-links view for one loss: psychrometric-log and moisture-mapping tabs bound to a
 * QuickLinksModel. The model is built when the control loads. It receives the loss, the style
 * colours and a set of callbacks back into this control: messages, opening the moisture map,
 * workflow status and alert refresh. Alert refresh attaches callbacks to the parent loss
 * explorer's alert service that flag logs and areas carrying alerts. On unload, unsaved edits
 * trigger a save prompt. IsStatusDirty and Type report the model's two dirty flags to the host.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Threading;

using ZenveTo.Common.Utils;
using PADViewModel;
using WPFWindow;
using PredictADry.BizLogic.Services;
using PAD.Mitigation;

namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucLossQuickLinks.xaml
    /// </summary>
    public partial class ucLossQuickLinks : UserControl, ILoss, IUpdateStatus, IUpdateAlert
	{
        /// <summary>
        /// Merges the shared style dictionary when one is returned, so that the FloorBackground,
        /// FloorCeiling and FloorWall lookups below can find their entries instead of using their
        /// fallback colours.
        /// </summary>
        public ucLossQuickLinks()
        {
            InitializeComponent();

            var rdict = DataAccessors.Utils.GetStyleResource();
            if (rdict != null)
                Resources.MergedDictionaries.Add(rdict);
        }

        Status _status;
        public Status Status
        {
            get { return this._status; }
            // Every assignment re-runs StatusChanged, even when the value is unchanged, so tab
            // visibility is reapplied each time.
            set
            {
                this._status = value;
                this.StatusChanged();
            }
        }

        /// <summary>
        /// BOTH shows both tabs and leaves the selected radio button as it is. MMapping and
        /// PSYCHROMETRIC collapse the other tab and check the radio for the remaining one. Any
        /// other Status value leaves the tabs untouched.
        /// </summary>
        public void StatusChanged()
        {
            switch (this.Status)
            {
                case Status.BOTH:
                    tiPsychrometricLog.Visibility = Visibility.Visible;
                    tiMoisturemapping.Visibility = Visibility.Visible;
                    break;
                case Status.MMapping:
                    tiPsychrometricLog.Visibility = Visibility.Collapsed;
                    tiMoisturemapping.Visibility = Visibility.Visible;
                    rdMoistureMapping.IsChecked = true;
                    break;
                case Status.PSYCHROMETRIC:
                    tiPsychrometricLog.Visibility = Visibility.Visible;
                    tiMoisturemapping.Visibility = Visibility.Collapsed;
                    rdPsychrometricLog.IsChecked = true;
                    break;
            }
        }

        public Action<LicenceOptions, bool> LicenceException { get; set; }

		public PredictADry.BizLogic.Loss Loss { get; set; }

		#region ILoss members

        event InvokeMessageDelegate _invokeMessage;

		public event InvokeMessageDelegate InvokeMessage
		{
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
		}

		/// <summary>
		/// Raises InvokeMessage to its subscribers. The model gets this method as MessageInvoker,
		/// so model messages reach the host through this event.
		/// </summary>
		protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
		{
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
		}

        #endregion

        /// <summary>
        /// Ignores its arguments and asks the host, through LoadContentMethod, to load the
        /// "MOISTUREMAP" content. The model receives it as CurrentMoistureMappingInvoker.
        /// </summary>
        void OpenMoistureMapping(object obj, MMEventArgs eargs)
        {
            LoadContentMethod("MOISTUREMAP");
        }


        /// <summary>
        /// Does nothing when the loss explorer has no alert service. Otherwise it attaches the two
        /// completion callbacks and starts population on this control's Dispatcher.
        /// </summary>
        void UpdateAlerts()
        {
            try
            {
                if (LossModule.Alerts == null)
                    return;
                // Each callback is attached only while the slot is empty, so repeated refreshes
                // keep the first one. The lambdas read the Model property when they run, not when
                // they are attached.
                if (LossModule.Alerts.LoadPsychometricCompleteCallback == null)
                    LossModule.Alerts.LoadPsychometricCompleteCallback = () =>
                    {
                        foreach (PsychrometricDataItem ditem in Model.PsychrometricLogItem)
                        {
                            var current = from i in LossModule.Alerts.Alerts
                                          where (((i.Type == AlertType.PSYCHROMETRICLOG) && (i.ItemId.Equals(ditem.Log.LogId))))
                                          select i;

                            // A log matches alerts of type PSYCHROMETRICLOG whose ItemId equals
                            // its LogId. Two such alerts give HasPsychrometricAlert true and an
                            // Alerts list of two. No match gives false and an empty list.
                            ditem.HasPsychrometricAlert = current.Count() > 0;
                            ditem.Alerts = current.ToList();
                        }
                    };
                if (LossModule.Alerts.LoadMoistureCompleteCallback == null)
                    LossModule.Alerts.LoadMoistureCompleteCallback = () =>
                    {
                        foreach (var item in Model.Areas)
                        {
                            // Moisture alerts are matched through ParentId against the area's
                            // AreaId, not through ItemId as the log alerts are.
                            var current = from i in LossModule.Alerts.Alerts
                                          where (((i.Type == AlertType.MOISTUREMAP) && (i.ParentId.Equals(item.Area.AreaId))))
                                          select i;

                            item.HasMoistureAlert = current.Count() > 0; ;
                            item.Alerts = current.ToList();
                        }
                    };

                LossModule.Alerts.DispatchPopulateException(Dispatcher);
            }
            catch (Exception ex)
            {
                // Exceptions raised while setting up alerts are logged, not rethrown, so a refresh
                // failure does not reach the caller.
                LogExtensions.LogThis(ex);
            }
        }


        Action LoadAlerts { get; set; }

		QuickLinksModel Model { get; set; }
		/// <summary>
		/// Reports view-only licensing together with the mitigation-installed flag. It then builds
		/// a new model on each load and wires the callbacks into it before it becomes the
		/// DataContext.
		/// </summary>
		void ucQLink_Loaded(object sender, RoutedEventArgs e)
		{
            LogExtensions.LogThis("ucLossQuickLinks loaded called");
            if (LicenceException != null)
                LicenceException(LicenceOptions.VIEW_ONLY, DataAccessors.Utils.IsMitigationInstalled);

			// The three style colours are read here, so they come from the resources merged in the
			// constructor or from their fallbacks.
			QuickLinksModel model = new QuickLinksModel(Loss, DataAccessors.PADDataManager.DataUtil, FloorBackground, FloorNCeilingColor, WallColor, DataAccessors.PADDataManager.GetDefaultDateTime);
			model.UIDispatcher = Dispatcher;
            model.MessageInvoker = OnInvokeMessage;
            Action<object, MMEventArgs> mmInvoke = this.OpenMoistureMapping;
            model.CurrentMoistureMappingInvoker = mmInvoke;
			model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(omodel_PropertyChanged);
			model.UpdateWorkflowStatus = OnUpdateWorkflowStatus;
			model.UpdateAlertsCallback = UpdateAlerts;

			if (DataAccessors.WindowFactory.CurrentFloorSelection != null)
			{
				// A floor selection left by the window factory becomes this model's current
				// chamber.
				CurrentFloorSelectionEventArgs = DataAccessors.WindowFactory.CurrentFloorSelection;
				model.SetCurrentChamber(DataAccessors.WindowFactory.CurrentFloorSelection.CurrentFloorObject);
			}

            if (DataAccessors.WindowFactory.CurrentInvokerData != null)
            {
                model.InvokerChamberId = DataAccessors.WindowFactory.CurrentInvokerData.ParentId;
                model.InvokerLogId = DataAccessors.WindowFactory.CurrentInvokerData.ItemId;
                // The invoker data is cleared after it is copied, so the chamber and log it points
                // at are applied on one load only. For example, an alert chosen in ucLossSummary
                // sets ParentId and ItemId, and these become InvokerChamberId and InvokerLogId
                // here.
                DataAccessors.WindowFactory.CurrentInvokerData = null;
            }

			DataContext = model;
			rdPsychrometricLog.IsChecked = true;
            // Model is assigned after DataContext. IsStatusDirty, Type and the alert callbacks all
            // read this property.
            Model = model;

			AlertModel.ResetTripDatas();

            // When the model's DateValidation is false, all four date pickers stop displaying
            // dates after the current moment.
            if (Model.DateValidation == false)
            {
                dpTimestampDate.DisplayDateEnd = dpTimestampDateDef.DisplayDateEnd = dpendDateTime.DisplayDateEnd = dpstartDateTime.DisplayDateEnd = DateTime.Now;
            }
		}
		void omodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a change notification named "UpdateAlert" triggers an alert refresh. Other
			// property changes are ignored.
			if (e.PropertyName.Equals("UpdateAlert"))
			{
				UpdateAlerts();
			}
		}

        /// <summary>
        /// If the resource is absent or is not a System.Drawing.Color, the unboxing cast throws and
        /// the catch returns White. FloorNCeilingColor and WallColor fall back the same way, to
        /// Silver and LightBlue.
        /// </summary>
        public Color FloorBackground
        {
            get
            {
                try
                {
                    return (Color)Resources["FloorBackground"];
                }
                catch
                {
                    return System.Drawing.Color.White;
                }
            }
        }
        public Color FloorNCeilingColor
        {
            get
            {
                try
                {
                    return (Color)Resources["FloorCeiling"];
                }
                catch
                {
                    return System.Drawing.Color.Silver;
                }
            }
        }
        public Color WallColor
        {
            get
            {
                try
                {
                    return (Color)Resources["FloorWall"];
                }
                catch
                {
                    return System.Drawing.Color.LightBlue;
                }
            }
        }
        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        public Action UpdateWorkflowStatus { get; set; }
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }


        public ucLossExplorer LossModule { get; set; }
        public Action<string> LoadContentMethod { get; set; }

        /// <summary>
        /// Offers to save pending work before the view goes away. A dirty selected log offers a
        /// save of the log details. A pending new moisture reading that needs saving offers to add
        /// it. Each save runs only on an explicit yes, and a dismissed dialog counts as no.
        /// </summary>
        void ucQLink_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                QuickLinksModel Model = DataContext as QuickLinksModel;
                if (Model.SelectedLogDetail != null)
                {
                    if (Model.SelectedLogDetail.IsDirty)
                    {
                        bool? validate = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                        if (validate.HasValue && validate.Value)
                            Model.SavePsychrometricLogdDetails();
                    }
                }

                if (Model.AddNewDataItem != null)
                {
                    if (Model.AddNewDataItem.NeedsSave)
                    {
                        bool? validate = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                        if (validate.HasValue && validate.Value)
                            Model.AddNewMoistureReading();
                    }
                }
                else
                {
                    // CheckAll is checked only when there is no pending new data item, so at most
                    // one of the two moisture prompts appears.
                    if (Model.CheckAll)
                    {
                        bool? validate = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeyitemsmodifiederrormsg"));
                        if (validate.HasValue && validate.Value)
                            Model.SaveItem();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors during unload are logged so that they do not escape the Unloaded handler.
                LogExtensions.LogThis(ex);
            }
        }


        /// <summary>
        /// True when either the psychrometric or the moisture flag is set. Assigning a value writes
        /// it to both flags at once.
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
        public UpdateType Type
        {
            // Both flags set gives BOTH, one flag gives PSYCHROM or MOISTUREMAP, and neither gives
            // NONE.
            get
            {
                if (Model.IsPsychrometricDirty && Model.IsMoistureDirty)
                    return UpdateType.BOTH;
                else if (Model.IsPsychrometricDirty)
                    return UpdateType.PSYCHROM;
                else if (Model.IsMoistureDirty)
                    return UpdateType.MOISTUREMAP;
                else
                    return UpdateType.NONE;
            }
        }

        private void btnAlternate_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons act only when the control sits inside a wndHome. Otherwise the click
            // does nothing.
            wndHome home = DataAccessors.Utils.TryFindParent<wndHome>(this);
            if (home != null)
            {
                home.OpenAlternateView(EditorView.Alternate);
            }
        }

        private void btnGoTOMM_Click(object sender, RoutedEventArgs e)
        {
            wndHome home = DataAccessors.Utils.TryFindParent<wndHome>(this);
            if (home != null)
            {
                home.LoadContent(new PAD.Wizards.ucMoistureMappingSingleWiz());
            }
        }
    }
}
