using System;
using System.Data;
using System.Linq;
using ZenveTo.Common.Utils;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LossDataTable = PredictADry.BizLogic.PredictADryDataModel.LOSSDataTable;
using LossRow = PredictADry.BizLogic.PredictADryDataModel.LOSSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A loss (a damage job, table LOSS), by its global id, which the workflow screens (ILoss) work on.
    /// </summary>
    public partial class Loss : BFTableRow<LossRow, LossDataTable>
    {
        /// <summary>
        /// The columns stored in Base64 when the loss's data is encrypted, which the screens show decoded.
        /// </summary>
        private static readonly string[] EncodedColumns = { "CONTACT_NM", "CONTACT_EMAIL_TX", "ADDRESS_TX", "ADDRESS_CITY_NM", "ADDRESS_STATE_NM", "ADDRESS_ZIP_CD", "PHONE_NB" };

        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Loss() { }

        /// <summary>
        /// The stored loss of this global id; a new one, saved by Save, when none is stored.
        /// </summary>
        public Loss(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM LOSS WHERE GUID_TX = @GlobalId");
            DBFactory.AddParameter(command, "@GlobalId", DbType.String, globalId);
            SetRow(command);
            if (NewRow)
                Row.GUID_TX = globalId;
        }

        public string GlobalId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }

        public string FranId
        {
            get { return Row.GetDataRowColumnValue("FRANID", string.Empty); }
        }

        public string PrimaryAccount
        {
            get { return Row.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); }
        }

        public string LossName
        {
            get { return Row.GetDataRowColumnValue("LOSS_NM", string.Empty); }
        }

        /// <summary>
        /// The loss's id in the program: its global id.
        /// </summary>
        public string LossId
        {
            get { return GlobalId; }
        }

        /// <summary>
        /// The date of the loss as the screens show it; empty when none is set.
        /// </summary>
        public string LossDate
        {
            get { return Row.IsNull("LOSS_DT") ? string.Empty : Row.LOSS_DT.ToShortDateString(); }
            set
            {
                DateTime date;
                if (DateTime.TryParse(value, out date))
                    Row.LOSS_DT = date;
                else
                    Row["LOSS_DT"] = DBNull.Value;
            }
        }

        public string Claim
        {
            get { return Row.CLAIM_NB; }
        }

        public string Cause
        {
            get { return Row.CAUSE_TX; }
        }

        public string JobType
        {
            get { return Row.JOB_TYPE; }
        }

        public string ClaimSource
        {
            get { return Row.CLAIM_SOURCE; }
        }

        public string TimeZone
        {
            get { return Row.TIME_ZONE; }
        }

        public string InsuranceCompany
        {
            get { return Row.INSURANCE_NM; }
        }

        /// <summary>
        /// The owner (the loss's contact); stored in Base64 when the loss's data is encrypted.
        /// </summary>
        public string OwnerName
        {
            get { return Decoded(Row.CONTACT_NM); }
        }

        /// <summary>
        /// The owner's e-mail address.
        /// </summary>
        public string Email
        {
            get { return Decoded(Row.CONTACT_EMAIL_TX); }
        }

        public string Address
        {
            get { return Decoded(Row.ADDRESS_TX); }
        }

        public string PhoneNumber
        {
            get { return Decoded(Row.PHONE_NB); }
        }

        public string Country
        {
            get { return Row.ADDRESS_COUNTRY_NM; }
        }

        public bool IsDataEncrypted
        {
            get { return Row.ISDATAENCRYPTED; }
        }

        /// <summary>
        /// The permissions and options of the loss (flags of Setting).
        /// </summary>
        public int Setting
        {
            get { return Row.SETTING; }
            set { Row.SETTING = value; }
        }

        public bool IsMoldPresent
        {
            get { return Row.MOLD_PRESENT; }
            set { Row.MOLD_PRESENT = value; }
        }

        /// <summary>
        /// The mold note shown with the loss in the list.
        /// </summary>
        public string MoldNoteDisplay { get; set; }

        /// <summary>
        /// True while the loss is checked in the list (to download or delete it).
        /// </summary>
        public bool IsChecked { get; set; }

        public bool IsLossLock
        {
            get { return Row.LOSS_LOCK; }
        }

        public bool IsExactimateLoss
        {
            get { return Row.EXACTIMATE_IN; }
        }

        /// <summary>
        /// True when the loss has local changes that the server does not have.
        /// </summary>
        public bool Dirty
        {
            get { return Row.DIRTY; }
        }

        public bool ISSERVERUPDATEAVAILABLE
        {
            get { return Row.ISSERVERUPDATEAVAILABLE; }
            set { Row.ISSERVERUPDATEAVAILABLE = value; }
        }

        /// <summary>
        /// The server's version of the loss; 0 for a loss the server does not have.
        /// </summary>
        public long VERSION_ID_NB
        {
            get { return Row.VERSION_ID_NB; }
            set { Row.VERSION_ID_NB = value; }
        }


        /// <summary>
        /// The address, city, state and zip of the loss in one line, as a map search takes it.
        /// </summary>
        public string GetFullAddress()
        {
            return string.Join(", ", new[] { Address, Decoded(Row.ADDRESS_CITY_NM), (Decoded(Row.ADDRESS_STATE_NM) + " " + Decoded(Row.ADDRESS_ZIP_CD)).Trim(), Country }
                .Where(part => !string.IsNullOrEmpty(part)));
        }

        /// <summary>
        /// The value of a column of the loss as the screens show it (an encoded column decoded); null for no such column.
        /// </summary>
        public object GetShownValue(string column)
        {
            object value = GetDataValue(column);
            return value is string && EncodedColumns.Contains(column.ToUpperInvariant()) ? Decoded((string)value) : value;
        }

        private string Decoded(string value)
        {
            return IsDataEncrypted ? value.DecodeFrom64() : value;
        }
    }
}
