/*
 * The asset wizard's view model: the user picks a source whose list of assets is shown, checks
 * assets into the picked list (AssetTempSourceList), chooses a target, and SaveAll hands the
 * checked barcodes to the asset-tracking util as a move. The per-place asset lists and the
 * pending-move queue are read lazily and cached in fields; setting a cache to null makes the next
 * get read it again, which the selection setters, the reset methods and the server refreshes rely
 * on. Messages for the user go through Invoker, which may be unset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.AssetTracking.BizLogic;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using TORRERIO.Timecard.Data.TableClasses;

namespace PADViewModel
{
    /// <summary>
    /// The asset wizard: assets taken from a source (a truck, a loss, a warehouse, an employee, or scanned) into a list,
    /// and moved to a target (a truck, a loss, a warehouse, an employee), the moves sent to the master service; the
    /// commercial items of a loss.
    /// </summary>
    public partial class AssetModel : ViewModelBase
    {
        #region Types
        /// <summary>
        /// NA and None pick no special list in GetCurrentSourceObserver, and neither do Scan and
        /// DirectScan: all four fall to the picked list.
        /// </summary>
        public enum AssetSourceType { NA, None, Truck, Loss, Warehouse, Employee, Scan, DirectScan }

        /// <summary>
        /// SaveAll moves only for Truck, Loss, Employee, Warehouse and Inventory; the other values
        /// make it do nothing.
        /// </summary>
        public enum AssetTargetType { NA, None, Truck, Loss, Warehouse, Inventory, Employee, Commercial, MaterailManagement }

        /// <summary>
        /// Receives every message this model and its CommercialModel raise, with how good or bad
        /// the outcome was.
        /// </summary>
        public delegate void MessageInvoker(string message, MessageSensitivity sensitivity);
        #endregion

        #region Fields
        private readonly Dispatcher _dispatcher;
        private AssetSourceType _sourceType;
        private AssetTargetType _targetType;
        private CommercialModel _commercialModel;
        /// <summary>
        /// Lazy caches behind the queue and the asset-list properties; null means the next get
        /// reads again.
        /// </summary>
        private ObservableCollection<ContentHolderDetailsItem> _queueItems, _currentTruck, _currentLoss, _otherTruck, _otherLoss, _sourceEmp;
        /// <summary>
        /// The target truck, the source truck and the target warehouse.
        /// </summary>
        private ContentHolderItem _currentContentHolderItem, _currentSourceContentHolderItem, _currentInventoryHolderItem;
        private AssetEmployee _currentAssetTargetEmployee, _currentAssetSourceEmployee;
        #endregion

        /// <summary>
        /// The dispatcher is only kept to hand to the CommercialModel when it is first built.
        /// </summary>
        public AssetModel(Loss loss, DataManager manager, Dispatcher dispatcher) : base(loss, manager)
        {
            _dispatcher = dispatcher;
            TrackButtons = new List<string> { "Load to truck", "Load to loss", "Load to warehouse", "Add commercial items" };
            PopupSearchOptions = new List<string> { "Search loss", "Search truck", "Search Inventory", "Search Employee" };
            AssetTempSourceList = new ObservableCollection<ContentHolderDetailsItem>();
            AssetGlobalSearchSourceList = new ObservableCollection<ContentHolderDetailsItem>();
            SearchClaims = new ObservableCollection<ClaimItem>();
            // An empty id, not null, when no loss is given; AssetsAt treats both alike and returns
            // an empty list.
            WorkingLossId = loss == null ? string.Empty : loss.GlobalId;
            // The user rolodex entries become employees with the member id as text; one list
            // serves as both the target and the source choices.
            List<AssetEmployee> employees = manager.TimecardBridge.GetRolodexes(MemberTypes.User).Cast<Rolodex>()
                .Select(r => new AssetEmployee { EmpID = r.MemberId.ToString(), Name = r.MemberName }).ToList();
            AssetTargetEmployees = employees;
            AssetSourceEmployees = employees;
            // Every loss of the local database, snapshotted once at construction; later losses
            // need a new model.
            LossList = new ObservableCollection<Loss>(new Losses(manager.DBFactory));
        }

        #region Properties
        public MessageInvoker Invoker { get; set; }

        /// <summary>
        /// Re-read on every use, so it always reflects the data manager's current util.
        /// </summary>
        private AssetTrackingUtil Util
        {
            get { return PADDataManager.AssetTrackingUtil; }
        }

        public AssetSourceType SourceType
        {
            get { return _sourceType; }
            set { _sourceType = value; OnPropertyChanged("SourceType"); }
        }

        public AssetTargetType TargetType
        {
            get { return _targetType; }
            set { _targetType = value; OnPropertyChanged("TargetType"); }
        }

        /// <summary>
        /// The captions of the button that adds the picked assets, per task (truck, loss, warehouse, commercial).
        /// </summary>
        public List<string> TrackButtons { get; private set; }

        public List<string> PopupSearchOptions { get; private set; }

        /// <summary>
        /// Only stored here, for the screens to read.
        /// </summary>
        public bool IsCalledAfterDryOut { get; set; }

        public bool IsLossSelectionInProgress { get; set; }

        /// <summary>
        /// Only stored here, for the screens to read.
        /// </summary>
        public bool IsSingleEmp { get; set; }

        /// <summary>
        /// The target loss (its global id), and the source loss.
        /// </summary>
        public string WorkingLossId { get; set; }

        public string SourceLossId { get; set; }

        public ObservableCollection<Loss> LossList { get; private set; }

        /// <summary>
        /// The losses found on the master service; a loss picked is downloaded.
        /// </summary>
        public ObservableCollection<ClaimItem> SearchClaims { get; private set; }

        /// <summary>
        /// Built anew on each get; SyncSourceFromServer raises the change so bound lists read the
        /// holders again.
        /// </summary>
        public IEnumerable<ContentHolderItem> Trucks
        {
            get { return Holders(AssetTrackingUtil.CON_TRUCK); }
        }

        public IEnumerable<ContentHolderItem> Warehouses
        {
            get { return Holders(AssetTrackingUtil.CON_WAREHOUSE); }
        }

        public IEnumerable<AssetEmployee> AssetTargetEmployees { get; private set; }

        public IEnumerable<AssetEmployee> AssetSourceEmployees { get; private set; }

        public CommercialModel CommercialModel
        {
            // Built on first use; its Invoker is this model's OnInvokeMessage, which reads Invoker
            // at call time, so messages still reach an Invoker set later.
            get { return _commercialModel ?? (_commercialModel = new CommercialModel(CurrentLoss, PADDataManager, _dispatcher) { Invoker = OnInvokeMessage }); }
        }

        /// <summary>
        /// The moves waiting to be sent; set to null to read them again.
        /// </summary>
        public ObservableCollection<ContentHolderDetailsItem> CurrentQueueItems
        {
            // The queue is read from the util's pending transfers the first time and after each
            // reset.
            get { return _queueItems ?? (_queueItems = Items(Util.GetPendingTransfers())); }
            // Raising the change after a null set makes a bound list call the getter and so read
            // the queue again.
            set { _queueItems = value; OnPropertyChanged("CurrentQueueItems"); }
        }

        /// <summary>
        /// The assets picked to move, and those found by a search.
        /// </summary>
        public ObservableCollection<ContentHolderDetailsItem> AssetTempSourceList { get; set; }

        public ObservableCollection<ContentHolderDetailsItem> AssetGlobalSearchSourceList { get; set; }

        #region The assets of a place (set to null to read them again)
        public ObservableCollection<ContentHolderDetailsItem> AssetListForCurrentTruck
        {
            // The assets of the target truck; no truck chosen gives an empty list, since HolderId
            // returns null.
            get { return _currentTruck ?? (_currentTruck = AssetsAt(AssetTrackingUtil.CON_TRUCK, HolderId(CurrentContentHolderItem))); }
            // These cache setters raise no change; setting null only makes the next get read
            // again.
            set { _currentTruck = value; }
        }

        public ObservableCollection<ContentHolderDetailsItem> AssetListForCurrentLoss
        {
            // The assets at the target loss, WorkingLossId.
            get { return _currentLoss ?? (_currentLoss = AssetsAt(AssetTrackingUtil.CON_LOSS, WorkingLossId)); }
            set { _currentLoss = value; }
        }

        public ObservableCollection<ContentHolderDetailsItem> AssetListForOtherTruck
        {
            // The assets of the source truck, used when the source is a truck.
            get { return _otherTruck ?? (_otherTruck = AssetsAt(AssetTrackingUtil.CON_TRUCK, HolderId(CurrentSourceContentHolderItem))); }
            set { _otherTruck = value; }
        }

        public ObservableCollection<ContentHolderDetailsItem> AssetListForOtherLoss
        {
            // The assets at the source loss, SourceLossId.
            get { return _otherLoss ?? (_otherLoss = AssetsAt(AssetTrackingUtil.CON_LOSS, SourceLossId)); }
            set { _otherLoss = value; }
        }

        public ObservableCollection<ContentHolderDetailsItem> AssetListForCurrentSourceEmp
        {
            // No source employee chosen passes null, which AssetsAt turns into an empty list
            // without a lookup.
            get { return _sourceEmp ?? (_sourceEmp = AssetsAt(AssetTrackingUtil.CON_EMPLOYEE, CurrentAssetSourceEmployee == null ? null : CurrentAssetSourceEmployee.EmpID)); }
            set { _sourceEmp = value; }
        }
        #endregion

        #region The items chosen in the lists
        public ContentHolderDetailsItem CurrentAssetlistForCurrentTruckItem { get; set; }
        public ContentHolderDetailsItem CurrentAssetlistForCurrentLossItem { get; set; }
        public ContentHolderDetailsItem CurrentAssetlistForOtherTruckItem { get; set; }
        public ContentHolderDetailsItem CurrentAssetlistForOtherLossItem { get; set; }
        public ContentHolderDetailsItem CurrentAssetTempSourceListItem { get; set; }
        public ContentHolderDetailsItem CurrentAssetGlobalSearchSourceListItem { get; set; }
        public ContentHolderDetailsItem CurrentItemForCurrentSourceEmp { get; set; }
        #endregion

        /// <summary>
        /// The target truck, the source truck and the target warehouse.
        /// </summary>
        public ContentHolderItem CurrentContentHolderItem
        {
            get { return _currentContentHolderItem; }
            // Dropping the truck cache makes the list of the new target truck read on the next
            // get.
            set { _currentContentHolderItem = value; AssetListForCurrentTruck = null; OnPropertyChanged("CurrentContentHolderItem"); }
        }

        public ContentHolderItem CurrentSourceContentHolderItem
        {
            get { return _currentSourceContentHolderItem; }
            // The same for the source truck's list.
            set { _currentSourceContentHolderItem = value; AssetListForOtherTruck = null; OnPropertyChanged("CurrentSourceContentHolderItem"); }
        }

        public ContentHolderItem CurrentInventoryHolderItem
        {
            get { return _currentInventoryHolderItem; }
            set { _currentInventoryHolderItem = value; OnPropertyChanged("CurrentInventoryHolderItem"); }
        }

        public AssetEmployee CurrentAssetTargetEmployee
        {
            get { return _currentAssetTargetEmployee; }
            set { _currentAssetTargetEmployee = value; OnPropertyChanged("CurrentAssetTargetEmployee"); }
        }

        public AssetEmployee CurrentAssetSourceEmployee
        {
            get { return _currentAssetSourceEmployee; }
            // The same for the chosen source employee's list.
            set { _currentAssetSourceEmployee = value; AssetListForCurrentSourceEmp = null; OnPropertyChanged("CurrentAssetSourceEmployee"); }
        }
        #endregion

        #region Sources and targets
        /// <summary>
        /// The list of the current source, whose checked assets are added to the picked ones.
        /// </summary>
        public ObservableCollection<ContentHolderDetailsItem> GetCurrentSourceObserver()
        {
            // A warehouse source uses the global-search list, and every type not named (scan and
            // the rest) the picked list itself.
            switch (SourceType)
            {
                case AssetSourceType.Truck: return AssetListForOtherTruck;
                case AssetSourceType.Loss: return AssetListForOtherLoss;
                case AssetSourceType.Employee: return AssetListForCurrentSourceEmp;
                case AssetSourceType.Warehouse: return AssetGlobalSearchSourceList;
                default: return AssetTempSourceList;
            }
        }

        public string GetCurrentTargetLossOwnerName()
        {
            // A new Loss is read from the database on each call, even when WorkingLossId is
            // unchanged.
            Loss loss = new Loss(WorkingLossId, PADDataManager.DBFactory);
            // The owner name when set, else the loss name.
            return string.IsNullOrEmpty(loss.OwnerName) ? loss.LossName : loss.OwnerName;
        }

        public void SetCurrentSourceLossItem(string lossId)
        {
            SourceLossId = lossId;
            // Dropped so the next get reads the assets of the new source loss.
            AssetListForOtherLoss = null;
        }

        public void SetCurrentTargetLossItem(string lossId)
        {
            WorkingLossId = lossId;
            // Dropped so the next get reads the assets of the new target loss.
            AssetListForCurrentLoss = null;
        }

        /// <summary>
        /// Chooses a truck by its barcode as the target or the source ("Target", "Source").
        /// </summary>
        public ReturnMessage<bool> SaveContainer(string barcode, string role)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            // The barcode is trimmed before the lookup and in the message, so it must not be null.
            ContentHolder holder = Util.GetHolder(barcode.Trim());
            // A holder that exists but is not a truck fails the same way as an unknown barcode.
            if (holder == null || holder.Row.HOLDER_TYPE != AssetTrackingUtil.CON_TRUCK)
            {
                // On failure only the message is set and no truck is chosen; the current choice
                // stays.
                result.TextMessage = "No truck has the barcode " + barcode.Trim();
                return result;
            }
            // Any role other than "Source", not only "Target", sets the target truck.
            if (role == "Source")
                CurrentSourceContentHolderItem = Item(holder);
            else
                CurrentContentHolderItem = Item(holder);
            // Success sets both the status and the value to true.
            result.Status = result.ReturnValue = true;
            return result;
        }

        /// <summary>
        /// Chooses a warehouse by its barcode as the target.
        /// </summary>
        public void SaveInventoryContainer(string barcode, string role)
        {
            // The role is not read: a found warehouse always becomes the target one.
            ContentHolder holder = Util.GetHolder(barcode.Trim());
            // A holder of any other type counts as not found.
            if (holder == null || holder.Row.HOLDER_TYPE != AssetTrackingUtil.CON_WAREHOUSE)
                OnInvokeMessage("No warehouse has the barcode " + barcode.Trim(), MessageSensitivity.NonSatisfactory);
            else
                CurrentInventoryHolderItem = Item(holder);
        }

        /// <summary>
        /// Adds a scanned asset to the picked ones.
        /// </summary>
        public void SaveSourceAssetToTempList(string barcode)
        {
            Asset asset = Util.GetAsset(barcode.Trim());
            // An unknown barcode is reported as not satisfactory and nothing is added.
            if (asset == null)
                OnInvokeMessage("No asset has the barcode " + barcode.Trim(), MessageSensitivity.NonSatisfactory);
            else
                SaveAssetToList(Item(asset), AssetTempSourceList);
        }

        /// <summary>
        /// Adds an asset to a list once, checked.
        /// </summary>
        public void SaveAssetToList(ContentHolderDetailsItem item, ObservableCollection<ContentHolderDetailsItem> list)
        {
            // Assets are matched by their id; an asset already in the list is left as it is, even
            // if unchecked, so a second scan does not check it again.
            if (list.Any(i => i.ContentHolderDetailsId == item.ContentHolderDetailsId))
                return;
            // A newly added asset is checked, so the next SaveAll moves it.
            item.IsChecked = true;
            list.Add(item);
        }

        /// <summary>
        /// Moves the checked picked assets to the target.
        /// </summary>
        public void SaveAll()
        {
            // Only the checked items of the picked list move, whatever the source list they came
            // from.
            switch (TargetType)
            {
                case AssetTargetType.Truck: Move(AssetTrackingUtil.CON_TRUCK, HolderId(CurrentContentHolderItem)); break;
                case AssetTargetType.Loss: Move(AssetTrackingUtil.CON_LOSS, WorkingLossId); break;
                // No target employee chosen passes null, which Move reports as no destination.
                case AssetTargetType.Employee: Move(AssetTrackingUtil.CON_EMPLOYEE, CurrentAssetTargetEmployee == null ? null : CurrentAssetTargetEmployee.EmpID); break;
                case AssetTargetType.Warehouse:
                // Warehouse and Inventory both go to CurrentInventoryHolderItem.
                case AssetTargetType.Inventory: SaveDirectAssetsToInv(); break;
            }
        }

        /// <summary>
        /// Moves the checked picked assets to the target warehouse.
        /// </summary>
        public void SaveDirectAssetsToInv()
        {
            // Usable alone to move to the warehouse whatever TargetType is.
            Move(AssetTrackingUtil.CON_WAREHOUSE, HolderId(CurrentInventoryHolderItem));
        }

        private void Move(string refType, string refId)
        {
            // A missing destination stops here with an alert; nothing is sent to the util.
            if (string.IsNullOrEmpty(refId))
            {
                OnInvokeMessage("Choose where the assets go", MessageSensitivity.Alert);
                return;
            }
            // Only the barcodes of the checked picked items are passed, with the place's type and
            // id.
            ReturnMessage<int> result = Util.TransferAssets(AssetTempSourceList.Where(i => i.IsChecked).Select(i => i.ContentHolderDetailsBarcode), refType, refId);
            // On success the count moved is shown, e.g. a ReturnValue of 3 gives "3 asset(s)
            // moved"; on failure the util's text.
            OnInvokeMessage(result.Status ? string.Format("{0} asset(s) moved", result.ReturnValue) : result.TextMessage,
                result.Status ? MessageSensitivity.Satisfactory : MessageSensitivity.NonSatisfactory);
            // The queue is dropped after success or failure, so the pending moves are read again.
            ResetQueue();
        }

        /// <summary>
        /// Sends the waiting moves to the master service.
        /// </summary>
        public void SendToServer()
        {
            // Success shows nothing; only a failure reaches the user.
            ReturnMessage<int> result = Util.SendToServer();
            if (!result.Status)
                OnInvokeMessage(result.TextMessage, MessageSensitivity.NonSatisfactory);
            // The queue is read again after the send attempt, success or not.
            ResetQueue();
        }

        /// <summary>
        /// Goes through the property setter, so bound lists are told to read the queue again.
        /// </summary>
        public void ResetQueue()
        {
            CurrentQueueItems = null;
        }

        /// <summary>
        /// Forgets the source lists and the chosen source.
        /// </summary>
        public void ResetEntries()
        {
            // Cleared in place, since the list object is not recreated.
            AssetGlobalSearchSourceList.Clear();
            // These three caches are dropped so each source list reads again on the next get.
            AssetListForOtherTruck = null;
            AssetListForOtherLoss = null;
            AssetListForCurrentSourceEmp = null;
            // Forgets the chosen source loss; its list then stays empty until one is set again.
            SourceLossId = null;
        }

        public void ResetSearchClaims()
        {
            // Clears the list in place, so bound lists see each removal.
            SearchClaims.Clear();
        }
        #endregion

        #region Server
        /// <summary>
        /// Reads the assets from the master service again; false when it cannot be reached.
        /// </summary>
        public bool SyncSourceFromServer()
        {
            // The status is returned to the caller; the failure message is also shown.
            ReturnMessage<int> result = Util.SyncAssets();
            if (!result.Status)
                OnInvokeMessage(result.TextMessage, MessageSensitivity.NonSatisfactory);
            // The source lists and chosen source loss are dropped even when the sync failed.
            ResetEntries();
            // Raised so bindings read the holders again after the sync.
            OnPropertyChanged("Trucks");
            OnPropertyChanged("Warehouses");
            return result.Status;
        }

        /// <summary>
        /// Also drops the target truck and target loss lists, so both read the synced data.
        /// </summary>
        public bool SyncTargetFromServer()
        {
            bool synced = SyncSourceFromServer();
            AssetListForCurrentTruck = null;
            AssetListForCurrentLoss = null;
            return synced;
        }

        /// <summary>
        /// Returns the sync status; the truck is chosen again only if it differs from the current
        /// target.
        /// </summary>
        public bool RefreshTruckListFromServer(string barcode)
        {
            bool synced = SyncSourceFromServer();
            // A different barcode goes through SaveContainer; an unknown one leaves the old target
            // and shows no message.
            if (CurrentContentHolderItem == null || CurrentContentHolderItem.ContentHolderBarcode != barcode)
                SaveContainer(barcode, "Target");
            // Dropped even for the same truck, so its list reads the synced assets.
            AssetListForCurrentTruck = null;
            return synced;
        }

        /// <summary>
        /// Reads the assets again and puts those of the truck (its barcode) into the list.
        /// </summary>
        public void RefreshTruckListFromServer(string barcode, ObservableCollection<ContentHolderDetailsItem> list)
        {
            // The sync status is not returned by this overload.
            SyncSourceFromServer();
            // Looked up by the untrimmed barcode.
            ContentHolder truck = Util.GetHolder(barcode);
            // The given list is cleared in place and stays empty when no holder has the barcode.
            list.Clear();
            if (truck != null)
                foreach (ContentHolderDetailsItem item in AssetsAt(AssetTrackingUtil.CON_TRUCK, truck.Row.GUID_TX))
                    list.Add(item);
        }

        /// <summary>
        /// Syncs and then makes the loss the target, which also drops its cached list.
        /// </summary>
        public bool RefreshLossAssetListFromServer(string lossId)
        {
            bool synced = SyncSourceFromServer();
            SetCurrentTargetLossItem(lossId);
            return synced;
        }

        /// <summary>
        /// Syncs and then makes the loss the source, through ShowLossAssets.
        /// </summary>
        public void RefreshLossAssetsFromServer(string lossId)
        {
            SyncSourceFromServer();
            ShowLossAssets(lossId);
        }

        public void ShowLossAssets(string lossId)
        {
            // Makes the loss the source and drops its list, with no sync.
            SetCurrentSourceLossItem(lossId);
        }

        /// <summary>
        /// The list read afterwards is that of CurrentAssetSourceEmployee.
        /// </summary>
        public void RefreshEmpListFromServer(string employeeId)
        {
            SyncSourceFromServer();
            AssetListForCurrentSourceEmp = null;
        }
        #endregion

        #region Helpers
        private IEnumerable<ContentHolderItem> Holders(string holderType)
        {
            // Copied to a list so the holders are mapped once per get.
            return Util.GetHolders(holderType).Select(Item).ToList();
        }

        private static string HolderId(ContentHolderItem holder)
        {
            return holder == null ? null : holder.ContentHolderId;
        }

        /// <summary>
        /// A null or empty place id gives an empty collection without asking the util.
        /// </summary>
        private ObservableCollection<ContentHolderDetailsItem> AssetsAt(string refType, string refId)
        {
            return Items(string.IsNullOrEmpty(refId) ? new List<Asset>() : Util.GetAssets(refType, refId));
        }

        private static ObservableCollection<ContentHolderDetailsItem> Items(IEnumerable<Asset> assets)
        {
            return new ObservableCollection<ContentHolderDetailsItem>(assets.Select(Item));
        }

        /// <summary>
        /// Copies the holder row's id, name, barcode, franchise, primary account and active flag
        /// into a list item.
        /// </summary>
        internal static ContentHolderItem Item(ContentHolder holder)
        {
            return new ContentHolderItem
            {
                ContentHolderId = holder.Row.GUID_TX,
                ContentHolderName = holder.Row.HOLDER_NM,
                ContentHolderBarcode = holder.Row.BARCODE,
                ContentHolderFranId = holder.Row.FRANID,
                ContentHolderPrimaryAccount = holder.Row.PRI_ACCT_CD,
                Active = holder.Row.ACTIVE
            };
        }

        /// <summary>
        /// Copies the asset row's fields into a list item; IsChecked is left as the item's default,
        /// and SaveAssetToList sets it.
        /// </summary>
        internal static ContentHolderDetailsItem Item(Asset asset)
        {
            return new ContentHolderDetailsItem
            {
                ContentHolderDetailsId = asset.Row.GUID_TX,
                ContentHolderDetailsName = asset.Row.ITEM_NM,
                ContentHolderDetailsBarcode = asset.Row.BARCODE,
                ContentHolderDetailsParentId = asset.Row.PARENT_ID,
                ContentHolderDetailsRefId = asset.Row.REF_ID,
                ContentHolderDetailsRefType = asset.Row.REF_TYPE,
                ContentHolderDetailsEntityCategoryCode = asset.Row.ENTITY_CATEGORY_CD,
                ContentHolderDetailsEntityCategoryName = asset.Row.ENTITY_CATEGORY_NM,
                Active = asset.Row.ACTIVE
            };
        }

        /// <summary>
        /// With no Invoker set, the message is dropped.
        /// </summary>
        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (Invoker != null)
                Invoker(message, sensitivity);
        }
        #endregion
    }
}
