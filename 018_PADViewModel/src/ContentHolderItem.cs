/*
 * Holds one content holder record as bindable state: twelve backing fields, each exposed by a
 * property whose setter calls OnPropertyChanging with the property name, stores the value, then
 * calls OnPropertyChanged with the same name. A separate IsChecked flag holds selection state
 * apart from that record data. ToString yields the barcode, so the item shows as its barcode
 * wherever it is turned into text.
 */
namespace PADViewModel
{
    public class ContentHolderItem : PropertyBase
    {
        private string _contentHolderId;
        private string _contentHolderName;
        private string _contentHolderParentId;
        private bool _contentHolderServerStatus;
        private bool _Active;
        private string _contentHolderPrimaryAccount;
        private string _contentHolderFaranId;
        private long _contentHolderUserId;
        private string _contentHolderBarcode;
        private string _contentHolderStatusCode;
        private string _contentHolderEntityCategoryCode;
        private string _contentHolderTimeStamp;

        /// <summary>
        /// Setters do not compare the new value with the current one, so assigning the same value
        /// still raises both calls. The string literals must match the property names exactly, so
        /// renaming a property means editing its two literals too.
        /// </summary>
        public string ContentHolderId { get { return _contentHolderId; } set { OnPropertyChanging("ContentHolderId"); _contentHolderId = value; OnPropertyChanged("ContentHolderId"); } }
        public string ContentHolderName { get { return _contentHolderName; } set { OnPropertyChanging("ContentHolderName"); _contentHolderName = value; OnPropertyChanged("ContentHolderName"); } }
        public string ContentHolderParentId { get { return _contentHolderParentId; } set { OnPropertyChanging("ContentHolderParentId"); _contentHolderParentId = value; OnPropertyChanged("ContentHolderParentId"); } }
        public bool ContentHolderServerStatus { get { return _contentHolderServerStatus; } set { OnPropertyChanging("ContentHolderServerStatus"); _contentHolderServerStatus = value; OnPropertyChanged("ContentHolderServerStatus"); } }
        public bool Active { get { return _Active; } set { OnPropertyChanging("Active"); _Active = value; OnPropertyChanged("Active"); } }
        public string ContentHolderPrimaryAccount { get { return _contentHolderPrimaryAccount; } set { OnPropertyChanging("ContentHolderPrimaryAccount"); _contentHolderPrimaryAccount = value; OnPropertyChanged("ContentHolderPrimaryAccount"); } }
        /// <summary>
        /// The backing field is _contentHolderFaranId, while the name passed to both calls is
        /// ContentHolderFranId, which is the property's own name.
        /// </summary>
        public string ContentHolderFranId { get { return _contentHolderFaranId; } set { OnPropertyChanging("ContentHolderFranId"); _contentHolderFaranId = value; OnPropertyChanged("ContentHolderFranId"); } }
        public long ContentHolderUserId { get { return _contentHolderUserId; } set { OnPropertyChanging("ContentHolderUserId"); _contentHolderUserId = value; OnPropertyChanged("ContentHolderUserId"); } }
        public string ContentHolderBarcode { get { return _contentHolderBarcode; } set { OnPropertyChanging("ContentHolderBarcode"); _contentHolderBarcode = value; OnPropertyChanged("ContentHolderBarcode"); } }
        public string ContentHolderStatusCode { get { return _contentHolderStatusCode; } set { OnPropertyChanging("ContentHolderStatusCode"); _contentHolderStatusCode = value; OnPropertyChanged("ContentHolderStatusCode"); } }
        public string ContentHolderEntityCategoryCode { get { return _contentHolderEntityCategoryCode; } set { OnPropertyChanging("ContentHolderEntityCategoryCode"); _contentHolderEntityCategoryCode = value; OnPropertyChanged("ContentHolderEntityCategoryCode"); } }
        public string ContentHolderTimeStamp { get { return _contentHolderTimeStamp; } set { OnPropertyChanging("ContentHolderTimeStamp"); _contentHolderTimeStamp = value; OnPropertyChanged("ContentHolderTimeStamp"); } }

        private bool isChecked;

        /// <summary>
        /// This setter calls only OnPropertyChanged; there is no OnPropertyChanging call before the
        /// assignment.
        /// </summary>
        public bool IsChecked { get { return isChecked; } set { isChecked = value; OnPropertyChanged("IsChecked"); } }

        /// <summary>
        /// Returns null when no barcode has been set, because the backing string field starts
        /// unset.
        /// </summary>
        public override string ToString()
        {
            return ContentHolderBarcode;
        }
    }
}
