/*
 * Shows a read-only summary of one loss. A menu list swaps a detail view into the main dock panel,
 * and every detail view shares one lazily created LossSummaryModel and the control's style
 * dictionary. On load, the loss fields are copied into text elements and the model becomes the
 * DataContext. Choosing an alert in the Exceptions view hands the alert to the window factory and
 * opens the module it names, which lets the opened module pick up the alert's ids.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using PredictADry.BizLogic;
using PADViewModel;

using PAD.Mitigation;
using PAD.LossInfo;
using PredictADry.BizLogic.Services;


namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucLossSummary.xaml
    /// </summary>
    public partial class ucLossSummary : UserControl, ILoss
    {
        LossSummaryModel _menu;
        PredictADry.BizLogic.Loss _loss;

        public ucLossSummary()
        {
            InitializeComponent();
            var rdict = DataAccessors.Utils.GetStyleResource();
            if (rdict != null)
            {
                // The style dictionary is kept so that each detail view created from the menu can
                // merge the same resources.
                this.CurrentStyle = rdict;
                Resources.MergedDictionaries.Add(rdict);
            }
                
        }

        public System.Windows.ResourceDictionary CurrentStyle { get; set; }

        public System.Windows.FrameworkElement CurrentElement { get; set; }

        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public PredictADry.BizLogic.Loss Loss
        {
            get { return _loss; }
            set { _loss = value; }
        }

		#region ILoss members

		event InvokeMessageDelegate _invokeMessage;

		public event InvokeMessageDelegate InvokeMessage
		{
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
		}

		protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
		{
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
		}
		#endregion

        /// <summary>
        /// The model is created on first access from the Loss set at that moment and reused
        /// afterwards. Loss therefore has to be assigned before the first read, which happens at
        /// load.
        /// </summary>
        public LossSummaryModel Model
        {
            get {
                this._menu = this._menu == null ? new LossSummaryModel(this.Loss, PAD.DataAccessors.PADDataManager.DataUtil, this.Dispatcher) : this._menu;
                return this._menu; 
            }
        }

        public string LossSummary
        {
            get;
            set;
        }

        /// <summary>
        /// Reports view-only licensing first, then binds to the shared model and fills the loss
        /// header.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("ucLossSummary loaded called");
            if (LicenceException != null)
                LicenceException(LicenceOptions.VIEW_ONLY, DataAccessors.Utils.IsMitigationInstalled);

            DataContext = Model;
            GetLossInfo();
        }

        /// <summary>
        /// Copies the loss fields once per load, so later changes to Loss are not reflected until
        /// the next load.
        /// </summary>
        private void GetLossInfo()
        {
            rlossdate.Text = Loss.LossDate;
            rlossno.Text = Loss.LossName;
            rclaim.Text = Loss.Claim;
            rCause.Text = Loss.Cause;
            rOwnerName.Text = Loss.OwnerName;
            rAddress.Text = Loss.Address;
            rPhoneNo.Text = Loss.PhoneNumber;
        }

        private void lstMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The previous detail view is removed first. A selection with no matching menu name,
            // or no selection at all, leaves the panel empty and sets CurrentElement to null.
            LossMenuItem item = lstMenu.SelectedItem as LossMenuItem;
            FrameworkElement ele = null;
            if (CurrentElement != null)
                dcMain.Children.Remove(CurrentElement);
            switch (item != null ? item.MenuName : null)
            {
                case "Floor Plans":
                    ele = new ucSmryFloorplans();
                    ele.DataContext = Model;
                    break;
                case "Drying Chamber Details":
                    ele = new ucSmryDryingChambers();
                    ele.DataContext = Model;
                    break;
                case "Airmovers":
                    ele = new ucSmryAirmovers();
                    ele.DataContext = Model;
                    break;
                case "Psychrometric Logs":
                    ele = new ucSmryPsychometricLogs();
                    ele.DataContext = Model;
                    break;
                case "Moisture Maps":
                    // Unlike the other views, the moisture-map view also receives the model
                    // through its constructor.
                    ele = new ucSmryMoistureMaps(Model);
                    ele.DataContext = Model;
                    break;
                case "Loss Pricing":
                    ele = new ucSmryLossPricing();
                    ele.DataContext = Model;
                    break;
                case "Line Items":
                    ele = new ucSmryAreaItems();
                    ele.DataContext = Model;
                    break;
                case "Notes":
                    ele = new ucSmryNotes();
                    ele.DataContext = Model;
                    break;
                case "Price Lists":
                    ele = new ucSmryPriceLists();
                    ele.DataContext = Model;
                    break;
                case "Tripwise Readings":
                    ele = new ucSmryLossTrips();
                    ele.DataContext = Model;
                    break;
                case "Exceptions":
                    var ualert = new ucSmryExceptionAlert();
                    ele = ualert;
                    ele.DataContext = Model;
                    // Subscribes to alert selection so that choosing an alert can navigate to its
                    // module.
                    ualert.LossAlert.AlertSelectionChanged += this.ualert_AlertSelectionChanged;
                    break;
            }
            if (ele != null)
            {
                dcMain.Children.Add(ele);
                DockPanel.SetDock(ele, Dock.Left);
                ele.Resources.MergedDictionaries.Add(CurrentStyle);
            }
            CurrentElement = ele;
        }

		private void ualert_AlertSelectionChanged(object sender, AlertEventArgs e)
		{
            // The event arguments are stored as CurrentInvokerData even when ItemId is empty. The
            // module named by ModuleName is loaded only when ItemId has a value.
            wndHome home = DataAccessors.Utils.TryFindParent<wndHome>(this);
			DataAccessors.WindowFactory.CurrentInvokerData = e;
            if (!string.IsNullOrEmpty(e.ItemId))
                home.LoadContent(e.ModuleName);
		}
    }
}
