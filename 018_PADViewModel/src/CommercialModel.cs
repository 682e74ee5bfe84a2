/*
 * Backs a view that shows saved commercial items for one loss and takes new item quantities.
 * Loading is lazy and chained through null resets. Setting SelectedLossItem clears the date list.
 * Reading the date list reloads it and sets CurrentDate to its first entry. CurrentDate parses
 * into DatePart and clears the saved items. DatePart clears CommercialItems, whose reload rebuilds
 * three views filtered by item type. AddCommercialItems and DeleteCommercialItems write through
 * the BizLogic record classes and then clear the date list, so the whole chain reloads on the next
 * read. Rows come from PADDataManager.CommercialUtil as DataTables that are mapped column by
 * column.
 */
using ZenveTo.BaseClasses;
using ZenveTo.CommonUtils;
using PredictADry.BizLogic;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using PredictADry.GlobalShare;
using System.Windows.Data;
using System.Windows.Threading;

namespace PADViewModel
{
    public class CommercialModel : ViewModelBase
    {
        #region Delegates & Events

        //Message Invoker Delegate
        public delegate void MessageInvoker(string message, PAD.Mitigation.MessageSensitivity sensitivity);

        #endregion Delegates & Events

        #region Private Members

        private ObservableCollection<Loss> _losslist;
        private Loss _lossitem;

        /// <summary>
        /// The selected entry of CommercialSavedItemDates, either "All" or a timestamp text. It
        /// stays null until a loss with dates has been loaded.
        /// </summary>
        private string _currentDate = null;
        /// <summary>
        /// The parsed form of _currentDate. It is null when the text is not a date, and it is the
        /// value that saves and item queries actually use.
        /// </summary>
        private DateTime? _datepart = null;

        /// <summary>
        /// Replaced with a new view each time CommercialSavedItemsCollection is read.
        /// </summary>
        private ICollectionView _commercialSavedItemsCollection;
        private ObservableCollection<CommercialSavedItem> _commercialSavedItems;
        private ObservableCollection<string> _commercialSavedItemDates;

        private ObservableCollection<CommercialItem> _commercialItems;

        /// <summary>
        /// All three views sit over the same _commercialItems collection and differ only in their
        /// type filter. A null field makes the next get build a new view.
        /// </summary>
        private ICollectionView _commercialItemsEquipView;
        private ICollectionView _commercialItemsMatView;
        private ICollectionView _commercialItemsToolsView;

        #endregion Private Members

        #region Public Members
        private Dispatcher UIDispatcher { get; set; }

        #endregion Public Members

        #region Constructors

        /// <summary>
        /// Constructor taking the target loss, the data manager and the UI dispatcher
        /// </summary>
        /// <param name="targetLoss">target loss</param>
        /// <param name="manager">ptr to data manager</param>
        public CommercialModel(Loss targetLoss, DataManager manager, Dispatcher dispatcher) : base(targetLoss, manager)
        {
            UIDispatcher = dispatcher;
            // Goes through the setter so that the date list is cleared for this loss. Invoker
            // stays null with this constructor, so messages are dropped.
            SelectedLossItem = targetLoss;
        }

        /// <summary>
        /// Constructor for CommercialModel with an ref to a "message invoker" callback and the
        /// current Loss and DataManager.
        /// </summary>
        /// <param name="invoker"></param>
        /// <param name="currentLoss"></param>
        /// <param name="dmanager"></param>
        public CommercialModel(MessageInvoker invoker, Loss currentLoss, DataManager dmanager)
            : base(currentLoss, dmanager)
        {
            // This constructor does not set SelectedLossItem itself. Until a loss is selected, for
            // example by reading LossList, the loaders return empty collections.
            Invoker = invoker;
        }

        /// <summary>
        /// Delegate reference for sending message to the current ViewModels "parent." Normally
        /// the remote callback is used by fetching the invoker in the "code-behind" and sending
        /// to this property, or the ref is passed in the constructor.
        /// </summary>
        public MessageInvoker Invoker { get; set; }

        #endregion Constructors

        #region Protected and Private Methods

        private void OnInvokeMessage(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            // Without an invoker the message is silently discarded.
            if (Invoker != null)
                Invoker(message, sensitivity);
        }

        #region Losslist

        public ObservableCollection<Loss> LossList
        {
            get
            {
                // Losses are loaded once. On that first load the first loss is selected, which
                // starts the date, saved-item and item reloads. An empty list leaves the selection
                // as it was.
                if (_losslist == null)
                {
                    _losslist = LoadLossDetails();
                    if (_losslist.Count > 0)
                        SelectedLossItem = _losslist[0];
                }
                return _losslist;
            }
        }

        private ObservableCollection<Loss> LoadLossDetails()
        {
            // Copies every Loss enumerated from a Losses built on PADDataManager.DBFactory, in
            // enumeration order and without filtering.
            ObservableCollection<Loss> _tmpLosslist = new ObservableCollection<Loss>();

            PredictADry.BizLogic.Losses _tmpLosses = null;
            _tmpLosses = new Losses(PADDataManager.DBFactory);
            foreach (Loss _lossobj in _tmpLosses)
            {
                _tmpLosslist.Add(_lossobj);
            }

            return _tmpLosslist;
        }

        public Loss SelectedLossItem
        {
            get
            {
                return _lossitem;
            }
            // There is no equality check, so assigning the same loss again still clears and
            // reloads the dates.
            set
            {
                OnPropertyChanging("SelectedLossItem");
                _lossitem = value;
                // The "CommercialSavedItemDates" notification makes bindings read the getter
                // again. That reloads the dates for the new loss and picks the first one as
                // CurrentDate.
                CommercialSavedItemDates = null;
                OnPropertyChanged("CommercialSavedItemDates");
                OnPropertyChanged("SelectedLossItem");
            }
        }

        #endregion Losslist

        #region CommercialSavedItems
        public ICollectionView CommercialSavedItemsCollection
        {
            get
            {
                // Drops the grouping of the previous view before a fresh view over
                // CommercialSavedItems is built with "Timestamp". Any notification for this
                // property therefore rebuilds it on the next read.
                if (_commercialSavedItemsCollection != null)
                    _commercialSavedItemsCollection.GroupDescriptions.Clear();
                _commercialSavedItemsCollection = GetCollectionView(CommercialSavedItems, "Timestamp");
                return _commercialSavedItemsCollection;
            }
        }
        public ObservableCollection<CommercialSavedItem> CommercialSavedItems
        {
            get
            {
                // Reloads when the field has been cleared to null by CurrentDate,
                // CommercialSavedItemDates or DeleteCommercialItems.
                _commercialSavedItems = _commercialSavedItems ?? LoadCommercialSavedItems();
                if (_commercialSavedItems == null)
                {
                    _commercialSavedItems = LoadCommercialSavedItems();
                    OnPropertyChanged("CommercialSavedItemsCollection");
                }
                return _commercialSavedItems;
            }
            // Other members invalidate the list by assigning null here. The following get then
            // queries again.
            set
            {
                OnPropertyChanging("CommercialSavedItems");
                _commercialSavedItems = value;
                OnPropertyChanged("CommercialSavedItems");
            }
        }

        private ObservableCollection<CommercialSavedItem> LoadCommercialSavedItems()
        {
            ObservableCollection<CommercialSavedItem> _commercialSavedItems = new ObservableCollection<CommercialSavedItem>();

            try
            {
                // CurrentDate is passed as text, so the "All" entry reaches
                // GetCommercialSavedItemList unchanged.
                if (SelectedLossItem != null && CurrentDate != null)
                {
                    DataTable _dtCommercialSavedItems =
                        PADDataManager.CommercialUtil.GetCommercialSavedItemList(SelectedLossItem.GlobalId, CurrentDate);

                    foreach (DataRow _dataRow in _dtCommercialSavedItems.Rows)
                    {
                        CommercialSavedItem _commercialSavedItem = new CommercialSavedItem();

                        // GUID_TX is the parent saved-item record. DeleteCommercialItems
                        // deactivates that record once it has no other detail rows.
                        _commercialSavedItem.CommercialItemID = _dataRow["GUID_TX"].ToString();
                        // DETAILID identifies the detail row that DeleteCommercialItems
                        // deactivates.
                        _commercialSavedItem.CommercialItemDetailID = _dataRow["DETAILID"].ToString();
                        _commercialSavedItem.CommercialLossID = _dataRow["PROJECT_ID"].ToString();
                        _commercialSavedItem.Timestamp = Convert.ToDateTime(_dataRow["TIMESTAMP"]);
                        _commercialSavedItem.ItemDetailID = _dataRow["ITEM_ID"].ToString();
                        _commercialSavedItem.ItemQty = Convert.ToDouble(_dataRow["ITEM_QTY"]);
                        _commercialSavedItem.CommercialItemName = _dataRow["NAME"].ToString();
                        _commercialSavedItem.CommercialItemDesc = _dataRow["DESCRIPTION"].ToString();
                        _commercialSavedItem.CommercialItemType = _dataRow["TYPE"].ToString();
                        _commercialSavedItem.CommercialItemSubType = _dataRow["SUBTYPE"].ToString();

                        _commercialSavedItems.Add(_commercialSavedItem);
                    }
                }
            }
            catch (Exception x)
            {
                x.LogThis();
            }
            return _commercialSavedItems;
        }
        #endregion CommercialSavedItems

        #region CommercialSavedItemDates
        public ObservableCollection<string> CommercialSavedItemDates
        {
            get
            {
                if (_commercialSavedItemDates == null)
                {
                    // With a loss selected the list always starts with "All", so CurrentDate
                    // becomes "All" after each reset. For example, a loss with two saved
                    // timestamps gives ["All", t1, t2].
                    _commercialSavedItemDates = LoadCommercialSavedItemDates();
                    if (_commercialSavedItemDates.Count > 0)
                        CurrentDate = _commercialSavedItemDates[0];
                }
                return _commercialSavedItemDates;
            }
            set
            {
                OnPropertyChanging("CommercialSavedItemDates");
                _commercialSavedItemDates = value;
                // Clears the saved items too, but CurrentDate keeps its old text until the next
                // getter read replaces it.
                CommercialSavedItems = null;
                OnPropertyChanged("CommercialSavedItemDates");
            }
        }
        public string CurrentDate
        {
            get { return _currentDate; }
            set 
            {
                try
                {
                    // Every assignment resets DatePart and the saved items, even when the value is
                    // unchanged.
                    _currentDate = value;
                    if (value.IsDate())
                    {
                        DatePart = Convert.ToDateTime(value);
                    }
                    else
                    {
                        // Text that IsDate rejects leaves DatePart null. IsSpecificDateSelected
                        // then turns false, and item queries receive an empty date string, because
                        // a null DateTime? formats as "".
                        DatePart = null;
                    }
                }
                catch { }
                CommercialSavedItems = null;
                OnPropertyChanged("CommercialSavedItems");
                OnPropertyChanged("CommercialSavedItemsCollection");
                OnPropertyChanged("CurrentDate"); 
            } 
        }

        private ObservableCollection<string> LoadCommercialSavedItemDates()
        {
            ObservableCollection<string> _commercialSavedItemDates = new ObservableCollection<string>();

            try
            {
                // Without a selected loss the list stays empty, and the getter then leaves
                // CurrentDate unchanged.
                if (SelectedLossItem != null)
                {
                    DataTable _dtCommercialSavedItemDates =
                        PADDataManager.CommercialUtil.GetCommercialSavedItemListDates(SelectedLossItem.GlobalId);

                    // "All" is added before the query runs, so a failed query still returns a
                    // one-entry list.
                    _commercialSavedItemDates.Add("All");

                    foreach (DataRow _dataRow in _dtCommercialSavedItemDates.Rows)
                    {
                        // Dates are stored as the column value's ToString text. CurrentDate later
                        // parses them back with Convert.ToDateTime.
                        string _commercialSavedItemDate = _dataRow["TIMESTAMP"].ToString();

                        _commercialSavedItemDates.Add(_commercialSavedItemDate);
                    }
                }
            }
            catch (Exception x)
            {
                x.LogThis();
            }
            return _commercialSavedItemDates;
            
        }
        #endregion CommercialSavedItemDates

        #region DatePart
        public DateTime? DatePart
        {
            get
            {
                return _datepart;
            }
            set
            {
                _datepart = value;
                // Clearing CommercialItems makes the "CommercialItems" notification reload the
                // items for the new date.
                CommercialItems = null;
                OnPropertyChanged("CommercialItems");
                OnPropertyChanged("IsSpecificDateSelected");
                OnPropertyChanged("DatePart");
            }
        }

        /// <summary>
        /// AddCommercialItems saves under DatePart.Value, so saving only succeeds while this is
        /// true.
        /// </summary>
        public bool IsSpecificDateSelected { get { return DatePart.HasValue; } }

        #endregion DatePart

        #region CommercialItems
        public ObservableCollection<CommercialItem> CommercialItems
        {
            get
            {
                if (_commercialItems == null)
                {
                    // A reload hands back a new collection object. The three views are cleared so
                    // they are rebuilt over it instead of the old one.
                    _commercialItems = LoadCommercialItems();
                    CommercialItemsEquipView = null;
                    OnPropertyChanged("CommercialItemsEquipView");
                    CommercialItemsMatView = null;
                    OnPropertyChanged("CommercialItemsMatView");
                    CommercialItemsToolsView = null;
                    OnPropertyChanged("CommercialItemsToolsView");
                }
                // Raised on every read, not only on a reload, so the saved-items view is rebuilt
                // whenever the item list is read.
                OnPropertyChanged("CommercialSavedItemsCollection");
                return _commercialItems;
            }
            set
            {
                OnPropertyChanging("CommercialItems");
                _commercialItems = value;

                // Each Refresh goes through the view getters, which create a view when its field
                // is null.
                CommercialItemsEquipView.Refresh();
                CommercialItemsMatView.Refresh();
                CommercialItemsToolsView.Refresh();

                OnPropertyChanged("CommercialSavedItemsCollection");
                OnPropertyChanged("CommercialItems");
            }
        }

        #region CommercialItemsEquipView
        public ICollectionView CommercialItemsEquipView
        {
            get
            {
                _commercialItemsEquipView = _commercialItemsEquipView ?? GetCommercialItemsEquipView();
                return _commercialItemsEquipView;
            }
            set
            {
                _commercialItemsEquipView = value;
            }
        }
        private ICollectionView GetCommercialItemsEquipView()
        {
            // The view is built over the CommercialItems getter. If the items are null at that
            // point, this read loads them first.
            CollectionViewSource _cvs = new CollectionViewSource();
            _cvs.Source = CommercialItems;
            ICollectionView _cv = _cvs.View;

            _cv.Filter = eobj =>
            {
                CommercialItem _commItem = eobj as CommercialItem;

                // An exact, case-sensitive match. Items whose type is none of "EQUIPMENT",
                // "MATERIAL" or "TOOLS" appear in no view, and AddCommercialItems never saves
                // them.
                return (_commItem.CommercialItemType == "EQUIPMENT");
            };

            return _cv;
        }
        #endregion CommercialItemsEquipView

        #region CommercialItemsMatView
        public ICollectionView CommercialItemsMatView
        {
            get
            {
                _commercialItemsMatView = _commercialItemsMatView ?? GetCommercialItemsMatView();
                return _commercialItemsMatView;
            }
            set
            {
                _commercialItemsMatView = value;
            }
        }
        private ICollectionView GetCommercialItemsMatView()
        {
            CollectionViewSource _cvs = new CollectionViewSource();
            _cvs.Source = CommercialItems;
            ICollectionView _cv = _cvs.View;

            _cv.Filter = eobj =>
            {
                CommercialItem _commItem = eobj as CommercialItem;

                // Same pattern as the equipment view, keeping only items typed exactly "MATERIAL".
                return (_commItem.CommercialItemType == "MATERIAL");
            };

            return _cv;
        }
        #endregion CommercialItemsMatView

        #region CommercialItemsToolsView
        public ICollectionView CommercialItemsToolsView
        {
            get
            {
                _commercialItemsToolsView = _commercialItemsToolsView ?? GetCommercialItemsToolsView();
                return _commercialItemsToolsView;
            }
            set
            {
                _commercialItemsToolsView = value;
            }
        }
        private ICollectionView GetCommercialItemsToolsView()
        {
            CollectionViewSource _cvs = new CollectionViewSource();
            _cvs.Source = CommercialItems;
            ICollectionView _cv = _cvs.View;

            _cv.Filter = eobj =>
            {
                CommercialItem _commItem = eobj as CommercialItem;

                // Same pattern again, keeping only items typed exactly "TOOLS".
                return (_commItem.CommercialItemType == "TOOLS");
            };

            return _cv;
        }
        #endregion CommercialItemsToolsView

        private ObservableCollection<CommercialItem> LoadCommercialItems()
        {
            // Reading CommercialSavedItemsCollection here builds a fresh saved-items view before
            // it is refreshed.
            CommercialSavedItemsCollection.Refresh();

            ObservableCollection<CommercialItem> _commercialItems = new ObservableCollection<CommercialItem>();

            try
            {
                if (SelectedLossItem != null && CurrentDate != null)
                {
                    // The date is sent as DatePart text, which is empty for "All", together with
                    // the current user id.
                    DataTable _dtCommercialItems = 
                        PADDataManager.CommercialUtil.GetCommercialItemList(SelectedLossItem.GlobalId, DatePart.ToString(), UserData.UserId.ToString());

                    foreach (DataRow _dataRow in _dtCommercialItems.Rows)
                    {
                        CommercialItem _commercialItem = new CommercialItem();

                        _commercialItem.CommercialItemID = _dataRow["ID"].ToString();
                        _commercialItem.CommercialItemName = _dataRow["NAME"].ToString();
                        _commercialItem.CommercialItemDesc = _dataRow["DESCRIPTION"].ToString();
                        _commercialItem.CommercialItemType = _dataRow["TYPE"].ToString();
                        _commercialItem.CommercialItemSubType = _dataRow["SUBTYPE"].ToString();
                        // Goes through ItemQtyTxt so that a numeric ITEM_QTY such as "3" sets
                        // ItemQty to 3. Non-numeric text leaves ItemQty at 0, and
                        // AddCommercialItems will then skip the item.
                        _commercialItem.ItemQtyTxt = _dataRow["ITEM_QTY"].ToString();

                        _commercialItems.Add(_commercialItem);
                    }
                }
            }
            catch (Exception x)
            {
                x.LogThis();
            }
            return _commercialItems;
        }
        #endregion CommercialItems

        public void AddCommercialItems()
        {
            try
            {
                // With &= every positive item is still attempted after a failure, and _saved stays
                // true only when every save returned true. If no item has a positive quantity, the
                // success message is still shown.
                bool _saved = true;
                foreach (CommercialItem _commercialItem in CommercialItemsEquipView)
                {
                    // Items with zero or negative quantity are skipped.
                    if (_commercialItem.ItemQty > 0)
                    {
                        _saved &= SaveCommercialItem(_commercialItem);
                    }
                }
                foreach (CommercialItem _commercialItem in CommercialItemsMatView)
                {
                    if (_commercialItem.ItemQty > 0)
                    {
                        _saved &= SaveCommercialItem(_commercialItem);
                    }
                }
                foreach (CommercialItem _commercialItem in CommercialItemsToolsView)
                {
                    if (_commercialItem.ItemQty > 0)
                    {
                        _saved &= SaveCommercialItem(_commercialItem);
                    }
                }

                DateTime? _date = DatePart;
                // Clearing the dates makes the next read reload them, reset CurrentDate to the
                // first entry and reload the saved items.
                CommercialSavedItemDates = null;
                _date = DatePart; 
                OnPropertyChanged("DatePart");

                if (_saved)
                    OnInvokeMessage("Items added successfully", PAD.Mitigation.MessageSensitivity.Information);
                else
                    OnInvokeMessage("Some items could not be added", PAD.Mitigation.MessageSensitivity.Error);
                
            }
            catch { }
        }

        private bool SaveCommercialItem(CommercialItem ci)
        {
            try
            {
                // Saves a header record for the loss, date and user first. Its GUID_TX then
                // becomes PARENT_ID of the item detail record below. When DatePart is null,
                // DatePart.Value throws InvalidOperationException and the method returns false.
                PredictADry.BizLogic.CommercialSavedItem _droneJob = new PredictADry.BizLogic.CommercialSavedItem(SelectedLossItem.GlobalId, DatePart.ToString(), UserData.UserId.ToString(), PADDataManager.DBFactory);
                _droneJob.Row.PROJECT_ID = SelectedLossItem.GlobalId;
                _droneJob.Row.TIMESTAMP = DatePart.Value;
                _droneJob.Row.USER_ID = UserData.UserId;
                _droneJob.Row.ACTIVE = true;
                _droneJob.Save();

                PredictADry.BizLogic.CommercialSavedItems _droneFlightLogc = new PredictADry.BizLogic.CommercialSavedItems(_droneJob.Row.GUID_TX, ci.CommercialItemID, PADDataManager.DBFactory);
                _droneFlightLogc.Row.PARENT_ID = _droneJob.Row.GUID_TX;
                _droneFlightLogc.Row.ITEM_ID = ci.CommercialItemID;
                _droneFlightLogc.Row.ITEM_QTY = ci.ItemQty;
                _droneFlightLogc.Row.ACTIVE = true;
                _droneFlightLogc.Save();
                return true;
            }
            catch { return false; }
        }

        public void DeleteCommercialItems()
        {
            try
            {
                // Only checked rows are processed. Their rows are marked ACTIVE = false rather
                // than removed.
                foreach (CommercialSavedItem ci in CommercialSavedItems)
                {
                    if (ci.IsChecked)
                    {
                        PredictADry.BizLogic.CommercialSavedItems _droneFlightLog = new PredictADry.BizLogic.CommercialSavedItems(ci.CommercialItemDetailID, PADDataManager.DBFactory);
                        _droneFlightLog.Row.ACTIVE = false;
                        _droneFlightLog.Save();

                        // The header is deactivated only when IsOtherChildDataPresent reports no
                        // other detail rows for it. For example, deleting one of two items saved
                        // under the same header leaves that header active.
                        if (!PADDataManager.CommercialUtil.IsOtherChildDataPresent(ci.CommercialItemID))
                        {
                            PredictADry.BizLogic.CommercialSavedItem _droneJob = new PredictADry.BizLogic.CommercialSavedItem(ci.CommercialItemID, PADDataManager.DBFactory);
                            _droneJob.Row.ACTIVE = false;
                            _droneJob.Save();
                        }
                    }
                }

                DateTime? _date = DatePart;
                // Resets the date list and the saved items so that both reload on the next read.
                CommercialSavedItemDates = null;
                CommercialSavedItems = null;
                OnPropertyChanged("CommercialSavedItems");
                OnPropertyChanged("CommercialSavedItemsCollection");
            }
            catch { }
        }

        #endregion Protected and Private Methods
    }
}
