/*
 * Lists the smart-form records of a loss and lets the user add, edit or delete them. Two panels
 * are switched by LoadLayout: dpInitial shows the forms list and dpRecord shows the record editor.
 * Model lives in a dependency property and is created on first read from Loss and the franchise
 * id, so Loss should be set before the control loads. Add and Edit set IsNewRecord and switch to
 * the editor before PopulateForm loads the record and builds its panel. A successful save returns
 * to the list, and every outcome is reported through InvokeMessage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenveTo.Common.Utils;
using PAD.DataAccessors;
using PAD.Mitigation;
using PADViewModel;
using WPFWindow;
using PredictADry.BizLogic.Services;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;

namespace PAD.Wizards
{
	public partial class ucSmartWiz : UserControl, ILoss
	{
		#region Local Variables

		private PredictADry.BizLogic.Loss _loss;

		#endregion

		#region Constructors

		public ucSmartWiz()
		{
			InitializeComponent();

			ResourceDictionary dict = Utils.GetStyleResource();
			if (dict != null) Resources.MergedDictionaries.Add(dict);
		}

		#endregion

		#region Public Dependency Property

		/// <summary>
		/// Backing store for Model, so a model can also be supplied by binding or by setting the
		/// property before load.
		/// </summary>
		public static readonly DependencyProperty ModelProperty =
			DependencyProperty.Register("Model", typeof(SmartFormModel), typeof(ucSmartWiz));

		#endregion

		#region Implemented Iterfaces

		/// <summary>
		/// Gets the smart forms model data
		/// </summary>
		public SmartFormModel Model
		{
			get
			{

				// Read from the dependency property rather than a field, so a model assigned from
				// outside is used as is.
				var _model = this.GetValue(ModelProperty) as SmartFormModel;
				string franId = UserData.FranId;
                if (Loss != null && !string.IsNullOrEmpty(Loss.FranId)) franId = Loss.FranId;

				if (_model == null)
				{
					// Passes true and omits FormType and ParentId, unlike the single-form control,
					// so the model is built over all forms of the loss.
					_model = new SmartFormModel(Loss, PADDataManager.DataUtil, franId, true, UserData.PrimaryAccount);
					// Stored back through SetValue so later reads return this same instance.
					Model = _model;
				}
				return _model;
			}
			set { SetValue(ModelProperty, value); }
		}
		
		public Action<LicenceOptions, bool> LicenceException { get; set; }
		public PredictADry.BizLogic.Loss Loss
		{
			get { return _loss; }
			set { _loss = value; }
		}

		/// <summary>
		/// Invoke the message on screen
		/// </summary>
		private event InvokeMessageDelegate _invokeMessage;

		public event InvokeMessageDelegate InvokeMessage
		{
			add { _invokeMessage += value; }
			remove { _invokeMessage -= value; }
		}

		protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
		{
			if (_invokeMessage != null) _invokeMessage(message, sensitivity);
		}
		#endregion

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (LicenceException != null)
			{
				grdMain.IsEnabled = Utils.IsMitigationInstalled;
				LicenceException(LicenceOptions.HidehiddenitemsData, Utils.IsMitigationInstalled);
			}

			grdForms.DataContext = Model;
			// With no forms defined, the instruction text tells the user what to do instead of
			// leaving an empty list.
			if (Model.Forms.Count == 0)
			{
				tbInstruction.Text = Application.Current.Resources["rKeysmartforminstruction"] as string;
			}
		}

		/// <summary>
		/// When CurrentForm is null, nothing changes, and the editor keeps whatever content it last
		/// showed.
		/// </summary>
		private void PopulateForm()
		{
			if (Model.CurrentForm != null)
			{
				var fProviders = new FormProviders()
				{
					Resources = this.Resources,
					Model = Model,
					Loss = this.Loss
				};

				// Loads the record chosen by IsNewRecord and CurrentRecord before the panel is
				// generated, so the controls show that record.
				Model.LoadCurrentRecord();
				var dPanel = fProviders.GetMainDockPanel(Model.CurrentForm);
				svMainContent.Content = dPanel;
				btnSave.Visibility = Model.CurrentForm.DataItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (Model.Save())
			{
				// Switches back to the list before the success message so the user lands on the
				// forms view.
				LoadLayout(NavigationType.Forms);
				OnInvokeMessage(Application.Current.Resources["rKeysavedsuccessfully"] as string, MessageSensitivity.CloseWindow);
			}
			else
			{
				OnInvokeMessage("Data validation failed. Please recheck.", MessageSensitivity.DataValidation);
			}
		}

		private void LoadLayout(NavigationType navigationType)
		{
			// First, make all the visible panel invisible
			dpInitial.Visibility = Visibility.Collapsed;
			// Both panels are collapsed first so exactly one panel ends visible for each
			// navigation type.
			dpRecord.Visibility = Visibility.Collapsed;

			// Determine the form navigation
			switch (navigationType)
			{
				case NavigationType.Forms:
					dpInitial.Visibility = Visibility.Visible;
					break;
				case NavigationType.Edit:
					dpRecord.Visibility = Visibility.Visible;
					break;
			}
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			LoadLayout(NavigationType.Edit);
			// A new record starts with CurrentRecord cleared, so LoadCurrentRecord in PopulateForm
			// does not reuse the previously selected one.
			Model.IsNewRecord = true;
			Model.CurrentRecord = null;
			PopulateForm();
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			// Editing needs a selected row in lstItems; without one, a prompt is shown instead.
			if (lstItems.SelectedIndex != -1)
			{
				LoadLayout(NavigationType.Edit);
				Model.IsNewRecord = false;
				PopulateForm();
			}
			else OnInvokeMessage(PADResources.GetItem("rKeyselectitemtoedit"), MessageSensitivity.CloseWindow);
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (lstItems.SelectedIndex != -1)
			{
				bool? result = wndMessageBox.Instance.ShowConfirm(this, PADResources.GetItem("rKeydeletereading"));
				// The dialog result is nullable; only an explicit true deletes, while false or a
				// dismissed dialog leaves the record.
				if (result.HasValue && result.Value)
					Model.DeleteCurrentRecord();
			}
			else OnInvokeMessage(PADResources.GetItem("rKeyselectitemtodelete"), MessageSensitivity.CloseWindow);
		}

		private void btnBack_Click(object sender, RoutedEventArgs e)
		{
			LoadLayout(NavigationType.Forms);
		}

		public enum NavigationType
		{
			Forms,
			Edit
		}
	}
}
