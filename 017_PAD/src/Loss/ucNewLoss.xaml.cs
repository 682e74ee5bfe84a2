/*
 * Edits one loss in a form. On load it fills the fields from the stored loss in edit mode, or sets
 * today's date for a new loss. On save it validates the fields, writes them onto the loss's row
 * and saves it, then saves the owner and the insurer as contacts. The host hears of the result
 * only through InvokeMessage and LossUpdated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic.Services;
using ZenveTo.Common.Utils;

namespace PAD.Loss
{
    /// <summary>
    /// New loss and edit loss: the loss's number, date, claim, cause, owner, address, phone and insurer. The owner and
    /// the insurer are kept as the loss's contacts too. Saving tells the home window (LossUpdated), which selects the loss.
    /// </summary>
    public partial class ucNewLoss : UserControl, ILoss
    {
        #region Constructor
        public ucNewLoss()
        {
            InitializeComponent();
            ResourceDictionary rd = Utils.GetStyleResource();
            // The merge is skipped when no style resource is found, leaving the XAML's own
            // resources.
            if (rd != null)
                Resources.MergedDictionaries.Add(rd);
        }
        #endregion

        #region Events
        public event InvokeMessageDelegate InvokeMessage;
        public event EventHandler LossUpdated;

        internal void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The loss edited; after a save, the loss saved.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        public ModeEnum Mode { get; set; }

        public Action<LicenceOptions, bool> LicenceException { get; set; }
        #endregion

        #region Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Mode == ModeEnum.Edit && Loss != null)
            {
                tbHeading.Text = "Edit Loss";
                // The loss is read again by its GlobalId, so the form shows the stored values, not
                // whatever the Loss object holds.
                PredictADry.BizLogic.Loss loss = PADDataManager.DataUtil.LossExplorer.GetLoss(Loss.GlobalId);
                txtLossName.Text = loss.LossName;
                DateTime date;
                // A stored date that does not parse leaves the date picker without a selection.
                if (DateTime.TryParse(loss.LossDate, out date))
                    dpLossDate.SelectedDate = date;
                txtClaim.Text = loss.Claim;
                txtCause.Text = loss.Cause;
                txtOwnerName.Text = loss.OwnerName;
                // Email, city, state and zip are read from the raw row and decoded here when the
                // loss is flagged as encrypted; the other fields come from the loss's properties.
                txtOwnerEmail.Text = Decoded(loss, loss.Row.CONTACT_EMAIL_TX);
                txtAddress.Text = loss.Address;
                txtCity.Text = Decoded(loss, loss.Row.ADDRESS_CITY_NM);
                txtState.Text = Decoded(loss, loss.Row.ADDRESS_STATE_NM);
                txtZip.Text = Decoded(loss, loss.Row.ADDRESS_ZIP_CD);
                txtPhone.Text = loss.PhoneNumber;
                txtInsurance.Text = loss.InsuranceCompany;
            }
            else
            {
                tbHeading.Text = "New Loss";
                dpLossDate.SelectedDate = DateTime.Today;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Name and owner are required; text made only of spaces trims to empty and is
                // refused, and nothing is saved.
                if (string.IsNullOrEmpty(txtLossName.Text.Trim()) || string.IsNullOrEmpty(txtOwnerName.Text.Trim()))
                {
                    OnInvokeMessage("Record has not been saved. Required fields cannot be left blank.", MessageSensitivity.Error);
                    return;
                }
                // An empty email is allowed; only a non-empty one must pass the format check.
                if (!string.IsNullOrEmpty(txtOwnerEmail.Text.Trim()) && !ZenveTo.Common.Utils.Validation.IsEmail(txtOwnerEmail.Text.Trim()))
                {
                    OnInvokeMessage("Record has not been saved. Email is not in valid format.", MessageSensitivity.Error);
                    return;
                }

                // Edit applies only when Loss is also non-null, and it reloads the stored loss so
                // columns the form does not touch are kept; otherwise the explorer creates a new
                // loss.
                PredictADry.BizLogic.Loss loss = Mode == ModeEnum.Edit && Loss != null
                    ? PADDataManager.DataUtil.LossExplorer.GetLoss(Loss.GlobalId)
                    : PADDataManager.DataUtil.LossExplorer.NewLoss();
                loss.Row.LOSS_NM = txtLossName.Text.Trim();
                // With no date picked, the loss date is stored as an empty string; otherwise it is
                // stored as the short date in the current culture.
                loss.LossDate = dpLossDate.SelectedDate.HasValue ? dpLossDate.SelectedDate.Value.ToShortDateString() : string.Empty;
                loss.Row.CLAIM_NB = txtClaim.Text.Trim();
                loss.Row.CAUSE_TX = txtCause.Text.Trim();
                // Owner, email, address, city, state, zip and phone pass through Encoded, so they
                // are stored encoded only for a loss flagged as encrypted; name, claim, cause and
                // insurer are stored as typed.
                loss.Row.CONTACT_NM = Encoded(loss, txtOwnerName.Text.Trim());
                loss.Row.CONTACT_EMAIL_TX = Encoded(loss, txtOwnerEmail.Text.Trim());
                loss.Row.ADDRESS_TX = Encoded(loss, txtAddress.Text.Trim());
                loss.Row.ADDRESS_CITY_NM = Encoded(loss, txtCity.Text.Trim());
                loss.Row.ADDRESS_STATE_NM = Encoded(loss, txtState.Text.Trim());
                loss.Row.ADDRESS_ZIP_CD = Encoded(loss, txtZip.Text.Trim());
                loss.Row.PHONE_NB = Encoded(loss, txtPhone.Text.Trim());
                loss.Row.INSURANCE_NM = txtInsurance.Text.Trim();
                loss.Row.DIRTY = true;
                loss.Save();

                // Contacts are saved after the loss, so if either contact save throws, the loss is
                // already stored while the catch reports failure and LossUpdated is not raised.
                SaveContact(loss, "Property Owner", txtOwnerName.Text.Trim(), txtOwnerEmail.Text.Trim());
                // The insurer contact takes its name back from the saved loss and is skipped when
                // that name is empty.
                if (!string.IsNullOrEmpty(loss.InsuranceCompany))
                    SaveContact(loss, "Insurance Company", loss.InsuranceCompany, string.Empty);

                // Loss is replaced only after a complete save, so a host reading it on LossUpdated
                // gets the saved loss.
                Loss = loss;
                OnInvokeMessage("Loss saved successfully.", MessageSensitivity.UserInfo);
                if (LossUpdated != null)
                    LossUpdated(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage("Loss could not be saved.", MessageSensitivity.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only hides the control: nothing is saved and neither event is raised.
            Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Methods
        private static void SaveContact(PredictADry.BizLogic.Loss loss, string contactType, string name, string email)
        {
            PredictADry.BizLogic.Contact contact = new PredictADry.BizLogic.Contact(loss.GlobalId, contactType, PADDataManager.DataUtil.DBFactory);
            contact.Row.CONTACT_NM = name;
            contact.Row.CONTACT_EMAIL_TX = email;
            // Each contact is written as primary and flagged unencrypted, so its name and email
            // are stored exactly as passed in.
            contact.Row.CONTACT_PRI_IN = true;
            contact.Row.ISDATAENCRYPTED = false;
            contact.Save();
        }

        private static string Encoded(PredictADry.BizLogic.Loss loss, string value)
        {
            return loss.IsDataEncrypted ? Encodings.EncodeToBase64(value) : value;
        }

        private static string Decoded(PredictADry.BizLogic.Loss loss, string value)
        {
            return loss.IsDataEncrypted ? value.DecodeFrom64() : value;
        }
        #endregion
    }
}
