/*
 * A WPF user control for recording moisture readings against measurement points in the areas of a
 * loss. Loading fills an area list grouped by level and a material list. Selecting an area loads
 * its walls and points, and selecting a point loads its readings into a list whose first row is
 * always a blank new-entry item. Saving validates the form, creates the point if it is not stored
 * yet, writes the reading and reselects the point so the list shows the new data. The control also
 * downloads material data on a background thread, copies points and readings to other walls, and
 * prompts to save unsaved edits when it is unloaded.
 */
using System;
using System.Web;
using System.Xml.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;
using ZenveTo.Common.Utils;
using PAD.DataAccessors;
using ZenveTo.CommonUtils;
using System.Windows.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PADViewModel;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using System.Data;
using System.Linq;
using PAD.Mitigation;
using PredictADry.BizLogic.Services;
using ZenveTo.BaseClasses;
using ZenveTo.MoistureMapping.Utils;
using WPFWindow;
namespace PAD.Wizards
{
	/// <summary>
	/// Interaction logic for ucMoistureMapping.xaml
	/// </summary>
	public partial class ucMoistureMapping : UserControl, ILoss, IUpdateStatus
	{
		/// <summary>
		/// Default constructor; it merges the shared style dictionary, when one is returned, into
		/// this control's resources so the XAML styles resolve.
		/// </summary>
		public ucMoistureMapping()
		{
			InitializeComponent();
			var resourceDictionary = Utils.GetStyleResource();
			if (resourceDictionary != null)
				this.Resources.MergedDictionaries.Add(resourceDictionary);
		}
        
        /// <summary>
        /// Same setup as the default constructor, but the caller decides whether the button for the
        /// classic moisture map module is shown or collapsed.
        /// </summary>
        public ucMoistureMapping(bool IsMoistureMapClassicAvailable)
        {
            InitializeComponent();
            var resourceDictionary = Utils.GetStyleResource();
            if (resourceDictionary != null)
                this.Resources.MergedDictionaries.Add(resourceDictionary);
            btnMoistureMap.Visibility = IsMoistureMapClassicAvailable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

		/// <summary>
		/// One-time guard so PopulateAreas adds the LevelName grouping to the area view only once,
		/// however often the areas are refreshed.
		/// </summary>
		private bool IsGroupDescriptionAdded = false;
		private bool IsAreaGroupAdded = false;

		private Thickness _marginbtnSave;
		private Thickness marginbtnSave
		{
			get { return _marginbtnSave; }
			set { _marginbtnSave = value; }
		}
		public MoisturePointItems MoisturePoints { get; set; }
		public bool AllowTSChange { get; set; }
		private CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }
		/// <summary>
		/// Backing values for Reading and Temperature; the text-change handlers update them, and
		/// AddReading copies them into the saved reading.
		/// </summary>
		private double reading = 0;
		private double temperature = 0;

		public Action<LicenceOptions, bool> LicenceException { get; set; }

		/// <summary>
		/// Runs the startup sequence in order: licence check, area list, material list, then the
		/// initial area selection. The material list must be loaded before a point is selected,
		/// because SetMaterial looks up rows in MoistureContent.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The grid is only enabled when mitigation is installed, and the host is told the
			// licence state through the callback.
			if (LicenceException != null)
			{
				this.MyGrid.IsEnabled = Utils.IsMitigationInstalled;
				LicenceException(LicenceOptions.Moisture, Utils.IsMitigationInstalled);
			}
			CurrentPoint = null;
			InitializeAreaContainer();
			marginbtnSave = btnSave.Margin;
			PopulateAreas();
			LoadMoistureContents();

			// When the control was opened for a specific item, the area is matched on its id
			// without regard to case and the invoker's item becomes the current moisture point.
			if (WindowFactory.CurrentInvokerData != null && !string.IsNullOrEmpty(WindowFactory.CurrentInvokerData.ParentId))
			{
				var area = LoadedAreas.FirstOrDefault(item => item.AreaId.ToUpper().Equals(WindowFactory.CurrentInvokerData.ParentId.ToUpper()));
				MoistureMappingUtil.ShowMoistureMapping(area);
				CurrentArea = MoistureMappingUtil.CurrentArea;
				this.ResetFlowItems();
				SelectArea();
				MoistureMappingUtil.SetCurrentMoisturePoint(WindowFactory.CurrentInvokerData.ItemId);
				// Invoker data is cleared after use so a later load of this control does not jump
				// to the same item again.
				WindowFactory.CurrentInvokerData = null;
			}
			else
			{
				if (WindowFactory.CurrentFloorSelection != null)
				{
					var selection = WindowFactory.CurrentFloorSelection;
					if (selection.CurrentFloorObject != null)
					{
						// Otherwise the area under the current floor-plan selection, if any, is
						// looked up by its unique id and selected in the list.
						var area = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetArea(selection.CurrentFloorObject.UniqueId);
						if (LoadedAreas != null)
						{
							CurrentArea = LoadedAreas.FirstOrDefault(item => item.AreaId.Equals(area.AreaId));
							SelectArea();
							this.CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
						}
					}
				}
			}
			MoistureMappingUtil.UIDispatcher = this.Dispatcher;
			// The date picker cannot go past the present moment, which matches the check in
			// ValidateData that rejects timestamps that are not in the past.
			dpTimestamp.DisplayDateEnd = DateTime.Now;
			// The timestamp may only be changed when the user holds a security token for this
			// loss's owner and the loss is locked. In every other case AllowTSChange ends up
			// false.
			AllowTSChange = PADDataManager.DataUtil.UserManagement.DoesSecurityTokenExists(PredictADry.GlobalShare.UserData.Username,Loss.FranId);
			if (AllowTSChange)
			{
				if (!Loss.IsLossLock)
				{
					AllowTSChange = false;
				}
			}
		}
		private Area _currentarea;
		private Area CurrentArea
		{
			get { return _currentarea; }
			set { _currentarea = value; }
		}
		private string FloorId { get; set; }
		private bool IsAreaContainerSelected { get; set; }
		private void InitializeAreaContainer()
		{
			ResetFlowItems();
		}
		/// <summary>
		/// The selection is cleared first so that assigning the same area again still raises
		/// lstAreas_SelectionChanged and reloads the walls.
		/// </summary>
		private void SelectArea()
		{
			try
			{
				Area curArea = this.CurrentArea;
				lstAreas.SelectedItem = null;
				lstAreas.SelectedItem = curArea;
			}
			catch (Exception e)
			{
				e.LogThis();
			}
		}
		private void ResetFlowItems()
		{
			try
			{
				bool HasMostureAreas = CurrentArea != null;
			}
			catch (Exception e)
			{
				e.LogThis();
			}
		}
		private ObservableCollection<Area> LoadedAreas { get; set; }
		/// <summary>
		/// Builds the grouped area view only the first time, when the list's DataContext is not yet
		/// a collection view; later calls just refresh the existing view. The first area is
		/// preselected when any exist.
		/// </summary>
		private void PopulateAreas()
		{
			try
			{
				var itemsView = lstAreas.DataContext as ICollectionView;
				if (itemsView == null)
				{
					var areas = GetAreas();
					this.LoadedAreas = areas;
					itemsView = CollectionViewSource.GetDefaultView(areas);
					if (LoadedAreas.Count > 0)
					{
						lstAreas.SelectedItem = LoadedAreas[0];
					}
				}
				itemsView.Refresh();
				if (!this.IsAreaGroupAdded)
				{
					itemsView.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
					this.IsAreaGroupAdded = true;
					lstAreas.DataContext = itemsView;
					lstAreas.UpdateLayout();
				}
			}
			catch (Exception e)
			{
				e.LogThis();
			}
		}
		/// <summary>
		/// Gathers the areas of all levels of the current loss into one flat collection, in level
		/// order. The loss id is pushed to the explorer before the levels are queried. Returns null
		/// after logging if any lookup fails.
		/// </summary>
		private ObservableCollection<Area> GetAreas()
		{
			try
			{
				var areas = new ObservableCollection<Area>();
				PADDataManager.DataUtil.LossExplorer.CurrentLossId = Loss.GlobalId;
				var levels = PADDataManager.DataUtil.LossExplorer.LevelUtils.GetLevels(LossId);
				foreach (var item in levels)
				{
					var areaList = PADDataManager.DataUtil.LossExplorer.AreaUtils.GetAreas(item.Id);
					foreach (var area in areaList)
						areas.Add(area);
				}
				return areas;
			}
			catch (Exception e)
			{
				e.LogThis();
				return null;
			}
		}

		/// <summary>
		/// Yields an empty string instead of throwing when the loss cannot be read, for example
		/// when Loss is still null.
		/// </summary>
		private string LossId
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
		public PredictADry.BizLogic.Loss Loss { get; set; }

		public event InvokeMessageDelegate InvokeMessage;
		protected virtual void OnInvokeMessage(String message, MessageSensitivity sensitivity)
		{
			if (InvokeMessage != null)
				InvokeMessage(message, sensitivity);
		}

		public Action<string> LoadContentMethod { get; set; }

		/// <summary>
		/// On every area change the walls and points are reloaded. If the area has no moisture
		/// points yet, its moisture areas are created and the lists are loaded again. The first
		/// point is then selected.
		/// </summary>
		private void lstAreas_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (lstAreas.SelectedItem != null)
				{
					CurrentArea = lstAreas.SelectedItem as Area;
					PopulateWalls();

					if (MoisturePoints.Items.Count.Equals(0))
					{
						ZenveTo.MoistureMapping.Utils.MoistureMappingManager moistureMapManager = new ZenveTo.MoistureMapping.Utils.MoistureMappingManager();
						moistureMapManager.DBFactory = PADDataManager.DataUtil.DBFactory;
						moistureMapManager.CreateMoistureAreas(CurrentArea.Level.Id, CurrentArea.AreaId);
						PopulateWalls();
					}
					SelectDefaultPoint(string.Empty, string.Empty);
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}

		/// <summary>
		/// Updates the loss's setting flags after a save. An unset setting (0) becomes Moisture
		/// plus Moisture_Was_Used. Otherwise the Drying flag is removed if present and
		/// Moisture_Was_Used is added, and all other flags are left as they were. The loss is saved
		/// in both cases.
		/// </summary>
		private void SetMoistureMapSetting()
		{
			if (Loss.Setting == 0)
			{
				var setting = PAD.Mitigation.Setting.Moisture | PAD.Mitigation.Setting.Moisture_Was_Used;
				Loss.Setting = (int)setting;
				Loss.Save();
			}
			else
			{
				var setting = (PAD.Mitigation.Setting)Loss.Setting;
				if (setting.HasFlag(PAD.Mitigation.Setting.Drying))
					setting -= (int)PAD.Mitigation.Setting.Drying;
				if (!setting.HasFlag(PAD.Mitigation.Setting.Moisture_Was_Used))
					setting |= PAD.Mitigation.Setting.Moisture_Was_Used;
				Loss.Setting = (int)setting;
				Loss.Save();
			}
		}
		/// <summary>
		/// Returns the default view of the points grouped by WallName, which gives the point list
		/// one group per wall. Returns null if the view cannot be built.
		/// </summary>
		public ICollectionView GetItemsView(ObservableCollection<WallsAndPoint> walls)
		{
			try
			{
				ICollectionView itemsView = CollectionViewSource.GetDefaultView(walls);
				itemsView.GroupDescriptions.Add(new PropertyGroupDescription("WallName"));
				return itemsView;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Reloads everything for CurrentArea: the wall rows offered as copy targets, a new point
		/// collection read from the database, and the grouped point view.
		/// </summary>
		private void PopulateWalls()
		{
			try
			{
				var areaId = this.CurrentArea.AreaId;
				Walls = LoadFloorObjects(areaId, CurrentArea.ParentId);
				cmbWalls.DataContext = Walls;
				MoisturePoints = new MoisturePointItems(areaId, PADDataManager.DataUtil.DBFactory);
				// Keeps the map's current point in sync with this control when the map already has
				// one selected.
				if (MoistureMappingUtil.CurrentPoint !=null )
					CurrentPoint = MoistureMappingUtil.CurrentPoint;

				lstWalls.DataContext = GetItemsView(MoisturePoints.Items);
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// Moves the point list to its first entry when wall rows exist.
		/// </summary>
		private void SelectWall()
		{
			if (Walls != null)
			{
				if (Walls.Count > 0)
					lstWalls.SelectedIndex = 0;
			}
		}

		private void ResetWalls()
		{
			Walls = null;
			cmbWalls.DataContext = null;
			lstWalls.DataContext = null;
			CurrentWall = null;

		}

		/// <summary>
		/// The three floor colours come from this control's resources. If a key is missing or holds
		/// another type, the cast throws and a fixed fallback colour is used.
		/// </summary>
		public System.Drawing.Color FloorBackground
		{
			get
			{
				try
				{
					return (System.Drawing.Color)this.Resources["FloorBackground"];
				}
				catch
				{
					return System.Drawing.Color.White;
				}
			}
		}
		public System.Drawing.Color FloorNCeilingColor
		{
			get
			{
				try
				{
					return (System.Drawing.Color)this.Resources["FloorCeiling"];
				}
				catch
				{
					return System.Drawing.Color.Silver;
				}
			}
		}
		public System.Drawing.Color WallColor
		{
			get
			{
				try
				{
					return (System.Drawing.Color)this.Resources["FloorWall"];
				}
				catch
				{
					return System.Drawing.Color.LightBlue;
				}
			}
		}

		private PADViewModel.MoistureMappingManager _moistureMappingUtil;
		/// <summary>
		/// Created lazily on first access, so the manager and its two event subscriptions exist
		/// only once per control. The drag width is optional: if it cannot be read or converted,
		/// the manager keeps its own default.
		/// </summary>
		private PADViewModel.MoistureMappingManager MoistureMappingUtil
		{
			get
			{
				if (_moistureMappingUtil == null)
				{
					_moistureMappingUtil = new PADViewModel.MoistureMappingManager(PADDataManager.DataUtil, this.FloorBackground, this.FloorNCeilingColor, this.WallColor);
					try
					{
						int dragWidth = Convert.ToInt32(PADDataManager.DataUtil.CommonDataUtils.GetDraggerWidth());
						_moistureMappingUtil.MoistureMappingControlDragWidth = dragWidth;
					}
					catch
					{
					}
					_moistureMappingUtil.AddReading += new EventHandler<FloorObjectEventArgs>(OnAddReading);
					_moistureMappingUtil.TagRemovedClicked += new EventHandler<FloorObjectEventArgs>(MoistureMappingUtil_TagRemovedClicked);
				}
				return _moistureMappingUtil;
			}
		}
		private ObservableCollection<MoistureAreaPoints> lpoints;
		/// <summary>
		/// Fired when a tag is removed on the map; the host is told to refresh its workflow status.
		/// </summary>
		void MoistureMappingUtil_TagRemovedClicked(object sender, FloorObjectEventArgs e)
		{
			lpoints = new ObservableCollection<MoistureAreaPoints>();
			var fo = e.FloorObject;
			MoistureArea mArea = fo as MoistureArea;
			var points = mArea.MoisturePoints;
			OnUpdateWorkflowStatus();
		}
		private void OnAddReading(object s, FloorObjectEventArgs e)
		{
			InitializeMoisturePoints(e);
		}
		/// <summary>
		/// After the map adds a reading, this control adopts the map's current point so that later
		/// saves target it.
		/// </summary>
		private void InitializeMoisturePoints(FloorObjectEventArgs e)
		{
			try
			{
				if (MoistureMappingUtil.CurrentPoint != null)
				{
					CurrentPoint = MoistureMappingUtil.CurrentPoint;
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// Disables the input panels and reloads the material list.
		/// </summary>
		private void InitializeMoistureReadingContainer()
		{
			try
			{
				ChangeState(false);
				LoadMoistureContents();
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		private MoistureMappingPoint _currentPoint;
		public MoistureMappingPoint CurrentPoint
		{
			get { return _currentPoint; }
			set { _currentPoint = value; }
		}
		private ObservableCollection<MoistureAreaRow> Walls { get; set; }
		private PADViewModel.MoistureReadingItem CurrentReading { get; set; }

		private long _materialID;
		private long MaterialId
		{
			get { return _materialID; }
			set { _materialID = value; }
		}
		private string _materialName;
		private string MaterialName
		{
			get { return _materialName; }
			set { _materialName = value; }
		}
		/// <summary>
		/// Read from the EMC text box each time. Text that does not parse gives 0, which
		/// ValidateData then rejects.
		/// </summary>
		private double EMC
		{
			get
			{
				double val = 0;
				try
				{
					double.TryParse(this.txtEMCValue.Message, out val);
				}
				catch (Exception exc)
				{
					exc.LogThis();
				}
				return val;
			}
			set
			{
				this.txtEMCValue.Message = value.ToString();
			}
		}
		private double Reading
		{
			get { return reading; }
			set { reading = value; }
		}
		private double Temperature
		{
			get { return temperature; }
			set { temperature = value; }
		}
		/// <summary>
		/// Feet and Inch are parsed from their text boxes; an empty or non-numeric entry counts as
		/// 0.
		/// </summary>
		private int Feet
		{
			get
			{
				int feet = 0;
				int.TryParse(txtFeet.Message, out feet);
				return feet;
			}
			set
			{
				txtFeet.Message = value.ToString();
			}
		}
		private int Inch
		{
			get
			{
				int inch = 0;
				int.TryParse(txtInch.Message, out inch);
				return inch;
			}
			set { txtInch.Message = value.ToString(); }
		}
		/// <summary>
		/// Height in feet as a float. For example, 5 feet and 6 inches gives 5 + 6/12 = 5.5. The
		/// setter splits a value back into the feet and inch boxes through FloorObjectDimension.
		/// </summary>
		private float PointHeight
		{
			get
			{
				float height = Feet;
				height += (Convert.ToSingle(Inch) / 12);
				return height;
			}
			set
			{
				FloorObjectDimension fod = new FloorObjectDimension(100);
				fod.Dimension = value;
				Feet = fod.Feet;
				Inch = fod.Inch;
			}
		}
		/// <summary>
		/// The getter formats the current feet and inch boxes as text; the setter parses a numeric
		/// string into feet and inches. A value that cannot be converted is ignored, and the boxes
		/// keep their old contents.
		/// </summary>
		private string HeightText
		{
			get
			{
				FloorObjectDimension fod = new FloorObjectDimension(100);
				fod.Feet = this.Feet;
				fod.Inch = this.Inch;
				return fod.ToString();
			}
			set
			{
				try
				{
					FloorObjectDimension fod = new FloorObjectDimension(Convert.ToSingle(value), 100);
					Feet = fod.Feet;
					Inch = fod.Inch;
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Binds the material combo to the cached MoistureContent table. The finally block
		/// refreshes the EMC, unit and material fields even if the binding fails.
		/// </summary>
		private void LoadMoistureContents()
		{
			try
			{
				try
				{
					MoistureContents mContents = PADDataManager.DataUtil.MoistureMappingUtil.Contents = null;
					cboMoistureContents.DataContext = MoistureContent;
				}
				catch (Exception exc)
				{
					exc.LogThis();
				}
			}
			finally
			{
				OnMoistureContentChanged();
			}
		}
		/// <summary>
		/// The combo's selected index is used directly as a row index into MoistureContent, so the
		/// combo must stay bound to that same table. The EMC comes from the row by default, but the
		/// latest EMC stored for this loss and material replaces it when one exists.
		/// </summary>
		private void OnMoistureContentChanged()
		{
			try
			{
				if (this.cboMoistureContents.SelectedIndex > -1)
				{
					EMC = Convert.ToDouble(this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["EMC_VAL_DC"]);
					txtMaterialUnit.Text = this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["MAT_UNIT"].ToString();
					MaterialName = this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["MAT_NM"].ToString();
					MaterialId = Convert.ToInt64(this.MoistureContent.Rows[cboMoistureContents.SelectedIndex]["CONTENT_ID_NB"]);
					try
					{
						var val = PADDataManager.DataUtil.MoistureMappingUtil.GetLatestEMCValue(Loss.GlobalId, MaterialId);
						if (val.HasValue)
							EMC = Convert.ToDouble(val);
					}
					catch (Exception exc)
					{
						exc.LogThis();
					}
				}
				else
				{
					EMC = 0;
					Reading = 0;
					txtMaterialUnit.Text = "---";
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// The remaining amount to dry is the reading minus the EMC, never below zero. For example,
		/// a reading of 22 with an EMC of 15 shows 7, and a reading of 10 with an EMC of 15 shows
		/// 0.
		/// </summary>
		private void SetToGo()
		{
			try
			{
				double toGo = Reading - EMC;
				if (toGo < 0)
					toGo = 0;
				txtToGo.Text = toGo.ToString();
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// Builds the blank placeholder row shown at the top of the reading list. It has a new
		/// unsaved reading tied to the point, the current time, and the height of that point's
		/// previous entry.
		/// </summary>
		private MoistureReadingItem GetNewReadingItem(MoistureReadings moistureReadings, MoistureMappingPoint point, Boolean isCopyToVisible)
		{
			var moistureReading = moistureReadings.GetNewRow();
			moistureReading.ParentId = point.UniqueId;
			Double lastheight = PADDataManager.DataUtil.MoistureMappingUtil.GetLastHeightValue(point.UniqueId);
			// default to the height of the previous entry, if present
			PointHeight = Convert.ToSingle(lastheight);
			var item = new MoistureReadingItem()
			{
				PADDataManager = PADDataManager.DataUtil,
				MoistureReading = moistureReading,
				NewItemString = "Add new record",
				Timestamp = DateTime.Now.ToString(Formats.DateTime),
				Height = lastheight,
				IsCopyWallAvailable = isCopyToVisible,
				IsNewEntry = true
			};
			return item;
		}
		/// <summary>
		/// Fills the reading list for a point: the placeholder item first, then one item per stored
		/// reading. Each stored item gets the table of non-decreasing readings to use in its
		/// display. The placeholder is then selected, and the timestamp pickers are set to the
		/// default time when timestamp changes are allowed, or to now otherwise.
		/// </summary>
		private void PopulateReadings(MoistureMappingPoint point, Boolean isCopyToVisible)
		{
			// The owner id falls back to the logged-in user's value when the loss's own value
			// cannot be read.
			string franId = PredictADry.GlobalShare.UserData.FranId;
			string instr = this.Loss.InsuranceCompany;
			try
			{
				franId = Loss.FranId;
			}
			catch
			{ }

			var moistureReadings = PADDataManager.DataUtil.MoistureMappingUtil.GetMoistureReadingPoints(point.UniqueId, franId, instr);

			DataTable _notDecreasingMRs = PADDataManager.DataUtil.ExceptionUtils.GetNotDecreasingMMReadings(point.UniqueId);
			var item = GetNewReadingItem(moistureReadings, point, isCopyToVisible);
			lstReadings.Items.Add(item);
			foreach (MoistureReading row in moistureReadings)
			{

				item = new MoistureReadingItem()
				{
					PADDataManager = PADDataManager.DataUtil,
					MoistureReading = row,
					Timestamp = row.TimeStamp,
					Temperature = row.Temperature.ToString(),
					ReadingValue = row.Reading.ToString(),
					EMC = row.EMC.ToString(),
					Height = row.Height,
					Height_Tx = row.HeightText,
					ToGo = row.ToGo.ToString(),
					UniqueId = row.Id,
					ExceptionTable = _notDecreasingMRs,
					MoistureGoalEMC = row.GoalEmc,
					IsCopyWallAvailable = isCopyToVisible
				};

				lstReadings.Items.Add(item);
			}
			lstReadings.SelectedItem = lstReadings.Items[0];
			if (AllowTSChange)
			{
				DateTime value = PADDataManager.GetDefaultDateTime(Loss.FranId);
				dpTimestamp.SelectedDate = value;
				tpTimestamp.SelectedDateTime = value;
				tbTimeStamp.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				dpTimestamp.SelectedDate = DateTime.Now;
				tpTimestamp.SelectedDateTime = DateTime.Now;
				tbTimeStamp.Visibility = System.Windows.Visibility.Visible;
			}
		}
		/// <summary>
		/// Clears the reading list and the current reading, then loads the chosen point. A point
		/// not yet in the database is built from the list entry at zero position and selected on
		/// the map, so it can be saved on the first reading.
		/// </summary>
		private void LoadReadings(WallsAndPoint item)
		{
			try
			{
				lstReadings.Items.Clear();
				CurrentReading =null;

				bool copyWallAvailable = PADDataManager.DataUtil.CommonDataUtils.GetCopyWalls();
				if (item != null)
				{
					MoistureMappingPoint currentPoint = new MoistureMappingPoint(item.PointId, PADDataManager.DataUtil.DBFactory);
					if (!currentPoint.IsExists)
					{
						currentPoint.PointText = item.PointText;
						currentPoint.ParentType = item.AreaIndex;
						currentPoint.ParentId = item.WallId;
						currentPoint.Height = currentPoint.X = currentPoint.Y = 0;
						currentPoint.IsSelected = true;
						MoistureMappingUtil.MoistureMapControl.SelectPoint(currentPoint);
					}
					this.CurrentPoint = currentPoint;
					PopulateReadings(currentPoint, copyWallAvailable);
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		private System.Data.DataTable _moistureContent = null;
		/// <summary>
		/// Cached material table with distinct rows over the four columns the form uses. Setting
		/// the field to null forces a reload on next access, which happens after a material
		/// download.
		/// </summary>
		private System.Data.DataTable MoistureContent
		{
			get
			{
				if (_moistureContent == null)
				{
					MoistureContents mContents = PADDataManager.DataUtil.MoistureMappingUtil.GetContents(Loss.FranId, Loss.InsuranceCompany, Loss.PrimaryAccount);
					_moistureContent = mContents.Table.DefaultView.ToTable(true, new string[] { "CONTENT_ID_NB", "MAT_NM", "EMC_VAL_DC", "MAT_UNIT" });
				}
				return _moistureContent;
			}
		}
		/// <summary>
		/// Shows the goal EMC in the to-go box; it is used when an existing reading is selected and
		/// whenever the EMC text changes.
		/// </summary>
		private void SetGoal()
		{
			try
			{
				txtToGo.Text = GoalEmc.ToString();
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		private double GoalEmc { get; set; }
		/// <summary>
		/// Prepares the form for a reading. A new entry hides Delete and resets the reading; for
		/// the top row it also takes the latest stored EMC for the material. A stored reading shows
		/// Delete and loads its EMC, value, temperature and goal.
		/// </summary>
		private void SelectReading(PADViewModel.MoistureReadingItem readingItem)
		{
			try
			{
				this.btnDelete.Visibility = System.Windows.Visibility.Collapsed;
				txtToGo.Text = "0";
				ResetReadings();
				CurrentReading = readingItem;
				if (readingItem.MoistureReading == null || !readingItem.MoistureReading.IsExists)
				{
					Reading = 0;
					if (lstReadings.SelectedIndex == 0)
					{
						try
						{
							var val = PADDataManager.DataUtil.MoistureMappingUtil.GetLatestEMCValue(Loss.GlobalId, MaterialId);
							if (val.HasValue)
								EMC = Convert.ToDouble(val);
						}
						catch (Exception exc)
						{
							exc.LogThis();
						}
					}
					if (AllowTSChange)
					{
						DateTime value = PADDataManager.GetDefaultDateTime(Loss.FranId);
						dpTimestamp.SelectedDate = value;
						tpTimestamp.SelectedDateTime = value;
						tbTimeStamp.Visibility = System.Windows.Visibility.Visible;
					}
				}
				else
				{
					this.btnDelete.Visibility = System.Windows.Visibility.Visible;
					string pointId = readingItem.MoistureReading.ParentId;
					EMC = readingItem.MoistureReading.EMC;
					Reading = readingItem.MoistureReading.Reading;
					Temperature = readingItem.MoistureReading.Temperature;
					GoalEmc = readingItem.MoistureReading.GoalEmc;
					this.SetGoal();
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// Checks the form in order and stops at the first failure, showing a warning and focusing
		/// the field at fault: material, EMC, reading, then height, then timestamp. Any exception
		/// yields false.
		/// </summary>
		private Boolean ValidateData()
		{
			try
			{
				ResetReadings();
				if (MaterialId.Equals(0))
				{
					OnInvokeMessage(Application.Current.Resources["rKeyselectmaterialmsg"] as string, MessageSensitivity.Warning);
					cboMoistureContents.Focus();
					return false;
				}
				if (EMC.Equals(0))
				{
					OnInvokeMessage(Application.Current.Resources["rKeyinvalidemcmsg"] as string, MessageSensitivity.Warning);
					txtEMCValue.Focus();
					return false;
				}
				if (Reading.Equals(0))
				{
					OnInvokeMessage(Application.Current.Resources["rKeyinvalidreadingmsg"] as string, MessageSensitivity.Warning);
					txtReading.Focus();
					return false;
				}
				// A height is only required for a point whose parent type is a positive number,
				// and only before that point has any readings. For example, 0 feet 0 inches gives
				// 0 inches and fails.
				if (IsCurrentPointIsInTheWall && (!PADDataManager.DataUtil.MoistureMappingUtil.IsPrevReadingsPresent(CurrentPoint.UniqueId) && HeightInInches.Equals(0)))
				{
					OnInvokeMessage(Application.Current.Resources["rKeyheightmsg"] as string, MessageSensitivity.Warning);
					txtFeet.Focus();
					return false;
				}

				// The combined date and time must be strictly before now.
				DateTime actualDate = GetActualDate();
				if (actualDate >= DateTime.Now)
				{
					OnInvokeMessage(Application.Current.Resources["rKeycurrentdateexmsg"] as string, MessageSensitivity.Warning);
					return false;
				}
				return true;
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
			return false;
		}

		/// <summary>
		/// Sending an empty warning message clears any message currently shown by the host.
		/// </summary>
		private void ResetReadings()
		{
			try
			{
				OnInvokeMessage("", MessageSensitivity.Warning);
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		public Boolean IsChanged { get; set; }
		private MoistureAreaPoints CurrentAreaPoint { get; set; }
		private List<MoistureAreaPoints> _areaPoints;
		/// <summary>
		/// Never returns null; a list is created on first access.
		/// </summary>
		internal List<MoistureAreaPoints> AreaPoints
		{
			get
			{
				_areaPoints = _areaPoints ?? new List<MoistureAreaPoints>();
				return _areaPoints;
			}
			set { _areaPoints = value; }
		}
		/// <summary>
		/// Starts the material download on a background thread when online. The callback is
		/// subscribed just before the start, and it removes itself when it runs, so each click
		/// handles exactly one result.
		/// </summary>
		private void btnDownloadMaterials_Click(object sender, RoutedEventArgs e)
		{

			try
			{
				if (!Utils.IsConnectedToInternet)
				{
					OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Warning);
					return;
				}
				OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterial"] as string, MessageSensitivity.Success);
				RunThread.CallBackSubmitted1Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
				RunThread.Start<Boolean>(CallServer, false);
			}
			catch (Exception exc)
			{
				OnInvokeMessage(exc.Message, MessageSensitivity.Error);
			}
		}
		/// <summary>
		/// Called from the worker thread, so all UI work is marshalled onto the dispatcher. On
		/// success the cached material table is dropped, reloaded and left without a selection; on
		/// failure the returned text is shown as an error.
		/// </summary>
		void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
		{
			RunThread.CallBackSubmitted1Arg -= RunThread_CallBackSubmitted1Arg;
			if (Argument.Status)
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
						() =>
						{
							OnInvokeMessage(Application.Current.Resources["rKeydownloadmaterialsucces"] as string, MessageSensitivity.Success);
							_moistureContent = null;
							LoadMoistureContents();
							cboMoistureContents.SelectedIndex = -1;
						}));
			}
			else
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
						() => { this.Cursor = Cursors.Arrow; wndMessageBox.Instance.ShowError(this, Argument.TextMessage); }
						));
			}
		}
		/// <summary>
		/// Runs off the UI thread; downloads the moisture content for the loss's owner and hands
		/// the result to the RunThread callback.
		/// </summary>
		private void CallServer(Boolean showSuccessMessage)
		{
			try
			{
				var franId = PredictADry.GlobalShare.UserData.FranId;
				try
				{
					franId = Loss.FranId;
				}
				catch (Exception exc)
				{
					exc.LogThis();
				}
				ReturnMessage<bool> processResult = null;
				processResult = PADDataManager.DataUtil.DownLoadDataUtil.DownloadDryMoistureContent(franId);
				RunThread.OnInvokeCallBack(processResult);
			}
			catch (Exception exc)
			{
				OnInvokeMessage(exc.Message, MessageSensitivity.Error);
			}
		}
		/// <summary>
		/// Reloads everything for SelectedPoint. LoadReadings must run first because it sets
		/// CurrentPoint, which the material and height steps read. The form then counts as
		/// unedited.
		/// </summary>
		private void ResetPointControls()
		{
			LoadReadings(this.SelectedPoint);
			SetMaterial();
			ChangeState(true);
			SetHeightVisibility(CurrentPoint);
			IsDirty = false;
		}
		/// <summary>
		/// Feet and inch inputs are enabled only when the point's parent type is neither "-1" nor
		/// "0".
		/// </summary>
		private void SetHeightVisibility(MoistureMappingPoint mAreaPoints)
		{
			bool result = !mAreaPoints.ParentType.Equals("-1") && !mAreaPoints.ParentType.Equals("0");
			this.txtFeet.IsEnabled = result;
			this.txtInch.IsEnabled = result;
			SetClass3Alert(mAreaPoints);
		}
		/// <summary>
		/// The alert is shown only for parent type "-1" when the current area's class is below 3.
		/// </summary>
		private void SetClass3Alert(MoistureMappingPoint mAreaPoints)
		{
			if (mAreaPoints.ParentType.Equals("-1") && CurrentArea.ClassId< 3)
				tbCat3Alert.Visibility = System.Windows.Visibility.Visible;
			else
				tbCat3Alert.Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// For a stored point the material is matched by content id. For a new point a default
		/// material name is looked up by area, wall and point, and matched against MAT_NM. The
		/// first matching row is selected; with no match the combo is left as it was.
		/// </summary>
		private void SetMaterial()
		{
			try
			{
				if (CurrentPoint != null)
				{
					if (CurrentPoint.IsExists)
					{
						MaterialId = CurrentPoint.ContentId;
						for (int i = 0; i < MoistureContent.Rows.Count; i++)
						{
							Int64 contentid = Convert.ToInt64(MoistureContent.Rows[i]["CONTENT_ID_NB"]);
							if (MaterialId.Equals(contentid))
							{
								cboMoistureContents.SelectedIndex = i;
								break;
							}
						}
					}
					else
					{
						string areaId = CurrentArea.AreaId;
						string pointId = CurrentPoint.UniqueId;
						string wallId =CurrentPoint.ParentId;
						string contentName = MoistureMappingUtil.GetDefaultContentId(areaId, wallId,pointId);
						if (!string.IsNullOrEmpty(contentName))
						{
							for (int i = 0; i < MoistureContent.Rows.Count; i++)
							{
								string mat_nm = Convert.ToString(MoistureContent.Rows[i]["MAT_NM"]);
								if (contentName.Equals(mat_nm))
								{
									cboMoistureContents.SelectedIndex = i;
									break;
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// Gets or sets the selected point of the selected wall
		/// </summary>
		private WallsAndPoint SelectedPoint { get; set; }
		/// <summary>
		/// Enables or disables all input panels together.
		/// </summary>
		private void ChangeState(bool isEnabled)
		{
			this.brdDataElement.IsEnabled = isEnabled;
			brdFloorDimension.IsEnabled = isEnabled;
			brdMaterialPoints.IsEnabled = isEnabled;
			brdMatierial.IsEnabled = isEnabled;
			spReadings.IsEnabled = isEnabled;
		}

		private void cboMoistureContents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OnMoistureContentChanged();
		}

		/// <summary>
		/// Recomputes the to-go value and then overwrites it with the goal EMC, so the goal is what
		/// stays displayed.
		/// </summary>
		private void txtEMCValue_TextChanged(object sender, TextChangedEventArgs e)
		{
			SetToGo();
			SetGoal();
		}

		/// <summary>
		/// On unload, unsaved edits lead to a confirmation, and a Yes saves them. Orphan points are
		/// then removed and the map's dirty state is checked. Errors are swallowed so unloading
		/// always completes.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				string franId = PredictADry.GlobalShare.UserData.FranId;
				string instr = this.Loss.InsuranceCompany;
				try
				{
					franId = Loss.FranId;
				}
				catch
				{ }

				if (this.IsDirty)
				{
					var result = wndMessageBox.Instance.ShowConfirm(this, ZenveTo.Common.Utils.PADResources.GetItem("rKeyitemsmodifiederrormsg"));
					if (result != null && result.Value)
						this.SaveReadingData();
				}
				MoistureMappingUtil.RemoveOrphanPoints(franId,instr);
				MoistureMappingUtil.ValidateDirty();
			}
			catch
			{
			}
		}
		private bool _isDirty;
		public bool IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			SaveReadingData();
			SetMoistureMapSetting();
		}
		private bool IsNewPoint { get; set; }
		/// <summary>
		/// Validates the form. If the point is not stored yet, a new point is created with a fresh
		/// GUID and saved from the selected list entry and the form's material and height, and it
		/// becomes CurrentPoint. IsNewPoint tells AddReading to reselect by that point's id.
		/// </summary>
		private void SaveReadingData()
		{
			try
			{
				IsNewPoint = false;
				if (ValidateData())
				{
					if (!CurrentPoint.IsExists)
					{
						MoistureMappingPoint newMoisturePoint = new MoistureMappingPoint(Guid.NewGuid().ToString(), PADDataManager.DataUtil.DBFactory);
						newMoisturePoint.ZoomFactor = 100;
						newMoisturePoint.ParentId = SelectedPoint.WallId;
						newMoisturePoint.ParentType = SelectedPoint.AreaIndex;
						newMoisturePoint.PointText = SelectedPoint.PointText;
						newMoisturePoint.ContentId = MaterialId;
						newMoisturePoint.Height = PointHeight;
						newMoisturePoint.HeightText = HeightText;
						newMoisturePoint.ContentName = MaterialName;
						newMoisturePoint.MaterialUnit = txtMaterialUnit.Text;
						newMoisturePoint.Removed = false;
						// IsExists stays false during Save so the point is inserted as a new
						// record, then it is set to true so later saves treat it as existing.
						newMoisturePoint.IsExists = false;
						newMoisturePoint.Save();
						newMoisturePoint.IsExists = true;
						CurrentPoint = newMoisturePoint;

					IsNewPoint = true;
					}
					AddReading();                    
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
				OnInvokeMessage(exc.Message, MessageSensitivity.Error);
			}
		}
		/// <summary>
		/// Writes the form values into the selected reading and saves it as active under the
		/// current point. The lists are then refreshed. Nothing happens unless both a point and a
		/// reading are selected.
		/// </summary>
		private void AddReading()
		{
			if (CurrentPoint != null && CurrentReading != null)
			{
				String currentPointId = CurrentPoint.UniqueId;                
				if (CurrentReading.MoistureReading != null)
				{
					MoistureReading reading = CurrentReading.MoistureReading;
					reading.EMC = EMC;
					reading.Reading = Reading;
					reading.Temperature = Temperature;
					reading.Height = PointHeight;
					// Passing PointHeight through HeightText normalises it to whole feet and
					// inches before it is stored as text.
					HeightText = PointHeight.ToString();
					reading.HeightText = HeightText;
					DateTime actualDate = GetActualDate();
					reading.TimeStamp = actualDate.ToString(Formats.DateTime);
					reading.Active = true;
					reading.ParentId = currentPointId;
					reading.Save();
				}
				OnUpdateWorkflowStatus();
				// The selected entry is captured before the refresh, because the lists are rebuilt
				// and lose their selection.
				WallsAndPoint oldPoint = lstWalls.SelectedItem as WallsAndPoint;
				RefreshAreaAndWalls();
				// A new point is found again by its id. Otherwise the earlier entry is restored
				// when nothing is selected, and the controls are reloaded.
				if (IsNewPoint)
				{
					SelectDefaultPoint(currentPointId, string.Empty);
				}
				else
				{
					if (this.SelectedPoint == null)
						this.SelectedPoint = oldPoint;
					ResetPointControls();
				}
			}
		}
		private void RefreshAreaAndWalls()
		{
			PopulateAreas();
			PopulateWalls();
		}
		/// <summary>
		/// Combines the date from the date picker with the hour, minute and second from the time
		/// picker; milliseconds are dropped. Both pickers must have a value, or reading .Value
		/// throws.
		/// </summary>
		private DateTime GetActualDate()
		{
			DateTime dt = this.dpTimestamp.SelectedDate.Value;
			DateTime dt1 = tpTimestamp.SelectedDateTime.Value;
			var d = new DateTime(
				dt.Year, dt.Month, dt.Day, dt1.Hour, dt1.Minute, dt1.Second
			);
			return d;
		}
		/// <summary>
		/// Deletes the selected reading by marking it inactive and saving it, after confirmation.
		/// The lists are then refreshed and the same wall is reselected. Because a wall id is
		/// passed, SelectDefaultPoint matches the first point on that wall.
		/// </summary>
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ResetReadings();
				if (CurrentReading.MoistureReading.IsExists)
				{
					if (ConfirmDeletion())
					{
						CurrentReading.MoistureReading.Active = false;
						CurrentReading.MoistureReading.Save();
						try
						{
							WallsAndPoint oldpoint = lstWalls.SelectedItem as WallsAndPoint;
							RefreshAreaAndWalls();
							this.SelectedPoint = oldpoint;
							SelectDefaultPoint(oldpoint.PointId, oldpoint.WallId);
						}
						catch { }
						ResetPointControls();
						OnUpdateWorkflowStatus();
					}
				}
			}
			catch (Exception exc)
			{
				exc.LogThis();
				OnInvokeMessage(exc.Message, MessageSensitivity.Error);
			}
		}
		/// <summary>
		/// Only an explicit Yes counts; closing the dialog counts as No.
		/// </summary>
		private bool ConfirmDeletion()
		{
			var confirmDelete = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeydeletereading"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question);
			return (confirmDelete != null && confirmDelete == true);

		}

		/// <summary>
		/// Fills the form from the selected reading. Index 0 is the placeholder, so the reading,
		/// to-go and temperature are zeroed. Other rows show their stored values and, when
		/// timestamp changes are allowed, their own timestamp.
		/// </summary>
		private void lstReadings_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				PADViewModel.MoistureReadingItem item =null;
				if (lstReadings.SelectedIndex != -1)
				{
					 item = lstReadings.SelectedItem as PADViewModel.MoistureReadingItem;
					 SelectReading(item);
					 // Height is applied from the item first; the stored height text, when
					 // present, then replaces the feet and inch split.
					 PointHeight = Convert.ToSingle(item.Height);
					 if (item.Height_Tx != null)
						 HeightText = item.Height_Tx;
				}
				if (lstReadings.SelectedIndex == 0)
				{
					this.txtReading.Message = "0";
					txtToGo.Text = "0";
					txtTemperature.Message = "0";
					Temperature = 0;
					if (AllowTSChange)
					{
						DateTime value = PADDataManager.GetDefaultDateTime(Loss.FranId);
						dpTimestamp.SelectedDate = value;
						tpTimestamp.SelectedDateTime = value;
						tbTimeStamp.Visibility = System.Windows.Visibility.Visible;
					}

				}
				else
				{
					txtReading.Message = item.ReadingValue;
					txtTemperature.Message = item.Temperature;

					if (AllowTSChange)
					{
						DateTime value = Convert.ToDateTime(item.Timestamp);
						dpTimestamp.SelectedDate = value;
						tpTimestamp.SelectedDateTime = value;
						tbTimeStamp.Visibility = System.Windows.Visibility.Visible;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// The data panel is shown only while the list has items. The hint message appears only
		/// when a point is selected but the data panel is hidden.
		/// </summary>
		private void lstReadings_LayoutUpdated(object sender, EventArgs e)
		{
			brdDataElement.Visibility = lstReadings.Items.Count > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			tbMsg.Visibility = lstWalls.SelectedIndex >= 0 && brdDataElement.Visibility == System.Windows.Visibility.Collapsed ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
		}
		/// <summary>
		/// Hides the reading container and shows the given panel instead.
		/// </summary>
		private void VisibleBodyContainer(DockPanel currentDockPanel)
		{
			try
			{
				dpMoistureReadingContainer.Visibility = System.Windows.Visibility.Collapsed;
				currentDockPanel.Visibility = System.Windows.Visibility.Visible;
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// Collects the points of floor, ceiling and inside-wall moisture areas into AreaPoints and
		/// returns a view grouped by Header; the grouping is added only once. A failure while
		/// reading the inside walls is ignored, so the floor and ceiling points are still returned.
		/// </summary>
		private ICollectionView GetMoistureAreas()
		{
			AreaPoints.Clear();
			LoadMoistureAreas(this.MoistureMappingUtil.FloorAreas);
			LoadMoistureAreas(this.MoistureMappingUtil.CeilingAreas);
			try
			{
				var insideWalls = this.MoistureMappingUtil.MoistureMapControl.MoistureMappingObj.MoistureMapManager.InsideWallAreasList;
				var words = insideWalls.Keys;
				foreach (var insideWall in words)
				{
					var mAreas = insideWalls[insideWall];
					LoadMoistureAreas(mAreas);
				}
			}
			catch { }
			ICollectionView view = CollectionViewSource.GetDefaultView(AreaPoints);
			view.Refresh();
			if (!this.IsGroupDescriptionAdded)
				view.GroupDescriptions.Add(new PropertyGroupDescription("Header"));
			this.IsGroupDescriptionAdded = true;
			return view;
		}
		/// <summary>
		/// Loads the wall rows of an area as copy targets for the wall list. The wall of the
		/// selected point is excluded, so a point is never offered for copying onto its own wall.
		/// Returns null after logging on failure.
		/// </summary>
		private ObservableCollection<MoistureAreaRow> LoadFloorObjects(string AreaId,string parentid)
		{
			try
			{
				ObservableCollection<MoistureAreaRow> walls = new ObservableCollection<MoistureAreaRow>();
				MoistureAreaTable table = new MoistureAreaTable(parentid, AreaId, PADDataManager.DataUtil.DBFactory);
				foreach (ZenveTo.FloorPlanner.DataUtil.MoistureAreaRow row in table)
				{
					if (SelectedPoint == null || !row.Name.Equals(SelectedPoint.WallName))
						walls.Add(row);
				}
				return walls;
			}
			catch (Exception exc)
			{
				exc.LogThis();
				return null;
			}
		}
		/// <summary>
		/// True when the point's parent type, after trimming, parses to a number above zero. A
		/// missing point or non-numeric type is logged and gives false.
		/// </summary>
		private Boolean IsCurrentPointIsInTheWall
		{
			get
			{
				try
				{
					return (Convert.ToInt32(CurrentPoint.ParentType.Trim()) > 0);
				}
				catch (Exception exc)
				{
					exc.LogThis();
				}
				return false;
			}
		}
		/// <summary>
		/// Total height in inches; for example, 5 feet 6 inches is 5 * 12 + 6 = 66.
		/// </summary>
		private int HeightInInches
		{
			get
			{
				return (Feet * 12 + Inch);
			}
		}
		/// <summary>
		/// Adds each area's points through LoadMoistureArea. An exception stops the loop and is
		/// logged.
		/// </summary>
		private void LoadMoistureAreas(List<MoistureArea> moistureAreas)
		{
			try
			{
				foreach (MoistureArea area in moistureAreas)
					LoadMoistureArea(area);
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		private void LoadMoistureArea(MoistureArea area)
		{
			try
			{
				if (area.MoisturePoints.Count > 0)
					LoadPoints(area);
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		private MoistureAreaPoints GetNewAreaPoint()
		{
			return null;
		}
		private void LoadPoints(ZenveTo.FloorPlanner.DataUtil.MoistureAreaRow arow)
		{
			AreaPoints = new List<MoistureAreaPoints>();
			MoistureAreaPoints header = GetNewAreaPoint();
			AreaPoints.Add(header);
			var moisturePoints = new MoistureMappingPoints(arow.Id, PADDataManager.DataUtil.DBFactory);
			foreach (MoistureMappingPoint point in moisturePoints)
			{
			}
		}
		private void LoadPoints(MoistureArea area)
		{
			try
			{
				var moisturePoints = area.MoisturePoints;
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}
		/// <summary>
		/// With neither id, the first point is selected, which throws and is logged when there are
		/// none. With only a point id, the point is matched by PointId. When a wall id is given,
		/// the first point on that wall is matched, and the point id is ignored.
		/// </summary>
		private void SelectDefaultPoint(string pointId, string wallId)
		{
			try
			{
				if (string.IsNullOrEmpty(pointId) && string.IsNullOrEmpty(wallId))
					lstWalls.SelectedItem = MoisturePoints.Items[0];
				else
					if (string.IsNullOrEmpty(wallId))
						lstWalls.SelectedItem = MoisturePoints.Items.FirstOrDefault(e => e.PointId.Equals(pointId));
					else
						lstWalls.SelectedItem = MoisturePoints.Items.FirstOrDefault(e => e.WallId.Equals(wallId));
			}
			catch(Exception exc)
			{ exc.LogThis(); }
		}

		/// <summary>
		/// Live to-go preview computed from both text boxes. For example, a reading of 18 with an
		/// EMC of 12 shows 6. Text that does not convert throws and is logged, and the preview
		/// keeps its previous value.
		/// </summary>
		private void txtReading_TextChanged(object sender, EventArgs e)
		{
			try
			{
				float rdng = Convert.ToSingle(txtReading.Message);
				float emc = Convert.ToSingle(txtEMCValue.Message);
				float togo = rdng - emc;
				txtToGo.Text = (togo > 0 ? togo : 0).ToString();
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}

		/// <summary>
		/// Empty text leaves Reading unchanged; any edit marks the form dirty.
		/// </summary>
		private void txtReading_txtChangeEvent(string textContent)
		{
			try
			{
				if (!string.IsNullOrEmpty(textContent))
					Reading = Convert.ToDouble(textContent);
				SetToGo();
				IsDirty = true;
			}
			catch (Exception exc)
			{
				exc.LogThis();
			}
		}

		private void btnClosepup_Click(object sender, RoutedEventArgs e)
		{
		}
		/// <summary>
		/// Asks the host to switch to the floor planner content.
		/// </summary>
		private void btnSaveandClose_Click(object sender, RoutedEventArgs e)
		{
			LoadContentMethod.Invoke("FLOORPLANNER");
		}

		public PAD.Loss.ucLossExplorer LossModule { get; set; }

		private void txtEMCValue_txtChangeEvent(string textContent)
		{
			this.IsDirty = true;
		}

		/// <summary>
		/// Only numeric text updates Temperature, but every edit marks the form dirty.
		/// </summary>
		private void txtTemperature_txtChangeEvent(string textContent)
		{
			double value;
			if (!string.IsNullOrEmpty(textContent) && double.TryParse(textContent, out value))
				Temperature = value;
			IsDirty = true;
		}

		private void Calculator_CalculatorOpened(object sender, EventArgs e)
		{
		}

		private void Calculator_CalculatorClosed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Hands the host a new classic moisture map control when a loader has been supplied.
		/// </summary>
		private void btnMoistureMap_Click(object sender, RoutedEventArgs e)
		{
			if (LoadClassicModule != null)
				LoadClassicModule(new PAD.Wizards.ucMoistureMappingWiz());
		}

		public Action<UIElement> LoadClassicModule { get; set; }

		public Action UpdateWorkflowStatus { get; set; }

		internal MoistureAreaRow CurrentWall { get; set; }

		/// <summary>
		/// Notifies the host, when it has subscribed, that the workflow status may have changed.
		/// </summary>
		public void OnUpdateWorkflowStatus()
		{
			if (UpdateWorkflowStatus != null)
				UpdateWorkflowStatus();
		}

		/// <summary>
		/// Each point selection reloads the readings, material and height controls for that point.
		/// </summary>
		private void lstWalls_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SelectedPoint = lstWalls.SelectedItem as WallsAndPoint;
			ResetPointControls();
		}

        /// <summary>
        /// Copies the current point onto every wall ticked in the wall list. Each copy gets the
        /// point's material and height, is saved with -99 coordinates, and is then renumbered by
        /// the point count on its target wall. Any failure abandons the remaining walls without a
        /// message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < cmbWalls.SelectedItems.Count; i++)
                {
                    ZenveTo.FloorPlanner.DataUtil.MoistureAreaRow WordsItem = cmbWalls.SelectedItems[i] as ZenveTo.FloorPlanner.DataUtil.MoistureAreaRow;

                    MoistureMappingPoint pointRow = new MoistureMappingPoint(string.Empty, PADDataManager.DataUtil.DBFactory);
                    pointRow.Active = CurrentPoint.Active;
                    pointRow.ContentId = CurrentPoint.ContentId;
                    pointRow.ContentName = CurrentPoint.ContentName;
                    pointRow.Height = CurrentPoint.Height;
                    pointRow.HeightText = CurrentPoint.HeightText;
                    pointRow.IsInDrawingMode = CurrentPoint.IsInDrawingMode;
                    pointRow.LabelColor = CurrentPoint.LabelColor;
                    pointRow.MaterialUnit = CurrentPoint.MaterialUnit;
                    pointRow.ParentId = WordsItem.Id;
                    pointRow.ParentType = WordsItem.AreaIndex.ToString();
                    pointRow.X = pointRow.Y = -99;
                    pointRow.Save();
                    var mtrpointRow = new MoistureMappingPoints(WordsItem.Id, WordsItem.AreaIndex, PADDataManager.DataUtil.DBFactory);
                    pointRow.PointText = mtrpointRow.ShowPointCountForThisWall(WordsItem.Id).ToString();
                    pointRow.IsExists = true;
                    pointRow.Update();

                    // The placeholder row has no reading value, so with it selected every reading
                    // of the current point is copied. Otherwise only the selected reading is
                    // copied, reloaded from the database by its id.
                    if (CurrentReading.ReadingValue == null)
                    {
                        var moistureReadings = new MoistureReadings(true, CurrentPoint.UniqueId, PADDataManager.DataUtil.DBFactory);
                        foreach (MoistureReading reading in moistureReadings)
                            CopyReading(reading, pointRow.UniqueId);
                    }
                    else
                    {
                        MoistureReading ReadingRow = new MoistureReading(CurrentReading.UniqueId, PADDataManager.DataUtil.DBFactory);
                        CopyReading(ReadingRow, pointRow.UniqueId);
                    }
                }
                pupWallList.IsOpen = false;
                string msgCopied = string.Format("Point copied successfully");
                cmbWalls.SelectedIndex = -1;
                OnInvokeMessage(msgCopied, MessageSensitivity.Success);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Turns the given reading object itself into a new record under the target point: the id
        /// is cleared and IsExists is false, so Save inserts it. Failures are ignored.
        /// </summary>
        private void CopyReading(MoistureReading reading, string uniqueId)
        {
            try
            {
                reading.Id = "";
                reading.ParentId = uniqueId;
                reading.IsExists = false;
                reading.Save();
            }
            catch
            {
            }
        }

        private void btnwallpopupClose_Click(object sender, RoutedEventArgs e)
        {
            cmbWalls.SelectedIndex = -1;
            pupWallList.IsOpen = false;
        }
        /// <summary>
        /// Creates a fresh picture control for the current point each time the photo panel opens,
        /// and shows it in the image canvas.
        /// </summary>
        private void btnAddPhoto_Opened(object sender, RoutedEventArgs e)
        {
            pic = new ucPictureWiz();
            pic.Loss = this.Loss;
            pic.Model.MoisturePointId = this.CurrentPoint.UniqueId;
            this.grdAddImage.Children.Add(pic);
            cvAddImage.Visibility = System.Windows.Visibility.Visible;
        }
        private ucPictureWiz pic;
        /// <summary>
        /// Removes the child at index 1 of the image grid. If that removal fails, the canvas is
        /// still hidden.
        /// </summary>
        private void btnCloseCanvas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.grdAddImage.Children.RemoveAt(1);
            }
            catch
            {
            }
            this.cvAddImage.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
