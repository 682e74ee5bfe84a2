using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The line items of the rooms of a loss for the line-item screen: the saved items of the current room, and the
    /// items offered from a worksheet, a category of the vendor, another room or a search, which are added to the room
    /// when ticked and saved; copy and paste between rooms.
    /// </summary>
    public class LineItemModel : ViewModelBase, IDisposable
    {
        #region Fields
        private readonly string _vendorCode;
        private List<AreaItem> _areas;
        private AreaItem _currentArea;
        private ObservableCollection<WorkSheetMasterItem> _workSheetMaster;
        private ObservableCollection<WorkSheetDetailItem> _workSheetDetail;
        private WorkSheetMasterItem _currentWorkSheetMasterItem;
        private WorkSheetDetailItem _currentWorkSheetDetailItem;
        private ObservableCollection<ItemCategoryDataItem> _itemCategories;
        private ItemCategoryDataItem _currentItemCategory;
        private ReferenceDataItem _currentReferenceItem;
        private ICollectionView _currentListView;
        private string _searchString = string.Empty;
        private List<EquipmentUsageItem> _equipUsageAreas;
        private DataView _activities;
        #endregion

        public LineItemModel(DataManager dataManager, Loss loss, string vendorCode) : base(loss, dataManager)
        {
            _vendorCode = vendorCode ?? string.Empty;
            CopyList = new List<LineItemDataItem>();
            NewSavedItem = new LineItemDataItem();
        }

        #region Events
        public event EventHandler DataLoadStarted;
        public event EventHandler DataLoadComplete;
        #endregion

        #region Properties
        /// <summary>
        /// The dispatcher of the screen, which the load events are raised on.
        /// </summary>
        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// True when the options hide the category, reference and macro sources.
        /// </summary>
        public bool IsDisableItem
        {
            get { return PADDataManager.CommonDataUtils.GetDisableItems(); }
        }

        /// <summary>
        /// The activities of the downloaded price lists (ACTIVITY), read once: each listed item's combo shows them.
        /// </summary>
        public DataView Activities
        {
            get { return _activities ?? (_activities = PADDataManager.ItemUtils.GetActivities().DefaultView); }
        }

        public List<AreaItem> Areas
        {
            get
            {
                if (_areas == null)
                    _areas = AreaItem.GetAreas(PADDataManager, CurrentLoss.GlobalId);
                return _areas;
            }
        }

        public bool IsAreaExists
        {
            get { return Areas.Count > 0; }
        }

        public AreaItem CurrentArea
        {
            get { return _currentArea; }
            set
            {
                _currentArea = value;
                OnPropertyChanged("CurrentArea");
                OnPropertyChanged("ReferenceItems");
            }
        }

        public ILineItem CurrentLineItem { get; set; }

        /// <summary>
        /// The items the screen lists now; the search filters them.
        /// </summary>
        public ICollectionView CurrentListView
        {
            get { return _currentListView; }
            set { _currentListView = value; }
        }

        public string SearchString
        {
            get { return _searchString; }
            set { _searchString = value ?? string.Empty; }
        }

        public bool IsCurrentListHasItems
        {
            get { return CurrentItems.Any(); }
        }

        public bool HasCheckedItems
        {
            get { return CurrentItems.Any(item => item.IsChecked); }
        }

        /// <summary>
        /// True while a listed item is selected or ticked (the screen then offers Save and Copy).
        /// </summary>
        public bool IsItemSelected
        {
            get { return CurrentLineItem != null || HasCheckedItems; }
        }

        /// <summary>
        /// The new line item of the Add New popup.
        /// </summary>
        public LineItemDataItem NewSavedItem { get; private set; }

        public List<LineItemDataItem> CopyList { get; private set; }

        public bool IsCopyListHasItems
        {
            get { return CopyList.Count > 0; }
        }

        /// <summary>
        /// Set to forget the changes of the listed items (they are not saved).
        /// </summary>
        public bool ResetDirtyFlag
        {
            set
            {
                if (value)
                    foreach (LineItemDataItem item in CurrentItems)
                        item.IsDirty = false;
            }
        }

        public ObservableCollection<WorkSheetMasterItem> WorkSheetMaster
        {
            get
            {
                if (_workSheetMaster == null)
                    _workSheetMaster = new ObservableCollection<WorkSheetMasterItem>(Worksheets());
                return _workSheetMaster;
            }
        }

        public WorkSheetMasterItem CurrentWorkSheetMasterItem
        {
            get { return _currentWorkSheetMasterItem; }
            set
            {
                _currentWorkSheetMasterItem = value;
                _workSheetDetail = null;
                _currentWorkSheetDetailItem = null;
                OnPropertyChanged("WorkSheetDetail");
            }
        }

        /// <summary>
        /// The categories of the current worksheet's items.
        /// </summary>
        public ObservableCollection<WorkSheetDetailItem> WorkSheetDetail
        {
            get
            {
                if (_workSheetDetail == null)
                    _workSheetDetail = new ObservableCollection<WorkSheetDetailItem>(WorksheetRows().Select(row => row["CAT_CD"].ToString()).Distinct()
                        .Select(category => new WorkSheetDetailItem { CategoryCode = category }));
                return _workSheetDetail;
            }
        }

        public WorkSheetDetailItem CurrentWorkSheetDetailItem
        {
            get { return _currentWorkSheetDetailItem; }
            set { _currentWorkSheetDetailItem = value; }
        }

        public bool IsWorkSheetItemExists
        {
            get { return WorkSheetMaster.Count > 0; }
        }

        public ObservableCollection<ItemCategoryDataItem> ItemCategories
        {
            get
            {
                if (_itemCategories == null)
                    _itemCategories = new ObservableCollection<ItemCategoryDataItem>(PADDataManager.RuleManagementUtils.GetCategoryList(_vendorCode).Rows.Cast<DataRow>()
                        .Select(row => new ItemCategoryDataItem { CategoryCode = row["CAT_CD"].ToString(), Description = row["CAT_DESC"].ToString() }));
                return _itemCategories;
            }
        }

        public ItemCategoryDataItem CurrentItemCategory
        {
            get { return _currentItemCategory; }
            set { _currentItemCategory = value; }
        }

        public bool IsItemCategoryExists
        {
            get { return ItemCategories.Count > 0; }
        }

        /// <summary>
        /// The other rooms of the loss.
        /// </summary>
        public List<ReferenceDataItem> ReferenceItems
        {
            get
            {
                return Areas.Where(area => CurrentArea == null || area.AreaId != CurrentArea.AreaId)
                    .Select(area => new ReferenceDataItem { AreaId = area.AreaId, AreaName = area.AreaName }).ToList();
            }
        }

        public ReferenceDataItem CurrentReferenceItem
        {
            get { return _currentReferenceItem; }
            set { _currentReferenceItem = value; }
        }

        public bool IsReferenceItemExists
        {
            get { return ReferenceItems.Count > 0; }
        }

        /// <summary>
        /// Reloads the categories with the load events raised on the screen; the worksheets, which the download
        /// refills, and the listed items, which Save adds to the new room, stay.
        /// </summary>
        public Action ResetDataSpace
        {
            get
            {
                return () =>
                {
                    Raise(DataLoadStarted);
                    _itemCategories = null;
                    OnPropertyChanged("ItemCategories");
                    Raise(DataLoadComplete);
                };
            }
        }

        private IEnumerable<LineItemDataItem> CurrentItems
        {
            get { return _currentListView == null ? Enumerable.Empty<LineItemDataItem>() : _currentListView.SourceCollection.Cast<LineItemDataItem>(); }
        }
        #endregion

        #region Lists
        /// <summary>
        /// The equipment that ran in the loss's rooms, with its days; read again once set to null.
        /// </summary>
        public List<EquipmentUsageItem> EquipUsageAreas
        {
            get
            {
                if (_equipUsageAreas == null)
                    _equipUsageAreas = PADDataManager.LossExplorer.AreaUtils.GetEquipmentUsage(CurrentLoss.GlobalId, DateTime.Now).Rows.Cast<DataRow>()
                        .Select(row => new EquipmentUsageItem
                        {
                            AreaId = row["AreaId"].ToString(),
                            AreaName = row["AREA_NM"].ToString(),
                            LevelName = row["LEVEL_NM"].ToString(),
                            Name = string.IsNullOrEmpty(row["Label"].ToString()) ? row["Name"].ToString() : row["Label"].ToString(),
                            EquipmentType = row["EquipmentType"].ToString(),
                            Days = (int)row["Days"]
                        }).ToList();
                return _equipUsageAreas;
            }
            set { _equipUsageAreas = value; }
        }

        /// <summary>
        /// The equipment usage by room.
        /// </summary>
        public ICollectionView GetCollectionViewEquipUsageArea()
        {
            ICollectionView view = new ListCollectionView(EquipUsageAreas);
            view.GroupDescriptions.Add(new PropertyGroupDescription("AreaName"));
            return view;
        }

        /// <summary>
        /// The equipment usage by type: the units and their days together.
        /// </summary>
        public ICollectionView GetCollectionViewEquipUsageSummary()
        {
            return new ListCollectionView(EquipUsageAreas.GroupBy(item => item.EquipmentType)
                .Select(group => new EquipmentUsageItem { EquipmentType = group.Key, Count = group.Count(), Days = group.Sum(item => item.Days) }).ToList());
        }

        public ICollectionView GetCollectionViewArea()
        {
            return CollectionViewSource.GetDefaultView(Areas);
        }

        /// <summary>
        /// The saved line items of the current room.
        /// </summary>
        public ICollectionView GetSavedItems()
        {
            return Show(CurrentArea == null ? new DataTable() : PADDataManager.ItemUtils.GetLineItems(CurrentArea.AreaId), true);
        }

        public ICollectionView GetWorkSheetItems()
        {
            return Show(WorksheetRows().Where(row => _currentWorkSheetDetailItem == null || row["CAT_CD"].ToString() == _currentWorkSheetDetailItem.CategoryCode));
        }

        public ICollectionView GetCategoryItems()
        {
            return Show(_currentItemCategory == null ? new DataTable() : PADDataManager.ItemUtils.GetMacroCategories(_currentItemCategory.CategoryCode));
        }

        /// <summary>
        /// The line items of the other room chosen, to add to the current room.
        /// </summary>
        public ICollectionView GetReferenceItems()
        {
            return Show(_currentReferenceItem == null ? new DataTable() : PADDataManager.ItemUtils.GetLineItems(_currentReferenceItem.AreaId), false);
        }

        /// <summary>
        /// The vendor's items that hold the text.
        /// </summary>
        public IEnumerable GetAllItems(string text, string vendorCode)
        {
            return Show(PADDataManager.ItemUtils.SearchItems(text, vendorCode));
        }

        /// <summary>
        /// Ticks every listed item, or none.
        /// </summary>
        public void CheckAllLineItems(bool? isChecked)
        {
            foreach (LineItemDataItem item in CurrentItems)
                item.IsChecked = isChecked.GetValueOrDefault();
        }
        #endregion

        #region Saving
        /// <summary>
        /// Saves the listed items into the current room: the ticked offered items are added, and the saved ones whose
        /// notes, activity or calculation changed are updated.
        /// </summary>
        public ReturnMessage<string> SaveLineItems()
        {
            ReturnMessage<string> result = new ReturnMessage<string> { Status = true };
            if (CurrentArea == null)
                return result;
            foreach (LineItemDataItem item in CurrentItems.Where(item => string.IsNullOrEmpty(item.LineItemId) ? item.IsChecked : item.IsDirty).ToList())
            {
                ReturnMessage<string> saved = Save(item, item.LineItemId);
                if (!saved.Status)
                    return saved;
                item.LineItemId = saved.ReturnValue;
                item.IsChecked = item.IsDirty = false;
            }
            return result;
        }

        /// <summary>
        /// Adds the new line item of the Add New popup to the current room.
        /// </summary>
        public void SaveNewLineItem()
        {
            if (CurrentArea == null)
                return;
            Save(NewSavedItem, string.Empty);
            NewSavedItem = new LineItemDataItem();
            OnPropertyChanged("NewSavedItem");
        }

        /// <summary>
        /// Deletes the ticked saved items of the current room.
        /// </summary>
        public ReturnMessage<bool> DeleteSelectedItems()
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            List<LineItemDataItem> items = CurrentItems.Where(item => item.IsChecked && !string.IsNullOrEmpty(item.LineItemId)).ToList();
            if (items.Count == 0)
            {
                result.ExceptionMessage = "No saved line item is selected.";
                return result;
            }
            foreach (LineItemDataItem item in items)
                PADDataManager.ItemUtils.DeleteLineItem(item.LineItemId);
            result.Status = true;
            result.TextMessage = string.Format("{0} line items deleted.", items.Count);
            return result;
        }

        /// <summary>
        /// Keeps the ticked items of the list to paste into another room; with replaceExisting, the items kept before
        /// are let go first.
        /// </summary>
        public void CreateCopyList(bool replaceExisting)
        {
            if (replaceExisting)
                CopyList.Clear();
            CopyList.AddRange(CurrentItems.Where(item => item.IsChecked));
        }

        /// <summary>
        /// Adds the kept items to the current room.
        /// </summary>
        public void PasteCopyList()
        {
            if (CurrentArea == null)
                return;
            foreach (LineItemDataItem item in CopyList)
                Save(item, string.Empty);
        }

        public void ClearCopyList()
        {
            CopyList.Clear();
        }

        /// <summary>
        /// Refills the worksheets that the screen's combo holds, after a download.
        /// </summary>
        public void ReloadWorksheetMaster()
        {
            CurrentWorkSheetMasterItem = null;
            List<WorkSheetMasterItem> worksheets = Worksheets().ToList();
            WorkSheetMaster.Clear();
            worksheets.ForEach(WorkSheetMaster.Add);
        }

        public void Dispose()
        {
            CopyList.Clear();
            _currentListView = null;
        }
        #endregion

        #region Helpers
        private ReturnMessage<string> Save(LineItemDataItem item, string lineItemId)
        {
            return PADDataManager.ItemUtils.AddRuleItems(lineItemId, CurrentArea.AreaId, item.CategoryCode, item.ItemCode, item.Activity,
                item.LineItemNotes, item.Calculation, _vendorCode);
        }

        private IEnumerable<WorkSheetMasterItem> Worksheets()
        {
            return PADDataManager.ItemUtils.GetWorksheets(CurrentLoss.FranId, CurrentLoss.PrimaryAccount).Rows.Cast<DataRow>()
                .Select(row => new WorkSheetMasterItem { WorkSheetId = Convert.ToInt64(row["WORKSHEET_ID"]), Name = row["WORKSHEET_NM"].ToString() });
        }

        private IEnumerable<DataRow> WorksheetRows()
        {
            return _currentWorkSheetMasterItem == null ? Enumerable.Empty<DataRow>()
                : PADDataManager.ItemUtils.GetWorksheetItems(_currentWorkSheetMasterItem.WorkSheetId).Rows.Cast<DataRow>();
        }

        private ICollectionView Show(DataTable rows, bool saved = false)
        {
            return Show(rows.Rows.Cast<DataRow>(), saved);
        }

        /// <summary>
        /// The rows as line items, which become the current list; saved ones keep their id.
        /// </summary>
        private ICollectionView Show(IEnumerable<DataRow> rows, bool saved = false)
        {
            List<LineItemDataItem> items = rows.Select(row =>
            {
                LineItemDataItem item = new LineItemDataItem
                {
                    LineItemId = saved ? row["GUID_TX"].ToString() : string.Empty,
                    CategoryCode = row["CAT_CD"].ToString(),
                    ItemCode = row["ITEM_CD"].ToString(),
                    ItemDescription = row.Table.Columns.Contains("ITEM_DESC") ? row["ITEM_DESC"].ToString() : string.Empty,
                    LineItemNotes = row.Table.Columns.Contains("NOTES") ? row["NOTES"].ToString() : string.Empty,
                    Activity = row.Table.Columns.Contains("ACTIVITY") ? row["ACTIVITY"].ToString() : string.Empty,
                    Calculation = row.Table.Columns.Contains("CALC_TX") ? row["CALC_TX"].ToString() : string.Empty
                };
                item.IsDirty = false;
                return item;
            }).ToList();
            _currentListView = new ListCollectionView(items);
            return _currentListView;
        }

        private void Raise(EventHandler handler)
        {
            if (handler == null)
                return;
            if (UIDispatcher != null)
                UIDispatcher.Invoke(new Action(() => handler(this, EventArgs.Empty)));
            else
                handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
