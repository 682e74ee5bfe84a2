using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;

namespace PADViewModel
{
    /// <summary>
    /// An address, or a signed template, that can be picked (checked) for an e-mail.
    /// </summary>
    public class ContactEmail : PropertyBase
    {
        private bool _isChecked;

        public string EmailId { get; set; }

        /// <summary>
        /// The template's id, for a signed template.
        /// </summary>
        public string TemplateId { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }

    /// <summary>
    /// The e-mail of work authorizations: the addresses offered (the user's and those the loss's e-mails went to), the
    /// ones picked for To, CC and BCC, and the loss's signed templates to send.
    /// </summary>
    public class ContactEmailModel : ViewModelBase
    {
        public ContactEmailModel(Loss loss, DataManager manager) : base(loss, manager)
        {
            Emails = new ObservableCollection<ContactEmail>();
            SelectedListTo = new ObservableCollection<ContactEmail>();
            SelectedListCC = new ObservableCollection<ContactEmail>();
            SelectedListBCC = new ObservableCollection<ContactEmail>();
            SavedTemplates = new ObservableCollection<ContactEmail>();
            foreach (string address in new[] { UserData.Email }.Concat(manager.WorkAuthorizationUtils.GetEmails(loss.GlobalId, null)
                .SelectMany(e => new[] { e.Row.EMAIL_TO, e.Row.EMAIL_CC, e.Row.EMAIL_BCC }))
                .SelectMany(list => (list ?? string.Empty).Split(',')).Select(a => a.Trim()).Where(a => a.Length > 0).Distinct())
                Emails.Add(new ContactEmail { EmailId = address });
        }

        /// <summary>
        /// The addresses of the settings screen: the user's, with no loss.
        /// </summary>
        public ContactEmailModel(DataManager manager, PAD.Mitigation.InvokeMessageDelegate invoker) : base(null, manager)
        {
            Emails = new ObservableCollection<ContactEmail>();
            SelectedListTo = new ObservableCollection<ContactEmail>();
            SelectedListCC = new ObservableCollection<ContactEmail>();
            SelectedListBCC = new ObservableCollection<ContactEmail>();
            SavedTemplates = new ObservableCollection<ContactEmail>();
            if (!string.IsNullOrEmpty(UserData.Email))
                Emails.Add(new ContactEmail { EmailId = UserData.Email });
        }

        public ObservableCollection<ContactEmail> Emails { get; private set; }

        public ObservableCollection<ContactEmail> SelectedListTo { get; private set; }

        public ObservableCollection<ContactEmail> SelectedListCC { get; private set; }

        public ObservableCollection<ContactEmail> SelectedListBCC { get; private set; }

        /// <summary>
        /// The templates signed for the loss; the checked ones go with the e-mail.
        /// </summary>
        public ObservableCollection<ContactEmail> SavedTemplates { get; private set; }

        public bool IsAnyEmailSelected
        {
            get { return SavedTemplates.Any(t => t.IsChecked); }
        }

        /// <summary>
        /// The checked templates' ids, comma separated.
        /// </summary>
        public string GetSelectedTemplate()
        {
            return string.Join(",", SavedTemplates.Where(t => t.IsChecked).Select(t => t.TemplateId));
        }

        /// <summary>
        /// Lists the loss's signed templates again, none checked.
        /// </summary>
        public void ResetSavedTemplates()
        {
            SavedTemplates.Clear();
            foreach (DataRow row in PADDataManager.WorkAuthorizationUtils.GetSignedTemplates(CurrentLoss.GlobalId).Rows)
                SavedTemplates.Add(new ContactEmail { TemplateId = row["TEMPLATE_GUID"].ToString(), EmailId = row["WORK_NM"].ToString() });
        }

        /// <summary>
        /// Adds a typed address to a list, picked.
        /// </summary>
        public void AddContacts(string email, ObservableCollection<ContactEmail> list)
        {
            if (!list.Any(c => string.Equals(c.EmailId, email, StringComparison.OrdinalIgnoreCase)))
                list.Add(new ContactEmail { EmailId = email, IsChecked = true });
        }

        /// <summary>
        /// Moves the checked addresses of one list to another.
        /// </summary>
        public void TransferContacts(ObservableCollection<ContactEmail> source, ObservableCollection<ContactEmail> target)
        {
            foreach (ContactEmail contact in source.Where(c => c.IsChecked).ToList())
            {
                source.Remove(contact);
                if (!target.Any(c => c.EmailId == contact.EmailId))
                    target.Add(contact);
            }
        }
    }
}
