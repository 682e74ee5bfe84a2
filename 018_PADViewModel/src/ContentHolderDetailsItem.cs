/*
 * A bindable record describing one content-holder entry: ids, reference data, barcodes, status and
 * category codes, account and user, timestamp, and the last server status and location. Every
 * setter raises a property-changing notification before storing its value and a property-changed
 * notification after, with no equality check, so assigning an identical value still notifies.
 * ToString returns the barcode, so the object displays as its barcode wherever only ToString is
 * used.
 */
namespace PADViewModel
{
    public class ContentHolderDetailsItem : PropertyBase
    {
        #region Private Members
        /// <summary>
        /// Strings start null here, not empty as in the commercial item classes, so bindings see
        /// null until a value is assigned.
        /// </summary>
        private string _contentHolderDetailsId;
        private string _contentHolderDetailsName;
        private string _contentHolderDetailsParentId;
        private string _contentHolderDetailsRefId;
        private string _contentHolderDetailsRefType;
        private string _contentHolderDetailsRefBarcode;
        /// <summary>
        /// Backs Active, the one property whose name has no ContentHolderDetails prefix. Its
        /// notification name is "Active".
        /// </summary>
        private bool _Active;
        /// <summary>
        /// The server status is a plain flag, while LastServerStatus below holds a separate text
        /// value.
        /// </summary>
        private bool _contentHolderDetailsServerStatus;
        private string _contentHolderDetailsPrimaryAccount;
        /// <summary>
        /// The field is spelled Faran, but its property and notification name are
        /// ContentHolderDetailsFranId. Bindings must use the property name.
        /// </summary>
        private string _contentHolderDetailsFaranId;
        /// <summary>
        /// A long that defaults to 0 until it is assigned.
        /// </summary>
        private long _contentHolderDetailsUserId;
        private string _contentHolderDetailsBarcode;
        private string _contentHolderDetailsStatusCode;
        private string _contentHolderDetailsEntityCategoryCode;
        private string _contentHolderDetailsEntityCategoryName;
        /// <summary>
        /// The timestamp is kept as text and is never parsed by this class.
        /// </summary>
        private string _contentHolderDetailsTimeStamp;
        private bool _isChecked;
        /// <summary>
        /// Initialised to false explicitly, which is the same as the default for the other flags.
        /// </summary>
        private bool _isSaved = false;
        private string _lastServerStatus;
        private string _lastServerLocation;
        #endregion Private Members

        #region Public Members
        /// <summary>
        /// Every property below repeats this order: changing notification, store, changed
        /// notification. Handlers that run on changing still see the old value.
        /// </summary>
        public string ContentHolderDetailsId
        {
            get { return _contentHolderDetailsId; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsId");
                _contentHolderDetailsId = value;
                OnPropertyChanged("ContentHolderDetailsId");
            }
        }
        public string ContentHolderDetailsName
        {
            get { return _contentHolderDetailsName; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsName");
                _contentHolderDetailsName = value;
                OnPropertyChanged("ContentHolderDetailsName");
            }
        }
        public string ContentHolderDetailsParentId
        {
            get { return _contentHolderDetailsParentId; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsParentId");
                _contentHolderDetailsParentId = value;
                OnPropertyChanged("ContentHolderDetailsParentId");
            }
        }
        public string ContentHolderDetailsRefId
        {
            get { return _contentHolderDetailsRefId; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsRefId");
                _contentHolderDetailsRefId = value;
                OnPropertyChanged("ContentHolderDetailsRefId");
            }
        }
        public string ContentHolderDetailsRefType
        {
            get { return _contentHolderDetailsRefType; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsRefType");
                _contentHolderDetailsRefType = value;
                OnPropertyChanged("ContentHolderDetailsRefType");
            }
        }

        public string ContentHolderDetailsRefBarcode
        {
            get { return _contentHolderDetailsRefBarcode; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsRefBarcode");
                _contentHolderDetailsRefBarcode = value;
                OnPropertyChanged("ContentHolderDetailsRefBarcode");
            }
        }

        /// <summary>
        /// A bool that defaults to false, so a new entry reads as inactive until it is set.
        /// </summary>
        public bool Active
        {
            get { return _Active; }
            set
            {
                OnPropertyChanging("Active");
                _Active = value;
                OnPropertyChanged("Active");
            }
        }
        public bool ContentHolderDetailsServerStatus
        {
            get { return _contentHolderDetailsServerStatus; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsServerStatus");
                _contentHolderDetailsServerStatus = value;
                OnPropertyChanged("ContentHolderDetailsServerStatus");
            }
        }
        public string ContentHolderDetailsPrimaryAccount
        {
            get { return _contentHolderDetailsPrimaryAccount; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsPrimaryAccount");
                _contentHolderDetailsPrimaryAccount = value;
                OnPropertyChanged("ContentHolderDetailsPrimaryAccount");
            }
        }

        /// <summary>
        /// Raises "ContentHolderDetailsFranId" for both notifications, matching the property name
        /// and not the field name.
        /// </summary>
        public string ContentHolderDetailsFranId
        {
            get { return _contentHolderDetailsFaranId; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsFranId");
                _contentHolderDetailsFaranId = value;
                OnPropertyChanged("ContentHolderDetailsFranId");
            }
        }
        /// <summary>
        /// Assigning the same user id still raises both notifications.
        /// </summary>
        public long ContentHolderDetailsUserId
        {
            get { return _contentHolderDetailsUserId; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsUserId");
                _contentHolderDetailsUserId = value;
                OnPropertyChanged("ContentHolderDetailsUserId");
            }
        }
        /// <summary>
        /// This barcode is also what ToString returns. The separate ContentHolderDetailsRefBarcode
        /// holds the reference barcode.
        /// </summary>
        public string ContentHolderDetailsBarcode
        {
            get { return _contentHolderDetailsBarcode; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsBarcode");
                _contentHolderDetailsBarcode = value;
                OnPropertyChanged("ContentHolderDetailsBarcode");
            }
        }
        public string ContentHolderDetailsStatusCode
        {
            get { return _contentHolderDetailsStatusCode; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsStatusCode");
                _contentHolderDetailsStatusCode = value;
                OnPropertyChanged("ContentHolderDetailsStatusCode");
            }
        }
        public string ContentHolderDetailsEntityCategoryCode
        {
            get { return _contentHolderDetailsEntityCategoryCode; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsEntityCategoryCode");
                _contentHolderDetailsEntityCategoryCode = value;
                OnPropertyChanged("ContentHolderDetailsEntityCategoryCode");
            }
        }
        public string ContentHolderDetailsEntityCategoryName
        {
            get { return _contentHolderDetailsEntityCategoryName; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsEntityCategoryName");
                _contentHolderDetailsEntityCategoryName = value;
                OnPropertyChanged("ContentHolderDetailsEntityCategoryName");
            }
        }
        public string ContentHolderDetailsTimeStamp
        {
            get { return _contentHolderDetailsTimeStamp; }
            set
            {
                OnPropertyChanging("ContentHolderDetailsTimeStamp");
                _contentHolderDetailsTimeStamp = value;
                OnPropertyChanged("ContentHolderDetailsTimeStamp");
            }
        }
        /// <summary>
        /// A UI selection flag with no effect inside this class. It defaults to false.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                OnPropertyChanging("IsChecked");
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// Starts false and changes only when a caller assigns it.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                OnPropertyChanging("IsSaved");
                _isSaved = value;
                OnPropertyChanged("IsSaved");
            }
        }

        /// <summary>
        /// Status text from the server, separate from the ContentHolderDetailsServerStatus flag.
        /// </summary>
        public string LastServerStatus
        {
            get { return _lastServerStatus; }
            set
            {
                OnPropertyChanging("LastServerStatus");
                _lastServerStatus = value;
                OnPropertyChanged("LastServerStatus");
            }
        }

        /// <summary>
        /// Location text from the server. It starts null.
        /// </summary>
        public string LastServerLocation
        {
            get { return _lastServerLocation; }
            set
            {
                OnPropertyChanging("LastServerLocation");
                _lastServerLocation = value;
                OnPropertyChanged("LastServerLocation");
            }
        }
        #endregion Public Members

        public override string ToString()
        {
            // Returns the barcode field as stored, so an entry without a barcode yields null.
            return ContentHolderDetailsBarcode;
        }
    }
}
