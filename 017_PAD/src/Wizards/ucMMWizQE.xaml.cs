/*
 * Hosts a moisture-mapping screen for one loss. It is built with a MoistureMapModel and a loss,
 * and it binds the model and wires the model's callbacks when the control loads. On load it
 * applies the mitigation licence, shows either the map panel or a no-floor-plan message, and
 * preselects an area from WindowFactory's invoker data or current floor selection. Most text
 * handlers parse typed values into model properties, log parse failures and keep the old value.
 * Material downloads run CallServer through RunThread and report back on the UI dispatcher, while
 * dirty state and disposal go to the model.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.ObjectClasses;
using Microsoft.Windows.Controls;
using PAD.DataAccessors;
using PAD.Loss;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using WPFWindow;

namespace PAD.Wizards
{
	using Loss = PredictADry.BizLogic.Loss;

	/// <summary>
	/// Interaction logic for ucMMWizQE.xaml
	/// </summary>
	public partial class ucMMWizQE : UserControl, ILoss, IUpdateStatus, IDisposable, IUpdateAlert
	{
		#region Fields 

		Thickness _marginbtnSave;
		/// <summary>
		/// Holds the model given to the constructor; Model is copied from it only in
		/// UserControl_Loaded.
		/// </summary>
		private MoistureMapModel _mMModel = null;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Leaves Loss and MMModel null, so both must be set before the control loads, because
		/// UserControl_Loaded reads Loss.FranId and uses Model.
		/// </summary>
		public ucMMWizQE()
		{
			InitializeComponent();

			// Theme resources are merged only when Utils returns a dictionary.
			var themeResource = Utils.GetStyleResource();
			if (themeResource != null)
			{
				Resources.MergedDictionaries.Add(themeResource);
			}
		}
		public ucMMWizQE(MoistureMapModel mmmodel, Loss loss)
		{
			InitializeComponent();
			var themeResource = Utils.GetStyleResource();
			if (themeResource != null)
			{
				Resources.MergedDictionaries.Add(themeResource);
			}
			Loss = loss;
			MMModel = mmmodel;

		}
		#endregion

		#region Properties

		CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }
		/// <summary>
		/// ViewModel of this wizard
		/// </summary>
		public MoistureMapModel Model { get; set; }

		private Thickness marginbtnSave
		{
			get { return _marginbtnSave; }

			set { _marginbtnSave = value; }
		}

		public Action<LicenceOptions, bool> LicenceException { get; set; }
		public Loss Loss { get; set; }
		public event InvokeMessageDelegate InvokeMessage;
		/// <summary>
		/// Raises InvokeMessage for alerts, confirmations and errors; nothing happens when no
		/// handler is attached.
		/// </summary>
		protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
		{
			var handler = InvokeMessage;
			handler?.Invoke(message, sensitivity);
		}


		/// <summary>
		/// Any exception, such as Loss being null, is swallowed and an empty string is returned.
		/// </summary>
		private string LossId
		{
			get
			{
				try
				{
					return this.Loss.GlobalId;
				}
				catch
				{
					return "";
				}
			}
		}
		#endregion

		#region Actions
		public Action<string> LoadContentMethod { get; set; }

		#endregion

		#region MethodsHandler

		/// <summary>
		/// Initialize Moisture Mapping Container
		/// </summary>
		private void InitializeMoistureMappingContainer()
		{
			try
			{
				// True shows the map panel and hides the no-floor-plan message; false does the
				// reverse.
				var isFloorSelected = Model.IsFloorPlanCreated;


				// Area/Point Control container
				spMainPanel.Visibility = isFloorSelected ? Visibility.Visible : Visibility.Collapsed;
				spNoFPMessage.Visibility = isFloorSelected ? Visibility.Collapsed : Visibility.Visible;

				// Add MicroControl Container
				moistureMapContainer.Child = Model.MoistureMappingUtil.MoistureMapControl;
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
		}
		/// <summary>
		/// Acts only when a LicenceException callback is attached, and then passes it whether
		/// mitigation is installed.
		/// </summary>
		private void CheckMitigationLicence()
		{
			if (LicenceException != null)
			{
				// Comparing with true disables the grid unless the flag is exactly true.
				this.MyGrid.IsEnabled = Utils.IsMitigationInstalled == true;
				if (!Utils.IsMitigationInstalled == true)
				{
					this.moistureMapContainer.Visibility = Visibility.Collapsed;
				}


				LicenceException(LicenceOptions.Mitigation, Utils.IsMitigationInstalled == true);
			}
		}
		#endregion

		#region Properties


		public MoistureMapModel MMModel
		{
			get { return _mMModel; }
			set
			{
				_mMModel = value;

			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Model must be assigned from MMModel before the PropertyChanged subscription and
		/// InitializeMoistureMappingContainer, which both dereference Model.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			LogExtensions.LogThis("UcMoistureMapping Loaded is called");

			this.CheckMitigationLicence();

			var selectedDate = new DateTime?(PADDataManager.GetDefaultDateTime(this.Loss.FranId));

			Model = MMModel;
			this.DataContext = Model;
			Model.PropertyChanged += Model_PropertyChanged;

			InitializeMoistureMappingContainer();

			tsPanel.Visibility = PADDataManager.HasPermission ? Visibility.Visible : Visibility.Collapsed;
			// Lets the model read the date and time pickers, falling back to the per-franchise
			// default date.
			Model.GetSelectedDate = GetSelectedDate;
			Model.GetDefaultDateTime = PADDataManager.GetDefaultDateTime;

			Model.UpdateWorkflowStatus = OnUpdateWorkflowStatus;
			cmbMaterialUnit.ItemsSource = Model.MaterialUnits;
			this.marginbtnSave = btnSave.Margin;

			// Invoker data takes precedence over the floor selection, and it is cleared after use
			// so a later load does not reselect the same area and point.
			if (WindowFactory.CurrentInvokerData != null &&
				!string.IsNullOrEmpty(WindowFactory.CurrentInvokerData.ParentId))
			{
				var areaId = WindowFactory.CurrentInvokerData.ParentId;

				//Set Invoker Area Id
				Model.InvokerAreaId = areaId;
				Model.InvokerPointId = WindowFactory.CurrentInvokerData.ItemId;

				//Reset popup to avoid invalid selection after popup return.
				WindowFactory.CurrentInvokerData = null;
			}
			else if (WindowFactory.CurrentFloorSelection != null)
			{
				var floorSelection = WindowFactory.CurrentFloorSelection;
				if (floorSelection.CurrentFloorObject != null)
				{
					var id = floorSelection.CurrentFloorObject.UniqueId;
					// Selects the area by the floor object's UniqueId.
					Model.SelectArea(id);
					CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
				}
			}
			// Gives the model this control's Dispatcher.
			Model.UIDispatcher = this.Dispatcher;
			this.txtTemperature.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
			this.txtHeight.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
			this.txtReading.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
			this.txtEMCValue.PlacePosition = System.Windows.Controls.Primitives.PlacementMode.Top;
		}

		/// <summary>
		/// Only ReadingTimeStamp and CurrentMoistureContentRow changes are handled; others are
		/// ignored.
		/// </summary>
		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ReadingTimeStamp": SelectTimestamp(); break;
				case "CurrentMoistureContentRow": SelectMoistureContentRow(); break;
				default: break;
			}
		}

		/// <summary>
		/// Copies EMC, unit and goal EMC from the selected material row, then recalculates the
		/// deviation; a null row leaves the values unchanged.
		/// </summary>
		private void SelectMoistureContentRow()
		{var cmcrow = Model.CurrentMoistureContentRow;
			if (cmcrow != null)
			{
				Model.EMC = cmcrow.EMC;
				Model.CurrentMaterialUnit = cmcrow.MaterialUnit;
				Model.GoalEMC = cmcrow.GoalEmc;
				Model.SetDeviation();
			}
		}

		/// <summary>
		/// Pushes the model timestamp into both pickers and reveals the timestamp label.
		/// </summary>
		private void SelectTimestamp()
		{
			var timeStamp = Model.ReadingTimeStamp;
			dpTimestamp.SelectedDate = timeStamp;
			tpTimestamp.SelectedDateTime = timeStamp;
			tbTimeStamp.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Joins the date picker's day with the time picker's hour, minute and second; for example,
		/// a chosen day plus 14:30:05 gives that day at 14:30:05 with milliseconds dropped. If
		/// either picker has no value, .Value throws and the franchise default date is returned.
		/// </summary>
		private DateTime GetSelectedDate()
		{
			try
			{
				var timePickersOldTime = this.dpTimestamp.SelectedDate.Value;
				var timePickersTime = this.tpTimestamp.SelectedDateTime.Value;

				var selectedDate = new DateTime(timePickersOldTime.Year, timePickersOldTime.Month, timePickersOldTime.Day,
					timePickersTime.Hour, timePickersTime.Minute, timePickersTime.Second);

				return selectedDate;
			}
			catch
			{
				return PADDataManager.GetDefaultDateTime(this.Loss.FranId);
			}
		}

		private void btnDownloadMaterials_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				LogExtensions.LogThis("Material download called");
				// Without a connection the user is alerted and no download starts.
				if (!Utils.IsConnectedToInternet)
				{
					OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Alert);
					return;
				}
				OnInvokeMessage((Application.Current.Resources["rKeydownloadmaterial"] as string), MessageSensitivity.Confirmation);
				// The callback is attached before Start so the result of the worker is not missed.
				RunThread.CallBackSubmitted1Arg += RunThread_CallBackSubmitted1Arg;
				RunThread.Start(CallServer, false);
			}
			catch (Exception ex)
			{
				OnInvokeMessage(ex.Message, MessageSensitivity.Error);
			}

		}

		/// <summary>
		/// Detaches itself first so repeated downloads do not stack handlers, then runs all UI
		/// updates on the control's thread with Dispatcher.Invoke. Success hides the progress
		/// indicator and reloads moisture content; failure also resets the cursor and shows the
		/// error text.
		/// </summary>
		void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
		{
			RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
			if (Argument.Status)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
						(System.Windows.Forms.MethodInvoker)(() =>
						{

							cpb.Visibility = System.Windows.Visibility.Collapsed;
							OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterialsucces"] as string, MessageSensitivity.Confirmation);
							Model.LoadMoistureContent();
						}));
			}
			else
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal,
						 (System.Windows.Forms.MethodInvoker)(() =>
						 {

							 cpb.Visibility = System.Windows.Visibility.Collapsed;
							 this.Cursor = Cursors.Arrow;
							 wndMessageBox.Instance.ShowError(this, Argument.TextMessage);
						 }));
			}

		}

		/// <summary>
		/// Uses the loss's franchise id when it can be read, otherwise logs the error and keeps the
		/// user's franchise id, then hands the download result to RunThread.OnInvokeCallBack.
		/// </summary>
		private void CallServer(bool showSuccessMessage)
		{
			try
			{
				var franchisee = UserData.FranId;
				try
				{
					franchisee = (this.Loss).FranId;
				}
				catch (Exception ex)
				{
					LogExtensions.LogThis(ex);
				}

				var info = PADDataManager.DataUtil.DownLoadDataUtil.DownloadDryMoistureContent(franchisee);

				RunThread.OnInvokeCallBack(info);
			}
			catch (Exception ex)
			{
				OnInvokeMessage(ex.Message, MessageSensitivity.Error);

			}
		}

		private void txtReading_TextChanged(object sender, EventArgs e)
		{
			try
			{
				var reading = Convert.ToSingle(txtReading.Message);
				var emc = Convert.ToSingle(txtEMCValue.Message);
				var diff = reading - emc;
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
		}

		private void btnClosepup_Click(object sender, RoutedEventArgs e)
		{
			puppoints.IsOpen = false;
		}

		public Action UpdateWorkflowStatus { get; set; }
		/// <summary>
		/// Assigned to the model in UserControl_Loaded so the model can notify whoever set
		/// UpdateWorkflowStatus; nothing happens when it is unset.
		/// </summary>
		public void OnUpdateWorkflowStatus()
		{
			if (UpdateWorkflowStatus != null)
				UpdateWorkflowStatus();
		}

		private void btnwallpopupClose_Click(object sender, RoutedEventArgs e)
		{
			pupWallList.IsOpen = false;
		}

		public ucLossExplorer LossModule { get; set; }
		public Action<UIElement> LoadClassicModule { get; set; }

		/// <summary>
		/// Acts only when a point is selected. The WinForms map host is shrunk to 1x1 so it does
		/// not cover the picture wizard overlay, and the wizard is tied to the selected point's
		/// UniqueId.
		/// </summary>
		private void btnAddPhoto_Opened(object sender, RoutedEventArgs e)
		{
			if (Model.CurrentPoint != null)
			{
				moistureMapContainer.Child.Height = 1;
				moistureMapContainer.Child.Width = 1;
				var wiz = new ucPictureWiz();
				wiz.Loss = this.Loss;
				wiz.Model.MoisturePointId = Model.CurrentPoint.Point.UniqueId;
				grdAddImage.Children.Add(wiz);
				cvAddImage.Visibility = Visibility.Visible;
			}
		}

		private void btnCloseCanvas_Click(object sender, RoutedEventArgs e)
		{

			try
			{
				// Index 1 expects the wizard to be the second child of the grid; if it is missing
				// the exception is logged and closing continues.
				grdAddImage.Children.RemoveAt(1);
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
			cvAddImage.Visibility = Visibility.Collapsed;
			// Restores the map host to its full 616 by 612 size after the overlay closes.
			moistureMapContainer.Child.Height = 616;
			moistureMapContainer.Child.Width = 612;
		}

		void moistureMapContainer_LayoutError(object sender, System.Windows.Forms.Integration.LayoutExceptionEventArgs e)
		{
			// Suppresses layout exceptions from the WinForms host instead of letting them
			// propagate.
			e.ThrowException = false;
		}
		#endregion

		#region FormValidation

		/// <summary>
		/// The wall list opens only when the model reports existing points for the area; otherwise
		/// it stays closed and a message is shown.
		/// </summary>
		private void tbtnToggle_Click(object sender, RoutedEventArgs e)
		{
			Model.CurrentExistingPoints = null;
			var t = Model.CurrentExistingPoints;

			if (!Model.HasExistingPoints)
			{
				pupWallList.IsOpen = false;
				wndMessageBox.Instance.ShowMessage("No points are available on this area");				
			}
			else
			{
				pupWallList.IsOpen = true;
			}
		}
		/// <summary>
		/// Non-numeric text throws on conversion, which is logged, and the model keeps its previous
		/// temperature.
		/// </summary>
		private void txtTemperature_txtChangeEvent(string textContent)
		{
			try
			{
				Model.ReadingTemperature = Convert.ToDouble(textContent);
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
		}

		private void txtEMCValue_txtChangeEvent(string textContent)
		{
			try
			{
				Model.EMC = Convert.ToDouble(textContent);
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
		}
		private void txtReading_txtChangeEvent(string textContent)
		{
			try
			{
				Model.ReadingValue = Convert.ToDouble(textContent);
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
		}
		private void txtVapourPressure_txtChangeEvent(string textContent)
		{
			try
			{
				Model.VapourPressure = Convert.ToDouble(textContent);
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}
		}
		private void txtHeight_txtChangeEvent(string textContent)
		{
			try
			{
				// Height is stored as raw text with no numeric parsing.
				Model.ReadingHeight = textContent;
			}
			catch (Exception ex)
			{
				LogExtensions.LogThis(ex);
			}

		}

		#endregion

		/// <summary>
		/// Disposes only the model.
		/// </summary>
		public void Dispose()
		{
			Model?.Dispose();
		}

		/// <summary>
		/// Proxies the model's moisture dirty flag; before a model exists it reads false and
		/// ignores writes.
		/// </summary>
		public bool IsStatusDirty
		{
			get
			{
				return Model != null ? Model.IsMoistureDirty : false;
			}
			set
			{
				if (Model != null)
				{
					Model.IsMoistureDirty = value;
				}
			}
		}

		/// <summary>
		/// Always reports UpdateType.OnAny.
		/// </summary>
		public UpdateType Type
		{
			get { return UpdateType.OnAny; }
		}

		/// <summary>
		/// Checked narrows the point list to 150 and the map to 480/460 to make room for the extra
		/// grid; unchecked restores 250 and 800/780. The host is kept 20 narrower than its border.
		/// </summary>
		private void tbtnMore_Click(object sender, RoutedEventArgs e)
		{
			if (tbtnMore.IsChecked.GetValueOrDefault())
			{
				grdMore.Visibility = Visibility.Visible;
				lstPoints.MinWidth = 150;
				lstPoints.MaxWidth = 150;

				brdmoistureMapContainer.MinWidth = 480;
				brdmoistureMapContainer.MaxWidth = 480;

				moistureMapContainer.MinWidth = 460;
				moistureMapContainer.MaxWidth = 460;
				tbtnMore.Content = "L e s s";
			}
			else
			{
				grdMore.Visibility = Visibility.Collapsed;
				lstPoints.MinWidth = 250;
				lstPoints.MaxWidth = 250;

				brdmoistureMapContainer.MinWidth = 800;
				brdmoistureMapContainer.MaxWidth = 800;

				moistureMapContainer.MinWidth = 780;
				moistureMapContainer.MaxWidth = 780;

				tbtnMore.Content = "M o r e";
			}
		}

		/// <summary>
		/// Resets to the same collapsed layout as the unchecked More toggle.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			grdMore.Visibility = Visibility.Collapsed;
			lstPoints.MinWidth = 250;
			lstPoints.MaxWidth = 250;

			brdmoistureMapContainer.MinWidth = 800;
			brdmoistureMapContainer.MaxWidth = 800;

			moistureMapContainer.MinWidth = 780;
			moistureMapContainer.MaxWidth = 780;

			tbtnMore.Content = "M o r e";
		}
	}
}
