using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PAD.Mitigation;
using PredictADry.AssetTracking.BizLogic;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The contents of a loss: its boxes and the items packed, the filter of the content screen, and the adding of
    /// boxes and items.
    /// </summary>
    public class ContentModel : ViewModelBase
    {
        /// <summary>
        /// What the content screen lists.
        /// </summary>
        public enum CntFilterType
        {
            SavedItems,
            Category,
            Reference,
            Macro,
            Search
        }

        public delegate void MessageInvoker(string message, MessageSensitivity sensitivity);

        #region Fields
        private CntFilterType _contentFilterType;
        private ContentHolderItem _currentBox;
        private ICommand _addBoxCommand;
        #endregion

        public ContentModel(Loss loss, DataManager manager) : base(loss, manager)
        {
            Boxes = new ObservableCollection<ContentHolderItem>();
            SavedItems = new ObservableCollection<ContentHolderDetailsItem>();
            LoadContents();
        }

        #region Properties
        public MessageInvoker Invoker { get; set; }

        public CntFilterType ContentFilterType
        {
            get { return _contentFilterType; }
            set
            {
                _contentFilterType = value;
                OnPropertyChanged("ContentFilterType");
            }
        }

        public ObservableCollection<ContentHolderItem> Boxes { get; private set; }

        /// <summary>
        /// The box items are packed into.
        /// </summary>
        public ContentHolderItem CurrentBox
        {
            get { return _currentBox; }
            set
            {
                _currentBox = value;
                OnPropertyChanged("CurrentBox");
            }
        }

        public ObservableCollection<ContentHolderDetailsItem> SavedItems { get; private set; }

        /// <summary>
        /// The box to add: its name, barcode and note.
        /// </summary>
        public string NewBoxName { get; set; }

        public string NewBoxBarcode { get; set; }

        public string NewBoxNote { get; set; }

        public ICommand AddBoxCommand
        {
            get { return _addBoxCommand ?? (_addBoxCommand = new DelegateCommand(() => AddBox(NewBoxName, NewBoxBarcode, NewBoxNote))); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lists the loss's boxes and items again.
        /// </summary>
        public void LoadContents()
        {
            AssetTrackingUtil util = PADDataManager.AssetTrackingUtil;
            Boxes.Clear();
            foreach (ContentHolder box in util.GetContentHolders(CurrentLoss.GlobalId))
                Boxes.Add(AssetModel.Item(box));
            SavedItems.Clear();
            foreach (Asset item in util.GetContentItems(CurrentLoss.GlobalId))
                SavedItems.Add(AssetModel.Item(item));
            CurrentBox = Boxes.FirstOrDefault(b => CurrentBox != null && b.ContentHolderId == CurrentBox.ContentHolderId) ?? Boxes.FirstOrDefault();
        }

        /// <summary>
        /// Adds a box to the loss; it becomes the box items are packed into.
        /// </summary>
        public bool AddBox(string name, string barcode, string note)
        {
            ReturnMessage<ContentHolder> result = PADDataManager.AssetTrackingUtil.AddContentHolder(CurrentLoss.GlobalId, name, barcode, note);
            if (!result.Status)
            {
                OnInvokeMessage(result.TextMessage, MessageSensitivity.Warning);
                return false;
            }
            CurrentBox = new ContentHolderItem { ContentHolderId = result.ReturnValue.Row.GUID_TX };
            LoadContents();
            return true;
        }

        /// <summary>
        /// Adds an item (its description) to the loss's contents, in the current box.
        /// </summary>
        public void AddItem(string description, bool damaged)
        {
            PADDataManager.AssetTrackingUtil.AddContentItem(CurrentLoss.GlobalId, CurrentBox == null ? string.Empty : CurrentBox.ContentHolderId, description, damaged);
            LoadContents();
        }

        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (Invoker != null)
                Invoker(message, sensitivity);
        }
        #endregion
    }
}
