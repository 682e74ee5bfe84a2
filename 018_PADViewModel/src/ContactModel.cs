using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The contacts of a loss with their addresses and phones, as the loss explorer's contact popups edit them: one
    /// contact of each type, one address and one phone of each type per contact.
    /// </summary>
    public class ContactModel : ViewModelBase
    {
        #region Fields
        private static readonly string[] CON_CONTACT_TYPES = { "Property Owner", "Insurance Company", "Adjuster", "Agent", "Tenant", "Other" };
        private static readonly string[] CON_ADDRESS_TYPES = { "Home", "Work", "Other" };
        private static readonly string[] CON_PHONE_TYPES = { "Home", "Work", "Other" };
        private ObservableCollection<string> _contactTypes;
        private ObservableCollection<string> _addrTypes;
        private ObservableCollection<string> _phoneTypes;
        private ContactItem _selectedItem;
        #endregion

        /// <summary>
        /// Reads the contacts of the loss.
        /// </summary>
        public ContactModel(Loss currentLoss, DataManager manager) : base(currentLoss, manager)
        {
            ContactList = new ObservableCollection<ContactItem>();
            foreach (DataRow contact in Rows("CONTACT", currentLoss.GlobalId).Rows)
            {
                ContactItem item = new ContactItem
                {
                    ContactID = contact["GUID_TX"].ToString(),
                    ContactParentId = currentLoss.GlobalId,
                    ContactType = contact["CONTACT_TYPE"].ToString(),
                    ContactName = contact["CONTACT_NM"].ToString(),
                    ContactEMail = contact["CONTACT_EMAIL_TX"].ToString(),
                    ContactRefType = contact["CONTACT_REF_TYPE"].ToString(),
                    IsPrimary = Flag(contact["CONTACT_PRI_IN"]),
                    AddressList = new ObservableCollection<ContactAddress>(Rows("ADDRESS", contact["GUID_TX"].ToString()).Rows.Cast<DataRow>().Select(row => new ContactAddress
                    {
                        AddrID = row["GUID_TX"].ToString(), ParentID = row["PARENT_ID_TX"].ToString(), AddrType = row["ADDRESS_TYPE"].ToString(),
                        AddrText = row["ADDRESS_TX"].ToString(), AddrCity = row["ADDRESS_CITY_NM"].ToString(), AddrState = row["ADDRESS_STATE_NM"].ToString(),
                        AddrZip = row["ADDRESS_ZIP_CD"].ToString(), AddrCountry = row["ADDRESS_COUNTRY_NM"].ToString(), IsPrimary = Flag(row["ADDRESS_PRI_IN"])
                    })),
                    PhoneList = new ObservableCollection<ContactPhone>(Rows("PHONE", contact["GUID_TX"].ToString()).Rows.Cast<DataRow>().Select(row => new ContactPhone
                    {
                        PhoneID = row["GUID_TX"].ToString(), ParentID = row["PARENT_ID_TX"].ToString(), PhoneType = row["PHONE_TYPE"].ToString(),
                        PhoneNo = row["PHONE_NB"].ToString(), PhoneExt = row["PHONE_EXT"].ToString(), IsPrimary = Flag(row["PHONE_PRI_IN"])
                    }))
                };
                ContactList.Add(item);
            }
        }

        #region Properties
        public ObservableCollection<ContactItem> ContactList { get; private set; }

        /// <summary>
        /// The contact shown in the form; a new one of the loss when none is chosen.
        /// </summary>
        public ContactItem SelectedItem
        {
            get
            {
                return _selectedItem ?? (_selectedItem = new ContactItem
                {
                    ContactParentId = CurrentLoss.GlobalId,
                    AddressList = new ObservableCollection<ContactAddress>(),
                    PhoneList = new ObservableCollection<ContactPhone>()
                });
            }
            set
            {
                _selectedItem = value;
                _addrTypes = null;
                _phoneTypes = null;
                OnPropertyChanged("SelectedItem");
                OnPropertyChanged("IsContactSelected");
            }
        }

        /// <summary>
        /// True when a stored contact is chosen.
        /// </summary>
        public bool IsContactSelected
        {
            get { return _selectedItem != null && !string.IsNullOrEmpty(_selectedItem.ContactID); }
        }

        /// <summary>
        /// The contact types the loss has no contact of yet; set to null to count them again.
        /// </summary>
        public ObservableCollection<string> ContactTypes
        {
            get { return _contactTypes ?? (_contactTypes = Unused(CON_CONTACT_TYPES, ContactList.Select(c => c.ContactType))); }
            set { _contactTypes = value; OnPropertyChanged("ContactTypes"); }
        }

        /// <summary>
        /// The address types the chosen contact has no address of yet; set to null to count them again.
        /// </summary>
        public ObservableCollection<string> AddrTypes
        {
            get { return _addrTypes ?? (_addrTypes = Unused(CON_ADDRESS_TYPES, SelectedItem.AddressList.Select(a => a.AddrType))); }
            set { _addrTypes = value; OnPropertyChanged("AddrTypes"); }
        }

        /// <summary>
        /// The phone types the chosen contact has no phone of yet; set to null to count them again.
        /// </summary>
        public ObservableCollection<string> PhoneTypes
        {
            get { return _phoneTypes ?? (_phoneTypes = Unused(CON_PHONE_TYPES, SelectedItem.PhoneList.Select(p => p.PhoneType))); }
            set { _phoneTypes = value; OnPropertyChanged("PhoneTypes"); }
        }

        /// <summary>
        /// The insurance companies named on the losses of this device.
        /// </summary>
        public IEnumerable<string> Insurancecompanies
        {
            get
            {
                return PADDataManager.DBFactory.ExecuteTable("SELECT DISTINCT INSURANCE_NM FROM LOSS WHERE INSURANCE_NM IS NOT NULL ORDER BY INSURANCE_NM")
                    .Rows.Cast<DataRow>().Select(row => row[0].ToString()).Where(name => name.Length > 0).ToList();
            }
        }
        #endregion

        #region Methods
        private DataTable Rows(string table, string parentId)
        {
            IDbCommand command = PADDataManager.DBFactory.GetCommand("SELECT * FROM " + table + " WHERE PARENT_ID_TX = @ParentId");
            PADDataManager.DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId);
            return PADDataManager.DBFactory.ExecuteTable(command);
        }

        private static bool Flag(object value)
        {
            return value is bool && (bool)value;
        }

        private static ObservableCollection<string> Unused(IEnumerable<string> types, IEnumerable<string> used)
        {
            return new ObservableCollection<string>(types.Where(type => !used.Any(u => string.Equals(u, type, System.StringComparison.OrdinalIgnoreCase))));
        }
        #endregion
    }

    /// <summary>
    /// A contact of a loss in the contact popup, with its addresses and phones and the one chosen of each.
    /// </summary>
    public class ContactItem : PropertyBase
    {
        private ContactAddress _selectedAddressItem;
        private ContactPhone _selectedPhoneItem;

        public string ContactID { get; set; }
        public string ContactParentId { get; set; }
        public string ContactType { get; set; }
        public string ContactName { get; set; }
        public string ContactEMail { get; set; }
        public string ContactRefType { get; set; }
        public bool IsPrimary { get; set; }
        public ObservableCollection<ContactAddress> AddressList { get; set; }
        public ObservableCollection<ContactPhone> PhoneList { get; set; }

        /// <summary>
        /// The address shown in the form; a new one of this contact when none is chosen.
        /// </summary>
        public ContactAddress SelectedAddressItem
        {
            get { return _selectedAddressItem ?? (_selectedAddressItem = new ContactAddress { ParentID = ContactID }); }
            set { _selectedAddressItem = value; OnPropertyChanged("SelectedAddressItem"); }
        }

        /// <summary>
        /// The phone shown in the form; a new one of this contact when none is chosen.
        /// </summary>
        public ContactPhone SelectedPhoneItem
        {
            get { return _selectedPhoneItem ?? (_selectedPhoneItem = new ContactPhone { ParentID = ContactID }); }
            set { _selectedPhoneItem = value; OnPropertyChanged("SelectedPhoneItem"); }
        }
    }

    /// <summary>
    /// An address of a contact.
    /// </summary>
    public class ContactAddress
    {
        public string AddrID { get; set; }
        public string ParentID { get; set; }
        public string AddrType { get; set; }
        public string AddrText { get; set; }
        public string AddrCity { get; set; }
        public string AddrState { get; set; }
        public string AddrZip { get; set; }
        public string AddrCountry { get; set; }
        public bool IsPrimary { get; set; }
    }

    /// <summary>
    /// A phone of a contact.
    /// </summary>
    public class ContactPhone
    {
        public string PhoneID { get; set; }
        public string ParentID { get; set; }
        public string PhoneType { get; set; }
        public string PhoneNo { get; set; }
        public string PhoneExt { get; set; }
        public bool IsPrimary { get; set; }
    }
}
