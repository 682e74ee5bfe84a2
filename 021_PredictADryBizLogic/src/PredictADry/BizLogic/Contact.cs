using ZenveTo.DataLayer;
using ContactDataTable = PredictADry.BizLogic.PredictADryDataModel.CONTACTDataTable;
using ContactRow = PredictADry.BizLogic.PredictADryDataModel.CONTACTRow;
using AddressDataTable = PredictADry.BizLogic.PredictADryDataModel.ADDRESSDataTable;
using AddressRow = PredictADry.BizLogic.PredictADryDataModel.ADDRESSRow;
using PhoneDataTable = PredictADry.BizLogic.PredictADryDataModel.PHONEDataTable;
using PhoneRow = PredictADry.BizLogic.PredictADryDataModel.PHONERow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A contact of a loss (table CONTACT): the property owner, the insurance company ..., one of each type.
    /// </summary>
    public class Contact : ParentTypeRow<ContactRow, ContactDataTable>
    {
        public Contact() { }

        /// <summary>
        /// The loss's contact of this type; a new one when it has none.
        /// </summary>
        public Contact(string parentId, string contactType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load("CONTACT_TYPE", parentId, contactType);
        }

        public Contact(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load(globalId);
        }

        public string ContactID
        {
            get { return GlobalId; }
        }

        public string ParentId
        {
            get { return Row.PARENT_ID_TX; }
        }

        public string ContactType
        {
            get { return Row.CONTACT_TYPE; }
        }
    }

    /// <summary>
    /// An address of a contact (table ADDRESS), one of each type (home, work ...).
    /// </summary>
    public class Address : ParentTypeRow<AddressRow, AddressDataTable>
    {
        public Address() { }

        public Address(string parentId, string addressType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load("ADDRESS_TYPE", parentId, addressType);
        }

        public Address(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load(globalId);
        }
    }

    /// <summary>
    /// A phone of a contact (table PHONE), one of each type (home, work, other ...).
    /// </summary>
    public class Phone : ParentTypeRow<PhoneRow, PhoneDataTable>
    {
        public Phone() { }

        public Phone(string parentId, string phoneType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load("PHONE_TYPE", parentId, phoneType);
        }

        public Phone(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Load(globalId);
        }
    }
}
