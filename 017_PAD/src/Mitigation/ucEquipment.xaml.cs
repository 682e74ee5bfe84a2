/*
 * A user control that lists equipment for a loss and saves the items the user checks, reporting
 * problems through the InvokeMessage event. On load it tells any attached LicenceException
 * callback whether mitigation is installed, then fills the list from the model. The button saves
 * right away, and unloading asks the user whether to save checked items first. Loss should be set
 * before Model is first read, because the model is built from Loss at that moment.
 */
using PADViewModel;
using PredictADry.BizLogic.Services;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PAD.Mitigation
{
    /// <summary>
    /// Interaction logic for ucEquipment.xaml
    /// </summary>
    public partial class ucEquipment : UserControl, ILoss
    {
        #region Dependency Property
        private static readonly DependencyProperty dpModel = DependencyProperty.Register(nameof(ucEquipment.dpModel), typeof(AirMoverDataModel), typeof(ucEquipment));

        public AirMoverDataModel Model
        {
            get
            {
                // The model is created on first read from the current Loss and stored back, so
                // later reads reuse it; changing Loss afterwards does not rebuild it.
                var model = GetValue(dpModel) as AirMoverDataModel;
                if (model == null)
                {
                    model = new AirMoverDataModel(Loss, DataAccessors.PADDataManager.DataUtil);
                    Model = model;
                }
                return model;
            }
            set
            {
                SetValue(dpModel, value);
            }
        }
        #endregion

        public ucEquipment()
        {
            InitializeComponent();
            // Merges the shared style dictionary only when one is returned; otherwise the control
            // keeps just its own resources.
            var style = DataAccessors.Utils.GetStyleResource();
            if (style != null)
                Resources.MergedDictionaries.Add(style);
        }

        #region ILoss

        public PredictADry.BizLogic.Loss Loss { get; set; }

        private event InvokeMessageDelegate _invokeMessage;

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

        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // Raises the message only when a handler is attached, so with no subscriber failures
            // are not shown.
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        public Action<LicenceOptions, bool> LicenceException { get; set; }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // The grid is enabled or disabled by the install flag only when a licence callback is
            // attached; with no callback the grid keeps its XAML state.
            if (LicenceException != null)
            {
                MyGrid.IsEnabled = DataAccessors.Utils.IsMitigationInstalled;
                LicenceException(LicenceOptions.Mitigation, DataAccessors.Utils.IsMitigationInstalled);
            }
            FillEquipment();
        }

        private void FillEquipment()
        {
            // With no equipment the localized instruction text is shown and the list is never
            // bound.
            if (!Model.IsEquipmentExists)
                tbInstruction.Text = Application.Current.Resources["rKeynoareafound"] as string;
            else
                lstEquipments.DataContext = Model.GetCollectionViewArea();
        }

        private void UpdateEquipment()
        {
            try
            {
                bool isSuccess = Model.SaveEquipment();
                // A false result means the save was refused, and the warning explains that notes
                // are required when Actual is out of range.
                if (isSuccess == false)
                    OnInvokeMessage("Items checked are not saved. Note : You must put notes if Actual is not in range.", MessageSensitivity.Warning);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage("Items checked are not saved. " + ex.Message, MessageSensitivity.Warning);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UpdateEquipment();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CheckForSave();
        }

        private void CheckForSave()
        {
            try
            {
                // Prompts only when items are checked; only an explicit Yes saves, so No or a
                // dismissed box (null) leaves the changes unsaved.
                if (Model.HasCheckedItems)
                {
                    bool? response = WPFWindow.wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeyitemsmodifiederrormsg"] as string, WPFWindow.WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
                    if ((response.HasValue) && (response.Value))
                        UpdateEquipment();
                }
            }
            catch (Exception ex)
            {
                // Errors during unload are logged but not shown to the user.
                ex.LogThis();
            }

        }

        private void Calculator_CalculatorOpened(object sender, EventArgs e)
        {
        }

        private void Calculator_CalculatorClosed(object sender, EventArgs e)
        {
        }

    }
}
