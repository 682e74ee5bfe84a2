/*
 * Hosts a single smart form for a loss and saves it. The constructor takes the form type. Model is
 * built lazily from Loss, FormType and ParentId on first read, so those must be set before the
 * control loads. On load, grdMain is bound to Model and Loading is set, so the first lstForms
 * selection change only clears the selection. Later selections call PopulateForm, which builds the
 * form's panel through FormProviders. Save reports its outcome through InvokeMessage.
 */
using ZenveTo.Common.Utils;
using PADViewModel;
using System;
using PredictADry.BizLogic;
using System.Windows;
using System.Windows.Controls;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic.Services;

namespace PAD.Wizards
{
	public partial class ucSmartLoss : UserControl, ILoss
	{
		#region Local Variables

		/// <summary>
		/// Created once by the Model getter and kept, so changing Loss, FormType or ParentId
		/// afterwards does not rebuild it.
		/// </summary>
		private SmartFormModel _model;
		private PredictADry.BizLogic.Loss _loss;

		#endregion

		#region Class Properties

		public string FormType { get; set; }
		public string ParentId { get; set; }
		public string ParentName { get; set; }

		#endregion

		#region Constructors

		public ucSmartLoss(string formType)
		{
			InitializeComponent();

			// Shared styles are merged only when a dictionary is returned; with null, the control
			// keeps its own resources.
			ResourceDictionary dict = Utils.GetStyleResource();
			if (dict != null) Resources.MergedDictionaries.Add(dict);

			FormType = formType;
		}

		#endregion

		#region Implemented Iterfaces

		/// <summary>
		/// Used to initialize the form
		/// </summary>
		public bool Loading { get; set; }

		/// <summary>
		/// Gets the smart forms model data
		/// </summary>
		public SmartFormModel Model
		{
			get
			{
				// The loss's FranId wins when it is non-empty; otherwise the signed-in user's
				// FranId is used.
				string franId = PredictADry.GlobalShare.UserData.FranId;
				if (Loss != null && !string.IsNullOrEmpty(Loss.FranId)) franId = Loss.FranId;

				if (_model == null)
				{
					_model = new SmartFormModel(Loss, PADDataManager.DataUtil, franId, false,
						FormType, PredictADry.GlobalShare.UserData.PrimaryAccount, ParentId, false);
					Model = _model;
				}
				return _model;
			}
			set { _model = value; }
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
			// Licence handling runs only when a callback is attached: the grid is enabled only if
			// mitigation is installed, and the callback receives the same flag.
			if (LicenceException != null)
			{
				grdMain.IsEnabled = Utils.IsMitigationInstalled;
				LicenceException(LicenceOptions.HidehiddenitemsData, Utils.IsMitigationInstalled);
			}

			grdMain.DataContext = Model;
			// Set after binding so the selection change raised while the list first fills is
			// swallowed by lstForms_SelectionChanged.
			Loading = true;
		}

		public void PopulateForm()
		{
			if (Model.CurrentForm != null)
			{
				var fProviders = new FormProviders();
				fProviders.Resources = this.Resources;
				fProviders.Model = Model;
				fProviders.Loss = this.Loss;

				// The current record is reset before the panel is generated, so the generated
				// controls work on that reset record.
				Model.ResetCurrentRecord();
				var dPanel = fProviders.GetMainDockPanel(Model.CurrentForm);
				svMainContent.Content = dPanel;
				// A form with no data items has nothing to save, so the Save button is hidden.
				if (Model.CurrentForm.DataItems.Count > 0)
				{
					this.btnSave.Visibility = Visibility.Visible;
				}
				else
				{
					this.btnSave.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				// With no current form, the area is cleared to an empty panel and saving is
				// disabled.
				svMainContent.Content = new DockPanel();
				this.btnSave.Visibility = Visibility.Collapsed;
			}
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (Model.Save())
			{
				// MessageSensitivity.CloseWindow is sent on success; the subscriber decides what
				// that does.
				OnInvokeMessage(Application.Current.Resources["rKeysavedsuccessfully"] as string, MessageSensitivity.CloseWindow);
			}
			else
			{
				OnInvokeMessage("Data validation failed. Please recheck.", MessageSensitivity.DataValidation);
			}
		}

		private void lstForms_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// First change after load: the selection is cleared instead of showing a form. Loading
			// is then reset, so every later change populates.
			if (!Loading)
                PopulateForm();
			else lstForms.SelectedIndex = -1;
			Loading = false;
		}
	}
}
